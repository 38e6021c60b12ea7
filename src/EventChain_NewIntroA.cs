/*
 * Runs the opening sequence through four states held in QuestManager.newIntroA_state: greet,
 * talkToThree, rugnoliaTrigger and goToFarm. The first initialization overrides dialogue for most
 * NPCs, switches off many systems, and starts a looping time of day. A Badgetown load in greet
 * plays the boat cutscene and then the arrival cutscene, which starts a talk-to-three quest.
 * Update watches that quest, waits four seconds, plays the grumboire cutscene, and moves to
 * goToFarm. It then starts the intro B chain and has tinstle follow the player. Every real state
 * change goes through SetES to OnStateChanged, which blocks the farm scene until goToFarm and
 * moves the clock.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class EventChain_NewIntroA : WorldEventChain
{
	public EventChain_NewIntroA.EventState GetES()
	{
		return QuestManager.I().newIntroA_state;
	}

	public void SetES(EventChain_NewIntroA.EventState state)
	{
		if (QuestManager.I().newIntroA_state == state)
		{
			return;
		}
		QuestManager.I().newIntroA_state = state;
		// The hook fires only on an actual change, so setting the same state does not re-block
		// scenes or reset time.
		this.OnStateChanged(state);
	}

	public override void InitializeEventChain(bool firstTime)
	{
		EventChain_NewIntroA.instance = this;
		if (firstTime)
		{
			// Walks NPCName values by index from 0 up to the number of names.
			for (int i = 0; i < Enum.GetNames(typeof(NPCName)).Length; i++)
			{
				NPCName npcName = (NPCName)i;
				// Skips anything NotNPC flags and any name containing "mamoonia".
				if (!NPCLibrary.NotNPC(npcName) && !npcName.ToString().Contains("mamoonia"))
				{
					EventLibrary.Get().newIntro.OverrideNonDefault(1, npcName);
				}
			}
			this.LoadDefaultState(EventLibrary.Get().newIntro);
			SystemToggle systemToggle = SystemToggle.Get();
			systemToggle.sleepForDuration = false;
			systemToggle.energyHUD = false;
			systemToggle.grumboire = false;
			systemToggle.pickupStuff = false;
			systemToggle.energyDeplete = false;
			systemToggle.weedsRocksAndJunk = false;
			systemToggle.deleteItems = false;
			systemToggle.wildOobletsChallenge = false;
			systemToggle.danceBarn = false;
			GameManager gameManager = GameManager.I();
			gameManager.specialFeature_tenMinuteLoop = true;
			// Same units as ForceToTime, which later moves this loop start to 900 and then 960.
			gameManager.specialFeature_tenMinuteLoopFrom = 870;
		}
	}

	private void OverrideSceneTransitionForCutscene()
	{
		MusicManager.I().TransitionToThisMusic(MusicTag.pianoWaltz, 0.5f, 1f, 0f);
		GameManager.I().sceneTransition.enterNormalMode = false;
		GameManager.I().sceneTransition._fifoTime = 2f;
		GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
		GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
	}

	/// <summary>
	/// Sets both the loop start and the current tick to t, so the clock jumps there and keeps
	/// looping from it. Lighting is faded only if a LightingSystem exists.
	/// </summary>
	public static void ForceToTime(int t)
	{
		GameManager gameManager = GameManager.I();
		gameManager.specialFeature_tenMinuteLoop = true;
		gameManager.specialFeature_tenMinuteLoopFrom = t;
		gameManager.ticksAsFloat = (float)t;
		gameManager.timeOfDayInTicks = t;
		if (LightingSystem.instance != null)
		{
			LightingSystem.instance.FadePlease(t);
		}
	}

	public override void SceneBeganLoad(SceneTag s)
	{
		if (s == SceneTag.newBadgetown_whitebox && this.GetES() == EventChain_NewIntroA.EventState.greet)
		{
			this.OverrideSceneTransitionForCutscene();
		}
	}

	private void OnStateChanged(EventChain_NewIntroA.EventState state)
	{
		// Every state except goToFarm blocks travel to the player farm.
		if (state != EventChain_NewIntroA.EventState.goToFarm)
		{
			AreaTriggerToScene3.BlockThisScene(SceneTag.playerFarm);
		}
		else
		{
			AreaTriggerToScene3.UnblockThisScene(SceneTag.playerFarm);
		}
		if (state == EventChain_NewIntroA.EventState.rugnoliaTrigger)
		{
			EventChain_NewIntroA.ForceToTime(900);
		}
		if (state == EventChain_NewIntroA.EventState.goToFarm)
		{
			EventChain_NewIntroA.ForceToTime(960);
		}
	}

	public override void BadgetownLoaded()
	{
		// This prefab is instantiated on every Badgetown load, whatever the state.
		UnityEngine.Object.Instantiate<GameObject>(EventLibrary.Get().newIntro.prefabs[0]);
		if (this.GetES() == EventChain_NewIntroA.EventState.greet)
		{
			this.BeginBoatCutscene();
		}
	}

	private void BeginBoatCutscene()
	{
		UnityEngine.Object.Instantiate<GameObject>(CutsceneLibrary.Get().boatCutscenePrefab).GetComponent<NewBoatCutscene>().BeginCutscene();
		NewBoatCutscene.instance.endAction += this.ArrivalCutscene;
	}

	private void ArrivalCutscene()
	{
		NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().arrivalCutscene);
		NewCutsceneSystem.instance.endAction_afterFade += this.TalkToThreeQuest;
		// The state changes now, but the quest only starts after the arrival cutscene fades out.
		this.SetES(EventChain_NewIntroA.EventState.talkToThree);
	}

	public override void AnySceneLoaded(SceneTag s)
	{
		// Following is reset on every load so NPCFollow re-adds the component in the new scene.
		// The stored time feeds the four-second delay in Update.
		this.tinstleIsFollowing = false;
		this.lastTimeSceneLoaded = Time.time;
	}

	private void TalkToThreeQuest()
	{
		// The ref ID is how Update finds this quest again through GetQuestByRefID.
		QuestManager.I().InitiateQuest(NPCName.tinstle, QuestLibrary.Get().intro_talkToThree, true).quest_refID = "intro_meet";
	}

	private TriggerList TL()
	{
		return EventLibrary.Get().newIntro_triggers;
	}

	private void Navigation()
	{
		if (this.GetES() != EventChain_NewIntroA.EventState.goToFarm)
		{
			NavigationMagic.End("NewIntroA");
		}
		else
		{
			base.NavIf("NewIntroA", SceneTag.newBadgetown_whitebox, SceneTag.playerFarm, string.Empty);
		}
	}

	private void Update()
	{
		if (GameManager.I().currentState != GameManager.GameState.normal)
		{
			return;
		}
		this.Navigation();
		// Before goToFarm, this trigger plays a thought line warning the player against leaving.
		if (this.GetES() != EventChain_NewIntroA.EventState.goToFarm && GameManager.I().WhatSceneAreWeIn() == SceneTag.newBadgetown_whitebox && base.Trigger("dontleave_badgetown", this.TL()))
		{
			DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
		}
		if (this.GetES() == EventChain_NewIntroA.EventState.talkToThree)
		{
			QuestStatus questByRefID = QuestManager.I().GetQuestByRefID(EventChain_NewIntroA.intro_meet);
			if (questByRefID != null && questByRefID.AllSubQuestsDone(false))
			{
				this.SetES(EventChain_NewIntroA.EventState.rugnoliaTrigger);
				// Restarts the delay so it counts from quest completion, not from the last scene
				// load.
				this.lastTimeSceneLoaded = Time.time;
			}
		}
		// Example: the quest finishes at time 100, and the cutscene fires on the first frame after
		// 104 spent in the whitebox scene.
		if (this.GetES() == EventChain_NewIntroA.EventState.rugnoliaTrigger && GameManager.I().WhatSceneAreWeIn() == SceneTag.newBadgetown_whitebox && Time.time > this.lastTimeSceneLoaded + 4f)
		{
			this.RugnoliaCutscene();
			// Setting goToFarm unblocks the farm and forces the clock to 960 through
			// OnStateChanged.
			this.SetES(EventChain_NewIntroA.EventState.goToFarm);
			this.BeginIntroB();
			QuestManager.I().CompleteQuest(QuestLibrary.Get().intro_talkToThree.questData);
			QuestManager.I().InitiateQuest(NPCName.tinstle, QuestLibrary.Get().intro_goToFarm, true);
		}
		if (this.GetES() == EventChain_NewIntroA.EventState.goToFarm && GameManager.I().WhatSceneAreWeIn() == SceneTag.newBadgetown_whitebox)
		{
			this.NPCFollow(true);
		}
	}

	private void RugnoliaCutscene()
	{
		NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().grumboireCutscene);
		SystemToggle systemToggle = SystemToggle.Get();
		systemToggle.grumboire = true;
	}

	private void NPCFollow(bool follow)
	{
		// The flag makes repeat calls cheap. If tinstle is absent, the flag stays unchanged so the
		// next frame retries.
		if (follow == this.tinstleIsFollowing)
		{
			return;
		}
		NPCController nPCController = NPCController.Get(NPCName.tinstle);
		if (nPCController == null)
		{
			return;
		}
		if (follow)
		{
			nPCController.gameObject.AddComponent<NPCFollowTest>().Init(Player.instance.transform);
		}
		else
		{
			NPCFollowTest component = nPCController.GetComponent<NPCFollowTest>();
			if (component)
			{
				UnityEngine.Object.Destroy(component);
			}
		}
		this.tinstleIsFollowing = follow;
	}

	private void RugnoliaRunToMe()
	{
		Vector3 position = this.PositionForRugnolia();
		WorldManager.I().InstanceNPC(NPCName.rugnolia, position, Quaternion.identity, true, false);
		DialogueHandler.I().JustSpeak(NPCName.rugnolia, EventLibrary.Get().rugnolia_grumboire, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.npcWalk);
	}

	/// <summary>
	/// Keeps sampling until FindPositionOffScreen succeeds.
	/// </summary>
	private Vector3 PositionForRugnolia()
	{
		bool flag = false;
		Vector3 result = Vector3.one;
		while (!flag)
		{
			if (this.FindPositionOffScreen(out result))
			{
				flag = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Picks a random point within 25 units of the player. It rejects the point if it, or the spot
	/// 1.5 units above it, is on screen. It then projects the point down onto a path.
	/// </summary>
	private bool FindPositionOffScreen(out Vector3 position)
	{
		position = Vector3.one;
		Vector3 randomPositionInsideRadius = HelperMonkey.GetRandomPositionInsideRadius(Player.instance.transform.position, 25f);
		if (HelperMonkey.PositionIsOnScreen(randomPositionInsideRadius))
		{
			return false;
		}
		if (HelperMonkey.PositionIsOnScreen(randomPositionInsideRadius + Vector3.up * 1.5f))
		{
			return false;
		}
		Vector3 vector;
		if (!HelperMonkey.I().FindDownwardPositionOnPath(randomPositionInsideRadius + Vector3.up, 1000, out vector, 0.25f))
		{
			return false;
		}
		NavMeshPath path = new NavMeshPath();
		// Area mask -1 allows all NavMesh areas. Unity returns true here even for a partial path.
		// Position is set even when this fails, but the false result makes the caller retry.
		bool result = NavMesh.CalculatePath(vector, Player.instance.transform.position, -1, path);
		position = vector;
		return result;
	}

	public void CompleteChain()
	{
		EventChainHelper.EndEC(EventChainType.newIntroA, this);
	}

	private void BeginIntroB()
	{
		EventChainHelper.BeginEC(EventChainType.newIntroB);
	}

	public static EventChain_NewIntroA instance;

	public const string intro_meet = "intro_meet";

	private float lastTimeSceneLoaded;

	private bool tinstleIsFollowing;

	public enum EventState
	{
		greet,
		talkToThree,
		rugnoliaTrigger,
		goToFarm
	}
}
