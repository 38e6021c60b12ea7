/*
 * Runs the main menu: it starts new games from scenarios, loads saves, opens settings and quits.
 * RefreshMainMenuButtons runs on Start and on every platform user swap, subscribed in OnEnable and
 * removed in OnDisable. It shows the load button only when save directories exist, hides quit
 * where the platform can't quit, and draws scenario buttons in debug builds. Every new-game path
 * goes through LaunchViaScenario_MM, which blocks input, checks build authorization, and starts a
 * scene transition chosen by the scenario's init type.
 */
using Glumberland.Services;
using System;
using UnityEngine;
using UnityEngine.UI;


public class UI_NewMainMenu : UI_Panel, IRecordInstance
{
	public static UI_NewMainMenu instance;

	public GameObject loadGameBtn;
	public GameObject loadGameBtnBacking;
	public GameObject quitBtn;

	public ListBehaviourHandler debugScenarioButtons;

	public void RecordInstance()
	{
		instance = this;
	}

	void OnEnable()
	{
		UI_PlatformUserInfo.UserSwapEvent += OnUserChanged;
	}

	void OnDisable()
	{
		UI_PlatformUserInfo.UserSwapEvent -= OnUserChanged;
	}

	void Start()
	{
		RefreshMainMenuButtons();
	}

	void OnUserChanged(User user)
	{
		RefreshMainMenuButtons();
	}

	public void RefreshMainMenuButtons()
	{
		// Saves are listed when a user is signed in or when the platform has only one user;
		// otherwise the menu acts as if there are no saves, which hides the load button.
		if (ServiceManager.Manager.GetCurrentUser() != null || !ServiceManager.Service.SupportsMultipleUsers())
		{
			SetupMenuOnGetExistingSavesComplete(OobSave.OobletsTOC.Get().GetAllDirectories());
		}
		else
		{
			SetupMenuOnGetExistingSavesComplete(Array.Empty<string>());
		}
	}

	void SetupMenuOnGetExistingSavesComplete(string[] directories)
	{
		if (directories.Length != 0)
		{
			loadGameBtn.SetActive(true);
			// When shown, the load button gets controller focus.
			InputController.I().SelectThis(loadGameBtn);
		}
		else
		{
			loadGameBtn.SetActive(false);
		}

		if (DeveloperSettings.DebugBuild())
		{
			DrawDebugScenarioButtons();
		}

		if (!ServiceManager.Service.CanQuit())
		{
			quitBtn.SetActive(false);
		}
	}

	public void DrawDebugScenarioButtons()
	{
		// Runs on every menu refresh, so the list is reset before its render delegate is added
		// again.
		debugScenarioButtons.Reset();
		debugScenarioButtons.renderDelegate += DrawScenarioBtn;
		debugScenarioButtons.FillList(DeveloperSettings.Get().debugScenarios.Length);
	}

	public void OpenSettings()
	{
		UIManager.I().GetPanel<UI_Settings>().Init(true);
	}

	public void DrawScenarioBtn(int index, Transform root)
	{
		// Entries are cast to StartingScenario, and debugScenarioColors is indexed in parallel, so
		// it needs at least as many entries.
		var text = ((StartingScenario)DeveloperSettings.Get().debugScenarios[index]).visualName;

		root.GetComponentInChildren<ToolTippableUI>().tooltipMessage = ((StartingScenario)DeveloperSettings.Get().debugScenarios[index]).description;

		SetText("text", root, text);
		root.GetComponentInChildren<TMPro.TMP_Text>().color = DeveloperSettings.Get().debugScenarioColors[index];
	}

	public void QuitToDesktop()
	{
		MetaManager.I().QuitRoutine();
	}

	public static string GetTimeSpan(TimeSpan ts)
	{
		// Each total is floored separately, and the result uses the largest unit still below its
		// next threshold. Example: 45 minutes gives "45 minutes ago", 90 minutes gives "1 hour
		// ago", and 50 hours gives "2 days ago".
		int hours = (int)Math.Floor(ts.TotalHours);
		int minutes = (int)Math.Floor(ts.TotalMinutes);
		int days = (int)Math.Floor(ts.TotalDays);

		if (hours < 1)
		{
			return minutes.ToString() + (minutes == 1 ? " minute ago" : " minutes ago");
		}
		if (days < 1)
		{
			return hours.ToString() + (hours == 1 ? " hour ago" : " hours ago");
		}

		return days.ToString() + (days == 1 ? " day ago" : " days ago");
	}

