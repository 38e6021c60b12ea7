/*
 * Interactable prop that opens the wildlands info panel, passing it the unlock string, when the
 * player presses button 0.
 */
using UnityEngine;

public class WildlandsCone : MonoBehaviour, IInteractable
{
    public string unlock;
    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        // Other button presses add no action, so nothing happens.
        if (i.btnPress == 0)
            i.completeAction += OpenInfo;
    }
    void OpenInfo(PlayerInteraction i)
    {
        UIManager.I().GetPanel<UI_WildlandsInfo>().Init(unlock);
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }
}
