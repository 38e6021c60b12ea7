/*
 * Holds the handlers for three town projects. The dance barn starts from its door while available
 * and spawns a repair kit deposit in town while active. As a timer project, it moves to a custom
 * waiting status when the timer ends, and the next dance barn visit overrides the transition,
 * plays the ending and finishes it. The balloon also uses a repair kit and a timer, but its timer
 * end finishes it at once, and scene loads place a broken balloon or refresh the balloon caller.
 * The wilds handler leaves every door alone.
 */
using UnityEngine;
using TownProjects;

public class TP_EventHandler_Dancebarn : TP_EventHandler
{
    /// <summary>
    /// Returns false for doors to other scenes and for the done and custom states. Otherwise it
    /// returns true after showing the initiate panel, the construction message during the timer, or
    /// the locked message for every other status.
    /// </summary>
    public override bool DoorAction(SceneTag leadsToScene)
    {
        if (leadsToScene == SceneTag.danceBarn)
        {
            switch (this.Status())
            {
                case TownProjectStatus.available:
                    UIManager.I().GetPanel<UI_TinstleTaskInitiate>(null, 0).Init(this.state.id, DoorOpener_Player.lastDoorInteractedWith.transform, null);
                    UI_TinstleTaskInitiate.instance.action += state.Begin;
                    return true;
                case TownProjectStatus.done:
                case TownProjectStatus.custom:
                    return false;
                case TownProjectStatus.doneTimer:

           
                        DoorOpener_Player.ConstructionInProgress();
                    return true;


                default:
                    DoorOpener_Player.SeemsLocked();
                    return true;
            }
        }

        return false;
    }

    public override void OnBecomeActive()
    {
        base.OnBecomeActive();
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().tp_danceBarn1);
        TownProjectState.Get(TownProjectTag.dancebarn).MarkAsSeen();
    }

    public override GameObject CustomIndicator()
    {
        var status = Status();

        if (status == TownProjectStatus.custom)
            return QuestLibrary.Get().townProjectIndicator2_balloon_red;

        return base.CustomIndicator();
    }

    public override void OnTimerDone()
    {
        // SceneBeganLoad and SceneLoaded check for this tag to run the ending, and CustomStatus
        // returns it only while the status is custom.
        this.state.Status = TownProjectStatus.custom;
        this.state.customStatus = "dancebarn_waiting";
    }

    public override void SceneBeganLoad(SceneTag scene)
    {
        if (scene == SceneTag.danceBarn)
        {
            if (state.CustomStatus() == "dancebarn_waiting")
            {
                OverrideSceneTransitionForCutscene();
            }
        }
    }

    public override void SceneLoaded(SceneTag scene)
    {
        if (scene == SceneTag.newBadgetown_whitebox)
        {
            if (state.IsActive())
            {
                UnityEngine.Object.Instantiate(UnlockLibrary.Get().dancebarnRepairkit).GetComponent<DepositTest>().Init(state);
            }
        }

        if (scene == SceneTag.danceBarn)
        {

            if (state.CustomStatus() == "dancebarn_waiting")
            {
                // AbsolutelyDone sets the status to done, so CustomStatus stops returning the tag
                // and the ending plays only once.
                NewCutsceneSystem.StaticGO(UnlockLibrary.Get().tinstle_danceBarnEnd);
                state.AbsolutelyDone();
            }

        }
    }
    public override void OnDone()
    {
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().tp_danceBarn2);
    }

    public override bool IsTimerProject()
    {
        return true;
    }

    public override bool CanInteractWithWorldUnlock()
    {
        // The world unlock responds only after the project has been marked seen, not just begun.
        return this.Status() == TownProjectStatus.activeSeen;
    }
}

public class TP_EventHandler_Balloon : TP_EventHandler
{
    public override void OnBecomeActive()
    {
        base.OnBecomeActive();
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().tp_balloon1);
    }

    public override void OnDone()
    {
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().tp_balloon2);
    }

    public override bool IsTimerProject()
    {
        return true;
    }

    public override DialogueGroup GetTalky(NPCName npc)
    {
        return null;
    }

    /// <summary>
    /// Unlike the dance barn, the end of the timer completes the project directly.
    /// </summary>
    public override void OnTimerDone()
    {
        state.AbsolutelyDone();
        WorldManager.I().RefreshLinkedTownProjects();
    }

    public override void SceneLoaded(SceneTag scene)
    {
        if (this.state.IsActive())
         {
            if (scene == SceneTag.newBadgetown_whitebox)
            {

                    UnityEngine.Object.Instantiate(UnlockLibrary.Get().balloon_repairKit).GetComponent<DepositTest>().Init(state);

            }
        }

        // The caller is refreshed in any scene once the project is done, and always in the two
        // trail scenes, using the current travel mode.
        if (this.state.IsDone() || scene == SceneTag.nullwhereTrail || scene == SceneTag.mamoonia)
        {
            var thing = GameObject.FindObjectOfType<HotAirBalloonCaller>();
            if (thing != null)
                thing.SceneLoaded(GameManager.I().sceneTransition._modeOfTravel);
        }

        // Until the project is done, the town scene shows the broken balloon.
        if (!this.state.IsDone() && scene == SceneTag.newBadgetown_whitebox)
        {
            UnityEngine.Object.Instantiate(UnlockLibrary.Get().brokenBalloon);
        }
    }

    public override bool CanInteractWithWorldUnlock()
    {
        // True only from Begin until completion, because IsActive alone would also include
        // available.
        return this.state.IsActive() && state.HasBegun();
    }
}

public class TP_EventHandler_Wilds : TP_EventHandler
{
    /// <summary>
    /// Always returns false, whatever scene the door leads to.
    /// </summary>
    public override bool DoorAction(SceneTag leadsToScene)
    {
        if (leadsToScene != SceneTag.badgetownWilds)
            return false;

        this.Status();

        return false;
    }
}
