/*
 * Per-project town project handlers, each overriding base hooks to react to one project's status:
 * door presses, deposit openings, scene begin-load and load, activation, timer end and completion.
 * Many handlers open the task-initiate panel while available and subscribe a begin action to it.
 * On activation they play a cutscene and mark the state seen. While active they spawn a deposit
 * prefab on scene load, bound to the shared state through Init, and on completion they play a
 * closing cutscene. Timer projects set a custom status string, which later shortens one scene
 * transition and triggers a final cutscene plus AbsolutelyDone. Quest-driven projects finish from
 * Refresh once every subquest is done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

#region Unlockable events, che

public class TP_EventHandler_ExportCrateC : TP_EventHandler
{
	public override void OpenedIngredientUI(DepositTest dp)
	{
		switch (Status())
		{
			// Only the plain active status swaps the deposit panel for the intro cutscene, a seen
			// mark and a logged quest event. Every other status falls through to the base, which
			// shows this deposit's ingredient panel.
			case TownProjects.TownProjectStatus.active:
				NewCutsceneSystem.StaticGO(UnlockLibrary.Get().exportCrateC_cutscene1);
				state.MarkAsSeen(false);
				QuestManager.I().LogCustomQuestEvent("tp_exportCrateC");
				break;

			default:
				base.OpenedIngredientUI(dp);
				break;
		}
	}
	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().exportCrateC_cutscene2);
	}
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.playerFarm && state.IsActive())
		{
			// A new crate is instantiated on each farm load while the project is active, and is
			// tied to this project through Init.
			GameObject.Instantiate(UnlockLibrary.Get().exportCrate).GetComponent<DepositTest>().Init(state);
		}
	}
}

public class TP_EventHandler_OobnetTower : TP_EventHandler
{
	public override bool DoorAction(SceneTag leadsToScene)
	{
		if (leadsToScene != SceneTag.badgetownTowerRoom) return false;
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				// The initiate panel is anchored to the last door used, and DoorCutscene is added
				// to its action, so confirming starts the project together with its cutscene.
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, DoorOpener_Player.lastDoorInteractedWith.transform);
				UI_TinstleTaskInitiate.instance.action += DoorCutscene;
				return true;
			case TownProjects.TownProjectStatus.done:
				return false;

			default:
				break;
		}
		// One following baby is needed per tower battle entry. For example, three entries with two
		// babies following shows the not-enough-ooblets message and returns true. A project that
		// is not active shows the locked message instead.
		return DefaultOobletOccupy(EventLibrary.Get().badgetownTowerBattle.Length);// ba-bang!
	}
	/// <summary>
	/// Subscribed to the initiate panel's action. It starts the cutscene, then Begin, then marks
	/// the state seen.
	/// </summary>
	void DoorCutscene()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().towerCutscene1);
		state.Begin();
		state.MarkAsSeen(false);
	}
	public override void OnDone()
	{
	}
}

public class TP_EventHandler_Peaksnubs : TP_EventHandler
{
	public override bool DoorAction(SceneTag leadsToScene)
	{
		if (leadsToScene != SceneTag.peaksnubs) return false;
		// The door opens only once the project is done or custom. An available project is started
		// through InteractedWithGate, not this door.
		switch (Status())
		{
			case TownProjects.TownProjectStatus.done:
			case TownProjects.TownProjectStatus.custom:
				return false;
			default:
				DoorOpener_Player.SeemsLocked();
				return true;
		}
	}
	public override void SceneBeganLoad(SceneTag scene)
	{
		if (scene == SceneTag.peaksnubs && state.CustomStatus() == "bazilWaiting")
			OverrideSceneTransitionForCutscene();
	}

	public override GameObject CustomIndicator()
	{
		if (Status() != TownProjects.TownProjectStatus.custom) return base.CustomIndicator();

		return QuestLibrary.Get().townProjectIndicator2_balloon_grey;
	}
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.newBadgetown_whitebox)
		{
			// Two separate checks run here. The gate prefab appears until done or custom, while
			// the repair-kit box appears for every status except hidden, locked and done, so a
			// custom project still gets the box.
			switch (Status())
			{
				case TownProjects.TownProjectStatus.done:
				case TownProjects.TownProjectStatus.custom:
					break;

				default:
					// Show the postcard
					var gate = GameObject.Instantiate(UnlockLibrary.Get().peaksnubsGate);

					break;
			}
			switch (Status())
			{
				case TownProjects.TownProjectStatus.hidden:
				case TownProjects.TownProjectStatus.locked:
				case TownProjects.TownProjectStatus.done:
					break;
				default:
					SpawnBox();
					break;
			}
		}
		// Reaching Peaksnubs with the waiting string set, which SceneBeganLoad has already
		// detected to shorten the transition, plays the last cutscene and finishes the state.
		if (scene == SceneTag.peaksnubs && state.CustomStatus() == "bazilWaiting")
		{
			// We've just come into Peaksnubs with Bazil's tools
			NewCutsceneSystem.StaticGO(UnlockLibrary.Get().peaksnubsCutscene3);
			state.AbsolutelyDone();
		}
	}

	public override bool CanInteractWithWorldUnlock()
	{
		return Status() == TownProjects.TownProjectStatus.activeSeen || Status() == TownProjects.TownProjectStatus.active;
	}
	public override bool IsTimerProject()
	{
		return true;
	}
	/// <summary>
	/// The custom status and its string are read by SceneBeganLoad, SceneLoaded and
	/// CustomIndicator.
	/// </summary>
	public override void OnTimerDone()
	{
		state.Status = TownProjects.TownProjectStatus.custom;
		state.customStatus = "bazilWaiting";
	}
	/// <summary>
	/// Only an available project reacts: it opens the initiate panel at the gate with state.Begin
	/// subscribed, and returns true. Other statuses return false.
	/// </summary>
	public bool InteractedWithGate(Transform gate)
	{

		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, gate);
				UI_TinstleTaskInitiate.instance.action += state.Begin;
				return true;
			default:
				break;
		}

		return false;
	}

	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().peaksnubsCutscene2);
	}
	void SpawnBox()
	{
		GameObject.Instantiate(UnlockLibrary.Get().peaksnubsRepairKit).GetComponent<DepositTest>().Init(state);
	}
	public override void OnBecomeActive() // Probably not done with a SceneState change. Has cutscene
	{
		base.OnBecomeActive();
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().peaksnubsCutscene1);
		// SpawnBox runs from the before-fade end action, after the intro cutscene rather than
		// alongside its start.
		NewCutsceneSystem.instance.endAction_beforeFade += SpawnBox; // have to do a spin since this depends on the cutscene
		state.MarkAsSeen(false);
	}
}

public class TP_EventHandler_Reconstitoot_New : TP_EventHandler
{
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();

		// Use StaticGO. If the player's inventory is loading, it'll reject the cutscene. So we have to check on it.
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().reconstitoot_new_cutscene);
		// The tutorial is queued on the before-fade end action of the cutscene just started.
		NewCutsceneSystem.instance.endAction_beforeFade += BeginFishingTutorial;
	}
	public void BeginFishingTutorial()
	{
		EventChain_TownProjects.instance.FishingTutorial();
	}
	public override void Refresh()
	{
		// Both guards make BeDone run at most once. With every subquest complete, the first
		// Refresh finishes the project and later calls stop at the done check.
		if (state.GetAssociatedQuest() == null) return; // Be alerted in other places
		if (state.IsDone()) return;
		if (state.GetAssociatedQuest().AllSubQuestsDone())
		{
			state.BeDone(); // MUST BE CALLED WITH A SCENE CHANGE. SO NO CUTSCENE CAN BE DONE.
		}
	}
}

public class TP_EventHandler_ReconstitootA : TP_EventHandler
{
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		// Refresh runs right after the quest begins, so a quest whose subquests are already
		// complete finishes the project immediately.
		Refresh();
	}

	public override void OnSeen()
	{
		QuestManager.I().LogCustomQuestEvent("tp_mysteryCans_foundReconstitooter");
	}
	public override void Refresh()
	{
		if (state.GetAssociatedQuest().AllSubQuestsDone())
		{
			state.BeDone(); // MUST BE CALLED WITH A SCENE CHANGE. SO NO CUTSCENE CAN BE DONE.
		}
	}
	public override void OnDone()
	{
	}
}

public class TP_EventHandler_ReconstitootB : TP_EventHandler
{
	public override void Refresh()
	{
		if (state.GetAssociatedQuest().AllSubQuestsDone())
		{
			state.BeDone(); // MUST BE CALLED WITH A SCENE CHANGE. SO NO CUTSCENE CAN BE DONE.
		}
	}
	public override void OnDone()
	{
	}
}

public class TP_EventHandler_ScanXOoblets : TP_EventHandler
{
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		Refresh();
	}
	public override void Refresh()
	{
		if (state.GetAssociatedQuest().AllSubQuestsDone())
		{
			state.BeDone(); // MUST BE CALLED WITH A SCENE CHANGE. SO NO CUTSCENE CAN BE DONE.
		}
	}
	public override void OnDone()
	{
	}
}


public class TP_EventHandler_Hankerbot : TP_EventHandler
{
	public void InteractedWithHankerBot(Transform hankerbot)
	{
		// Available opens the initiate panel that begins the project. Locked and every other
		// status only speak a player thought line.
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, hankerbot.transform);
				UI_TinstleTaskInitiate.instance.action += state.Begin;
				break;
			case TownProjects.TownProjectStatus.locked:
				DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I wonder what this is...",DialogueHandler.ZoomType.none,DialogueHandler.TravelMode.playerStay);
				break;
			default:
				DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "It's Rugnolia's Hanker Bot invention!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
				break;
		}
	}
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().hankerbotCutscene);
		NewCutsceneSystem.instance.endAction_beforeFade += SpawnBox;
		state.MarkAsSeen(false);
	}
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene != SceneTag.laboratory) return;
		// If we've been done in Rugnolia's Lab
		switch (Status())
		{
			case TownProjects.TownProjectStatus.active:
			case TownProjects.TownProjectStatus.activeSeen:
				SpawnBox();
				break;
		}
	}
	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().hankerbotCutscene2);
	}
	void SpawnBox()
	{
		GameObject.Instantiate(UnlockLibrary.Get().hankerbotDeposit).GetComponent<DepositTest>().Init(state);
	}
}



public class TP_EventHandler_Printypress : TP_EventHandler
{
	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().arahStickersCutscene2);
	}
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().arahStickersCutscene);
		state.MarkAsSeen(false);
	}
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.newBadgetown_whitebox && state.IsActive())
		{
			GameObject.Instantiate(UnlockLibrary.Get().printypressDeposit).GetComponent<DepositTest>().Init(state);
		}
	}
	public override bool CanInteractWithWorldUnlock()
	{
		return Status() == TownProjects.TownProjectStatus.activeSeen;
	}
}

public class TP_EventHandler_Scanner : TP_EventHandler
{
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().scannerCutscene);
		state.MarkAsSeen(false);
	}
	public override void Refresh()
	{
		if (state.GetAssociatedQuest() == null || state.IsDone()) return; // Be alerted in other places
		if (state.GetAssociatedQuest().AllSubQuestsDone())
		{
			state.BeDone(); // MUST BE CALLED WITH A SCENE CHANGE. SO NO CUTSCENE CAN BE DONE.
		}
	}
}

public class TP_EventHandler_Mossprouts : TP_EventHandler
{
	#region Township
	public override bool DoorAction(SceneTag leadsToScene)
	{
		if (leadsToScene != SceneTag.mossprouts) return false;
		// Available opens the initiate panel with state.Begin. Hidden, active, activeSeen and
		// locked show the locked message, and doneTimer shows the construction message. Done,
		// custom and unlisted statuses return false.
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

		return QuestLibrary.Get().townProjectIndicator2_balloon_yellow;
	}
	#endregion

	#region Inside clubhouse
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();

		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().mossproutsCutscene);
		state.MarkAsSeen(false); // We don't want to do that a second time, without it having been changed
	}
	public override void OnTimerDone()
	{
		state.Status = TownProjects.TownProjectStatus.custom;
		state.customStatus = "outgridWaiting";
	}
	#endregion

	#region Travel to inside
	public override bool CanInteractWithWorldUnlock()
	{
		return Status() == TownProjects.TownProjectStatus.activeSeen;
	}
	public override void SceneBeganLoad(SceneTag scene)
	{
		if (state.CustomStatus() == "outgridWaiting" && scene == SceneTag.mossprouts)
			OverrideSceneTransitionForCutscene();
	}
	#endregion

	public override void SceneLoaded(SceneTag scene)
	{
		// In the town the repair-kit box appears while active, and Flag is called once done.
		if (scene == SceneTag.newBadgetown_whitebox)
		{
			if (state.IsActive())
			{
				GameObject.Instantiate(UnlockLibrary.Get().mossproutsRepairKit).GetComponent<DepositTest>().Init(state);
			}
			if (state.IsDone())
			{
				Flag();
			}
		}
		// This checks the same pairing as SceneBeganLoad, so the shortened transition and the
		// final cutscene happen on the same entry.
		if (state.CustomStatus() == "outgridWaiting" && scene == SceneTag.mossprouts)
		{
			NewCutsceneSystem.StaticGO(UnlockLibrary.Get().mossproutsCutscene3);
			state.AbsolutelyDone();
		}
	}
	void Flag()
	{
	}

	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().mossproutsCutscene2);
		Flag();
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
#endregion
