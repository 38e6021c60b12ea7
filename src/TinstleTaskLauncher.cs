/*
 * Lets the player use this object from exactly one unit away, with no stand requirement. Pressing
 * button 0 queues the Tinstle task list panel to be fetched and initialized when the interaction
 * completes.
 */
using UnityEngine;

public class TinstleTaskLauncher : MonoBehaviour, IInteractable, IStandHelper {

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress != 0) { return; }
        i.completeAction += OpenTinstleTaskList;
    }

    public void OpenTinstleTaskList(PlayerInteraction i)
    {
        UI_TinstleTasks_New tt = UIManager.I().GetPanel<UI_TinstleTasks_New>();
        tt.Init();
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        return new NumberLibrary.MinMax(1, 1);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.none;
    }
}
