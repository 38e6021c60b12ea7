/*
 * Lets the player use a balloon. A press with button index 0 queues UseBalloon to run when the
 * interaction completes. UseBalloon either plays a tower cutscene first or opens the region-change
 * panel directly. LaunchBalloon then boards this object's parent through the scene's
 * HotAirBalloonCaller.
 */
using UnityEngine;
using TownProjects;
using UnityEngine.SceneManagement;

public class LanderBalloon : MonoBehaviour, IInteractable, IStandHelper
{
    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            i.completeAction += UseBalloon;
        }
    }
    public bool CanBeInteractedWith()
    {
        return true;
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }
    public NumberLibrary.MinMax GetStandDistance()
    {
        // Stand distance is fixed at a minimum and maximum of 1.
        return new NumberLibrary.MinMax(1, 1);
    }
    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.none;
    }
    public void UseBalloon(PlayerInteraction i)
    {

        var status = TownProjectState.Get(TownProjectTag.mamooniaTower).Status;

        // The cutscene plays whenever the mamooniaTower project is active or done, and the panel
        // opens only after the cutscene's closing fade, through endAction_afterFade.
        if (status == TownProjectStatus.active ||
                status == TownProjectStatus.done)
        {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().tp_gettingOnBalloon_mamoonia);
            NewCutsceneSystem.instance.endAction_afterFade += OpenUI;
            TownProjectState.Get(TownProjectTag.mamooniaTower).MarkAsSeen();
        }
        else
            OpenUI();
    }
    public void OpenUI()
    {
        UIManager.I().GetPanel<UI_QuickRegionChange>();
    }
    public void LaunchBalloon(SceneTag scene)
    {
                HotAirBalloonCaller haac = FindObjectOfType<HotAirBalloonCaller>();
        StartCoroutine(haac.PlayerGetOnBoard(transform.parent.gameObject, true, scene));
    }
}