	public void Launch()
	{
		LaunchViaScenario_MM(DeveloperSettings.Get().normalStart);
	}

	public void QuickIntro()
	{
		LaunchViaScenario_MM(DeveloperSettings.Get().quickIntro);
	}

	public void LaunchViaScenarioButton(GameObject btn)
	{
		var scen = DeveloperSettings.Get().debugScenarios[debugScenarioButtons.uiList.GetIndex(btn)] as StartingScenario;
		LaunchViaScenario_MM(scen);
	}

	public void LaunchViaScenario_MM(StartingScenario ss)
	{
		// Input is blocked before the auth check; if the check fails, the method returns with the
		// panel still open.
		BlockInteractions();

		if (!GameManager.BuildIsAuth()) { return; }

		LaunchViaScenario(ss);
		BeginClose();
	}

	public static void LaunchViaScenario(StartingScenario ss)
	{
		if (!GameManager.BuildIsAuth()) { return; }

		MetaManager.I().currentScenario = ss;
		// Day is set to -1 before any scene load begins.
		GameManager.I().day = -1;
		var scene = StartingScenario.Get().defaultScene;

		// The debug quickstart walks in, sets the custom entrance to "null" and initializes the
		// scenario directly. The other two types use the simplest walk, turn off normal mode and
		// enter the createNewGame state. Any other init type starts nothing.
		if (ss.gameInitType == StartingScenario.GameInitType.quickstart_debug)
		{
			GameManager.I().sceneTransition = new SceneTransition(scene, 0.4f, 0.4f, SceneTransition.TravelMode.walk);
			GameManager.I().sceneTransition.customEntrance = "null";
			StartingScenario.Get().Initialize();
			GameManager.I().BeginLoadScene();
		}

		if (ss.gameInitType == StartingScenario.GameInitType.quickstart_normal)
		{
			GameManager.I().sceneTransition = new SceneTransition(scene, 0.4f, 0.4f, SceneTransition.TravelMode.simplestWalk);
			GameManager.I().sceneTransition.enterNormalMode = false;
			MetaManager.I().EnterState(MetaManager.MetaManagerState.createNewGame);
			GameManager.I().BeginLoadScene();
		}

		if (ss.gameInitType == StartingScenario.GameInitType.normal)
		{
			GameManager.I().sceneTransition = new SceneTransition(scene, 0.4f, 0.4f, SceneTransition.TravelMode.simplestWalk);
			GameManager.I().sceneTransition.enterNormalMode = false;
			MetaManager.I().EnterState(MetaManager.MetaManagerState.createNewGame);
			GameManager.I().BeginLoadScene();
		}
	}

	public void QuickLaunch()
	{
		LaunchViaScenario_MM(DeveloperSettings.Get().quickStart);
	}

	public void LoadSaveGame()
	{
		if (!GameManager.BuildIsAuth()) { return; }
		
		// A saved game loads through "emptyScene" with the meta manager in its loadSavedGame
		// state.
		GameManager.I().sceneTransition = new SceneTransition("emptyScene", 0.4f, 0.4f);
		MetaManager.I().EnterState(MetaManager.MetaManagerState.loadSavedGame);
		GameManager.I().BeginLoadScene();
	}
	public void VerifyUserSelectionAndLaunchScenario(StartingScenario ss)
	{
		// Once the game cap is reached, no game launches; instead the error tip shows the
		// platform's save slot count in place of [n].
		if (!OobSave.OobletsTOC.ReachedGameCap())
		{
			LaunchViaScenario_MM(ss);
		} else
		{
			UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen(GraphicsLibrary.Highlight("You have already made [hl][n][/hl] games").Replace("[n]", ServiceManager.Service.GetNumberOfSaveSlots().ToString()));
		}
	}

	public void VerifyUserSelectionAndLoadSaveGame()
	{
		LoadSaveGame();
		// The menu closes even when LoadSaveGame returns early without loading.
		BeginClose();
	}
}
