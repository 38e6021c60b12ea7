/*
 * Drives the Mamoonia chain as a linear state machine whose state is stored in
 * QuestManager.mamoonia_state. Update polls triggers to move from arrival, through beating four
 * opponents, to entering the tower. Balloon exits, scene loads, the lever and cutscene end
 * callbacks advance the later states, starting and completing quests at each step. The order is
 * balloonLand, justArrived, goCollect, finishedCollect, inTower_cutscene, inTower_afterCutscene,
 * nearlyDone, tinstleCutscene, runToBadgetownTower, insideBadgetownTower, done. AllDone ends the
 * chain.
 */
using UnityEngine;

public class EventChain_Mamoonia : WorldEventChain
{
	public EventChain_Mamoonia.EventState GetES()
	{
		return QuestManager.I().mamoonia_state;
	}

	public override void InitializeEventChain(bool firstTime)
	{
		EventChain_Mamoonia.instance = this;
		if (firstTime)
		{
			// Default state is loaded only on the chain's first initialization.
			this.LoadDefaultState(EventLibrary.Get().mamoonia);
		}
	}

	/// <summary>
	/// Writes progress into the fetch quest's first manual counter. Opponents A, B and C count 1
	/// each and D counts 3, so all four give 6. For example, A and D done gives 4. If the quest has
	/// not been started yet, nothing is written.
	/// </summary>
	private void CalculateNumberFetched()
	{
		if (this.fetchQuest == null)
		{
			this.fetchQuest = QuestManager.I().GetQuestByData(QuestLibrary.Get().mamoonia_fetchKeycaps.questData);
		}
		if (this.fetchQuest == null)
		{
			return;
		}
		int num = 0;
		if (this.Occured("mamoonia_opponentA"))
		{
			num++;
		}
		if (this.Occured("mamoonia_opponentB"))
		{
			num++;
		}
		if (this.Occured("mamoonia_opponentC"))
		{
			num++;
		}
		if (this.Occured("mamoonia_opponentD"))
		{
			num += 3;
		}
		this.fetchQuest.SetManualNum(0, num);
	}

