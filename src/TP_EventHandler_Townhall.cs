/*
 * Runs the town hall project. While available it starts from a cardboard desk in town or by
 * talking to tinstle, not through the hall door, which shows the locked message. Activation plays
 * the hall cutscene, marks the state seen and completes a reminder quest if one exists. Scene
 * loads place the desk in town until done, and inside the hall they place one of two presentation
 * boards depending on done.
 */
using UnityEngine;

public class TP_EventHandler_Townhall : TP_EventHandler
{
	#region Generic
	public override bool SceneTransitionWillCauseCutscene(SceneTag s)
	{
		// Reports a cutscene for entering the hall only while activeSeen.
		return Status() == TownProjects.TownProjectStatus.activeSeen && s == SceneTag.townhall;
	}
	public bool InteractedWithDesk(Transform desk)
	{
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, desk.transform);
				UI_TinstleTaskInitiate.instance.action += state.Begin;
				return true;
			default:
				break;
		}

		return false;
	}
	#endregion

	public override bool OverrideTalkAction(NPCName whom)
	{
		if (whom == NPCName.tinstle)
		{
			switch (Status())
			{
				case TownProjects.TownProjectStatus.available:
					UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, NPCController.Get(NPCName.tinstle).transform);
					UI_TinstleTaskInitiate.instance.action += state.Begin;
					return true;
			}

			return false;
		}

		return false;
	}

	public override bool DoorAction(SceneTag leadsToScene)
	{
		if (leadsToScene != SceneTag.townhall) return false;
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				DoorOpener_Player.SeemsLocked();
				return true;
			case TownProjects.TownProjectStatus.done:
				return false;
			default:
				break;
		}
		// For other statuses, entering needs at least one following baby. With none, the
		// not-enough message blocks the door, and a project that is not active shows the locked
		// message.
		return DefaultOobletOccupy(1);
	}
	#region Cutscenes
	public void DoorCutscene()
	{
		NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().townHallCutscene1);

		state.MarkAsSeen(false);

		var quest = QuestManager.I().GetQuestByData(UnlockLibrary.Get().remindPlayer.questData);
		// The quest is completed only when found, so a missing reminder quest is skipped.
		if (quest != null)
			QuestManager.I().CompleteQuest(quest);
	}
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		DoorCutscene();
	}

	#endregion

	#region Visuals
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.newBadgetown_whitebox)
		{
			if (Status() != TownProjects.TownProjectStatus.done)
			{
				// Desk is here
				var desk = GameObject.Instantiate(UnlockLibrary.Get().tinstlesCardboardDesk);
			}
		}
		if (scene == SceneTag.townhall)
		{
			if (Status() == TownProjects.TownProjectStatus.done)
			{
				// Post version is here
				var desk = GameObject.Instantiate(UnlockLibrary.Get().presentationBoard_interactable);
			}
			else
			{
				var desk = GameObject.Instantiate(UnlockLibrary.Get().presentationBoard);
			}

		}
	}
	#endregion
}
