/*
 * Keeps the game world's persistent state in one manager that outlives scene loads: NPC statuses,
 * town project states, region logs, clubhouse quests, event chains, figurine groups and research
 * records, along with the logic that advances them. Scene loading drives much of it:
 * SceneBeganLoad creates region logs, notifies event chains and town projects and records the
 * visit, then SceneWasLoaded ticks the game once, refreshes per-scene systems, spawns NPCs at
 * their hooks and finally renders town project unlocks. Tick runs herd updates plus daily and
 * hourly jobs keyed to the time-of-day tick count, while Update advances event chain quests and
 * reconstitooter timers every frame. Many arrays are indexed by an enum value and are grown with
 * HelperMonkey.ResizeArray to that enum's member count before use. The manager and both nested
 * types save by handing themselves to a matching OobSave saver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TownProjects;
using UnityEngine;

/// <summary>
/// Reached through the static I() accessor. Most other code here goes through I() rather than
/// holding its own reference.
/// </summary>
public class WorldManager : MonoBehaviour, SaveableClass
{
	/// <summary>
	/// One researched species and rarity pair. The full set lives in
	/// WorldManager.rugnoliasResearch.
	/// </summary>
	[Serializable]
	public class ResearchOoblet : SaveableClass
	{
		public OobletSpecies species;

		public OobletSpeciesData.SpeciesVariation.Rarity rarity;

		public int savedIndex { get; set; }

		public bool isSaved { get; set; }

		public static bool OobletHasBeenResearched(OobletStats stats)
		{
			return OobletHasBeenResearched(stats.oobletType.species, stats.rarity);
		}

		/// <summary>
		/// Linear scan of the research list, true on the first entry matching both species and
		/// rarity. A null list is replaced by an empty one first, so the answer is then false
		/// instead of an exception, and the list stays non-null afterwards. Duplicate entries do no
		/// harm.
		/// </summary>
		public static bool OobletHasBeenResearched(OobletSpecies species, OobletSpeciesData.SpeciesVariation.Rarity rarity)
		{
			if (WorldManager.I().rugnoliasResearch == null)
			{
				WorldManager.I().rugnoliasResearch = new List<ResearchOoblet>();
			}
			for (int i = 0; i < WorldManager.I().rugnoliasResearch.Count; i++)
			{
				if (WorldManager.I().rugnoliasResearch[i].species == species && WorldManager.I().rugnoliasResearch[i].rarity == rarity)
				{
					return true;
				}
			}
			return false;
		}

		public static bool PlayerHasANonResearchedOoblet()
		{
			return GetNonResearchedOoblet() != null;
		}

		/// <summary>
		/// Walks the follow babies in the order OobletManager returns them and yields the first
		/// whose species and rarity pair has no research entry. Returns null when every one is
		/// researched or there are none. PlayerHasANonResearchedOoblet is just a null test on this
		/// result.
		/// </summary>
		public static OobletStats GetNonResearchedOoblet()
		{
			List<OobletStats> currentFollowBabies_Stats = OobletManager.I().GetCurrentFollowBabies_Stats();
			for (int i = 0; i < currentFollowBabies_Stats.Count; i++)
			{
				if (!OobletHasBeenResearched(currentFollowBabies_Stats[i]))
				{
					return currentFollowBabies_Stats[i];
				}
			}
			return null;
		}

		public void Save()
		{
			new OobSave.WorldManagerResearchOoblet_Save().Save(this);
		}
	}

	/// <summary>
	/// Display state for one figurine group. inSlots is indexed by hook position and name is the
	/// key used to look the group up in FigurineLibrary.
	/// </summary>
	public class FigurineGroupStatus : SaveableClass
	{
		public CollectableItem[] inSlots;

		public bool rewardGiven;

		public string name;

		public int savedIndex { get; set; }

		public bool isSaved { get; set; }

		/// <summary>
		/// Lazily creates the status for a group. The manager's array is first sized to the
		/// library's group count so the library index is always in range. For example, with 3
		/// library groups and a null array, the array becomes 3 nulls and only the requested index
		/// gets a new status with its name set. Later calls return that same instance.
		/// </summary>
		public static FigurineGroupStatus Get(string figurineGroup)
		{
			WorldManager.I().figurineGroups = HelperMonkey.ResizeArray(WorldManager.I().figurineGroups, FigurineLibrary.Get().groups.Length);
			int groupIndex = FigurineLibrary.Get().GetGroupIndex(figurineGroup);
			if (WorldManager.I().figurineGroups[groupIndex] == null)
			{
				WorldManager.I().figurineGroups[groupIndex] = new FigurineGroupStatus();
				WorldManager.I().figurineGroups[groupIndex].name = figurineGroup;
			}
			return WorldManager.I().figurineGroups[groupIndex];
		}

		/// <summary>
		/// inSlots is resized to the group's species count before the write, so an array saved
		/// while the group was shorter can still be indexed. slot must fall within that count.
		/// Completion is checked after every add, and SendReward's rewardGiven flag keeps the
		/// reward to a single delivery.
		/// </summary>
		public void FigurineAdded(FigurineItem itm, int slot)
		{
			AudioManager.I().PlaySequence(AudioLibrary.Get().placeItem);
			FigurineLibrary.FigurineGroupList group = FigurineLibrary.Get().GetGroup(name);
			if (group == null)
			{
				Debug.LogError("uh oh");
				return;
			}
			inSlots = HelperMonkey.ResizeArray(inSlots, group.species.Length);
			inSlots[slot] = itm;
			if (GroupCompleted())
			{
				SendReward();
			}
		}

		/// <summary>
		/// Hands the hooked item back to the player. When the inventory can't accept it, an error
		/// tip is shown and the slot keeps its item. The slot is only cleared after the item has
		/// been given.
		/// </summary>
		public void RemoveFigurine(int selectedHook)
		{
			AudioManager.I().PlaySequence(AudioLibrary.Get().placeItem);
			FigurineLibrary.FigurineGroupList group = FigurineLibrary.Get().GetGroup(name);
			if (group == null)
			{
				Debug.LogError("uh oh");
				return;
			}
			inSlots = HelperMonkey.ResizeArray(inSlots, group.species.Length);
			if (!InventoryManager.PlayerInv().CanAcceptItem(inSlots[selectedHook]))
			{
				UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!");
				return;
			}
			InventoryManager.PlayerInventoryGetItem(inSlots[selectedHook]);
			inSlots[selectedHook] = null;
		}

		/// <summary>
		/// True only when FigurineMatchesHook accepts every hook. The slot item is cast with 'as',
		/// so an empty slot or a non-figurine item reaches the check as null.
		/// </summary>
		private bool GroupCompleted()
		{
			FigurineLibrary.FigurineGroupList group = FigurineLibrary.Get().GetGroup(name);
			inSlots = HelperMonkey.ResizeArray(inSlots, group.species.Length);
			for (int i = 0; i < inSlots.Length; i++)
			{
				if (!group.FigurineMatchesHook(inSlots[i] as FigurineItem, i))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs at most once per group because of rewardGiven. Random.Range with int arguments
		/// excludes the maximum, so with 4 rewards the index is 0 to 3. The mail then holds the
		/// Clone() result instead of the library's own entry.
		/// </summary>
		private void SendReward()
		{
			if (!rewardGiven)
			{
				AudioManager.I().PlaySequence(AudioLibrary.Get().sproing);
				UI_QueuedAlert.NewAlert_B("Figurine set complete! Expect a thank you from Tinstle soon!").AddSound(AudioLibrary.Get().genericAlert);
				SentMail sentMail = FigurineLibrary.Get().GetMail().Send(NPCName.tinstle);
				sentMail.hasCustomGift = true;
				sentMail.customGift = FigurineLibrary.Get().rewards[UnityEngine.Random.Range(0, FigurineLibrary.Get().rewards.Length)];
				sentMail.customGift = sentMail.customGift.Clone();
				rewardGiven = true;
			}
		}

		public void Save()
		{
			new OobSave.WorldManagerFigurineGroupStatus_Save().Save(this);
		}
	}

	/// <summary>
	/// Cached by I(). Unity's overloaded null test treats a destroyed object as missing.
	/// </summary>
	private static WorldManager instance;

	public int lastBattleTrack = -1;

	/// <summary>
	/// Indexed by the Clubhouse enum value. A null entry means that clubhouse has no active quest.
	/// </summary>
	public QuestStatus[] currentClubhouseQuests;

	/// <summary>
	/// Per-clubhouse counter, also indexed by Clubhouse, advanced each time EndClubhouseQuest
	/// closes a quest.
	/// </summary>
	public int[] currentClubhouseQuestIndices;

	public List<WorldEventChain> currentEventChains;

	/// <summary>
	/// Sparse array indexed by NPCName value. Entries stay null for NPCs that have no status
	/// template.
	/// </summary>
	public NPCStatus[] npcStatuses;

	public List<RegionData.DiscoveryItem_Data> discoveryItems;

	public int wildlandsLevel;

	public int wildlandsPoints;

	/// <summary>
	/// Indexed by SceneTag value. Null entries mean the scene has no log.
	/// </summary>
	public RegionLog[] regionLogs;

	/// <summary>
	/// Indexed by SceneTag value and set by BeenInHere.
	/// </summary>
	public bool[] scenesWeveBeenIn;

	public List<QuestBoardQuest> questBoardQuests;

	public int questBoardTier;

	public int reconstitooterLvl;

	/// <summary>
	/// Indexed by OobletTier value and set by UnlockTier.
	/// </summary>
	public bool[] oobletTiers;

	public int questBoardPresetNum;

	public List<SceneTag> blockedScenes;

	/// <summary>
	/// Position i holds the state for the TownProjectTag with value i, because
	/// InitializeWorldUnlocksAndTownProjects builds it that way. Several loops cast the index back
	/// to a tag.
	/// </summary>
	public TownProjectState[] townProjects;

	/// <summary>
	/// Indexed by FigurineLibrary group index. FigurineGroupStatus.Get fills it.
	/// </summary>
	public FigurineGroupStatus[] figurineGroups;

	/// <summary>
	/// -1 means no bundle. Any other value indexes UnlockLibrary's townProjectBundles_v2.
	/// </summary>
	public int currentTownProjectBundle = -1;

	/// <summary>
	/// Set by TownProjectsRefresh, so BundleCompleted is reported only once while this stays true.
	/// </summary>
	public bool currentBundleComplete;

	public Tournament todaysTournament;

	public Tournament.PlayStyle[] tournamentPlayStyles;

	public CollectableItem[] tournamentPrizes;

	public DanceBarnPracticeMatch[] danceBarnPracticeMatches;

	public List<ResearchOoblet> rugnoliasResearch;

	public ReactionaryDialogueLog reactionaryDialogueLog;

	public List<RegionData.ReconstitooterData> reconstitooters;

	public const int wildlandsChallengeRefreshTime = 360;

	/// <summary>
	/// The NPCs picked by the last Hanker call.
	/// </summary>
	public List<NPCName> hankerNPCs;

	/// <summary>
	/// Debug page 1 cache, built and sorted on first use.
	/// </summary>
	private NPCName[] sortedNPCNames;

	/// <summary>
	/// Debug page 2 scene list, filled on first use.
	/// </summary>
	private SceneTag[] scenesIdLikeToDebug;

	public bool alertedToday_sleepSoon;

	public bool figurinesExplained;

	public int figurineMailSent;

	public int savedIndex { get; set; }

	public bool isSaved { get; set; }

	/// <summary>
	/// Lookup order is the cached field, then any WorldManager in the loaded scenes, then a new
	/// GameObject named WorldManager. AddComponent runs Awake at once, so a newly created one
	/// passes through SingletonBehaviour before it is returned.
	/// </summary>
	public static WorldManager I()
	{
		if (!instance)
		{
			instance = UnityEngine.Object.FindObjectOfType<WorldManager>();
		}
		if (!instance)
		{
			instance = new GameObject().AddComponent<WorldManager>();
			instance.gameObject.name = "WorldManager";
		}
		return instance;
	}

	/// <summary>
	/// Called from Awake. The object is kept across scene loads, and a second WorldManager that
	/// wakes while another exists sees a count above one and destroys its own GameObject.
	/// </summary>
	private void SingletonBehaviour()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		if (UnityEngine.Object.FindObjectsOfType<WorldManager>().Length != 1)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Applies unlock chains in a fixed order: level2Wildlands is made available when not active;
	/// each tower opens when the previous tower is done (badgetownOobnetTower, then mamooniaTower,
	/// then nullwhereTower); each wildlands level opens when the previous level is done (2, then 6,
	/// then 10). Called from GameLoaded.
	/// </summary>
	public void RefreshLinkedTownProjects()
	{
		TownProjectState.Get(TownProjectTag.level2Wildlands);
		TownProjectState.Get(TownProjectTag.level6Wildlands);
		TownProjectState.Get(TownProjectTag.level10Wildlands);
		if (!TownProjectState.Get(TownProjectTag.level2Wildlands).IsActive())
		{
			TownProjectState.Get(TownProjectTag.level2Wildlands).MakeAvailable();
		}
		if (TownProjectState.Get(TownProjectTag.badgetownOobnetTower).IsDone())
		{
			TownProjectState.Get(TownProjectTag.mamooniaTower).MakeAvailable();
		}
		if (TownProjectState.Get(TownProjectTag.mamooniaTower).IsDone())
		{
			TownProjectState.Get(TownProjectTag.nullwhereTower).MakeAvailable();
		}
		if (TownProjectState.Get(TownProjectTag.level2Wildlands).IsDone())
		{
			TownProjectState.Get(TownProjectTag.level6Wildlands).MakeAvailable();
		}
		if (TownProjectState.Get(TownProjectTag.level6Wildlands).IsDone())
		{
			TownProjectState.Get(TownProjectTag.level10Wildlands).MakeAvailable();
		}
	}

	/// <summary>
	/// Doesn't resize the arrays itself, so it depends on LogClubhouseQuest or GetClubhouseQuest
	/// having sized them already.
	/// </summary>
	public void EndClubhouseQuest(QuestStatus q)
	{
		Clubhouse clubhouseIfClubhouseQuest = q.questData.clubhouseIfClubhouseQuest;
		currentClubhouseQuests[(int)clubhouseIfClubhouseQuest] = null;
		currentClubhouseQuestIndices[(int)clubhouseIfClubhouseQuest]++;
	}

	/// <summary>
	/// Sizes both clubhouse arrays to the Clubhouse member count. With 5 clubhouses, both get
	/// length 5.
	/// </summary>
	private void ClubhouseQuestValidate()
	{
		int num = Enum.GetNames(typeof(Clubhouse)).Length;
		currentClubhouseQuests = HelperMonkey.ResizeArray(currentClubhouseQuests, num);
		currentClubhouseQuestIndices = HelperMonkey.ResizeArray(currentClubhouseQuestIndices, num);
	}

	public void LogClubhouseQuest(QuestStatus q)
	{
		ClubhouseQuestValidate();
		currentClubhouseQuests[(int)q.questData.clubhouseIfClubhouseQuest] = q;
	}

	public QuestStatus GetClubhouseQuest(Clubhouse clubhouse)
	{
		ClubhouseQuestValidate();
		return currentClubhouseQuests[(int)clubhouse];
	}

	/// <summary>
	/// For each project not yet done, an active one is refreshed, and one whose ShouldBeCompleted
	/// holds is finished and announced. The "townProject" placeholder in the alert text is replaced
	/// with the highlighted description. Every element must be non-null here. The bundle check runs
	/// after all projects, so one completed in this pass counts toward the bundle.
	/// </summary>
	public void TownProjectsRefresh()
	{
		if (townProjects == null)
		{
			return;
		}
		for (int i = 0; i < townProjects.Length; i++)
		{
			if (townProjects[i].Status != TownProjectStatus.done)
			{
				TownProject townProject = TownProject.Get((TownProjectTag)i);
				if (TownProjectState.Get((TownProjectTag)i).IsActive())
				{
					TownProjectState.Get((TownProjectTag)i).Refresh();
				}
				if (townProject != null && townProject.ShouldBeCompleted())
				{
					townProjects[i].BeDone();
					UI_QueuedAlert.NewAlert_B("Town project: townProject is complete! Go you!".Replace("townProject", GraphicsLibrary.Get().HighlightRichText_Yellow(townProject.projectDescription)), 0.1f, durationAsMultiplierOfMessageLength: true);
				}
			}
		}
		if (!currentBundleComplete && PackCompleted())
		{
			currentBundleComplete = true;
			EventChain_TownProjects.instance.BundleCompleted(currentTownProjectBundle);
		}
	}

	/// <summary>
	/// Grows the flag array to the OobletTier count before the write, so newly added tiers never
	/// index past the end.
	/// </summary>
	public void UnlockTier(OobletTier unlock)
	{
		oobletTiers = HelperMonkey.ResizeArray(oobletTiers, Enum.GetNames(typeof(OobletTier)).Length);
		oobletTiers[(int)unlock] = true;
	}

	/// <summary>
	/// False when no bundle is set. Otherwise true only when every project in the bundle is done,
	/// which makes a bundle with no projects count as complete.
	/// </summary>
	private bool PackCompleted()
	{
		if (currentTownProjectBundle == -1)
		{
			return false;
		}
		TownProjectBundle townProjectBundle = UnlockLibrary.Get().townProjectBundles_v2[currentTownProjectBundle];
		for (int i = 0; i < townProjectBundle.projects.Length; i++)
		{
			if (TownProjectState.Get(townProjectBundle.projects[i]).Status != TownProjectStatus.done)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Marks the NPC's daily done and grants 10 friendship.
	/// </summary>
	public void DailyoDone(NPCStatus npc)
	{
		npc.dailyoDoneToday = true;
		npc.FriendshipEarn(10);
	}

	public void AddNewQuestBoardQuest(QuestBoardQuest q)
	{
		if (questBoardQuests == null)
		{
			questBoardQuests = new List<QuestBoardQuest>();
		}
		questBoardQuests.Add(q);
	}

	/// <summary>
	/// Null slots in the sparse status array are skipped.
	/// </summary>
	public void ForceRefreshAllNPCs()
	{
		for (int i = 0; i < npcStatuses.Length; i++)
		{
			if (!(npcStatuses[i] == null))
			{
				npcStatuses[i].ForceRefresh();
			}
		}
	}

	/// <summary>
	/// Resizes only when the array is missing or its length differs from the SceneTag count. Any
	/// existing log for the scene is replaced by a new RegionLog instance named after the scene and
	/// then initialized.
	/// </summary>
	public void CreateRegionLog(SceneTag s)
	{
		int num = Enum.GetNames(typeof(SceneTag)).Length;
		if (regionLogs == null || regionLogs.Length != num)
		{
			regionLogs = HelperMonkey.ResizeArray(regionLogs, num);
		}
		regionLogs[(int)s] = ScriptableObject.CreateInstance<RegionLog>();
		regionLogs[(int)s].scene = s;
		regionLogs[(int)s].name = s.ToString();
		regionLogs[(int)s].InitializeRegion();
	}

	/// <summary>
	/// Collects one list of projects to complete and one to start from the starting scenario.
	/// Projects of every bundle before beginAtBundle are added to the completion list, while the
	/// bundle at beginAtBundle itself is looped over but skipped. With beginAtBundle = 2, bundles 0
	/// and 1 complete and bundle 2 stays untouched. The state array is then rebuilt from scratch,
	/// one hidden state per tag.
	/// </summary>
	public void InitializeWorldUnlocksAndTownProjects()
	{
		List<TownProjectTag> list = HelperMonkey.ArrayToList(StartingScenario.Get().autoCompleteTheseProjects);
		List<TownProjectTag> list2 = HelperMonkey.ArrayToList(StartingScenario.Get().autoStartTheseProjects);
		if (StartingScenario.Get().autoStartNewFlatProjects)
		{
			TownProjectTag[] flatTownProjects = UnlockLibrary.Get().flatTownProjects;
			foreach (TownProjectTag item in flatTownProjects)
			{
				list2.Add(item);
			}
		}
		int beginAtBundle = StartingScenario.Get().beginAtBundle;
		if (beginAtBundle != -1)
		{
			for (int j = 0; j <= beginAtBundle; j++)
			{
				for (int k = 0; k < UnlockLibrary.Get().townProjectBundles_v2[j].projects.Length; k++)
				{
					if (j != beginAtBundle)
					{
						list.Add(UnlockLibrary.Get().townProjectBundles_v2[j].projects[k]);
					}
				}
			}
		}
		list = HelperMonkey.ClearDuplicates(list);
		townProjects = new TownProjectState[Enum.GetNames(typeof(TownProjectTag)).Length];
		for (int num2 = 0; num2 < townProjects.Length; num2++)
		{
			TownProjectTag id = (TownProjectTag)num2;
			townProjects[num2] = new TownProjectState();
			townProjects[num2].Status = TownProjectStatus.hidden;
			townProjects[num2].id = id;
			// autoCompleteAllProjects overrides both lists and skips the per-project checks.
			if (StartingScenario.Get().autoCompleteAllProjects)
			{
				townProjects[num2].Status = TownProjectStatus.done;
				continue;
			}
			if (list != null && list.Contains(townProjects[num2].id))
			{
				townProjects[num2].Status = TownProjectStatus.done;
			}
			// This runs after the completion check, so a tag in both lists is first set done and
			// then gets MakeAvailable.
			if (list2 != null && list2.Contains(townProjects[num2].id))
			{
				townProjects[num2].MakeAvailable();
			}
		}
	}

	/// <summary>
	/// Re-runs InitializeRegion on every existing region log after a load. Requires regionLogs to
	/// be non-null.
	/// </summary>
	public void OnLoad()
	{
		for (int i = 0; i < regionLogs.Length; i++)
		{
			if (!(regionLogs[i] == null))
			{
				regionLogs[i].InitializeRegion();
			}
		}
	}

	/// <summary>
	/// Partial ticks do nothing. On whole ticks the statuses tick only when asked, herds always
	/// tick, and the time-of-day value picks further jobs.
	/// </summary>
	public void Tick(bool wholeTick, bool tickNPCStatuses)
	{
		if (!wholeTick)
		{
			return;
		}
		if (tickNPCStatuses)
		{
			for (int i = 0; i < npcStatuses.Length; i++)
			{
				if (!(npcStatuses[i] == null))
				{
					npcStatuses[i].Tick();
				}
			}
		}
		TickHerds();
		int timeOfDayInTicks = GameManager.I().timeOfDayInTicks;
		switch (timeOfDayInTicks)
		{
		// Tick 1 runs the Hanker draw and the tournament's new day.
		case 1:
			if (wholeTick)
			{
				Hanker();
				Tournament.NewDay();
			}
			break;
		case 360:
			QuestBoardQuest.NewDay();
			WildlandsChallenge.NewDay();
			break;
		}
		// Runs on every tick count divisible by 60. Tick 360 therefore runs both the case above
		// and this hourly block, and tick 120 runs only this block.
		if (timeOfDayInTicks % 60 == 0)
		{
			TownProjectState.TickAll();
			DanceBarnPracticeMatch.HourlyTick();
		}
	}

	/// <summary>
	/// Uses a coroutine so the celebration can wait for a free moment.
	/// </summary>
	public void TinstleTaskEnded(TownProjectTag tag)
	{
		StartCoroutine(TinstleTaskEnded_R(tag));
	}

	/// <summary>
	/// Waits until the game is in its normal state with no modal open, then enters the cutscene
	/// state, spawns a confetti burst and a looping confetti effect 3 units above the player, and
	/// opens the panel. Once the panel's instance is gone, the loop is handed to NewAutoDestroy
	/// with 4 seconds and the game returns to normal.
	/// </summary>
	private IEnumerator TinstleTaskEnded_R(TownProjectTag tag)
	{
		while (!GameManager.I().InNormalState() || UIManager.I().modalOpen)
		{
			yield return null;
		}
		AudioManager.I().PlaySequence(AudioLibrary.Get().tinstleTaskEnded);
		GameManager.I().TransitionState(GameManager.GameState.cutscene);
		yield return new WaitForSeconds(0.5f);
		UnityEngine.Object.Instantiate(DataLibrary.Get().battleWinConfetti, Player.instance.transform.position, Quaternion.identity);
		GameObject confettiLoop = UnityEngine.Object.Instantiate(DataLibrary.Get().battleWinConfettiLoop, Player.instance.transform.position + Vector3.up * 3f, Quaternion.identity);
		yield return new WaitForSeconds(1f);
		UIManager.I().GetPanel<UI_TinstleTaskEnded>().Init(tag);
		while (UI_TinstleTaskEnded.instance != null)
		{
			yield return null;
		}
		if (confettiLoop != null)
		{
			NewAutoDestroy.Particles(confettiLoop, 4f);
		}
		GameManager.I().TransitionState(GameManager.GameState.normal);
	}

	/// <summary>
	/// Clears unread hanker mail and shuffles the befriendable NPCs. The first num of them (one
	/// here) get a fresh hanker with hankerRecieved reset, and all others have their hanker
	/// cleared. At least one befriendable NPC is expected. The summary mail goes out only once the
	/// hankerbot project is done.
	/// </summary>
	public void Hanker()
	{
		InventoryManager.I().RemoveAnyUnreadHankerMail();
		List<NPCName> befriendableNPCs = NPCLibrary.Get().GetBefriendableNPCs();
		HelperMonkey.RandomizeList(befriendableNPCs);
		List<NPCName> list = new List<NPCName>();
		int num = 1;
		for (int num2 = 0; num2 < num; num2++)
		{
			list.Add(befriendableNPCs[num2]);
			NPCStatus nPCStatus = NPCStatus.Get(befriendableNPCs[num2]);
			nPCStatus.hanker = nPCStatus.RandomHanker();
			nPCStatus.hankerRecieved = false;
		}
		for (int num3 = num; num3 < befriendableNPCs.Count; num3++)
		{
			NPCStatus.Get(befriendableNPCs[num3]).hanker = null;
		}
		hankerNPCs = list;
		TownProjectState townProjectState = TownProjectState.Get(TownProjectTag.hankerbot);
		if (townProjectState == null || !townProjectState.IsDone())
		{
			return;
		}
		string customMessage = "Today's hanker analysis has been completed. Here are the results:";
		SentMail sentMail = SentMail.SendMailMessage(null, NPCName.nobody);
		sentMail.template = SentMail.MailMessageTemplate.hanker;
		sentMail.customMessage = customMessage;
	}

	/// <summary>
	/// When a badgetownWilds log exists, empties a fixed slot of regionLogs and asks RegionLog.Get
	/// to create the badgetownWilds log if it is missing.
	/// </summary>
	public void BackwardsCompatabilityIssue_0_6_0()
	{
		if (!(RegionLog.Get(SceneTag.badgetownWilds) == null) && regionLogs != null)
		{
			regionLogs[54] = null;
			RegionLog.Get(SceneTag.badgetownWilds, createIfMissing: true);
		}
	}

	/// <summary>
	/// Turns each research record into one figurine of the same species and rarity and mails the
	/// whole group as a single gift. A null or empty list sends nothing. The list itself is left
	/// unchanged.
	/// </summary>
	internal void BackwardsCompatabilityIssue_0_3_40()
	{
		if (rugnoliasResearch != null && rugnoliasResearch.Count != 0)
		{
			ItemLibrary.ItemAndAmountGroup itemAndAmountGroup = new ItemLibrary.ItemAndAmountGroup();
			itemAndAmountGroup.items = new ItemLibrary.ItemAndAmount[rugnoliasResearch.Count];
			for (int i = 0; i < rugnoliasResearch.Count; i++)
			{
				FigurineItem fig = FigurineLibrary.Get().GetFig(rugnoliasResearch[i].species, rugnoliasResearch[i].rarity);
				itemAndAmountGroup.items[i] = new ItemLibrary.ItemAndAmount();
				itemAndAmountGroup.items[i].itm = fig;
				itemAndAmountGroup.items[i].amount = 1;
			}
			SentMail sentMail = FigurineLibrary.Get().missingFigurineMail.Send(NPCName.rugnolia);
			sentMail.hasCustomGift = true;
			sentMail.customGift = itemAndAmountGroup;
		}
	}

	/// <summary>
	/// Creates the status array with a fixed 200 slots on first use, indexed by NPCName value. An
	/// existing status is left alone. Instantiate copies the template ScriptableObject so changes
	/// don't touch the asset. Without a template the slot stays null.
	/// </summary>
	public void SetupNPCStatus(NPCName who)
	{
		if (npcStatuses == null)
		{
			npcStatuses = new NPCStatus[200];
		}
		if (!(npcStatuses[(int)who] != null))
		{
			NPCStatus nPCStatusTemplate = NPCLibrary.Get().GetNPCStatusTemplate(who);
			if (!(nPCStatusTemplate == null))
			{
				npcStatuses[(int)who] = UnityEngine.Object.Instantiate(nPCStatusTemplate);
				npcStatuses[(int)who].dialogueRunningMode = StaticNPCData.Get(who).defaultRunningMode;
			}
		}
	}

	/// <summary>
	/// Only NPCs that have a status and are dailyo NPCs are affected. On the first ever day,
	/// BeginDailyos gets true exactly when the scenario's doBeginDailies entry for that NPC index
	/// is false. On any other day the NPC starts a new dailyo day.
	/// </summary>
	public void ProgressNPCStories(bool firstEverDay)
	{
		int num = Enum.GetNames(typeof(NPCName)).Length;
		for (int i = 0; i < num; i++)
		{
			NPCStatus nPCStatus = NPCStatus.Get((NPCName)i);
			if (!(nPCStatus == null) && StaticNPCData.Get(nPCStatus.npc).IsDailyoNPC())
			{
				if (firstEverDay)
				{
					bool arg = !StartingScenario.Get().doBeginDailies[i];
					nPCStatus.BeginDailyos(arg);
				}
				if (!firstEverDay)
				{
					nPCStatus.BeginDailyoDay();
				}
			}
		}
	}

	private void Awake()
	{
		SingletonBehaviour();
	}

	/// <summary>
	/// A tag value of 0 is ignored. On a first visit to a scene with a fancy cutscene, the pending
	/// transition is switched to a simple walk without entering normal mode, and the camera
	/// movement flag is raised.
	/// </summary>
	private void BeenInHere(SceneTag s)
	{
		if (s == 0)
		{
			return;
		}
		SceneInfo sceneInfo = SceneInfo.Get(s);
		int num = (int)s;
		// A missing array, or one too short for this tag, is rebuilt at full enum size. The
		// rebuild keeps every earlier visit flag.
		if (scenesWeveBeenIn == null || HelperMonkey.OutOfRange(num, scenesWeveBeenIn.Length))
		{
			scenesWeveBeenIn = HelperMonkey.ResizeArray(scenesWeveBeenIn, Enum.GetNames(typeof(SceneTag)).Length);
		}
		bool firstTimeVisit = false;
		if (!scenesWeveBeenIn[num])
		{
			firstTimeVisit = true;
			if (sceneInfo.hasFancyCutscene)
			{
				GameManager.I().sceneTransition.enterNormalMode = false;
				GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
				FancyCameraMovement.dogo = true;
			}
		}
		// EnterBehaviour receives the first-visit flag before the scene is marked visited, so only
		// one entry ever reports a first visit.
		sceneInfo.EnterBehaviour(firstTimeVisit);
		HelperMonkey.ResizeArray(scenesWeveBeenIn, Enum.GetNames(typeof(SceneTag)).Length);
		scenesWeveBeenIn[num] = true;
	}

	public void GameLoaded()
	{
		RefreshLinkedTownProjects();
	}

	/// <summary>
	/// Pages 0 to 3 are drawn by the matching instance method. Any other page draws nothing.
	/// </summary>
	public static void Static_DebugGUI(int page)
	{
		if (instance == null)
		{
			GUILayout.Box("no instance of this class exists yet");
			return;
		}
		if (page == 0)
		{
			instance.Instance_DebugGUI_0();
		}
		if (page == 1)
		{
			instance.Instance_DebugGUI_1();
		}
		if (page == 2)
		{
			instance.Instance_DebugGUI_2();
		}
		if (page == 3)
		{
			instance.Instance_DebugGUI_3();
		}
	}

	/// <summary>
	/// Shows the bundle state and offers a shortcut: with no bundle it completes the town hall
	/// project, otherwise it finishes every project in the current bundle.
	/// </summary>
	public void Instance_DebugGUI_3()
	{
		GUILayout.Label(currentTownProjectBundle.ToString());
		GUILayout.Label(currentBundleComplete.ToString());
		if (currentTownProjectBundle == -1)
		{
			if (GUILayout.Button("complete town hall project"))
			{
				TownProjectState.Get(TownProjectTag.openTownHall).BeDone();
			}
		}
		else if (GUILayout.Button("complete current bundle"))
		{
			UnlockLibrary.Get().townProjectBundles_v2[currentTownProjectBundle].FinishAllProjects_Debug();
		}
		for (int i = 0; i < townProjects.Length; i++)
		{
			if (townProjects[i] != null)
			{
				GUILayout.Label(townProjects[i].GetType().ToString());
			}
		}
	}

	/// <summary>
	/// Counts, for each listed scene, the NPCs whose status reports it as their current scene, then
	/// shows the clock and schedule test buttons.
	/// </summary>
	public void Instance_DebugGUI_2()
	{
		if (scenesIdLikeToDebug == null || scenesIdLikeToDebug.Length == 0)
		{
			scenesIdLikeToDebug = new SceneTag[24]
			{
				SceneTag.badgetownRevised,
				SceneTag.arahsHouse,
				SceneTag.cafe,
				SceneTag.clothingStore,
				SceneTag.cozyHouse,
				SceneTag.danceBarn,
				SceneTag.legacy_frasierHouse,
				SceneTag.frunbunsClubhouse,
				SceneTag.furnitureShop,
				SceneTag.gloffumsHouse,
				SceneTag.hairSalon,
				SceneTag.heavenlyHome,
				SceneTag.laboratory,
				SceneTag.mayorsOffice,
				SceneTag.mimpins,
				SceneTag.mossprouts,
				SceneTag.peaksnubs,
				SceneTag.policeOffice,
				SceneTag.residential_north,
				SceneTag.residential_west,
				SceneTag.seedShop,
				SceneTag.sprinsHouse,
				SceneTag.legacy_stinkHouse,
				SceneTag.townhall
			};
		}
		for (int i = 0; i < scenesIdLikeToDebug.Length; i++)
		{
			int num = 0;
			for (int j = 0; j < Enum.GetNames(typeof(NPCName)).Length; j++)
			{
				NPCStatus nPCStatus = NPCStatus.Get((NPCName)j);
				if (!(nPCStatus == null) && nPCStatus.currentScene == scenesIdLikeToDebug[i])
				{
					num++;
				}
			}
			GUILayout.Box(scenesIdLikeToDebug[i].ToString() + ": " + num.ToString());
		}
		GUILayout.Label(HelperMonkey.ConvertTicksToReadableTime(GameManager.I().timeOfDayInTicks));
		if (GUILayout.Button("test currentschedules all day"))
		{
			TestCurrentSchedules();
		}
		if (GUILayout.Button("test currentschedules right now"))
		{
			CheckSchedulesAtThisTime(GameManager.I().day, GameManager.I().timeOfDayInTicks);
		}
		if (GUILayout.Button("hour++"))
		{
			GameManager.I().SkipOneHour();
		}
	}

	/// <summary>
	/// Walks day values 0 to 6 and time values 0 to 1439 through CheckSchedulesAtThisTime and stops
	/// at the first collision found.
	/// </summary>
	public void TestCurrentSchedules()
	{
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 1440; j++)
			{
				if (CheckSchedulesAtThisTime(i, j))
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// Builds a "scene, standHook" key for each NPC's schedule block at that time, with two
	/// parallel lists pairing each key with its schedule. When a second NPC produces a key already
	/// present, both schedules are logged and true is returned. For example, two NPCs at the cafe
	/// on the same hook give the same key. NPCs with no status or schedule, schedules named
	/// "hidden", null blocks and testingScene1 are skipped.
	/// </summary>
	public bool CheckSchedulesAtThisTime(int day, int time)
	{
		List<string> list = new List<string>();
		List<NPCSchedule> list2 = new List<NPCSchedule>();
		for (int i = 0; i < Enum.GetNames(typeof(NPCName)).Length; i++)
		{
			NPCStatus nPCStatus = NPCStatus.Get((NPCName)i);
			if (!(nPCStatus == null))
			{
				NPCSchedule nPCSchedule = nPCStatus.Sched();
				if (!(nPCSchedule == null) && !(nPCSchedule.name == "hidden"))
				{
					NPCSchedule.ScheduleBlocking currentBlock = nPCSchedule.GetCurrentBlock(time, day);
					if (currentBlock != null && currentBlock.scene != SceneTag.testingScene1)
					{
						string item = currentBlock.scene.ToString() + ", " + currentBlock.standHook;
						if (list.Contains(item))
						{
							int index = list.IndexOf(item);
							NPCSchedule nPCSchedule2 = list2[index];
							Debug.Log("clone found " + item + ": " + nPCSchedule.ToString() + ", " + nPCSchedule2.ToString() + GraphicsLibrary.Get().HighlightRichText(" at " + HelperMonkey.DayToString(day) + HelperMonkey.ConvertTicksToReadableTime(time)));
							return true;
						}
						list.Add(item);
						list2.Add(nPCSchedule);
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sorts NPC names alphabetically by enum name once and caches them. Rows hold ten entries: a
	/// row opens at each index divisible by 10 and closes at an index ending in 9 or at the last
	/// name. With 23 names the rows are 0–9, 10–19 and 20–22.
	/// </summary>
	public void Instance_DebugGUI_1()
	{
		if (sortedNPCNames == null || sortedNPCNames.Length == 0)
		{
			sortedNPCNames = new NPCName[Enum.GetNames(typeof(NPCName)).Length];
			for (int i = 0; i < sortedNPCNames.Length; i++)
			{
				sortedNPCNames[i] = (NPCName)i;
			}
			Array.Sort(sortedNPCNames, (NPCName x, NPCName y) => x.ToString().CompareTo(y.ToString()));
		}
		for (int j = 0; j < sortedNPCNames.Length; j++)
		{
			if (j % 10 == 0)
			{
				GUILayout.BeginHorizontal();
			}
			NPCStatus nPCStatus = NPCStatus.Get(sortedNPCNames[j]);
			if (nPCStatus != null)
			{
				nPCStatus.DebugGUI();
				GUILayout.Space(30f);
			}
			if (j % 10 == 9 || j == sortedNPCNames.Length - 1)
			{
				GUILayout.EndHorizontal();
				GUILayout.Space(30f);
			}
		}
	}

	/// <summary>
	/// Day 0 counts as the first ever day.
	/// </summary>
	public void NewDay(int day)
	{
		bool firstEverDay = day == 0;
		ProgressNPCStories(firstEverDay);
	}

	public void Instance_DebugGUI_0()
	{
		if (GUILayout.Button("progress npc stories"))
		{
			ProgressNPCStories(firstEverDay: false);
		}
		if (GUILayout.Button("mark all npcs as met"))
		{
			int num = Enum.GetNames(typeof(NPCName)).Length;
			for (int i = 0; i < num; i++)
			{
				NPCStatus nPCStatus = NPCStatus.Get((NPCName)i);
				if (!(nPCStatus == null))
				{
					nPCStatus.met = true;
				}
			}
		}
		if (GUILayout.Button("get items"))
		{
			InventoryManager.PlayerInv().Add(FullItemLibrary.Get().GetItem("BulbafruitSeed"), 100);
			InventoryManager.PlayerInv().Add(FullItemLibrary.Get().GetItem("Sunbell"), 100);
		}
	}

	public bool NPCHasFollowBabies(NPCName whom)
	{
		return NPCController.Get(whom).HasHappyBabies();
	}

	/// <summary>
	/// Nothing is spawned when the NPC's follow babies are disabled or it has no ooblets. Ooblet i
	/// appears only when doShowOobletInWorld has an entry at i and that entry is true, so a missing
	/// or short array hides the rest. Each one spawns at full HP in the npcfollowing state. The
	/// NPC's array is replaced by the new set.
	/// </summary>
	public void InstanceFollowBabiesIfApplicable(NPCController npc)
	{
		StaticNPCData staticNPCData = StaticNPCData.Get(npc.whom);
		if (NPCStatus.Get(npc.whom).disableFollowBabies)
		{
			return;
		}
		if (staticNPCData == null || staticNPCData.ooblets.Length == 0)
		{
			return;
		}
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < staticNPCData.ooblets.Length; i++)
		{
			if (!(HelperMonkey.OutOfRange(i, (staticNPCData.doShowOobletInWorld != null) ? staticNPCData.doShowOobletInWorld.Length : 0) || !staticNPCData.doShowOobletInWorld[i]))
			{
				OobletStats oobletStats = staticNPCData.ooblets[i].GetStats();
				oobletStats.FillHP();
				oobletStats.status = OobletStats.Status.npcfollowing;
				list.Add(InstanceFollowBabyAtNPC(oobletStats, npc, i).gameObject);
			}
		}
		npc.instancedFollowBabies = list.ToArray();
	}

	/// <summary>
	/// Spawns beside the NPC, then moves to PosNextToNPC. myIndex is set before that call and
	/// before Init.
	/// </summary>
	private FollowBaby InstanceFollowBabyAtNPC(OobletStats m, NPCController npc, int index)
	{
		FollowBaby followBaby = m.oobletType.SpawnOoblet(m, npc.transform.position + npc.transform.right).AddComponent<FollowBaby>();
		followBaby.myIndex = index;
		followBaby.transform.position = followBaby.PosNextToNPC(npc);
		followBaby.Init(follow: true, npc);
		return followBaby;
	}

	/// <summary>
	/// A null reconstitooter list gives a null Count, the comparison is false, and the loop is
	/// skipped. Timer speed is 1× below level 2, 2× at level 2 and 4× from level 3, always scaled
	/// by 0.125. At level 3 with a 0.016 second frame, each timer advances 0.016 × 4 × 0.125 =
	/// 0.008.
	/// </summary>
	private void Update()
	{
		if (currentEventChains != null)
		{
			for (int i = 0; i < currentEventChains.Count; i++)
			{
				currentEventChains[i].TickQuests();
			}
		}
		for (int j = 0; j < reconstitooters?.Count; j++)
		{
			float num = 1f;
			if (reconstitooterLvl >= 2)
			{
				num = 2f;
			}
			if (reconstitooterLvl >= 3)
			{
				num = 4f;
			}
			reconstitooters[j].Tick(Time.deltaTime * num * 0.125f);
		}
	}

	/// <summary>
	/// T must derive from WorldEventChain, because the component is cast with 'as' and used at
	/// once. The chain is initialized before it is added to the active list and gets its own
	/// GameObject named after the type.
	/// </summary>
	public T MakeChain<T>(bool firstTime) where T : Component
	{
		if (currentEventChains == null)
		{
			currentEventChains = new List<WorldEventChain>();
		}
		GameObject obj = new GameObject(typeof(T).ToString());
		WorldEventChain val = (object)obj.AddComponent<T>() as WorldEventChain;
		val.InitializeEventChain(firstTime);
		currentEventChains.Add(val);
		return (object)val as T;
	}

	/// <summary>
	/// Spawning happens only when the current scene transition allows NPCs to be loaded.
	/// </summary>
	public void LoadNPCsInScene(SceneTag scene)
	{
		if (GameManager.I().sceneTransition.doLoadNPCs)
		{
			ForceLoadNPCsInScene(scene);
		}
	}

	private bool BalloonRunning()
	{
		return TownProjectState.Get(TownProjectTag.balloon).IsDone();
	}

	/// <summary>
	/// When the balloon project is done, gimble spawns at the balloon hook in any scene that has
	/// one, whatever its current scene; without the hook the normal rules apply. Other NPCs must be
	/// in this scene. Journeying NPCs spawn at their fetched spawn hook, and the rest need a
	/// schedule block for this scene with a stand hook that resolves, or they are logged and
	/// skipped.
	/// </summary>
	public void ForceLoadNPCsInScene(SceneTag scene)
	{
		int num = Enum.GetValues(typeof(NPCName)).Length;
		for (int i = 0; i < num; i++)
		{
			NPCName nPCName = (NPCName)i;
			NPCStatus nPCStatus = NPCStatus.Get(nPCName);
			if (nPCStatus == null)
			{
				continue;
			}
			if (nPCName == NPCName.gimble && BalloonRunning())
			{
				Transform standHook = SceneInfo.Get(scene).GetStandHook("balloonSpot_mustBePresentInBalloonScenes");
				if (standHook != null)
				{
					InstanceNPC(nPCName, standHook);
					continue;
				}
			}
			if (nPCStatus.currentScene != scene)
			{
				continue;
			}
			bool flag = nPCStatus.IsJourneying();
			Transform transform = null;
			NPCSchedule.ScheduleBlocking currentScheduleBlock = nPCStatus.currentScheduleBlock;
			if (flag)
			{
				transform = nPCStatus.FetchSpawnHook(scene);
			}
			else
			{
				if (currentScheduleBlock == null)
				{
					Debug.LogError("blocking(npc) == null".Replace("npc", nPCName.ToString()));
					continue;
				}
				if (currentScheduleBlock.scene != scene)
				{
					continue;
				}
				transform = SceneDataLibrary.Get().GetSceneInfo(scene).GetStandHook(currentScheduleBlock.standHook);
				if (transform == null)
				{
					Debug.LogError("hook(npc) == null. hookName = \"[hn]\"".Replace("npc", nPCName.ToString()).Replace("[hn]", currentScheduleBlock.standHook));
					continue;
				}
			}
			InstanceNPC(nPCName, transform);
		}
	}

	public Transform FindTransform(string n)
	{
		return HelperMonkey.I().FindTransform(n);
	}

	/// <summary>
	/// One duplicate per NPC is cached on its status and returned on later calls. It is marked as a
	/// duplicate only after Init.
	/// </summary>
	public NPCController GetDuplicateNPC(NPCName whom, Transform hook, bool onNavMesh = true)
	{
		Debug.Log(whom);
		if (NPCStatus.Get(whom).duplicateNpcInScene != null)
		{
			return NPCStatus.Get(whom).duplicateNpcInScene;
		}
		NPCController component = UnityEngine.Object.Instantiate(StaticNPCData.Get(whom).prefab, hook.position, hook.rotation).GetComponent<NPCController>();
		component.whom = whom;
		NPCStatus.Get(whom).duplicateNpcInScene = component;
		component.Init(whom);
		component.amDuplicateNPC = true;
		if (onNavMesh)
		{
			component.EnableNavAgent();
		}
		return component;
	}

	public NPCController InstanceNPC_AltPrefab(NPCName whom, Transform hook, bool onNavMesh = true)
	{
		return InstanceNPC(whom, hook.position, hook.rotation, onNavMesh, useAlt: true);
	}

	/// <summary>
	/// An NPC already in the scene is returned before the hook is checked. A null hook logs a
	/// warning and returns null.
	/// </summary>
	public NPCController InstanceNPC(NPCName whom, Transform hook, bool onNavMesh = true)
	{
		if (NPCStatus.Get(whom).npcInScene != null)
		{
			return NPCStatus.Get(whom).npcInScene;
		}
		if (hook == null)
		{
			Debug.LogWarning("hook null when instantiating " + whom);
			return null;
		}
		return InstanceNPC(whom, hook.position, hook.rotation, onNavMesh);
	}

	/// <summary>
	/// Unlike the Transform overload, this doesn't check npcInScene, so each call creates a new
	/// object and points npcInScene at it. whom and npcInScene are set before Init, and follow
	/// babies spawn last.
	/// </summary>
	public NPCController InstanceNPC(NPCName whom, Vector3 position, Quaternion rotation, bool onNavMesh = true, bool useAlt = false)
	{
		if (StaticNPCData.Get(whom).prefab == null)
		{
			Debug.LogError("prefab undefined for " + whom);
		}
		NPCController component = UnityEngine.Object.Instantiate(useAlt ? StaticNPCData.Get(whom).altPrefab : StaticNPCData.Get(whom).prefab, position, rotation).GetComponent<NPCController>();
		component.whom = whom;
		NPCStatus.Get(whom).npcInScene = component;
		component.Init(whom);
		if (onNavMesh)
		{
			component.EnableNavAgent();
		}
		InstanceFollowBabiesIfApplicable(component);
		return component;
	}

	public void RemoveChain(WorldEventChain ev)
	{
		currentEventChains.Remove(ev);
	}

	/// <summary>
	/// Region logs are created before event chains and town projects hear about the load, and the
	/// visit is recorded last.
	/// </summary>
	public void SceneBeganLoad(SceneTag s)
	{
		CreateLegionLogIfApplicable(s);
		if (currentEventChains == null)
		{
			return;
		}
		foreach (WorldEventChain currentEventChain in currentEventChains)
		{
			currentEventChain.SceneBeganLoad(s);
		}
		if (townProjects == null)
		{
			return;
		}
		for (int i = 0; i < townProjects.Length; i++)
		{
			// Each project is wrapped separately so one failure is reported without stopping the
			// rest. A null entry gets a second report that names its index.
			try
			{
				townProjects[i].EV().SceneBeganLoad(s);
			}
			catch (Exception ex)
			{
				DebugGUI.OobletsException("town project couldn't load scene", ex);
				if (townProjects[i] == null)
				{
					DebugGUI.OobletsException($"town project *{i}* is null", null);
				}
			}
		}
		BeenInHere(s);
	}

	/// <summary>
	/// Only the listed scenes get logs created on load. Since flag is true inside this block, the
	/// comparison with flag2 holds exactly when SafeFetch finds no log at that index, and only then
	/// is one created.
	/// </summary>
	private void CreateLegionLogIfApplicable(SceneTag sceneThatIsLoading)
	{
		SceneTag[] array = new SceneTag[16]
		{
			SceneTag.mamoonia,
			SceneTag.nullwhere_legacy,
			SceneTag.nullwhereTrail,
			SceneTag.peaksnubs,
			SceneTag.colouredSceneB,
			SceneTag.newBadgetown_whitebox,
			SceneTag.portForward,
			SceneTag.pantsabearHill,
			SceneTag.danceBarn,
			SceneTag.mossprouts,
			SceneTag.frunbunsClubhouse,
			SceneTag.playerFarm,
			SceneTag.townhall,
			SceneTag.badgetownTowerRoom,
			SceneTag.testingScene1,
			SceneTag.badgetownWilds
		};
		bool flag = false;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == sceneThatIsLoading)
			{
				flag = true;
			}
		}
		if (flag)
		{
			bool flag2 = HelperMonkey.SafeFetch((int)sceneThatIsLoading, regionLogs) != null;
			if (flag != flag2)
			{
				CreateRegionLog(sceneThatIsLoading);
			}
		}
	}

	/// <summary>
	/// Each log gets the SceneInfo of the scene whose tag value matches its index. Null slots are
	/// skipped.
	/// </summary>
	public void TickHerds()
	{
		if (regionLogs == null)
		{
			return;
		}
		for (int i = 0; i < regionLogs.Length; i++)
		{
			if (!(regionLogs[i] == null))
			{
				regionLogs[i].TickHerds(SceneInfo.Get((SceneTag)i));
			}
		}
	}

	/// <summary>
	/// Requires regionLogs to be non-null.
	/// </summary>
	public void TickShrines()
	{
		for (int i = 0; i < regionLogs.Length; i++)
		{
			if (!(regionLogs[i] == null))
			{
				regionLogs[i].TickShrine();
			}
		}
	}

	/// <summary>
	/// Disabled entirely by the wildGrowth toggle. itsDayOne is passed through to every existing
	/// log.
	/// </summary>
	public void GrowNewWildObjects(bool itsDayOne = false)
	{
		if (!SystemToggle.Get().wildGrowth)
		{
			return;
		}
		if (regionLogs == null)
		{
			return;
		}
		for (int i = 0; i < regionLogs.Length; i++)
		{
			if (!(regionLogs[i] == null))
			{
				regionLogs[i].ItsGrowinTime(itsDayOne);
			}
		}
	}

	/// <summary>
	/// Null project entries are reported and skipped so the other projects still render.
	/// </summary>
	public void RenderUnlocks(SceneTag st)
	{
		if (townProjects == null)
		{
			return;
		}
		for (int i = 0; i < townProjects.Length; i++)
		{
			if (townProjects[i] == null)
			{
				DebugGUI.OobletsException("town project is null " + i.ToString(), null);
			}
			else
			{
				townProjects[i].EV().SceneLoaded(st);
			}
		}
	}

	/// <summary>
	/// The game ticks once before anything else. For reuseableNonGameScenes the rest is skipped.
	/// </summary>
	public void SceneWasLoaded(SceneTag s)
	{
		GameManager.I().OneTick();
		if (s == SceneTag.reuseableNonGameScenes)
		{
			return;
		}
		if (regionLogs != null && regionLogs[(int)s] != null)
		{
			regionLogs[(int)s].SceneLoaded(SceneInfo.Get(s));
		}
		GraphicsLibrary.Get().SceneWasLoaded(s);
		OobletManager.I().SceneWasLoaded(s);
		Badges.BadgeManager.I().SceneWasLoaded(s);
		LoadNPCsInScene(s);
		WildlandsController.SceneWasLoaded(s);
		// Every chain gets AnySceneLoaded, then at most one scene-specific callback matching the
		// loaded tag. Town project unlocks render after all chains have run.
		if (currentEventChains != null)
		{
			foreach (WorldEventChain currentEventChain in currentEventChains)
			{
				currentEventChain.AnySceneLoaded(s);
				if (s == SceneTag.newBadgetown_whitebox)
				{
					currentEventChain.BadgetownLoaded();
				}
				if (s == SceneTag.badgetownTrail)
				{
					currentEventChain.Trail0Loaded();
				}
				if (s == SceneTag.shopKeepingShop)
				{
					currentEventChain.ShoppingShopLoaded();
				}
				if (s == SceneTag.mossprouts)
				{
					currentEventChain.MossproutsLoaded();
				}
				if (s == SceneTag.residential_west)
				{
					currentEventChain.ResidentialWestLoaded();
				}
				if (s == SceneTag.furnitureShop)
				{
					currentEventChain.FurnitureShopLoaded();
				}
				if (s == SceneTag.farmEntrance)
				{
					currentEventChain.PlayerFarmEntranceLoaded();
				}
				if (s == SceneTag.laboratory)
				{
					currentEventChain.LabLoaded();
				}
				if (s == SceneTag.playerHouse)
				{
					currentEventChain.PlayerHouseLoaded();
				}
				if (s == SceneTag.seedShop)
				{
					currentEventChain.SeedShopLoaded();
				}
				if (s == SceneTag.badgetownRevised)
				{
					currentEventChain.BadgetownRevisedLoaded();
				}
				if (s == SceneTag.clothingStore)
				{
					currentEventChain.ClothingShopLoaded();
				}
				if (s == SceneTag.playerFarm)
				{
					currentEventChain.PlayerFarmLoaded();
				}
				if (s == SceneTag.frunbunsClubhouse)
				{
					currentEventChain.FrunbunsClubhouseLoaded();
				}
				if (s == SceneTag.nullwhereTrail)
				{
					currentEventChain.NullwhereTrailLoaded();
				}
				if (s == SceneTag.danceBarn)
				{
					currentEventChain.BarnLoaded();
				}
				if (s == SceneTag.peaksnubs)
				{
					currentEventChain.PeaksnubsClubhouseLoaded();
				}
			}
		}
		RenderUnlocks(s);
	}

	public void Save()
	{
		new OobSave.WorldManager_Save().Save(this);
	}
}
