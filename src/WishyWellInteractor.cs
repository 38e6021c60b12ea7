/*
 * Interactable well that, from day 1 onward, opens the sparkle spend panel on button 0, with the
 * player required to stand within distance 0 to 5.
 */
using UnityEngine;

public class WishyWellInteractor : MonoBehaviour, IInteractable, IStandHelper
{
    public bool CanBeInteractedWith()
    {
        return GameManager.I().day >= 1;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
            i.completeAction += OpenSparkleSpend;
    }
    void OpenSparkleSpend(PlayerInteraction i)
    {
        UIManager.I().GetPanel<UI_SparkleSpend>().Init();
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        // Min 0 and max 5, used together with the range stand requirement below.
        return new NumberLibrary.MinMax(0, 5);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.range;
    }
}
