/*
 * Holds one NPC's per-save state as a ScriptableObject: friendship points, stickers, whether they
 * have been met, dialogue progress, schedule position and any journey in progress. WorldManager
 * keeps these objects in an array indexed by NPCName, and Get sets up an entry before returning
 * it. Each tick, Tick advances the active schedule (the override or the default, chosen by Sched)
 * and the current journey. When the player talks, GetTalkyOrder picks dialogue groups by a fixed
 * precedence, and GetDialogueStatus tracks the position reached within each group. FriendshipEarn
 * and GiveHanker feed a per-sticker points threshold, and Save passes the object to its save
 * writer.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCStatus : ScriptableObject ,SaveableClass
{
	public NPCName npc;

	/// <summary>
	/// Holds only the points toward the next sticker, because FriendshipEarn subtracts
	/// pointsPerSticker when the total reaches it.
	/// </summary>
	public int friendshipPoints = 0;
	public bool met = false;
	public NPCController npcInScene; //may be null!

	public NPCController duplicateNpcInScene; //walks into and through scene, in teatime scene

	public DialogueGroup shoppingDG; //when you call this npc to shop

	public DialogueGroup overridenPrimaryDialogue; //bad nasty quest overrides

	public bool canDanceBarn = false;

	/// <summary>
	/// BeginDailyoDay clears this and only does its day setup while it is set, so BeginDailyos sets
	/// it just before calling BeginDailyoDay to have the first day set up.
	/// </summary>
	public bool dailyoDoneToday;

	/// <summary>
	/// Time the talk statistics were last logged; LogStats_SpokenTo logs at most once per 180 ticks
	/// against it, while lastTimeSpokenTo below changes on every talk and feeds TalkedToRecently.
	/// </summary>
	public OobletsTime lastTimeSpokenTo_logged;
	public OobletsTime lastTimeSpokenTo;

	/// <summary>
	/// UUIDs of story entries already handed out; GetTodaysDialogue appends to it, and the dialogue
	/// collection reads it to choose today's dailyo.
	/// </summary>
	public List<string> storyProgress;//this npc's noderef

	/// <summary>
	/// One status per dialogue group, looked up by group and created on first use in
	/// GetDialogueStatus.
	/// </summary>
	public DialogueHandler.DialogueStatus[] dialogueStatuses;

	public SceneInfo.StandPoint standPoint;
	public SceneTag currentScene; //when dialogue begins, who is in focus and what scene is in focus?

	public DialogueRunningMode dialogueRunningMode;

	public NPCSchedule.ScheduleBlocking currentScheduleBlock;
	public NPCSchedule currentSchedule;

	/// <summary>
	/// Earned sticker ids; the array length selects the hanker set in RandomHanker and the liked
	/// sticker in NextSticker.
	/// </summary>
	public int[] stickers;
	public bool disableFollowBabies;


	#region give hanker to npc
	public CollectableItem hanker;
	public bool hankerRecieved;

	public NPCJourney currentJourney;

	
	public enum DialogueRunningMode { none, dailyo, fallback}
	#endregion

	/// <summary>
	/// Uses the number of earned stickers as the index into the library's hanker sets, so more
	/// stickers select later sets. When OutOfRange flags that index, the last set is used instead.
	/// Random.Range with ints excludes its upper bound, so the item index stays within the set.
	/// </summary>
	public CollectableItem RandomHanker()
	{
		var count = stickers.Length;
		if (HelperMonkey.OutOfRange(count, NPCLibrary.Get().hankers.Length))
			count = NPCLibrary.Get().hankers.Length - 1;

		var set = NPCLibrary.Get().hankers[count];
		return set.items[Random.Range(0, set.items.Length)].itm;
	}

    #region base np stuff
    /// <summary>
    /// Runs SetupNPCStatus for this name before reading the array slot at the enum's integer value,
    /// so the caller receives the entry after that setup.
    /// </summary>
    public static NPCStatus Get(NPCName who)
	{
		WorldManager.I().SetupNPCStatus(who);
		return WorldManager.I().npcStatuses[(int)who];
	}

	/// <summary>
	/// Only the first meeting logs the npcMet statistic; later calls return at once.
	/// </summary>
	public void Meet()
	{
		if (met) return;
		met = true;

		Stats.Statistics.I().LogAction(Stats.ActionType.npcMet, 1);
	}
	
	/// <summary>
	/// Recomputes the schedule block, scene and stand point for the current time of day and drops
	/// any journey, so the NPC snaps to wherever its schedule places it now.
	/// </summary>
	public void ForceRefresh()
	{
		if (Sched() == null) return; //doesnt schedule me
		currentJourney = null;

		currentScheduleBlock = Sched().GetCurrentBlock(GameManager.I().timeOfDayInTicks, -111 /*special case loading scene 111*/);
		currentScene = currentScheduleBlock.scene;
		standPoint = currentScheduleBlock.GetStandPoint();

		if (npc == NPCName.sprin)
			Debug.Log("sprin is in " + currentScene.ToString());
	}
	#endregion


	#region Dialogue Running Modes


	/// <summary>
	/// In fallback mode GetTalkyOrder returns the fallback dialogue instead of dailyos.
	/// </summary>
	public void PauseDailyos()
	{
		dialogueRunningMode = DialogueRunningMode.fallback;
	}

	/// <summary>
	/// By default the override is cleared first, and that still happens when the resume is then
	/// refused because the NPC's default running mode is not dailyo.
	/// </summary>
	public void ResumeDailyos(bool andClearOverride = true)
	{
		if (andClearOverride) overridenPrimaryDialogue = null;

		if(StaticNPCData.Get(npc).defaultRunningMode != DialogueRunningMode.dailyo)
		{
			Debug.LogError("this npc doesn't support dailyo dialogue so cannot be resumed");
			return;
		}

		dialogueRunningMode = DialogueRunningMode.dailyo;
	}

	/// <summary>
	/// Accepts the held hotbar item only when its template is this NPC's hanker and none has been
	/// received yet. In that case it consumes one item, shows the new item on the NPC and grants
	/// the gift points (30). Otherwise it returns false and leaves the item untouched.
	/// </summary>
	public bool GiveHanker(PlayerInteraction i)
	{
		var thing = i.hotbarItem.template;
		if(thing == hanker && hankerRecieved == false)
		{
			hankerRecieved = true;
			i.hotbarItem.ConsumeOne();
			HelperMonkey.I().NewItemGet_NPC(thing, npcInScene);
			FriendshipEarn(NumberLibrary.friendshipEarn_gift);

			return true;
		}

		return false;
	}
	#endregion



	#region Interacted With on talky time
	public DialogueHandler.DialogueStatus GetDialogueStatus(DialogueGroup dialogueGroup)
	{
		if (dialogueGroup == null) Debug.Log("why is this null??");
		if(dialogueGroup.nodes == null) Debug.Log("nodes are null for " + dialogueGroup.name);

		// Turns a missing array into an empty one, so the search and the append below work on a
		// fresh save.
		if (dialogueStatuses == null || dialogueStatuses.Length == 0) dialogueStatuses = new DialogueHandler.DialogueStatus[] { };

		// Linear search by group; a status found here keeps the node the player had reached.
		for (int i = 0; i < dialogueStatuses.Length; i++)
		{
			if (dialogueStatuses[i] != null && dialogueStatuses[i].dg == dialogueGroup) return dialogueStatuses[i];
		}

		//no status! Make it
		var addNew = new DialogueHandler.DialogueStatus();
		
		if (dialogueGroup.referenceUUID == "82e74cd416b927d4ab3148180da0a4c8")

			Debug.Log("<color=blue>hereeeeeeeeeeeeeeeeeeeeeeeeeeee</color>");
		addNew.dg = dialogueGroup;
		// A new status starts at the group's first node and is stored, so later talks resume from
		// wherever it moves to.
		addNew.node = dialogueGroup.nodes[0].id;
		dialogueStatuses = HelperMonkey.NewPushToArray(dialogueStatuses, addNew);

		
		return addNew;
	}
	#endregion

	/// <summary>
	/// Does nothing while the friendship system is toggled off. At most one sticker is taken per
	/// call. For example, 70 points plus a 30-point gift makes 100, which reaches 80 and leaves 20;
	/// the sticker line is then queued as lateTalky with the NPC's sticker message substituted.
	/// </summary>
	public void FriendshipEarn(int earn)
	{
		if (!SystemToggle.Friendship()) return;

        Stats.Statistics.I().LogAction(Stats.ActionType.friendshipPointsEarned,earn);
        Stats.Statistics.I().LogAction_SpecificDetails(Stats.ActionType.friendshipPointsEarned_specific, (int)npc, earn);

		var before = friendshipPoints;
		friendshipPoints += earn;


		bool stickerMet = false;

		if (friendshipPoints >= NumberLibrary.pointsPerSticker)
		{
			friendshipPoints -= NumberLibrary.pointsPerSticker;
			stickerMet = true;
		}

		if (stickerMet)
		{
			DialogueHandler.I().AddStringReplacer("[stickertalk]", StaticNPCData.Get(npc).stickerMessage);
			DialogueHelper.lateTalky = NPCLibrary.Get().hereSticker;

            Stats.Statistics.I().LogAction(Stats.ActionType.friendStickerGot, 1);
		}

		AudioManager.I().PlaySequence(AudioLibrary.Get().friendshipPoints);
		// The HUD receives the old total, the raw new total, and either the leftover after a
		// sticker or 0 when no sticker was earned.
		UIManager.I().GetPanel<UI_FriendshipHUD>().Init(before, before + earn, stickerMet ? friendshipPoints : 0, npc);
	}

	#region Interact with more physically 
	/* called when this character leaves the scene they currently is*/
	public void DestroyNPCInScene()
	{
		// The reference is cleared even when no controller exists, so later checks always see
		// null.
		if (npcInScene != null)
		{
			Debug.Log("destroying " + npc.ToString());
			npcInScene.DestroySelfAndOoblets();

		}

		npcInScene = null;
	}
	#endregion

	#region Daily Things
	/// <summary>
	/// True only in dailyo mode while today's dailyo has not been handed out.
	/// </summary>
	public bool NPCHasDaily()
	{
		if (dialogueRunningMode != DialogueRunningMode.dailyo) return false;
		if(dailyoDoneToday) return false;

		return true;
	}





	public void LogStats_SpokenTo()
	{
        // A missing or zero time is set to 10000 ticks ago (nearly seven days), so the first talk
        // never counts as recent.
        if (lastTimeSpokenTo_logged == null || lastTimeSpokenTo_logged.AsTicks() == 0)
			lastTimeSpokenTo_logged = OobletsTime.OffsetFromNow(-10000);

        if (lastTimeSpokenTo == null || lastTimeSpokenTo.AsTicks() == 0)
            lastTimeSpokenTo = OobletsTime.OffsetFromNow(-10000);


        var compare = OobletsTime.OffsetFromNow(-180);

        // 180 ticks is three in-game hours (60 ticks per hour), so repeated chats within that
        // window are counted in the statistics once.
        if (lastTimeSpokenTo_logged.IsBefore(compare))
        {

            if (StaticNPCData.Get(npc).livesInBadgetownByDefault)
            {
                Stats.Statistics.I().LogAction(Stats.ActionType.talkedToBadgetownResident, 1);
            }


            Stats.Statistics.I().LogAction_SpecificDetails(Stats.ActionType.talkedToNPC_specific, (int)npc, 1);
			lastTimeSpokenTo_logged = OobletsTime.Now();
        }

        lastTimeSpokenTo = OobletsTime.Now();

		
    }
	

	/// <summary>
	/// polt always answers with its work dialogue. Other NPCs take the first talky any town project
	/// offers, and null means there is no special case.
	/// </summary>
	private DialogueGroup[] SpecialTalkyOrder()
	{
		//WHEN HAVING UNIQUE PERFORMS
		if(npc == NPCName.polt)
		{
			return new DialogueGroup[] { StaticNPCData.Get(npc).workDialogue};
		}

		//TOWN PROJECTS TAKES PRECEDENT
		var townProj = GetTownProjectTalky();
		if (townProj != null)
			return new DialogueGroup[] { townProj };

		return null;
	}

	

	
	DialogueGroup GetTownProjectTalky()
	{
		for (int i = 0; i < WorldManager.I().townProjects.Length; i++)
		{
			var dg = WorldManager.I().townProjects[i].EV().GetTalky(npc);

			if (dg != null)
				return dg;
		}

		return null;
	}

	/// <summary>
	/// Scans backwards so the last-added quest for this NPC wins. Returns null when the quest list
	/// is missing or no quest matches.
	/// </summary>
	public QuestStatus MostRecentQuest()
	{
		var quests = QuestManager.I().quests;
		if (quests == null)
			return null;

		
		for (int i = QuestManager.I().quests.Count - 1; i >= 0; i--)
		{
			if (quests[i].npc == npc) return quests[i];
		}

		return null;
	}

	/// <summary>
	/// The precedence is: world event, overridden primary dialogue, the special order, the latest
	/// quest's own dialogue (after quest string replacements are set), a dance-barn line when the
	/// scene NPC feels like battling, fallback mode, then dailyo. Every branch except the last
	/// returns one group, and the last adds the library's fallback dialogue when nothing else was
	/// chosen.
	/// </summary>
	public DialogueGroup[] GetTalkyOrder()
	{
		var preferenceInOrderOfPrecedence = new List<DialogueGroup>();
		
		var worldEvent = WorldEventChain.OverrideDialogue(npc);
		if(worldEvent != null)
		{
			return new DialogueGroup[] { worldEvent };
		}
		
		//WHEN HAVING UNIQUE PERFORMS OR SLAM
		if(overridenPrimaryDialogue != null)
		{
			return new DialogueGroup[] { overridenPrimaryDialogue };
		}

		var special = SpecialTalkyOrder();
		if (special != null)
			return special;
		


		//IF A PERSON IS ON A QUEST, USE THE GENERAL QUEST DIALOGUE INSTEAD OF THE STANDARD THING
		if(MostRecentQuest() != null)
		{
			if(MostRecentQuest().questData.dialogue_ifApplicable != null)
            {
				DialogueHandler.I().QuestStringReplacer(MostRecentQuest());
                return new DialogueGroup[] { MostRecentQuest().questData.dialogue_ifApplicable };
            }
		}

		if(npcInScene != null && npcInScene.feelLikeBattle)
		{
			// The enum value modulo the dialogue count gives each NPC a stable line; for example,
			// NPC 7 with 3 dialogues uses index 1.
			var index = (int)npc % NPCLibrary.Get().dancebarnDialogues.Length;
			return new DialogueGroup[] { NPCLibrary.Get().dancebarnDialogues[index] };
		}


		

		if (dialogueRunningMode == DialogueRunningMode.fallback)
		{
			return new DialogueGroup[] { GetFallbackDialogue() };
		}

		if (dialogueRunningMode == DialogueRunningMode.dailyo)
        {
			DailyoTalkyOrder(preferenceInOrderOfPrecedence);
		}

		if (preferenceInOrderOfPrecedence.Count == 0)
			preferenceInOrderOfPrecedence.Add(NPCLibrary.Get().fallbackDialogue);

		return preferenceInOrderOfPrecedence.ToArray();
	}

	void DailyoTalkyOrder(List<DialogueGroup> list)
	{
		// An undelivered dailyo is reported to WorldManager and today's dialogue is added. Once it
		// is done, only the friendship HUD is told about this talk.
		if (!dailyoDoneToday)
		{
			WorldManager.I().DailyoDone(this);
			list.Add(GetTodaysDialogue());
		}
		else
		{
			UI_FriendshipHUD.TalkingToDailyNPC(npc, friendshipPoints);
		}

		// The list is empty only when today's dailyo was already done, so the NPC repeats its own
		// fallback dialogue.
		if (list.Count == 0)
			list.Add(GetFallbackDialogue());
	}

	/// <summary>
	/// Cycles through the liked stickers by earned count; for example, 4 earned and 3 liked gives
	/// index 1.
	/// </summary>
	public int NextSticker()
	{
		var indexBonus = stickers.Length % StaticNPCData.Get(npc).stickersILike.Length;

		return StaticNPCData.Get(npc).stickersILike[indexBonus];
	}

	public void EarnSticker(int sticker)
	{
		if (stickers == null) stickers = new int[] { };
		stickers = HelperMonkey.NewPushToArray(stickers, sticker);
	}

	#region private independant functions

	/// <summary>
	/// Returns null when the NPC has no dialogue collection.
	/// </summary>
	DialogueGroup GetFallbackDialogue()
	{

		if (StaticNPCData.Get(npc).dialogueCollection != null)
			return StaticNPCData.Get(npc).dialogueCollection.GetFallbackDialogue();

        return null;
	}
	#endregion



	#endregion

	#region Schedule Stuff
	/// <summary>
	/// Sched prefers this schedule; passing null returns the NPC to its default one.
	/// </summary>
	public void SetOverrideScheduleTo(NPCSchedule to)
	{
		currentSchedule = to;
	}

	#endregion

	#region story

	/// <summary>
	/// Starting dailyos wipes story progress; the fallback option only switches mode and keeps
	/// progress.
	/// </summary>
	public void BeginDailyos(bool overrideToFallback = false)
	{
		if(overrideToFallback)
		{
			dialogueRunningMode = DialogueRunningMode.fallback;
		}
		else
		{
			dialogueRunningMode = DialogueRunningMode.dailyo;
			storyProgress = new List<string>();

			dailyoDoneToday = true;
			BeginDailyoDay();
		}

	}

	public StaticNPCData.NPCStory GetTodaysDailyo()
	{
		return StaticNPCData.Get(npc).dialogueCollection.GetTodaysDailyo(storyProgress);
	}

	public DialogueGroup GetTodaysDialogue()
	{
		// Once some story has been given, half of the talks try a reaction instead: its text is
		// injected through [autoReplace] into the shared auto-replace dialogue, and no progress is
		// recorded.
		if(HelperMonkey.PercentBasedChance(50) && storyProgress != null && storyProgress.Count > 0)
        {
			var type = DialogueCollection.Get(npc).GetReactionalDailyo();
			if(type != DialogueCollection.ReactionType.none)
            {
				DialogueHandler.I().AddStringReplacer("[autoReplace]", DialogueCollection.Get(npc).GetReaction(type).dialogue);
				return NPCLibrary.Get().autoReplaceDialogue;
            }
        }
		


		var todaysDaily = GetTodaysDailyo();


        // Quest entries return the quest's dialogue without recording progress, so the same entry
        // stays today's dailyo.
        if (todaysDaily.nodeType == StaticNPCData.NPCStory.type.quest)
        {
            return todaysDaily.quest.questData.dialogue_ifApplicable;
        }

        
		var dg =  todaysDaily.dg;

		if (storyProgress == null) storyProgress = new List<string>();
		    // Recording the UUID lets the collection move past this entry on later days.
		    storyProgress.Add(todaysDaily.UUID());

		return dg;
	}

	

	/// <summary>
	/// x is in hours (x × 60 ticks). Never having talked counts as not recent; for example, x = 2
	/// is true if the last talk was within the past 120 ticks.
	/// </summary>
	internal bool TalkedToRecently(int x)
	{
		if (lastTimeSpokenTo == null || lastTimeSpokenTo.AsTicks() == 0)
			return false;

		var comparison = OobletsTime.OffsetFromNow(-x * 60);

		
		if(lastTimeSpokenTo.IsBefore(comparison))
			return false;
		

		return true;
	}


	public bool HasInitQuest()
	{

		return false;
	}

	/// <summary>
	/// Runs only for dailyo NPCs and only while dailyoDoneToday is set. Clearing the flag makes a
	/// second call a no-op until it is set again. A quest-type entry starts its quest here, before
	/// the player talks.
	/// </summary>
	public void BeginDailyoDay()
	{
		if (!StaticNPCData.Get(npc).IsDailyoNPC())
			return;
		
		if (!dailyoDoneToday)
			return;

		dailyoDoneToday = false;
		

		var todaysDaily = GetTodaysDailyo();

		//init any quests
		if(todaysDaily.nodeType == StaticNPCData.NPCStory.type.quest)
		{
			QuestManager.I().InitiateQuest(npc, todaysDaily.quest, false);
		}
           
	}

	public void NextStory()
	{

	}


	#endregion

	#region Journeys And Schedules

	/// <summary>
	/// Without a cached block, this computes one for the current time but does not store it.
	/// </summary>
	public NPCSchedule.ScheduleBlocking GetCurrentScheduleBlock()
	{
		if (currentScheduleBlock == null)
			return Sched().GetCurrentBlock(GameManager.I().timeOfDayInTicks, -111);

		return currentScheduleBlock;
	}

	public string GetCurrentStandHook()
	{
		return Sched().GetCurrentBlock(GameManager.I().timeOfDayInTicks, -111).standHook;
	}




	/// <summary>
	/// A journey in progress spawns the NPC at that journey's segment start for the loaded scene;
	/// otherwise the NPC spawns at the stand hook that the current schedule block names.
	/// </summary>
	public Transform FetchSpawnHook(SceneTag scene)
	{
		if(currentJourney != null && !currentJourney.journeyCompleted)
		{
			return currentJourney.GetSegmentStartPoint_SceneLoaded(scene);
		}

		var standHook = GetCurrentStandHook();
		return SceneDataLibrary.Get().GetSceneInfo(scene).GetStandHook(standHook);
	}

	public bool IsJourneying()
	{
		if (currentJourney != null && !currentJourney.journeyCompleted)
			return true;

		return false;
	}
    public NPCSchedule Sched()
    {
		// An override schedule takes priority over the default one in StaticNPCData; NPCName.nobody
		// has no default.
		if (currentSchedule != null)
		{	
			return currentSchedule;
		}

		if (npc == NPCName.nobody) return null;

		return StaticNPCData.Get(npc).GetDefaultSchedule(); 
    }

	/// <summary>
	/// A completed journey is dropped in the same tick, so IsJourneying and WhatShouldNPCBeDoing
	/// stop reporting it.
	/// </summary>
	public void Tick()
	{
		if(Sched() != null)
			Sched().TickSchedule(GameManager.I().timeOfDayInTicks, npc, this);

        if (currentJourney != null)
		{
			currentJourney.Tick(npcInScene);


			if (currentJourney.journeyCompleted)
			{
				currentJourney = null;
			}
		}


	}

	public NPCController.BehaviourType WhatShouldNPCBeDoing()
	{
		//will show npc in battle
		if (BattleHandler.currentlyInBattle && BattleHandler.npcInBattle != null && BattleHandler.npcInBattle.whom == npc) return NPCController.BehaviourType.inBattle;

		//will show npc in journey
		if (currentJourney != null && !currentJourney.journeyCompleted) return NPCController.BehaviourType.journey;

		//will only show a standing npc when basically passing thtough this scene
		if (npcInScene == null) return NPCController.BehaviourType.standing;


		//check standpoints
		InteractionHook interactionPoint = null;
		// Only a stand point resolving to a wander-type hook makes the NPC wander; every other
		// case below is standing.
		if(standPoint != null) interactionPoint = InteractionHook.Find(standPoint);
		
		if(interactionPoint != null)
		{
			if (interactionPoint.standType == InteractionHook.StandType.wander) return NPCController.BehaviourType.wander;
		}


		return NPCController.BehaviourType.standing;
	}

    #endregion

    #region prefabs and scene
    public NPCStatus Clone()
	{
		// Object.Instantiate returns a separate copy of this asset, so changes to the clone leave
		// the source alone.
		return Object.Instantiate(this);
	}

	public Transform FindShooPoint() {
		return new GameObject().transform;
	}

	public bool BeginJourney(SceneTag to, SceneTag from, string sceneHookFrom, string sceneHookTo)
	{
		// If no route runs from → to, the route to → from is used and reversed. The library
		// journey is cloned before reversing and tagging, so the shared asset is not altered.
		if (to == SceneTag.notApplicable || from == SceneTag.notApplicable) return false;

        var journey = SceneDataLibrary.Get().FindJourney(from, to);
		bool reverse = false;
        if (journey == null)
        {
            journey = SceneDataLibrary.Get().FindJourney(to, from);
			reverse = true;
        }

		if (journey == null)
		{
			Debug.LogWarning("no journey found to " + to.ToString() + " from " + from.ToString() + "(" + npc.ToString() + ")");
			return false;
		}
        

		currentJourney = journey.Clone();
		if (reverse)
			currentJourney.Reverse();
		
		currentJourney.sceneHookFrom = sceneHookFrom;
		currentJourney.sceneHookTo = sceneHookTo;
		currentJourney.whoIsJourneying = npc;

        if (npcInScene != null) 
        {
			// A controller already in the scene is switched at once, which picks journey behaviour
			// now that a journey is set.
			npcInScene.SwitchState(WhatShouldNPCBeDoing());
        }

        
        return true;
        
	}
	#endregion
    #region debug

    public void DebugGUI()
    {
        // The hue is the enum index divided by the number of names, so each NPC label gets its own
        // colour.
        var hex = RainbowText.ColorToHex(Color.HSVToRGB((int)npc * 1f / (System.Enum.GetNames(typeof(NPCName)).Length * 1f), 1, .55f));
        var colorFormat = "<color=hex>text</color>".Replace("hex", hex);


        GUILayout.BeginVertical();
        GUILayout.Box(colorFormat.Replace("text", npc.ToString()));
        GUILayout.Box(colorFormat.Replace("text", currentScene.ToString()));
		GUILayout.EndVertical();

    }
	#endregion
	public int savedIndex { get; set; }

	public bool isSaved { get; set; }

	public void Save()
	{
		new OobSave.NPCStatus_Save().Save(this);
	}
}
