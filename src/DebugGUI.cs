/*
 * Draws a developer overlay with Unity's immediate-mode GUI and keeps a short list of error
 * messages on screen. Any code can call the static OobletsException, which creates an instance if
 * none exists, skips duplicate messages and time-stamps the rest. Update removes expired messages
 * and opens or closes the menu when backquote is pressed. OnGUI always draws the error list,
 * except on xbox builds. For devs, it then draws a grid of mode buttons. The chosen label is kept
 * in the static debuggingMode, and ModeSpecificDebugGUI matches it to the debug drawer of the
 * system it names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Stats;
using TileStuff;
using TownProjects;
using UnityEngine;
using UnityEngine.SceneManagement;
using Environment = System.Environment;



public class DebugGUI : MonoBehaviour
{
	
	public string testText = "hello";
	/// <summary>
	/// Flipped by backquote in Update, and only when GameManager.BuildIsAuth() is true. While
	/// false, OnGUI draws nothing past the error list.
	/// </summary>
	private bool debugMenuEnabled;

	/// <summary>
	/// ToggleCanvases applies this value first and then flips it, so the first call (value false)
	/// disables every canvas.
	/// </summary>
	private bool canvasesEnabled;

	private Transform freeCamTarget;
	public float camSpeed;

	public bool showFPS;

	public Reward[] test;
	public BattleMove_New testMove;
	/// <summary>
	/// Read once in Awake. On xbox builds the error list is never drawn.
	/// </summary>
	DeveloperSettings.BuildType platform;

	/// <summary>
	/// Null until OobletsException first creates it, unless it is filled in the inspector.
	/// </summary>
	public List<OobletsErrorLog> oobletsExceptions;

	private CameraSetting instancedCameraSetting;
	/// <summary>
	/// Set in Awake. OobletsException creates a new GameObject with this component when it is still
	/// null.
	/// </summary>
	public static DebugGUI instance;

	GameObject testEffect;
	
	public int ql;
	/// <summary>
	/// Gates the custom skin and everything in the menu below the version box.
	/// </summary>
	public static bool iAmADev;

	[Serializable]
	public class OobletsErrorLog
	{
		public string exception;
		public float time;
		
		public OobletsErrorLog(string exception, float time)
		{
			this.exception = exception;
			this.time = time;
		}

		public bool Stale()
		{
			// Uses unscaled time, so pausing or a timeScale of zero does not delay expiry. For
			// example, an entry logged at 3.0 s goes stale once unscaledTime passes 13.0 s.
			return Time.unscaledTime - this.time > 10f;
		}
	}

	private void Awake()
	{
		// Set first, so OobletsException calls made after this reuse this object instead of
		// creating another.
		DebugGUI.instance = this;

		platform = DeveloperSettings.Get().buildType;
		
		// The FPS counter starts off. Update later keeps it in step with fpsIsShown.
		GetComponent<FPS>().enabled = false;

		debuggingMode = "";
		
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		
		// The Misc "Test particles" button walks particleTest in index order after this
		// HelperMonkey call has been applied to it.
		HelperMonkey.RandomizeBuiltinArray<GameObject>(particleTest);

		// True in the editor, or when the token file exists in the user's Documents folder. The
		// path is built by appending a backslash-prefixed file name.
		DebugGUI.iAmADev = GameManager.TokenFileExists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\stelboo.txt") || Application.isEditor;
		
	}
	
	
	/// <summary>
	/// The raw text of the two Screen Resolution fields; "set to test resolution" parses it as
	/// width and height.
	/// </summary>
	string res0, res1;

	public GUISkin skin;
	
	void RenderOobletsExceptions()
	{
		if (platform == DeveloperSettings.BuildType.xbox) return;
		if(oobletsExceptions == null || oobletsExceptions.Count == 0) return;
		GUILayout.Box(DeveloperSettings.Get().VersionString());

		for (int i = 0; i < oobletsExceptions.Count; i++)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Box(oobletsExceptions[i].exception);
			if (GUILayout.Button("x"))
			{
				// Returns right after removing the entry, so the loop never walks over the shifted
				// indices. Later rows reappear on the next GUI pass.
				oobletsExceptions.RemoveAt(i);
				return;
			}
			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// An empty string means no mode is chosen. It is static, so the choice survives scene loads
	/// and new instances.
	/// </summary>
	public static string debuggingMode;
	
	bool playerHidden;

	public Mesh testMesh;
	public Material maskMaterial;
	public OobletsItem sticker2;

	/// <summary>
	/// Ends the music, then destroys the GameObject of each MonoBehaviour whose exact type is not
	/// on the skip list. Subclasses are not spared, and a spared component still goes if another
	/// behaviour on the same GameObject is destroyed. OobletsTOCHolder is spared except on xbox.
	/// Every AudioSource object is removed before the main menu scene loads. Unity defers Destroy
	/// to the end of the frame, so the loop can finish iterating.
	/// </summary>
	public static void RestartApp()
	{
		var bt = DeveloperSettings.Get().buildType;
			
		MusicManager.I().ManualEnd();
			
		var behaviours = FindObjectsOfType(typeof(MonoBehaviour));

		foreach (var a in behaviours)
		{
			if (a.GetType() == typeof(ServiceManager)) continue;
			if (a.GetType() == typeof(InputController)) continue;
			if (a.GetType() == typeof(DataManager)) continue;
			if (bt != DeveloperSettings.BuildType.xbox)
				if (a.GetType() == typeof(OobletsTOCHolder)) continue;
			
			Destroy(((MonoBehaviour)a).gameObject);
		}

		AudioSource[] aa = FindObjectsOfType<AudioSource>();
		foreach (var a in aa)
		{
			Destroy(a.gameObject);

		}
		

		SceneManager.LoadScene("NewMainMenu");
	}
	
	private void OnGUI ()
	{
		GUI.skin = DebugGUI.iAmADev ? skin : null;

		RenderOobletsExceptions();
		
		// With the menu open, a non-dev sees only the version box below the errors.
		if (!debugMenuEnabled) return;

		DateTime buildDate = new DateTime(DeveloperSettings.Get().dateOfBuild);

		GUILayout.Box(DeveloperSettings.Get().VersionString());
		
		if (!DebugGUI.iAmADev) return;


		

		if (GUILayout.Button("test thing"))
		{
			WorldManager.I().TinstleTaskEnded(TownProjectTag.reconstitooterNew);

		}

		// This if governs only the quick-start button. The restart button and the mode grid below
		// are drawn for every dev who reaches here.
		if (UI_NewMainMenu.instance != null)
			if (GUILayout.Button("draw quick start buttons"))
			{
				if (UI_NewMainMenu.instance != null)
					UI_NewMainMenu.instance.DrawDebugScenarioButtons();
			}
			// Placed with an explicit Rect, outside the layout: a 100×50 button in the top-right
			// corner.
			if (GUI.Button(new Rect(Screen.width - 100, 0, 100, 50), "restart app"))
			{
				DebugGUI.RestartApp();
			}

			ReplacementDebugGUI();
	}



	/// <summary>
	/// Each label must match a string in ModeSpecificDebugGUI exactly, or clicking it opens an
	/// empty page.
	/// </summary>
	private void ReplacementDebugGUI()
	{
		GUILayout.BeginHorizontal();
		ModeButton("BattleHandler");
		ModeButton("WorldManager");
		ModeButton("WorldManager_NPCS");
		ModeButton("OobletManager");
		ModeButton("TownProjects");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("GameManager");
		ModeButton("FollowBaby");
		ModeButton("NeighbourAware");
		ModeButton("FreeCam");
		ModeButton("Statistics");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("LightingSystem");
		ModeButton("ShopManager");
		ModeButton("InventoryManager");
		ModeButton("InventoryManager_AddItem");
		ModeButton("AudioManager");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("Misc");
		ModeButton("AchievementManager");
		ModeButton("WorldItemManager");
		ModeButton("UIManager");
	
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("Ooblet Accessories");
		ModeButton("PlayerCreator");
		ModeButton("Player");
		ModeButton("CameraController");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("OobletController");
		ModeButton("QuestManager");
		ModeButton("PlayerAnimationLibrary");
		ModeButton("ManageOoblets");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("ChooseOoblets");
		ModeButton("Battle visual stuff");
		ModeButton("WorldManager_CheckScenes");
		ModeButton("TileManager");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		ModeButton("Screen Resolution");

		ModeButton("Recipes");
		GUILayout.EndHorizontal();

		ModeSpecificDebugGUI(debuggingMode);
		

	}
	
	private void ModeButton(string mode)
	{
		// With no mode chosen, every label is a 150-wide button. Once one is chosen, the other
		// calls draw nothing and the chosen one shows "back", which clears the mode.
		if (DebugGUI.debuggingMode == null || DebugGUI.debuggingMode == "")
		{
			if (GUILayout.Button(mode, GUILayout.Width(150)))
			{
				DebugGUI.debuggingMode = mode;
			}
		}
		if (DebugGUI.debuggingMode == mode && GUILayout.Button("back"))
		{
			DebugGUI.debuggingMode = "";
		}
	}
	
	/// <summary>
	/// Plain string comparisons, so a label with no match draws nothing. Some systems share one
	/// drawer and use the int to pick a page: "OobletManager" calls page 1, "ChooseOoblets" page 2,
	/// "Ooblet Accessories" page 3 and "ManageOoblets" page 4.
	/// </summary>
	private void ModeSpecificDebugGUI(string mode)
	{
		if (mode == "Screen Resolution") DebugScreenResolution();

		if (mode == "ManageOoblets") OobletManager.Static_DebugGUI(4);


		if (mode == "TileManager") TileManager.Static_DebugGUI();
		
		if (mode == "TownProjects") WorldManager.Static_DebugGUI(3);
		if (mode == "GameManager") GameManager.Static_DebugGUI();
		
		if (mode == "AchievementManager") AchievementManager.Static_DebugGUI();
		if (mode == "UIManager") UIManager.Static_DebugGUI();


		if (mode == "OobletManager") OobletManager.Static_DebugGUI(1);
		if (mode == "FollowBaby") FollowBaby.Static_DebugGUI();
		if (mode == "Battle visual stuff") BattleHandler.Static_DebugGUI(1);

		if (mode == "BattleHandler") BattleHandler.Static_DebugGUI(0);
		

		if (mode == "ShopManager") ShopManager.Static_DebugGUI();
		if (mode == "PlayerCreator") PlayerCreator.worldInstance.DebugGUI();
		if (mode == "LightingSystem") LightingSystem.Static_DebugGUI();
		if (mode == "Statistics") Statistics.Static_DebugGUI();

		if (mode == "AudioManager") AudioManager.DebugGUI();
		if (mode == "InventoryManager") InventoryManager.Static_DebugGUI(0);
		if (mode == "WorldItemManager") WorldItemManager.Static_DebugGUI();
		if (mode == "Player") Player.Static_DebugGUI();
		if (mode == "CameraController") CameraLerp.Static_DebugGUI();
		if (mode == "Misc") Misc();
		if (mode == "PlayerAnimationLibrary") PlayerAnimationLibrary.Static_DebugGUI();
		if (mode == "OobletController") OobletController.Static_DebugGUI();
		if (mode == "NeighbourAware") NeighbourAware.Static_DebugGUI();
		if (mode == "WorldManager") WorldManager.Static_DebugGUI(0);
		if (mode == "WorldManager_NPCS") WorldManager.Static_DebugGUI(1);
		if (mode == "WorldManager_CheckScenes") WorldManager.Static_DebugGUI(2);



		if (mode == "InventoryManager_AddItem") InventoryManager.Static_DebugGUI(1);
		if (mode == "QuestManager") QuestManager.Static_DebugGUI();
		if (mode == "ChooseOoblets") OobletManager.Static_DebugGUI(2);
		if (mode == "Ooblet Accessories") OobletManager.Static_DebugGUI(3);
		if (mode == "Recipes") CraftingRecipe.DebugGUI();
	}

	private void DebugScreenResolution()
	{
		float h = Screen.currentResolution.height;
		float w = Screen.currentResolution.width;
		float currentWidth = Screen.width;
		float currentHeight = Screen.height;

		res0 = GUILayout.TextArea(res0);
		res1 = GUILayout.TextArea(res1);
		
		GUILayout.Box("displayWidth " + w);
		GUILayout.Box("displayHeight " + h);
		
		GUILayout.Box("currentWidth " + currentWidth);
		GUILayout.Box("currentHeight " + currentHeight);
		
		GUILayout.Space(100);

		if (GUILayout.Button("set to test resolution"))
		{
			// Both fields must hold integers, such as "1280" and "720", or int.Parse throws and
			// the resolution is left as it was. The current fullscreen mode is kept.
			Screen.SetResolution(int.Parse(res0), int.Parse(res1), Screen.fullScreenMode);
		}
		if (GUILayout.Button("auto fit"))
		{
			MetaManager.VerifyResolutionAppropriate(true, true);
		}

	}


	/// <summary>
	/// Update copies this into the FPS component's enabled flag.
	/// </summary>
	private bool fpsIsShown;
	private FPS fps;

	private void Misc()
	{
		if (GUILayout.Button("test plennys new day")) QuestBoardQuest.NewDay();

		if (GUILayout.Button("never junk get (" + neverJunkGet + ")")) neverJunkGet = !neverJunkGet;

		if (GUILayout.Button("getty"))
		{
			HelperMonkey.I().NewItemGet_Player(sticker2, 0);
		}
		
		if (GUILayout.Button("dev mode =" + DeveloperSettings.Get().devTools)) 
		{
			// Steps to the next DevTools value by ordinal and wraps around. With three names, 2
			// becomes 3 % 3 = 0.
			int i = (int)DeveloperSettings.Get().devTools;
			i++;
			i %= Enum.GetNames(typeof(DeveloperSettings.DevTools)).Length;
			DeveloperSettings.Get().devTools = (DeveloperSettings.DevTools)i;
		}

		if (GUILayout.Button("test"))
		{
			// Copies the player's transform as a walk target, so the NPC walks to where the player
			// stands now.
			Transform walkTarget = HelperMonkey.CopyTransform(Player.instance.transform, true, true, true);
			NPCController.Get(NPCName.bazil).WalkToHere(walkTarget, false, HelperMonkey.PercentBasedChance(50, 100));
		}

		// The label is built by swapping the word "bool" for the current value, shown in yellow
		// through rich text.
		if (GUILayout.Button("energyDeplete = <color=yellow>bool</color>".Replace("bool", SystemToggle.Get().energyDeplete ? "true" : "false")))
		{
			SystemToggle.Get().energyDeplete = !SystemToggle.Get().energyDeplete;
		}

		if (GUILayout.Button("test junk get"))
		{
			Reward[] i = ItemLibrary.Get().GetItemCollection ("tenBunglebuns").itemsAsReward;
			UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(i, NPCName.nobody); 
		}
		
		if (GUILayout.Button("test junk get money"))
		{
			UIManager.I().GetPanel<UI_JunkGetScreen>().Go(100);
		}
		
		if (GUILayout.Button("staminaDeplete = <color=yellow>bool</color>".Replace("bool", SystemToggle.Get().staminaDeplete ? "true" : "false")))
		{
			SystemToggle.Get().staminaDeplete = !SystemToggle.Get().staminaDeplete;
		}

		if (GUILayout.Button("test quest text"))
		{
			UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition("new quest!", GraphicsLibrary.Get().questKapow1, GraphicsLibrary.Get().questKapow1Deets);
			UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition("name of quest", GraphicsLibrary.Get().questKapow2, GraphicsLibrary.Get().questKapow2Deets);
		}

		if (GUILayout.Button("balloooooon"))
		{
			GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
			var balloon = Instantiate(DataLibrary.Get().balloonControllerPrefab);
			CameraLerp.instance.SwitchState("balloonController");
			CameraLerp.instance.ChangeTarget(balloon.transform);
		}


		if (GUILayout.Button("toggle player")) Player.instance.ToggleRenderers();

		if (GUILayout.Button("Test particles"))
		{
			// Spawns the current prefab one unit in front of the player, then advances the index
			// and wraps to 0 once it goes out of range.
			Instantiate(particleTest[particleTestIndex], Player.instance.transform.position + Player.instance.transform.forward, particleTest[particleTestIndex].transform.rotation);
			Debug.Log(particleTest[particleTestIndex].name);
			particleTestIndex++;
			if (HelperMonkey.OutOfRange(particleTestIndex, particleTest.Length)) particleTestIndex = 0;
		}

		if (GUILayout.Button("toggle music")) { AudioManager.I().ToggleMusic(); }
	


		if (GUILayout.Button("test earm xp"))
		{
			// Needs at least one current follow baby, because element 0 is read.
			StartCoroutine( ApplyCreatureXP(OobletManager.I().GetCurrentFollowBabies_Stats()[0], 100) );

		}
		
		if (GUILayout.Button("toggle fps"))
		{
			fpsIsShown = !fpsIsShown;
		}

		if (GUILayout.Button("copy DeveloperSettings JSON"))
		{
			HelperMonkey.Clipboard = JsonUtility.ToJson(DeveloperSettings.Get(), true);
		}
		
		if (GUILayout.Button("paste DeveloperSettings JSON"))
		{
			// FromJsonOverwrite only changes the fields present in the clipboard JSON. It pairs
			// with the copy button above for a round trip.
			JsonUtility.FromJsonOverwrite(HelperMonkey.Clipboard, DeveloperSettings.Get());

		}

		if (GUILayout.Button("test kapow"))
		{
			
			var kapow = UIManager.I().GetPanel<UI_KapowText>();
		}


	}

	/// <summary>
	/// Puts the game into cutscene state and polls the panel's static flag each frame until the XP
	/// animation ends. Then it restores the normal state and points the camera back at the player.
	/// </summary>
	IEnumerator ApplyCreatureXP(OobletStats oob, int xp)
	{
		GameManager.I().TransitionState(GameManager.GameState.cutscene);
		UIManager.I().GetPanel<UI_OobletEarnXP>().EarnXP(oob, xp);
		while (UI_OobletEarnXP.earnRoutineInProgress)
		{
			yield return null;
		}
		GameManager.I().TransitionState(GameManager.GameState.normal);
		CameraLerp.instance.DefaultState();
		CameraLerp.instance.ChangeTargetToPlayer();
		

	}
	
    	public void Move_PlayAppropriateAnimationQueue (BattleMoveAnimationQueue queue, OobletController oc)
	{
		var approachA = oc.stats.GetRigType();

		// Indexed by the rig type's integer value, so only values 0 and 1 have a source clip name.
		var srcAnimationClipNames = new string[]{
			"Stubby_spin",
			"longLeg_buttWiggle"
		};

		StartCoroutine (Move_PlayAnimationQueue(queue.GetClips(approachA), srcAnimationClipNames[(int)approachA], oc));
	}

	public IEnumerator Move_PlayAnimationQueue(BattleMoveAnimationQueue.AnimationQueueClip[] queue, string srcAnimationName, OobletController oc)
	{
		oc.GetAnimator();
		for (int i = 0; i < queue.Length; i++)
		{
			
			var queued = queue[i];
			oc.animator.SetFloat("battleAnimationSpeed", queued.speed);

			oc.OverrideAnimation(queued.clip, srcAnimationName);
			
			oc.PlayOnceInitialized(queued.speed);

			// Waits out the clip at its played speed. For example, a 2 s clip at speed 0.5 waits 2
			// × 2 = 4 s.
			yield return new WaitForSeconds(queued.clip.length * (1f / queued.speed));
		}
		// Resets the speed parameter once the whole queue has played.
		oc.animator.SetFloat("battleAnimationSpeed", 1f);
		
	}

	
	private void Update()
	{
		ClearStaleExceptions();

		// Fetched lazily and cached, then synced only when the value differs.
		if (fps == null) { fps = GetComponent<FPS>(); }

		if (fps.enabled != fpsIsShown)
		{
			fps.enabled = fpsIsShown;

		}

		if (Input.GetKeyDown(KeyCode.BackQuote) && GameManager.BuildIsAuth())
		{
			debugMenuEnabled = !debugMenuEnabled;

		}

	}

	private void ClearStaleExceptions()
	{
		// Removes at most one expired entry per frame. Entries are appended in time order, so a
		// burst of errors clears over several consecutive frames.
		if (oobletsExceptions == null) return;
		
		for (int i = 0; i < oobletsExceptions.Count; i++)
		{
			if (oobletsExceptions[i].Stale())
			{
				oobletsExceptions.RemoveAt(i);
				return;
			}
		}
	}
	
	private void ToggleCanvases()
	{
		var canvases = FindObjectsOfType<Canvas>();
		foreach (var a in canvases)
		{
			a.enabled = canvasesEnabled;
		}
		canvasesEnabled = !canvasesEnabled;
	}

	public GameObject[] particleTest;
	private int particleTestIndex = 0;

	public static bool neverJunkGet;
	public static bool debugHigherChance;

	public static void OobletsException(string text, Exception e = null, bool logException = false)
	{
		
		// An empty or null message forces the exception text to be appended, so the entry still
		// says something.
		if (text == null || text == "")
		{
			logException = true;
			
		}
		if (e != null)
		{
			Debug.LogError(e);
		}

		if (DebugGUI.instance == null)
		{
			DebugGUI.instance = new GameObject().AddComponent<DebugGUI>();
		}
		
		if (DebugGUI.instance.oobletsExceptions == null) DebugGUI.instance.oobletsExceptions = new List<OobletsErrorLog>();
		var final = "error: " + text + ": ";
		// Without logException the stored text is just the label. For example,
		// OobletsException("save", ex) stores "error: save: ", while the full exception goes only
		// to the Unity log.
		if (e != null && logException) final += e.ToString();

		for (int i = 0; i < DebugGUI.instance.oobletsExceptions.Count; i++)
		{
			// An identical message already in the list is dropped. A repeated error shows once
			// until it is dismissed or goes stale, and then it can be added again.
			if (DebugGUI.instance.oobletsExceptions[i].exception == final) return;
		}
		DebugGUI.instance.oobletsExceptions.Add( new OobletsErrorLog(final, Time.unscaledTime) );


	}


}
