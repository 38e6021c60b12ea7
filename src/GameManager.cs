/*
 * Runs the game clock, the daily weather and scene travel from one object kept across scene loads.
 * Update calls Ticker, which calls Tick on a timer. Tick advances a fractional clock, runs
 * per-tick work on other managers whenever the whole tick changes, and calls NewDay once the clock
 * reaches 1440, which shifts the weather tags and rolls a new forecast. To travel, set
 * sceneTransition and call BeginLoadScene; it fades to black, then LoadScene, LoadSceneRoutine,
 * EndLoadScene and CompleteLoadScene run in turn. Sleeping fast-forwards the clock with forced
 * ticks between a fade out and a fade in, and currentState decides whether the normal timer may
 * tick at all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using System.IO;
using System;

public class GameManager : MonoBehaviour, SaveableClass
{
	public bool dontChangeTimeScale;
	/// <summary>
	/// When true, Update asks for spedTimeScale every frame instead of normalTimeScale, as long as
	/// dontChangeTimeScale is false and gameRunning is true.
	/// </summary>
	public bool alwaysFast;
	/// <summary>
	/// Whole ticks into the current day, kept as the floor of ticksAsFloat; a day is 60*24 = 1440
	/// ticks, and the hour checks in this class count 60 ticks per hour.
	/// </summary>
	public int timeOfDayInTicks;
	/// <summary>
	/// The last whole tick that already ran per-tick work. Tick compares against it so that
	/// fractional steps within one whole tick trigger that work only once.
	/// </summary>
	int lastWholeTick = -1;
	/// <summary>
	/// Running total of whole ticks advanced, summed from the change in timeOfDayInTicks on each
	/// Tick.
	/// </summary>
	public int ticksGameRunning;
	public float ticksAsFloat;
	public int day;
	[Space(20)]
	public DayTag yesterdayTag;
	public DayTag todayTag;
	public DayTag tomorrowTag;
	/// <summary>
	/// Past weather, oldest first. RandomDaySchedule appends the tag for the day that is starting,
	/// SetTodayTag overwrites the newest entry, and HowManyRecentConsecutiveSnowDays reads
	/// backwards from the end.
	/// </summary>
	public List<DayTag> historicalDays;

	public enum DayTag 
	{
		unknown, sunny, rainy, stormy,
		snowy, 
		gleamy, 
	}
	

	[Space(20)]
	public float normalTimeScale = 1;
	/// <summary>
	/// The Time.timeScale target; Update eases the real time scale toward it.
	/// </summary>
	[System.NonSerialized]public float desiredTimeScale = 1;
	public void SetDesiredTimeScale(float to)	{	desiredTimeScale = to;	}
	public const float spedTimeScale = 2.5f;
	

	public bool gameRunning;
    

	public SceneTransition sceneTransition;

	public SceneTag currentScene;
	public bool[] eventChains;
	public SystemToggle systemToggle;
	
	[System.NonSerialized]
	public TileStuff.TileObject_Furniture currentCoop;
	
    public enum GameState
    {
        normal,
        battle,
        dialogue,
        preBattle,
        cutscene,
        nonGame,
        furniturePlacement,
        balloon,
        cutscene_noFrame,
    }

	public static GameManager instance;
    /// <summary>
    /// Lazy singleton accessor: it uses the cached instance, else finds one in the scene, else
    /// creates a new GameObject named GameManager with this component, so it never returns null.
    /// </summary>
    public static GameManager I()
    {
        if(instance == null)
            instance = FindObjectOfType<GameManager>();
        if(instance == null)
        {
            instance = new GameObject().AddComponent<GameManager>();
            instance.gameObject.name = "GameManager";
        }
        return instance;
    }
    /// <summary>
    /// Keeps this object alive across scene loads. If another GameManager already exists, the count
    /// is above one and this one destroys itself.
    /// </summary>
    void SingletonBehaviour()
    {
        DontDestroyOnLoad(this.gameObject);
        if(FindObjectsOfType<GameManager>().Length != 1)
            Destroy(this.gameObject);
    }

	public bool IsRaining()
	{
		return todayTag == DayTag.rainy || todayTag == DayTag.stormy;
	}


	
	public List<string> dialogue_replaceThis;
	public List<string> dialogue_withThis;
	public int specialFeature_tenMinuteLoopFrom;
	public bool specialFeature_tenMinuteLoop;
	public bool specialFeature_balloonCallerDisabled;
	public bool specialFeature_lockMeedsSeeds;
	public bool specialFeature_cannotFleeBattle;
	public bool specialFeature_disableMerchants;
	public bool specialFeature_disableFarming;
	public bool specialFeature_doNotAlertQuests;

	public bool eventOccured_wishiesSplained;

	public const int validityRange = 28;

	
	/// <summary>
	/// Returns a constant, so every build counts as authorised.
	/// </summary>
	public static bool BuildIsAuth() 
	{
		return true;
	}
	/// <summary>
	/// True only when the file exists and its whole text, lowercased, equals "developer". Nothing
	/// is trimmed first, so a trailing newline or space makes it false.
	/// </summary>
	public static bool TokenFileExists(string filePath)
	{
		if (!File.Exists(filePath)) return false;
		string contents = File.ReadAllText(filePath);
		if (contents.ToLower() == "developer") return true;
		return false;
	}
	public void CreateEventChains(bool firstTime = false, bool forceNullwhere = false, bool forceHalloween = false)
	{
		EventChainHelper.Load(firstTime,forceNullwhere, forceHalloween);
	}


    /// <summary>
    /// OnSceneLoaded is called by hand here because the sceneLoaded subscription is only added in
    /// Start, so without this call the first scene would never get the version panel.
    /// </summary>
    void Awake()
    {
    	MetaManager.VerifyResolutionAppropriate(true);
        OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        SingletonBehaviour();
        Cursor.visible = false;
        
    }
    /// <summary>
    /// Applied after loading a save: any weather tag still unknown becomes sunny, so NewDay and
    /// IsRaining always see a real tag.
    /// </summary>
    public void OnLoad()
    {
	    if(todayTag == DayTag.unknown) todayTag = DayTag.sunny;
	    if(yesterdayTag == DayTag.unknown) yesterdayTag = DayTag.sunny;
	    if(tomorrowTag == DayTag.unknown) tomorrowTag = DayTag.sunny;
    }
    
    public delegate void SceneLoadDelegate();
    public event SceneLoadDelegate sceneWasLoaded_action;

    /// <summary>
    /// The normal time scale is reset to 1 on every scene load.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
	    if(scene.name == "game_preVerify") UIManager.I().GetPanel<AlphaTesterVerify>();
	    UIManager.I().GetPanel<UI_Version>().Go(scene.name);
	    normalTimeScale = 1;
    }

    void Start()
    {
	    SceneManager.sceneLoaded+=OnSceneLoaded;
	    if(DeveloperSettings.Get().muteMusicByDefault)
	    {
		    AudioManager.I().ToggleMusic();
	    }
    }

    public SceneTag WhatSceneAreWeIn()
    {
		return currentScene;
    }
	
	public static void Static_DebugGUI()
	{
		if(instance == null)
		{
			GUILayout.Box("no instance of this class exists yet");
			return;
		}
		instance.Instance_DebugGUI();
	}

	bool debugScenes;


	/// <summary>
	/// Lays out one button per scene in rows of ten. A row opens when i%10 == 0 and closes when
	/// i%10 == 9 or on the last entry; with 23 scenes the rows hold 10, 10 and 3. A null entry
	/// keeps its spacing but gets no button.
	/// </summary>
	public void DebugGUI_Scenes()
	{
		SceneInfo[] sc = SceneDataLibrary.Get().sceneInfo;
		GUILayout.Space(30);
		for (int i = 0; i < sc.Length; i++)
		{
			if(i%10 == 0)
				GUILayout.BeginHorizontal();
			SceneInfo s = sc[i];
			if(s != null)
			{
				if (GUILayout.Button (s.sceneVisualName)) 
				{
					// Pressing a button builds a walk transition to that scene and starts the full
					// load chain.
					sceneTransition = new SceneTransition (s.sceneTag, 0, 0.4f, 0.4f, SceneTransition.TravelMode.walk);
					BeginLoadScene();
				}	
			}
			GUILayout.Space(10);
			if(i%10 == 9 || i == sc.Length - 1)
			{
				GUILayout.EndHorizontal();
				GUILayout.Space(15);
			}

		}
	}

	public void Instance_DebugGUI() 
	{
		
		if(GUILayout.Button ("check snow days1")) 
		{
			// Rolls 300 days in a row, which fills historicalDays for checking how often snow
			// comes up.
			for(int i = 0; i < 300; i++)
				NewDay();
		}


		if(GUILayout.Button ("check snow days2")) 
		{
			// Orders the history by enum value, so the trailing run no longer reflects recency
			// afterwards.
			historicalDays.Sort();
		}
				
		if(GUILayout.Button ("check snow days")) 
		{

			Debug.Log(HowManyRecentConsecutiveSnowDays());
		}

		if(GUILayout.Button ("halt time")) 
		{
			gameRunning = false;
		}
		if(GUILayout.Button ("resume time")) 
		{
			gameRunning = true;

		}

		GUILayout.Box("scenes: ");
		if(GUILayout.Button ("scenes")) 
		{
			debugScenes = !debugScenes;
		}

		if(debugScenes)
		DebugGUI_Scenes();


		GUILayout.Box(" ");
		
		if(GUILayout.Button ("11:59pm")) 
		{
			SkipToMidnight();
		}
		if(GUILayout.Button ("hour++")) 
		{
			SkipOneHour();
		}

	}
	/// <summary>
	/// Forces ticks until the clock equals its current value plus 60, wrapped into 0..1439; from
	/// 1400, for example, the target is 20 on the next day. Forced ticks skip the state checks, but
	/// NPC schedules are not ticked.
	/// </summary>
	public void SkipOneHour()
	{
		int newTime = I().timeOfDayInTicks + 60;
		newTime = newTime %= 60*24;
		while(I().timeOfDayInTicks != newTime)
			Tick(true,true,false);
	}
	/// <summary>
	/// Ticks up to 1439 and then once more, so the clock moves on toward 1440, where Tick rolls
	/// over into NewDay.
	/// </summary>
	public void SkipToMidnight()
	{
		while(timeOfDayInTicks != 1439)
			Tick(true,true,false);
		Tick(true,true,false);
	}

	/// <summary>
	/// Sets today's weather and makes the newest history entry match it. If the history is null or
	/// empty, it starts the history with this tag.
	/// </summary>
	public void SetTodayTag(DayTag day)
	{
		todayTag = day;
		if(historicalDays == null || historicalDays.Count == 0)
		{
			historicalDays = new List<DayTag>();
			historicalDays.Add(day);
			return;
		}

		historicalDays[historicalDays.Count-1] = day;
	}

	/// <summary>
	/// Builds a new game. day starts one below the scenario's start day because NewDay adds one,
	/// and the forced sunny tag becomes today. MetaManager.gameLoading stays true for the whole
	/// setup and is cleared at the end.
	/// </summary>
	public void FirstEverDay()
	{
		MetaManager.I().gameLoading = true;
		day = StartingScenario.Get().startDay-1;
		// Fetches the status for every integer from 0 up to the number of NPCName names. This
		// covers the whole enum only when its values run from zero without gaps.
		for(int i = 0; i < System.Enum.GetNames(typeof(NPCName)).Length; i++)	
		{
			NPCStatus.Get((NPCName)i);
		}
		NewDay(DayTag.sunny);
		WorldManager.I().CreateRegionLog(SceneTag.mamoonia);
		WorldManager.I().CreateRegionLog(SceneTag.nullwhere_legacy);
		WorldManager.I().CreateRegionLog(SceneTag.peaksnubs);
		WorldManager.I().CreateRegionLog(SceneTag.colouredSceneB);
		WorldManager.I().CreateRegionLog(SceneTag.newBadgetown_whitebox);
		WorldManager.I().CreateRegionLog(SceneTag.portForward);
		WorldManager.I().CreateRegionLog(SceneTag.pantsabearHill);
		WorldManager.I().CreateRegionLog(SceneTag.danceBarn);
		WorldManager.I().CreateRegionLog(SceneTag.mossprouts);
		WorldManager.I().CreateRegionLog(SceneTag.frunbunsClubhouse);
		WorldManager.I().CreateRegionLog(SceneTag.playerFarm);
		WorldManager.I().CreateRegionLog(SceneTag.townhall);
		WorldManager.I().CreateRegionLog(SceneTag.badgetownTowerRoom);
		WorldManager.I().CreateRegionLog(SceneTag.testingScene1);
		WorldManager.I().CreateRegionLog(SceneTag.badgetownWilds);
		WorldManager.I().CreateRegionLog(SceneTag.nullwhereTrail);
		InventoryManager.I().money = StartingScenario.Get().money;
		// An empty scenario name keeps the existing player name. The marker "**randomizeme**" is
		// then swapped for a name from the random list.
		InventoryManager.I().playerName = StartingScenario.Get().playerName == "" ? InventoryManager.I().playerName : StartingScenario.Get().playerName;
        if(InventoryManager.I().playerName == "**randomizeme**")
            InventoryManager.I().playerName = RandomPlayerName();
		TileStuff.TileManager.I().PrewarmTiles(SceneTag.playerFarm);
		TileStuff.TileManager.I().PrewarmTiles(SceneTag.playerHouse);
		StartingScenario.Get().PrePlacedItems();
		StartingScenario.Get().PlacePreExistingPickups();
		WorldManager.I().GrowNewWildObjects(true);
		InventoryManager.I().FirstEverDay();
		OobletManager.I().ForcePlayerOoblets(StartingScenario.Get().starterOoblets, false);
		InventoryManager.I().playerMoveSet = BattleMoveSet.ClonedMoveset_Simple(BattleLibrary.Get().playerMoveSet);
		// Set after NewDay, because NewDay resets both clocks to zero.
		ticksAsFloat = StartingScenario.Get().startTime;
		timeOfDayInTicks = StartingScenario.Get().startTime;
		QuestBoardQuest.NewDay();
		WorldManager.I().Hanker();
		WorldManager.I().InitializeWorldUnlocksAndTownProjects();
		CraftingRecipe.DayOneAutoUnlock();
		RegionData.DiscoveryItem_Data.DayOne();
		MetaManager.I().gameLoading = false;
	}

	/// <summary>
	/// The int overload of Random.Range excludes its upper bound, so any index in the array can be
	/// picked; the list needs at least one name.
	/// </summary>
	string RandomPlayerName()
	{
		string[] names = TextLibrary.Get().randomPlayerNames;
		return names[UnityEngine.Random.Range(0, names.Length)];
	}

	public void FastTickForward(int amt)
	{
		for(int i = 0; i < amt; i ++)
		{
			Tick(true, true, true);
		}
	}
	/// <summary>
	/// Ticks until the clock reads time-1 and then once more, ending on time when tickAmount is
	/// whole. Ooblet jobs run on these ticks, unlike the debug skips.
	/// </summary>
	public void FastTickUntil(int time)
	{
		while(timeOfDayInTicks != time-1)
			Tick(true,true,true);
		Tick(true,true,true);
	}

	float lastTimeStateChanged;
	float lastTimeModalOpen;

	public float GetTimeSinceLastStateChange()
	{
		return Time.unscaledTime - lastTimeStateChanged;
	}
	public float GetTimeSinceModalOpen()
	{
		return Time.unscaledTime - lastTimeModalOpen;
	}
	public GameState currentState;

	/// <summary>
	/// Lets the timer-driven Tick keep running while a modal UI is open.
	/// </summary>
	public static bool forceAllowTickDespiteModal;
	
	/// <summary>
	/// Does nothing if already in the target state. A delay above 0.01 seconds waits in real time
	/// and then calls this method again, so if the state has meanwhile become the target, the
	/// delayed call changes nothing. lastTimeStateChanged uses unscaled time so that time-scale
	/// easing does not skew GetTimeSinceLastStateChange.
	/// </summary>
	public void TransitionState(GameState to, float delay = 0)
	{
		if(to == currentState)
			return;
			
			Debug.Log("<color=yellow>"+to+"</color>");
		if(delay > 0.01f)
		{
			StartCoroutine(TransitionState_Delay(to, delay));
			return;
		}
		currentState = to;
		lastTimeStateChanged = Time.unscaledTime;
	}

	public void GoToNormalState()
	{
		TransitionState(GameState.normal);
	}

	IEnumerator TransitionState_Delay(GameState to, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		TransitionState(to);
	}

	public bool InNormalState()
	{
		return currentState == GameState.normal;
	}
	
	public static bool NotNormalState()
	{
		return !I().InNormalState();
	}
	public bool InNormalOrFurniturePlacementState()
	{
		return currentState == GameState.normal || currentState == GameState.furniturePlacement;
	}

	/// <summary>
	/// Counts the snowy entries at the end of historicalDays and stops at the first entry that is
	/// not snow. For sunny, snowy, snowy the result is 2; for an empty list it is 0.
	/// </summary>
	int HowManyRecentConsecutiveSnowDays()
	{
		int count = 0;
		for(int i = 0; i < historicalDays.Count; i ++)
		{
			if(historicalDays[(historicalDays.Count-(i+1))] == DayTag.snowy)
				count ++;
			else
				return count;
		}
		return count;
	}

	/// <summary>
	/// Keeps a snow streak going. After one snowy day, snow always follows; after two, there is a
	/// 50% chance; a run of any other length (0 or 3 and up) gives no forced snow here.
	/// </summary>
	bool SnowChain()
	{
		int days = HowManyRecentConsecutiveSnowDays();
		if(days == 1) return true;
		if(days == 2)
		{
			if(HelperMonkey.PercentBasedChance(50, 100))
				return true;
		}
		return false;

	}
	/// <summary>
	/// Picks tomorrow's weather. It first logs dayPrior, the day now becoming today, into the
	/// history. From day 10 on, if snow has never been recorded, snow is forced. Otherwise it draws
	/// from a pool of 81 sunny, 13 rainy and 6 stormy entries, plus 10 snowy in winter months or 3
	/// otherwise once day &gt; 4. For example, on winter day 6 the pool holds 110 entries with 10
	/// snowy; after a rainy or stormy day those 19 wet entries are removed, leaving 91.
	/// </summary>
	DayTag RandomDaySchedule(DayTag dayPrior)
	{
		if(historicalDays == null)
			historicalDays = new List<DayTag>();


		if(dayPrior != DayTag.unknown)
			historicalDays.Add(dayPrior);

		bool snowyOk = day > 4;

		// Statistics is queried before the streak check, so the first-snow guarantee wins over
		// every other rule.
		if(day >= 10 && Stats.Statistics.I().GetCountOfAction(Stats.ActionType.snowOccured, -1, null) == 0)
			return DayTag.snowy;

		if(snowyOk && SnowChain()) return DayTag.snowy;


		List<DayTag> options = new List<DayTag>();
		for(int i = 0; i < 81; i ++)
			options.Add(DayTag.sunny);
		for(int i = 0; i < 13; i ++)
			options.Add(DayTag.rainy);
		for (int i =0; i < 6; i ++)
			options.Add(DayTag.stormy);
		
		bool winter = WinterDate();

		for(int i = 0 ; i < (winter ? 10 : 3); i ++)
		{
			if(snowyOk)	
			options.Add(DayTag.snowy);
		}

		if(dayPrior == DayTag.rainy || dayPrior == DayTag.stormy)
			options.RemoveAll(IsRainyOrStormy);


		return options[UnityEngine.Random.Range(0,options.Count)];
	}
	bool IsRainyOrStormy(DayTag tag)
	{
		return tag == DayTag.rainy || tag == DayTag.stormy;
	}

	/// <summary>
	/// Night runs from tick 1260 (21 * 60) through the end of the day and from 0 up to 359 (before
	/// 6 * 60).
	/// </summary>
	public bool IsNight()
	{
		if(timeOfDayInTicks >= 21 * 60)
			return true;
		if(timeOfDayInTicks < 6 * 60)
			return true;
		return false;
	}

	

	public void OneTick()
	{
		Tick(true, false, false);
	}

	[System.NonSerialized]
	bool wholeTick;

	/// <summary>
	/// Advances the clock by one fractional step. Outside the game meta state nothing happens.
	/// Unless forced, it also needs gameRunning, the normal state and no modal open (or the modal
	/// override). The per-tick calls to the world, tile, ambience and energy managers run only when
	/// the floor of the clock changed. If tickAmount were 0.25, four calls would go by per whole
	/// tick and only one of them would set wholeTick.
	/// </summary>
	void Tick(bool forceTickRegardlessOfState, bool dontTickNPCSchedules, bool doTickOobletJobs = true)
	{
		if(MetaManager.I().state != MetaManager.MetaManagerState.game)
			return;
		if(!forceTickRegardlessOfState)
		{
			if(!gameRunning)
				return;
			if(!InNormalState())
				return;
			if(UIManager.I().modalOpen && !forceAllowTickDespiteModal)
				return;
		}

		wholeTick = false;
		int lastTick = timeOfDayInTicks;

		ticksAsFloat+=DataLibrary.Get().tickAmount;
		timeOfDayInTicks = Mathf.FloorToInt(ticksAsFloat);

		// lastTick now holds the difference in whole ticks, usually 0 or 1. It is taken before
		// NewDay can reset the clock.
		lastTick = timeOfDayInTicks - lastTick;	//how many ticks passed with the tick that just happened

		ticksGameRunning += lastTick;

		if(timeOfDayInTicks != lastWholeTick)
		{
			wholeTick = true;
			lastWholeTick = timeOfDayInTicks;
		}

		if(specialFeature_tenMinuteLoop)
			TenMinuteLoop();
		
		// On rollover the clock is reset here, but lastWholeTick still holds the value reached
		// before the reset, so the per-tick managers below receive that value on this tick.
		if(timeOfDayInTicks >= 1440)
			NewDay();
		
		if(wholeTick)
		{
			WorldItemManager.I().Tick(lastWholeTick);
			TileStuff.TileManager.I().Tick(lastWholeTick);
			AmbienceManager.I().RefreshTimeOfDay(IsNight() ? 2 : 1);
			InventoryManager.I().EnergyTick();
		}
		if(OobletManager.instance != null)
		{
			if(doTickOobletJobs)
				OobletManager.I().Tick(wholeTick, timeOfDayInTicks);
		}
		if(InventoryManager.instance != null)
			InventoryManager.I().Tick(wholeTick);
		
		WorldManager.I().Tick(wholeTick, !dontTickNPCSchedules);
		QuestManager.I().Tick();
	}

	/// <summary>
	/// Keeps the clock inside [from, from+10]. A value above from+10 or below from snaps back to
	/// from; with from = 600, tick 611 becomes 600, while 610 itself still occurs.
	/// </summary>
	public void TenMinuteLoop()
	{
		int maxTime = specialFeature_tenMinuteLoopFrom + 10;
		int minTime = specialFeature_tenMinuteLoopFrom;
		if(timeOfDayInTicks > maxTime)
		{
			timeOfDayInTicks = minTime;
			ticksAsFloat = timeOfDayInTicks;
		}
		else if(timeOfDayInTicks < minTime)	
		{
			timeOfDayInTicks = minTime;
			ticksAsFloat = timeOfDayInTicks;
		}
	}

	/// <summary>
	/// Starts a new day at tick 0. Without a forced tag, yesterday takes today's tag, today takes
	/// tomorrow's, and a new tomorrow is rolled. A forced tag becomes today instead. In both cases
	/// the old tomorrowTag is what RandomDaySchedule adds to the history.
	/// </summary>
	void NewDay(DayTag forceDayTag = DayTag.unknown)
	{
		ticksAsFloat = 0;
		timeOfDayInTicks = 0;
		day ++;
		DayTag today = forceDayTag == DayTag.unknown ? tomorrowTag : forceDayTag;

		// WorldEventChain gets the day's weather before the tags shift.
		WorldEventChain.NewDay(day, today);

		if(forceDayTag == DayTag.unknown)
		{
			DayTag cachedTomarr = tomorrowTag;
			yesterdayTag = todayTag;
			todayTag = tomorrowTag;
			tomorrowTag = RandomDaySchedule(cachedTomarr);
		}
		else
		{
			DayTag cachedTomarr = tomorrowTag;
			yesterdayTag = todayTag;
			todayTag = forceDayTag;
			tomorrowTag = RandomDaySchedule(cachedTomarr);
		}

		LightingSystem ls = FindObjectOfType<LightingSystem>();
		if(ls != null)
			ls.FetchAppropriateLightingSettings();
		ShopManager.I().NewDay();
		WorldManager.I().NewDay(day);
		TileStuff.TileManager.I().NewDay(todayTag);
		Stats.Statistics.I().NewDay(todayTag);
	}

	/// <summary>
	/// Fraction of the day passed; tick 720 gives 0.5.
	/// </summary>
	public float TimeAsPercentage()
	{
		float pct = (float)timeOfDayInTicks / 1440f;
		return pct;
	}

	float lastTick;
	public bool regularTickSuspended;

	/// <summary>
	/// Runs Tick at most once per timeBetweenTicks seconds, or once per 0.1 seconds while the debug
	/// speed input is held. It measures with scaled Time.time, so a faster time scale also speeds
	/// up the ticking.
	/// </summary>
	public void Ticker()
	{
		if(regularTickSuspended)
			return;
		bool debug = InputController.I().DebugSpeedGame();
		if(Time.time >= (lastTick + (debug ? 0.1f : DataLibrary.Get().timeBetweenTicks)))
		{
			Tick(false, false);
			lastTick = Time.time;
		}
	}

	void Update()
	{
		if(UIManager.instance != null)
		{
			if(UIManager.I().modalOpen)
			{
				lastTimeModalOpen = Time.unscaledTime;
			}
		}
		Ticker();

		if(!dontChangeTimeScale && gameRunning)
		{
			if(InputController.I().DebugSpeedGame() || alwaysFast)
				SetDesiredTimeScale(spedTimeScale);
			else
				SetDesiredTimeScale(normalTimeScale);
		}
		// Eases the time scale toward the target at a rate of 5 per real second, so speed changes
		// blend in instead of jumping. Changing desiredTimeScale only takes effect through this
		// line.
		Time.timeScale = Mathf.Lerp(Time.timeScale, desiredTimeScale, Time.unscaledDeltaTime*5f);
			// The x-ray material fades to the clearsight colour only while the state is normal and
			// clearsight is enabled; otherwise it fades to black.
			DataLibrary.Get().xrayMat.color = Color.Lerp(DataLibrary.Get().xrayMat.color, (currentState == GameState.normal && DeveloperSettings.Get().clearsightEnabled) ? GraphicsLibrary.Get().clearsightColor : Color.black, Time.unscaledDeltaTime*10);

	}

	const bool disablefifo = true;
	public const bool includeGimble = false;
	
	/// <summary>
	/// Starts the fade to black and queues LoadScene on the fade's completion delegate, so the
	/// actual load begins only once the screen is dark. Ambience comes from the scene tag if one is
	/// set, and otherwise from the scene name.
	/// </summary>
	public void BeginLoadScene()
	{
		try
		{
			StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(sceneTransition._fifoTime, 0f, sceneTransition.fadeMode));
			FadeInFadeOut.I().completeDelegate += LoadScene;
			AudioLibrary.AmbientAudioProperties sceneStuff;
			if(sceneTransition._sceneTag != SceneTag.notApplicable)
				sceneStuff = AudioLibrary.Get().GetAmbienceFor(sceneTransition._sceneTag);
			else
				sceneStuff = AudioLibrary.Get().GetAmbienceFor(sceneTransition._scene);
			
			if(sceneTransition.doPlayMusic)
				AudioStuffForSceneChangedWhenCan(sceneStuff);
		}
		catch (System.Exception e)
		{
			DebugGUI.OobletsException("something went wrong in Begin Load Scene", e);
		}
	}

    void AudioStuffForSceneChangedWhenCan(AudioLibrary.AmbientAudioProperties sceneStuff)
    {
    	StartCoroutine(AudioStuffForSceneChangedWhenCan_Routine(sceneStuff));
    }
    /// <summary>
    /// Waits until the screen is fully black, plus one frame, before changing music and ambience,
    /// so the switch is hidden by the fade.
    /// </summary>
    IEnumerator AudioStuffForSceneChangedWhenCan_Routine(AudioLibrary.AmbientAudioProperties sceneStuff)
    {
	    while(!FadeInFadeOut.TotallyBlack()) yield return null;
		yield return null;
		    
	    MusicTag musTag = sceneStuff.RandomMusicBecauseSceneChanged();
		    
		    
	    float progress = MusicManager.I().NoFadeInIfMusicProgressIsZero(musTag, 1);
	    MusicManager.I().TransitionToThisMusic(musTag, 1, progress, 0.5f);
		    
		    
	    AmbienceManager.I().PlayAmbience(sceneStuff.GetAmbienceNow(todayTag, IsNight()));
	    

	    yield return new WaitForSeconds(0.5f);
    }

	public void LoadScene()
	{
		FancyCameraMovement.isGoing = false;
		try
		{
			WorldManager.I().SceneBeganLoad(sceneTransition._sceneTag);
		}
		catch (System.Exception e)
		{
			DebugGUI.OobletsException("WorldManager.I().SceneBeganLoad - fail", e);
		}

		try
		{
			StartCoroutine(LoadSceneRoutine(sceneTransition._timeBetweenFifo));
		}
		catch (System.Exception e)
		{
			DebugGUI.OobletsException("couldn't do load scene routine", e);
		}
	}

	/// <summary>
	/// currentScene is set to notApplicable while the load runs, so InNonGameScene reports true
	/// until the active scene's name matches the target, compared without regard to case.
	/// </summary>
	IEnumerator LoadSceneRoutine(float delay)
	{
		yield return new WaitForSeconds(delay + 0.1f);
		currentScene = SceneTag.notApplicable;
		SceneManager.LoadSceneAsync(sceneTransition._scene);
		while(SceneManager.GetActiveScene().name.ToLower() != sceneTransition._scene  .ToLower()) yield return null;
		currentScene = sceneTransition._sceneTag;
		EndLoadScene();
	}

	
	public bool temporarySaveDisable;
	public bool temporaryAutosaveDisable;

	/// <summary>
	/// Calls SceneLoaded_Initialize on every active MonoBehaviour in the new scene that implements
	/// ICustomGameBehaviour.
	/// </summary>
	void InitializeCustomGameBehaviours()
	{
		MonoBehaviour[] allBehaviours = FindObjectsOfType<MonoBehaviour>();
		foreach(MonoBehaviour monoBehav in allBehaviours)
		{
			if(monoBehav is ICustomGameBehaviour)
			{
				((ICustomGameBehaviour)monoBehav).SceneLoaded_Initialize();
			}
		}
	}
	/// <summary>
	/// Finishes the load by travel mode. Each mode check sits in its own try block, so an exception
	/// in one branch is logged and the later checks still run. Non-game scenes only fade back in
	/// and skip the player setup. Balloon and balloonOverworld call CompleteLoadScene(false), which
	/// does not switch to the cutscene state; the overworld branch sets the balloon state itself.
	/// </summary>
	void EndLoadScene()
	{
		SceneTransition.TravelMode mode = sceneTransition._modeOfTravel;
		try{
			if(SceneData.instance != null)
				SceneData.instance.Init();
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("couldn't init sceneData instance", e);
		}

		SetDesiredTimeScale(1);

		try{
			MetaManager.I().SceneLoaded(sceneTransition._scene.ToLower(), sceneTransition._sceneTag);
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

		try{
			InitializeCustomGameBehaviours();
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

		try{
			if(TransitioningToNonGameScene())
			{
				StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(sceneTransition._fifoTime, 0.5f, sceneTransition.fadeMode));			
		    	return;
			}
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

		try{
			if(mode == SceneTransition.TravelMode.balloon)
			{
				EndLoadScene_Balloon();
				CompleteLoadScene(false);
				return;
			}
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}
		try{
			if(mode == SceneTransition.TravelMode.walk)
			{
				EndLoadScene_Walk();
				CompleteLoadScene();
				return;
			}
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}
		try{
		 	if(mode == SceneTransition.TravelMode.wake)
			{
				EndLoadScene_Wake();
				CompleteLoadScene();
				return;
			}
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

		try{
		 	if(mode == SceneTransition.TravelMode.balloonOverworld)
			{
				EndLoadScene_Overworld();
				CompleteLoadScene(false);
				return;
			}
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

		try{
			if(mode == SceneTransition.TravelMode.fromSave)
			{
				EndLoadScene_FromSave();
				CompleteLoadScene();
				return;
			}
		}	    catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}
				try{
			if(mode == SceneTransition.TravelMode.simpleWalk ||  mode == SceneTransition.TravelMode.simplestWalk)
			{
				// simpleWalk moves the camera onto the player; simplestWalk leaves the camera
				// alone.
				EndLoadScene_SimpleWalk(!(mode == SceneTransition.TravelMode.simplestWalk));
				CompleteLoadScene();
				return;
			}
		}	    catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

						try{
			if(mode == SceneTransition.TravelMode.trueInstant)
			{
				CompleteLoadScene();
				return;
			}
		}	    catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}

		try{
			if(mode == SceneTransition.TravelMode.fromOobCoop)
			{
				EndLoadScene_FromOobCoop();
				CompleteLoadScene();
				return;
			}
		}	    catch (System.Exception e)
		{
			DebugGUI.OobletsException("", e);
		}
	}

	bool TransitioningToNonGameScene()
	{
		string newSceneName = sceneTransition._scene.ToLower();
		return newSceneName == "splash"
			|| newSceneName == "testcutscene"
			|| newSceneName == "disclaimer"
			|| newSceneName == "emptyscene";
	}

	/// <summary>
	/// Moves to cutscene unless told not to, notifies the world, item and tile managers, and fires
	/// sceneWasLoaded_action once, clearing it so each subscriber runs for a single load only. It
	/// then fades back in and, if enterNormalMode is set, adds NormalState to the fade's completion
	/// so control returns when the fade ends.
	/// </summary>
	void CompleteLoadScene(bool trnsState = true)
	{
		try{
			if(trnsState)
				TransitionState(GameState.cutscene);
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("could not transition state", e);
		}
		
		currentScene = sceneTransition._sceneTag;

		try{
			WorldManager.I().SceneWasLoaded(sceneTransition._sceneTag);
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("WorldManager scene load failed", e);
		}
		try{
			if(sceneWasLoaded_action != null)
			{
				sceneWasLoaded_action();
				sceneWasLoaded_action = null;
			}
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("scene was loaded callback action failed", e);
		}
		try{
			WorldItemManager.I().SceneWasLoaded();
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("WorldItemManager scene load failed", e);
		}
		try{
			TileStuff.TileManager.I().SceneWasLoaded();
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("TileManager scene load failed", e);
		}
		try{
			MakeSureTheresAnInputController();
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("InputController init failed", e);
		}
		try{
			StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(sceneTransition._fifoTime, 0.5f, sceneTransition.fadeMode));
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("couldn't fade to not black - coroutine", e);
		}
		try{
			if(sceneTransition.enterNormalMode)
				FadeInFadeOut.I().completeDelegate += NormalState;
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("enter normal mode, couldn't add complete delegate", e);
		}
		try{
			InputController.I().SceneLoaded();
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("InputController scene loaded fail", e);
		}
		try{
			sceneTransition.complete = true;
		} catch (System.Exception e)
		{
			DebugGUI.OobletsException("couldn't mark sceneTransition as complete", e);
		}
	}
	void NormalState()
	{
		TransitionState(GameState.normal);
	}

	/// <summary>
	/// Parents the player and every current follower under the arriving balloon's playerStand,
	/// zeroing their local transforms so they ride in the basket.
	/// </summary>
	void EndLoadScene_Balloon()
	{
		Transform playerStand = FindObjectOfType<HotAirBalloonCaller>().ArriveBalloon().transform.Find("playerStand");
		Transform entrance = SceneData.instance.GetSceneConnection(SceneTag.notApplicable).transform;

		MakePlayer(entrance.position, entrance.rotation); 
		OobletManager.I().LoadTheBabies(sceneTransition);
		
		Player.instance.DisableForBeingMovedInCode();
		Player.instance.transform.parent = playerStand;
		Player.instance.transform.localPosition = Vector3.zero;
		Player.instance.transform.localRotation = Quaternion.identity;

		List<PlayerOoblet> followers = OobletManager.I().GetCurrentFollowBabies();
		for(int i = 0; i < followers.Count; i ++)
		{
			followers[i].followBaby.OC().DisableForBeingMovedInCode();
			followers[i].followBaby.transform.parent = playerStand.transform;
			followers[i].followBaby.transform.localPosition = Vector3.zero;
			followers[i].followBaby.transform.localRotation = Quaternion.identity;    
		}
	}

	/// <summary>
	/// Puts a balloon controller at the landing trigger of the scene just left. The player is
	/// created at the origin, attached to the basket's hook with local values kept, and stripped of
	/// its animation and layer components. The camera then snaps to follow the balloon.
	/// </summary>
	void EndLoadScene_Overworld()
	{
		GameObject g = GameObject.Instantiate(DataLibrary.Get().balloonControllerPrefab);
		g.transform.position = OverworldLandingTrigger.FindTrigger(sceneTransition._sceneFrom).transform.position;


		MakePlayer(Vector3.zero, Quaternion.identity); 
		Player.instance.DisableForBeingMovedInCode();
		
		
		Transform basketHook = g.GetComponent<BalloonController>().lookBasket.Find("hook");
		Transform npcHook = g.GetComponent<BalloonController>().lookBasket.Find("npcHook");
		Player.instance.transform.SetParent(basketHook, false);

		GameObject badNPC = null;

		GameObject pgo = Player.instance.gameObject;
		HelperMonkey.DestroyComponentInChildren<VerticalLerper>(pgo);
		HelperMonkey.DestroyComponentInChildren<PlayerAnimator>(pgo);
		HelperMonkey.DestroyComponentInChildren<PlayerLayerController>(pgo);
		HelperMonkey.DestroyComponentsInChildren<FloppySpine>(pgo);
		CameraLerp.instance.ChangeTarget(g.transform, false);
		CameraLerp.instance.SwitchState("balloonController");
		CameraLerp.instance.InstantSnapToState();
		I().TransitionState(GameState.balloon);

		pgo.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/Neck").localScale = Vector3.one*11.69332f;
		HelperMonkey.ZeroTransform(pgo.transform);
	}

	void MakeSureTheresAnInputController()
	{
		if(InputController.instance == null)
		{
			InputController.I();
		}
	}

	void EndLoadScene_FromSave()
	{
		Vector3 pos = MetaManager.I().lastKnownPosition;
		Quaternion rot = MetaManager.I().lastKnownRotation;
		MakePlayer(pos, rot);
		Player.instance.Arrive();
		OobletManager.I().LoadTheBabies(sceneTransition);
		
		StartCoroutine(CameraLerp.instance.SceneLoad_Walk());
	}

	/// <summary>
	/// Instantiates the player prefab only when no player exists. An existing player is returned
	/// as-is, and pos and rot are ignored.
	/// </summary>
	public Player MakePlayer(Vector3 pos, Quaternion rot)
	{
		if(Player.instance == null)
			Player.instance = GameObject.Instantiate(DataLibrary.Get().playerPrefab2, pos, rot).GetComponent<Player>();
		
		PlayerCreator.worldInstance = Player.instance.GetComponentInChildren<PlayerCreator>();
		return Player.instance;
	}

	/// <summary>
	/// A custom entrance name, when given and not the text "null", sets the position; the rotation
	/// always comes from the scene connection for the scene just left.
	/// </summary>
	void EndLoadScene_Walk()
	{
		SceneEntrance entrance = SceneData.instance.GetSceneConnection(sceneTransition._sceneFrom);

		Transform customEntrance = null;
		if(!string.IsNullOrEmpty(sceneTransition.customEntrance) && sceneTransition.customEntrance != "null")
			customEntrance = GameObject.Find(sceneTransition.customEntrance).transform;

		MakePlayer(customEntrance == null ? entrance.Player().position : customEntrance.position, entrance.Player().rotation); 
		Player.instance.Arrive(entrance.playerWalkDistance);
		OobletManager.I().LoadTheBabies(sceneTransition);
		
		StartCoroutine(CameraLerp.instance.SceneLoad_Walk());
	}
	void EndLoadScene_SimpleWalk(bool cam = true)
	{
		SceneEntrance entrance = SceneData.instance.GetSceneConnection(sceneTransition._sceneFrom);

      	Transform customEntrance = null;
		if(!string.IsNullOrEmpty(sceneTransition.customEntrance) && sceneTransition.customEntrance != "null")
			customEntrance = GameObject.Find(sceneTransition.customEntrance).transform;

		MakePlayer(customEntrance == null ? entrance.Player().position : customEntrance.position, entrance.Player().rotation); 
		Player.instance.SimpleArrive();
		OobletManager.I().LoadTheBabies(sceneTransition);
		if(cam)
		{
			CameraLerp.instance.ChangeTargetToPlayer();
			CameraLerp.instance.DefaultState();
			CameraLerp.instance.InstantSnapToState();
		}
	}
	[System.NonSerialized]
	public Vector3[] lastCoopEnteredPositionRotation;
	void EndLoadScene_FromOobCoop()
	{
		// Anything other than exactly two entries falls back to a simple walk arrival.
		if(lastCoopEnteredPositionRotation.Length != 2)
		{
			EndLoadScene_SimpleWalk();
			return;
		}
		// The stored rotation is turned a half turn about the vertical axis before the player is
		// placed.
		MakePlayer(lastCoopEnteredPositionRotation[0], Quaternion.Euler(lastCoopEnteredPositionRotation[1])*Quaternion.Euler(0,180,0)); 
		Player.instance.SimpleArrive();
		Player.instance.GetComponent<PlayerAnimator>().OverrideIdleAnimation((AnimationClip)null);



		OobletManager.I().LoadTheBabies(sceneTransition);
		CameraLerp.instance.ChangeTargetToPlayer();
		CameraLerp.instance.DefaultState();
		CameraLerp.instance.InstantSnapToState();
	}


	void EndLoadScene_Wake()
	{
		Transform entrance = GameObject.Find("wakeHook").transform;
		MakePlayer(entrance.position, entrance.rotation); 
		Player.instance.SimpleArrive();
		OobletManager.I().LoadTheBabies(sceneTransition);
		
		StartCoroutine(CameraLerp.instance.SceneLoad_Walk());
	}

	/// <summary>
	/// True in months 1 and 12, and in month 11 only when the year matches the one checked here.
	/// RandomDaySchedule uses this to raise the snowy share of the pool.
	/// </summary>
	public static bool WinterDate()
	{
		bool _2020 = (System.DateTime.Now.Year == 2020);
		switch(System.DateTime.Now.Month)
		{
			case 11: 
				return _2020 ? true : false;
			case 1: case 12: return true;
			default: return false;
		}
	}

	/// <summary>
	/// True during months 10 and 11.
	/// </summary>
	public static bool HalloweenDate()
	{
		return System.DateTime.Now.Month >= 10 && System.DateTime.Now.Month <= 11;
	}
	
	

	public int savedIndex {get;set;}
	public bool isSaved {get;set;}
	public void Save()
	{
		new OobSave.GameManager_Save().Save(this);
	}
	

	/// <summary>
	/// Turns off the ten-minute loop, since it would keep the clock from reaching the target. It
	/// enters the cutscene state and runs SleepTilTime once the fade to black completes.
	/// </summary>
	public void BeginSleepTil(int ticks)
	{
		I().specialFeature_tenMinuteLoop = false;
		TransitionState(GameState.cutscene);
		targetTime = ticks;
		FadeInFadeOut.I().completeDelegate += SleepTilTime;
		StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(0.65f, 1, FadeInFadeOut.fademode.both));
	}

	/// <summary>
	/// notApplicable is also the value set while a scene is loading, so this reports true during
	/// loads.
	/// </summary>
	public bool InNonGameScene()
	{
		return I().WhatSceneAreWeIn() == SceneTag.reuseableNonGameScenes || I().WhatSceneAreWeIn() == SceneTag.notApplicable;
	}
	int sleepHours;
	int targetTime;
	/// <summary>
	/// Always ticks at least once, so a target equal to the current time runs a full day before
	/// stopping. Each loop pass adds one to the player's energy, whether or not a whole tick
	/// passed. After the loop, either the day summary is shown with EndSleep as its callback, or
	/// EndSleep runs at once.
	/// </summary>
	void SleepTilTime()
	{
		int newTime = targetTime;
		try{
			Tick(true, true, true);
		}
		catch (System.Exception e)
		{
			DebugGUI.OobletsException("sleep tick fail, A", e);
		}
		while(I().timeOfDayInTicks != newTime)
		{
			try{
				Tick(true, true, true);
			}
			catch (System.Exception e)
			{
				DebugGUI.OobletsException("sleep tick fail, B", e);
			}

			if(wholeTick)
			{
            	try{
					TickOobletDrops();
				}
				catch (System.Exception e)
				{
					DebugGUI.OobletsException("Tick ooblet drops fail, A", e);
				}
			}
			InventoryManager.I().currentPlayerEnergy++;
		}
		if(SleeperBed.doDaySummary)
		{
			UIManager.I().GetPanel<UI_DaySummary>();
			UI_DaySummary.action+= EndSleep;
		}
		else
		{
			EndSleep();
		}
		SleeperBed.doDaySummary = false;
	}

	/// <summary>
	/// Runs only on whole-hour ticks. Each gleamy player ooblet then has a 2% chance to drop one
	/// oobsidian at a random drop hook on the farm.
	/// </summary>
	void TickOobletDrops()
	{
		if(I().timeOfDayInTicks % 60 != 0)
			return;

		Transform drops_haikus = SceneDataLibrary.Get().oobletDropHooks.transform;
		for(int i = 0; i < OobletManager.I().playerOoblets.Count; i ++)
		{
			if(HelperMonkey.PercentBasedChance(2, 100) && OobletManager.I().playerOoblets[i].stats.rarity == OobletSpeciesData.SpeciesVariation.Rarity.gleamy)
			{
				
				Vector3 dropLoc = drops_haikus.GetChild(UnityEngine.Random.Range(0, drops_haikus.childCount)).position;
				PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("oobsidian"), 1, dropLoc + Vector3.up*0.5f, 0.55f, SceneTag.playerFarm);
			}
		}
	}
	/// <summary>
	/// Sets energy from the sleep UI's result and clears that value. With no bed, it fades in after
	/// a 2 second delay and returns to normal state 2.65 real seconds later; otherwise the bed's
	/// WakeUp takes over.
	/// </summary>
	void EndSleep()
	{
		InventoryManager.I().currentPlayerEnergy = UI_Sleep.resultingEnergy;
		UI_Sleep.resultingEnergy = 0;
		InventoryManager.I().timeSinceSlept = 0;
		if(SleeperBed.currentBed == null) // no sleeper bed theres just no bed
		{
			StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(0.65f, 2, FadeInFadeOut.fademode.both));
			TransitionState(GameState.normal, 1f+1.65f);
		}
		else
		{
			SleeperBed.currentBed.WakeUp();
		}
	}
}
