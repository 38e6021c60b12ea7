/*
 * Runs a timer town project tied to a clubhouse door. The door starts it when available and blocks
 * entry until done or custom, and a repair-kit deposit in the town collects ingredients while
 * active. Completion plays a cutscene and places a flag. When the timer ends the status becomes
 * custom with a waiting string. The next clubhouse entry then gets a shortened transition in
 * SceneBeganLoad, followed by a closing cutscene and AbsolutelyDone in SceneLoaded. The custom
 * status also swaps the map indicator for a pink balloon.
 */
using UnityEngine;

public class TP_EventHandler_Frunbuns : TP_EventHandler
{
	#region Township
	public override bool DoorAction(SceneTag leadsToScene)
	{
		if (leadsToScene != SceneTag.frunbunsClubhouse) return false;
		// Hidden, active, activeSeen and locked show the locked message, while doneTimer shows the
		// construction message. Done, custom and unlisted statuses let the door work.
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, DoorOpener_Player.lastDoorInteractedWith.transform);
				UI_TinstleTaskInitiate.instance.action += state.Begin;
				return true;
			case TownProjects.TownProjectStatus.hidden:
			case TownProjects.TownProjectStatus.active:
			case TownProjects.TownProjectStatus.activeSeen:
			case TownProjects.TownProjectStatus.locked:
				DoorOpener_Player.SeemsLocked();
				return true;
			case TownProjects.TownProjectStatus.doneTimer:
				DoorOpener_Player.ConstructionInProgress();
				return true;
			case TownProjects.TownProjectStatus.done:
			case TownProjects.TownProjectStatus.custom:
				return false;

			default:
				return false;
		}
	}

	public override GameObject CustomIndicator()
	{
		if (Status() != TownProjects.TownProjectStatus.custom) return base.CustomIndicator();

		return QuestLibrary.Get().townProjectIndicator2_balloon_pink;
	}
	#endregion

	#region Inside clubhouse
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();

		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().frunbunsCutscene1);
		// The seen mark goes through a tag lookup rather than the handler's own state field.
		TownProjectState.Get(TownProjects.TownProjectTag.frunbuns, true).MarkAsSeen(false); // We don't want to do that a second time, without it having been changed
	}
	public override void OnTimerDone()
	{
		state.Status = TownProjects.TownProjectStatus.custom;
		state.customStatus = "meldaWaiting";
	}
	#endregion

	#region Travel to inside
	public override bool CanInteractWithWorldUnlock()
	{
		return Status() == TownProjects.TownProjectStatus.activeSeen;
	}
	public override void SceneBeganLoad(SceneTag scene)
	{
		if (state.CustomStatus() == "meldaWaiting" && scene == SceneTag.frunbunsClubhouse)
			OverrideSceneTransitionForCutscene();
	}
	#endregion

	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.newBadgetown_whitebox)
		{
			if (state.IsActive())
			{
				GameObject.Instantiate(UnlockLibrary.Get().frunbunsRepairKit2).GetComponent<DepositTest>().Init(state);
			}
			if (state.IsDone())
			{
				// The flag is instantiated on each town load while done, and also from OnDone, so
				// it appears whether completion happened now or earlier.
				GameObject.Instantiate(UnlockLibrary.Get().frunbunsFlag);
			}
		}
		if (state.CustomStatus() == "meldaWaiting" && scene == SceneTag.frunbunsClubhouse)
		{
			NewCutsceneSystem.StaticGO(UnlockLibrary.Get().frunbunsCutscene3);
			state.AbsolutelyDone();
		}
	}

	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().frunbunsCutscene2);
		GameObject.Instantiate(UnlockLibrary.Get().frunbunsFlag);
	}

	public override bool IsTimerProject()
	{
		return true;
	}

	public override DialogueGroup GetTalky(NPCName npc)
	{
		return null;
	}
}
