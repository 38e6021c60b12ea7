/*
 * Runs a timer project for the Mimpins building. Its door starts the project when available and
 * stays shut until done or custom, and its fix-up deposit spawns in the town while active. Ending
 * the timer sets a custom waiting string, which gives the next entry into Mimpins a shortened
 * transition, then an inside cutscene and AbsolutelyDone. The intro and outro cutscenes come from
 * CutsceneLibrary rather than UnlockLibrary.
 */
using UnityEngine;

public class TP_EventHandler_Mimpins : TP_EventHandler
{
	#region Township
	public override void SceneLoaded(SceneTag scene)
	{
		if (state.IsActive() && scene == SceneTag.newBadgetown_whitebox)
		{
			GameObject.Instantiate(UnlockLibrary.Get().mimpinsFixup).GetComponent<DepositTest>().Init(state);
		}

		if (state.CustomStatus() == "videonWaiting" && scene == SceneTag.mimpins)
		{
			// We go to Mimpin, and have apparently just been given a video to perform
			NewCutsceneSystem.StaticGO(UnlockLibrary.Get().mimpins_inside);
			state.AbsolutelyDone();
		}
	}
	public override GameObject CustomIndicator()
	{
		// Only the custom status after the timer gets the purple balloon. Every other status uses
		// the base indicator.
		if (Status() != TownProjects.TownProjectStatus.custom) return base.CustomIndicator();

		return QuestLibrary.Get().townProjectIndicator2_balloon_purple;
	}

	#endregion

	#region Inside Mimpin
	
	public override void SceneBeganLoad(SceneTag scene)
	{
		if (state.CustomStatus() == "videonWaiting" && scene == SceneTag.mimpins)
		{
			// Clear the load fade so all the cutscene things can happen quick
			// -- Mimpin intro
			OverrideSceneTransitionForCutscene();
		}
	}
	#endregion

	#region Generic
	public override bool CanInteractWithWorldUnlock()
	{
		return Status() == TownProjects.TownProjectStatus.activeSeen;
	}
	public override void OnTimerDone()
	{
		state.Status = TownProjects.TownProjectStatus.custom;
		state.customStatus = "videonWaiting";
	}
	public override bool DoorAction(SceneTag leadsToScene)
	{
		if (leadsToScene != SceneTag.mimpins) return false;
		// Hidden, active, activeSeen and locked show the locked message, and doneTimer shows the
		// construction message. Done, custom and unlisted statuses return false, so the door
		// works.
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

	public override void OnBecomeActive()
	{
		base.OnBecomeActive();

		NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().mimpinsCutscene1);
		// The seen mark goes through a tag lookup rather than the handler's own state field.
		TownProjectState.Get(TownProjects.TownProjectTag.mimpins, true).MarkAsSeen(false);
	}
	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().mimpinsCutscene2);
	}
	public override bool IsTimerProject()
	{
		return true;
	}
	#endregion
}
