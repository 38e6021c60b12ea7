/*
 * An interactable robot that forwards the main-button press, together with its own transform, to
 * the hankerbot town project's event handler; the player stands exactly 1 unit away.
 */
using UnityEngine;

public class Hankerbot : MonoBehaviour, IInteractable, IStandHelper
{
    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            i.completeAction += HankerBot;
        }
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void HankerBot(PlayerInteraction i)
    {
        (TownProjectState.Get(TownProjects.TownProjectTag.hankerbot, true).EV() as TP_EventHandler_Hankerbot).InteractedWithHankerBot(transform);
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        return new NumberLibrary.MinMax(1f, 1f);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.none;
    }
}