	private void Update()
	{
		if (!GameManager.I().InNormalState())
		{
			return;
		}
		// This check uses the townProject trigger list rather than TL().
		if (GameManager.I().WhatSceneAreWeIn() == SceneTag.mamoonia_towerRoom && this.GetES() == EventChain_Mamoonia.EventState.inTower_afterCutscene && base.Trigger("towerTrigger", EventLibrary.Get().townProject_triggers))
		{
			DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, UnlockLibrary.Get().oobnet_dontLeave, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
		}
		if (GameManager.I().WhatSceneAreWeIn() != SceneTag.mamoonia)
		{
			return;
		}
		// The blocks below run in sequence in one frame, so a state set by an earlier block is
		// seen by the later ones.
		if (this.GetES() == EventChain_Mamoonia.EventState.balloonLand && base.Trigger("outsideTower", this.TL()))
		{
			this.SetES(EventChain_Mamoonia.EventState.justArrived);
		}
		if (this.GetES() == EventChain_Mamoonia.EventState.justArrived && base.Trigger("outsideTower", this.TL()))
		{
			NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().meetDownmark);
			QuestManager.I().InitiateQuest(NPCName.mamoonia_downmark, QuestLibrary.Get().mamoonia_fetchKeycaps, true);
			this.SetES(EventChain_Mamoonia.EventState.goCollect);
		}
		if (this.GetES() == EventChain_Mamoonia.EventState.goCollect)
		{
			// The counter is recomputed every frame while collecting.
			this.CalculateNumberFetched();
			base.TriggerIfNot("mamoonia_opponentA", "triggerA", NPCName.mamoonia_bryter, this.TL());
			base.TriggerIfNot("mamoonia_opponentB", "triggerB", NPCName.mamoonia_pubrock, this.TL());
			base.TriggerIfNot("mamoonia_opponentC", "triggerC", NPCName.mamoonia_ottomatt, this.TL());
			base.TriggerIfNot("mamoonia_opponentD", "triggerD", NPCName.mamoonia_kropredy, this.TL());
			// Once all four opponent events have occurred, the fetch quest completes and the
			// return quest begins.
			if (this.Occured("mamoonia_opponentA") && this.Occured("mamoonia_opponentB") && this.Occured("mamoonia_opponentC") && this.Occured("mamoonia_opponentD"))
			{
				this.SetES(EventChain_Mamoonia.EventState.finishedCollect);
				QuestManager.I().CompleteQuest(QuestLibrary.Get().mamoonia_fetchKeycaps.questData);
				QuestManager.I().InitiateQuest(NPCName.nobody, QuestLibrary.Get().mamoonia_returnKeycaps, true);
			}
		}
		if (this.GetES() == EventChain_Mamoonia.EventState.finishedCollect && base.Trigger("outsideTower", this.TL()))
		{
			NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().mamoonia_doneA);
			// GoInTower runs before the cutscene fades and loads the tower room. AnySceneLoaded
			// then reacts to inTower_cutscene.
			NewCutsceneSystem.instance.endAction_beforeFade += this.GoInTower;
			QuestManager.I().CompleteQuest(QuestLibrary.Get().mamoonia_returnKeycaps.questData);
			this.SetES(EventChain_Mamoonia.EventState.inTower_cutscene);
		}
	}

	public void GoInTower()
	{
		GameManager.I().sceneTransition = new SceneTransition(SceneTag.mamoonia_towerRoom, 1f, 1f, SceneTransition.TravelMode.simplestWalk);
		// Must come after the new SceneTransition is assigned, because it edits GameManager's
		// current transition.
		this.OverrideSceneTransitionForCutscene();
		GameManager.I().BeginLoadScene();
	}

	public override void SceneBeganLoad(SceneTag s)
	{
		if (s == SceneTag.badgetownTowerRoom && this.GetES() == EventChain_Mamoonia.EventState.runToBadgetownTower)
		{
			this.OverrideSceneTransitionForCutscene();
		}
	}

	public override DialogueGroup OverrideDialogue_Instance(NPCName whom)
	{
		if (whom == NPCName.mamoonia_downmark)
		{
			EventChain_Mamoonia.EventState eventState = this.GetES();
			// goCollect gets dialogue 0. States from inTower_afterCutscene onward get dialogue 1.
			// Earlier states fall through to null, meaning no override.
			switch (eventState)
			{
			case EventChain_Mamoonia.EventState.goCollect:
				return EventLibrary.Get().mamoonia.nonDefaultDialogues[0];
			case EventChain_Mamoonia.EventState.inTower_afterCutscene:
			case EventChain_Mamoonia.EventState.nearlyDone:
			case EventChain_Mamoonia.EventState.tinstleCutscene:
			case EventChain_Mamoonia.EventState.runToBadgetownTower:
			case EventChain_Mamoonia.EventState.insideBadgetownTower:
			case EventChain_Mamoonia.EventState.done:
				return EventLibrary.Get().mamoonia.nonDefaultDialogues[1];
			}
		}
		return null;
	}

	public override void AnySceneLoaded(SceneTag s)
	{
		if (s == SceneTag.mamoonia_towerRoom && this.GetES() == EventChain_Mamoonia.EventState.inTower_cutscene)
		{
			NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().mamoonia_doneB);
			QuestManager.I().InitiateQuest(NPCName.nobody, QuestLibrary.Get().mamoonia_turnLever, true);
			this.SetES(EventChain_Mamoonia.EventState.inTower_afterCutscene);
		}
		else if (s == SceneTag.badgetownTowerRoom && this.GetES() == EventChain_Mamoonia.EventState.runToBadgetownTower)
		{
			this.SetES(EventChain_Mamoonia.EventState.insideBadgetownTower);
			NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().mamoonia_insideBadgetownTower);
			NewCutsceneSystem.instance.endAction_beforeFade += this.AllDone;
		}
	}

	private void AllDone()
	{
		QuestManager.I().CompleteQuest(QuestLibrary.Get().mamoonia_badgetownTower.questData);
		this.SetES(EventChain_Mamoonia.EventState.done);
		EventChainHelper.EndEC(EventChainType.mamoonia, this);
	}

	public override bool BalloonExit_Instance(SceneTag s)
	{
		// Returns true when this chain handled the balloon exit.
		if (s == SceneTag.mamoonia && this.GetES() == EventChain_Mamoonia.EventState.balloonLand)
		{
			this.SetES(EventChain_Mamoonia.EventState.justArrived);
			base.LogEvent("tp_visitedMamoonia");
			NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().landingInMamoonia);
			return true;
		}
		// The second balloon exit is the return to new Badgetown after the lever.
		if (s == SceneTag.newBadgetown_whitebox && this.GetES() == EventChain_Mamoonia.EventState.nearlyDone)
		{
			this.SetES(EventChain_Mamoonia.EventState.tinstleCutscene);
			NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().landingInBadgetown);
			NewCutsceneSystem.instance.endAction_beforeFade += this.RunToTower;
			return true;
		}
		return false;
	}

	private void RunToTower()
	{
		this.SetES(EventChain_Mamoonia.EventState.runToBadgetownTower);
		QuestManager.I().InitiateQuest(NPCName.nobody, QuestLibrary.Get().mamoonia_badgetownTower, true);
	}

	public void LeverPulled()
	{
		// Only acts after the tower cutscene, so repeat pulls do nothing.
		if (this.GetES() != EventChain_Mamoonia.EventState.inTower_afterCutscene)
		{
			return;
		}
		QuestManager.I().CompleteQuest(QuestLibrary.Get().mamoonia_turnLever.questData);
		this.SetES(EventChain_Mamoonia.EventState.nearlyDone);
		NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().mamoonia_doneC);
		NewCutsceneSystem.instance.endAction_beforeFade += this.Done;
		TownProjectState.Get(TownProjects.TownProjectTag.mamooniaTower, true).BeDone();
	}

	public void Done()
	{
	}

	private void OverrideSceneTransitionForCutscene()
	{
		GameManager.I().sceneTransition.enterNormalMode = false;
		GameManager.I().sceneTransition._fifoTime = 1f;
		GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
		GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
	}

	private TriggerList TL()
	{
		return EventLibrary.Get().mamoonia_triggers;
	}

	public void SetES(EventChain_Mamoonia.EventState state)
	{
		// Assigning the same state is a no-op. Unlike NewIntroA, there is no change hook.
		if (QuestManager.I().mamoonia_state == state)
		{
			return;
		}
		QuestManager.I().mamoonia_state = state;
	}

	public static EventChain_Mamoonia instance;

	public const NPCName beanjuiceNPC = NPCName.mamoonia_ottomatt;

	/// <summary>
	/// These names match the Occured and TriggerIfNot calls in Update and CalculateNumberFetched.
	/// </summary>
	public const string eventA = "mamoonia_opponentA";

	public const string eventB = "mamoonia_opponentB";

	public const string eventC = "mamoonia_opponentC";

	public const string eventD = "mamoonia_opponentD";

	/// <summary>
	/// Cached once QuestManager returns the fetch quest.
	/// </summary>
	private QuestStatus fetchQuest;

	public enum EventState
	{
		balloonLand,
		justArrived,
		goCollect,
		finishedCollect,
		inTower_cutscene,
		inTower_afterCutscene,
		nearlyDone,
		tinstleCutscene,
		runToBadgetownTower,
		insideBadgetownTower,
		done
	}
}
