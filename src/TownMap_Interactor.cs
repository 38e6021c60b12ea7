/*
 * Always interactable; pressing button 0 queues OpenMap to run when the interaction completes,
 * initialising the town map panel.
 */
using UnityEngine;
public class TownMap_Interactor : MonoBehaviour, IInteractable
{
    public bool CanBeInteractedWith()
    {
        return true;
    }
    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            i.completeAction += OpenMap;
        }
    }
    private void OpenMap(PlayerInteraction i)
    {
        UIManager.I().GetPanel<UI_TownMap>().Init();
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }
}
