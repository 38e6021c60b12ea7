/*
 * Keeps one persistent manager that opens UI panels from prefabs and tracks them in a
 * launch-ordered list. From that list it derives shared state: whether a modal is open and which
 * is newest, low-pass, whether the UI camera is perspective or orthographic, and blur on the main
 * camera. Each frame Update refreshes the cursor, forwards BaseUpdate to open panels and eases
 * saturation while a modal asks for it. It then switches cutscene and furniture-placement modes
 * and opens HUD panels to match the game state. GetPanel and GetPanelMultiInstance register panels
 * through PanelLaunched, and PanelClosed removes them and rebuilds the flags from what remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Prime31.ZestKit;
using System;
using UnityStandardAssets.ImageEffects;

public class UIManager : MonoBehaviour
{

	public static UIManager instance;
	public List<UI_QueuedAlert.Alert> alertQueue;
	/// <summary>
	/// Once true, UICam returns the stored field directly without checking it again.
	/// </summary>
	private bool camInstanced;
	private Camera uiCam;
	public bool modalOpen;
	/// <summary>
	/// Ordered by launch, so later entries are newer; NewerModalsExist and PanelClosed depend on
	/// this order. It stays null until the first panel launches or a level loads.
	/// </summary>
	List<UI_Panel> openAndVisible;
	public bool cutsceneMode;
	public float fxLerpValue;
	public bool uiCamEnabled = false;
	UI_Panel tutorialIsGuiding_panel;
	Button tutorialIsGuiding_btn;
	bool cursorDark;
	/// <summary>
	/// The newest modal in openAndVisible; PanelLaunched and PanelClosed keep it paired with
	/// modalOpen.
	/// </summary>
	public UI_Panel highestModal;
	public bool shouldLowpass;

	bool amBlurred;
	private Camera mainCamera;

	/// <summary>
	/// Lookup order is the cached field, then a scene search, then a fresh GameObject, so the
	/// result is never null.
	/// </summary>
	public static UIManager I()
	{
		// Ensure the singleton is initialized:
		if (!instance)
		{
			instance = FindObjectOfType<UIManager>();
		}
		if (!instance)
		{
			instance = new GameObject().AddComponent<UIManager>();
			instance.gameObject.name = "UIManager";
		}
		return instance;
	}

	// MARK: SINGLETON
	void SingletonBehaviour()
	{
		DontDestroyOnLoad(this.gameObject);
		// A second manager arriving with a new scene finds two instances and removes itself; the
		// first one passed this check while it was alone.
		if (FindObjectsOfType<UIManager>().Length != 1)
		{
			Destroy(this.gameObject);
		}
	}

	void Awake()
	{
		SingletonBehaviour();
	}

	public void CloseAllModals()
	{
		// Modals are copied out first so the loop over openAndVisible is not disturbed if closing
		// a panel removes it from that list.
		List<UI_Panel> modals = new List<UI_Panel>();
		for (int i = 0; i < openAndVisible.Count; i++)
		{
			if (openAndVisible[i].isModal)
			{
				modals.Add(openAndVisible[i]);
			}
		}
		for (int i=0; i<modals.Count; i++)
		{
			modals[i].BeginClose();
		}
	}

	public UI_QueuedAlert.Alert AlertWhenAppropriate(string alert, float duration, bool durationAsMultiplierOfMessageLength, int color)
	{

		if (alertQueue == null)
		{
			alertQueue = new List<UI_QueuedAlert.Alert>();
		}

		// With the multiplier flag, duration is a per-character rate, e.g. 0.05 with a
		// 40-character DiscardRichText result gives 2 seconds. color indexes alertColors, so it
		// must be within that array.
		UI_QueuedAlert.Alert newAlert = new UI_QueuedAlert.Alert(alert, durationAsMultiplierOfMessageLength ? duration * alert.DiscardRichText().Length : duration, UILibrary.Get().alertColors[color]);
		alertQueue.Add(newAlert);

		return newAlert;
	}

	public bool DoControlSwatchSat()
	{
		// Relies on highestModal being set whenever modalOpen is true.
		return modalOpen && highestModal.brightenSwatchSat;
	}
	public static void Static_DebugGUI()
	{
		// Reads the field instead of calling I() so the debug GUI never creates a manager.
		if (instance == null) { GUILayout.Box("no instance of this class exists yet"); return; }
		instance.Instance_DebugGUI();
	}

	public void Instance_DebugGUI()
	{
		if (GUILayout.Button("Toggle UI"))
		{
			ToggleUI();
		}
	}

	public void DisableUI()
	{
		uiCamEnabled = false;
		ApplyToggleUI();
	}

	public void ToggleUI()
	{
		uiCamEnabled = !uiCamEnabled;
		ApplyToggleUI();
	}

	/// <summary>
	/// The panel stops taking input, and the button gets its own CanvasGroup that ignores parent
	/// groups, so it remains the only clickable element. The pointer targets the button, else the
	/// panel when overrideLookat is empty, else the panel's child with that name.
	/// </summary>
	public void TutorialGuidiance(Button btn, UI_Panel panel, string overrideLookat = "")
	{
		tutorialIsGuiding_btn = btn;
		tutorialIsGuiding_panel = panel;
		panel.tutorialIsGuiding = true;
		panel.GetCanvasGroup().interactable = false;
		panel.GetCanvasGroup().blocksRaycasts = false;

		if (btn != null)
		{
			CanvasGroup group = btn.GetComponent<CanvasGroup>();
			if (group == null)
			{
				group = btn.gameObject.AddComponent<CanvasGroup>();
			}
			group.ignoreParentGroups = true;
		}

		RectTransform lookAt = btn != null ? (RectTransform)btn.transform : overrideLookat == "" ? (RectTransform)panel.transform : (RectTransform)panel.transform.Find(overrideLookat);
		UIManager.I().GetPanel<UI_LookAtThis>().MatchThis(lookAt);
	}

	/// <summary>
	/// Reverses TutorialGuidiance and clears both references so a second release does nothing.
	/// </summary>
	public void ReleaseTutorialGuidance()
	{
		if (tutorialIsGuiding_btn != null)
		{
			tutorialIsGuiding_btn.GetComponent<CanvasGroup>().ignoreParentGroups = false;
		}

		if (tutorialIsGuiding_panel != null)
		{
			tutorialIsGuiding_panel.GetCanvasGroup().interactable = true;
			tutorialIsGuiding_panel.GetCanvasGroup().blocksRaycasts = true;
			tutorialIsGuiding_panel.tutorialIsGuiding = false;
		}

		tutorialIsGuiding_panel = null;
		tutorialIsGuiding_btn = null;

		UI_LookAtThis.CloseIfOpen();
	}


	/// <summary>
	/// uiCam must already exist; CameraFX creates it on the first Update.
	/// </summary>
	void ApplyToggleUI()
	{
		if (uiCamEnabled)
		{
			uiCam.cullingMask = (int)UILibrary.Get().uiLayer;	
		}
		else
		{
			uiCam.cullingMask = (int)UILibrary.Get().noLayers;
		}
	}

	public void ToggleUI(bool onoroff)
	{
		uiCamEnabled = onoroff;
		ApplyToggleUI();
	}

	void Start()
	{
		// The hotspot (7, 2) is a pixel offset from the cursor texture's top-left corner, matching
		// CursorStuff.
		Cursor.SetCursor(DataLibrary.Get().cursor, new Vector2(7, 2), CursorMode.Auto);
	}


	public Camera UICam()
	{
		if (camInstanced)
		{
			return uiCam;
		}

		if (uiCam == null)
		{
			// The camera is parented to the manager so it survives scene loads with it.
			GameObject go = Instantiate(UILibrary.Get().uiCamera);
			go.transform.parent = transform;
			uiCam = go.GetComponent<Camera>();
			camInstanced = true;
		}

		return uiCam;
	}

	/// <summary>
	/// Selects the first button in hierarchy order that is interactable, active and allowed to
	/// auto-select.
	/// </summary>
	public void SelectAButton(Transform root)
	{
		Button[] btns = root.GetComponentsInChildren<Button>();
		for (int i = 0; i < btns.Length; i++)
		{
			if (btns[i].IsInteractable() && btns[i].gameObject.activeInHierarchy && CanAutoSelectThisBtn(btns[i].gameObject))
			{
				InputController.I().SelectThis(btns[i].gameObject);
				return;
			}
		}
	}

	public bool CanAutoSelectThisBtn(GameObject btn)
	{
		// Buttons without AltButtonJuice2 may always be auto-selected.
		if (btn.GetComponent<AltButtonJuice2>() == null)
		{
			return true;
		}
		else
		{
			return CanAutoSelectThisBtn(btn.GetComponent<AltButtonJuice2>());
		}
	}

	public bool CanAutoSelectThisBtn(AltButtonJuice2 btn)
	{
		return btn.canBeAutoSelected;
	}

	void CameraFX()
	{
		if (DoControlSwatchSat())
		{
			// The factor is unscaledDeltaTime times 10, so at 60 fps each frame closes about a
			// sixth of the gap, even when time is paused. Nothing here moves the value back once
			// the modal closes.
			LightingSystem.swatchSat = Mathf.Lerp(LightingSystem.swatchSat, GraphicsLibrary.Get().uiBrightenShaderValue, Time.unscaledDeltaTime * 10f);
			Shader.SetGlobalFloat("toonLit_saturation", LightingSystem.swatchSat);
		}

		if (uiCam == null)
		{
			UICam();
		}
	}

	void UpdateCallsOnBaseClasses()
	{
		if (openAndVisible == null)
		{
			return;
		}
		for (int i = 0;i<openAndVisible.Count;i++)
		{
			openAndVisible[i].BaseUpdate();
		}
	}

	public void SlideSection(Transform toSlide, Transform from, Transform to, bool onOrOff = true, float timeMultiplier = 1f)
	{
		// animate:
		StartCoroutine(SlideSection_Routine(toSlide, from, to, onOrOff, timeMultiplier));
	}

	/// <summary>
	/// Stopping tweens first prevents a running slide from moving the panel after it is snapped.
	/// </summary>
	public void SlideSection_Instant(Transform toSlide, Transform to, bool onOrOff = true)
	{
		// Used to force instant panel redraws in special cases.
		ZestKit.StopOn(toSlide);
		CanvasGroup group = toSlide.GetComponent<CanvasGroup>();
		toSlide.position = to.position;
		toSlide.gameObject.SetActive(onOrOff);
		if (group != null)
		{
			group.interactable = onOrOff;
		}
	}

	public void FadeSection(CanvasGroup cg, bool onOrOff)
	{
		StartCoroutine(FadeSection_Routine(cg, onOrOff));
	}

	/// <summary>
	/// Fading in activates the object, waits 0.25 s, then ramps alpha 0 to 1 over 0.4 s. Fading out
	/// starts at once and deactivates the object at the end. Input stays off until the tween
	/// finishes.
	/// </summary>
	IEnumerator FadeSection_Routine(CanvasGroup cg, bool onOrOff)
	{
		if (onOrOff)
		{
			cg.gameObject.SetActive(true);
		}

		cg.alpha = onOrOff ? 0 : 1;
		cg.interactable = false;

		ITween<float> tween = cg.ZKalphaTo(onOrOff ? 1f : 0f, 0.4f).setIsTimeScaleIndependent().setEaseType(EaseType.Linear).setDelay(onOrOff ? 0.25f : 0f);
		tween.start();
		while (tween.isRunning())
		{
			yield return null;
		}

		if(!onOrOff)
		{
			cg.gameObject.SetActive(false);
		}
		cg.interactable = onOrOff;
	}

	/// <summary>
	/// Entering uses ExpoOut after a 0.25 s delay, and leaving is linear with no delay. Duration is
	/// 0.4 times timeMultiplier, e.g. 2 gives 0.8 s.
	/// </summary>
	IEnumerator SlideSection_Routine(Transform toSlide, Transform from, Transform to, bool onOrOff, float timeMultiplier)
	{
		CanvasGroup toSlideCG = toSlide.GetComponent<CanvasGroup>();

		if(onOrOff)
		{
			toSlide.gameObject.SetActive(true);
		}
		if (toSlideCG != null)
		{
			toSlideCG.interactable = false;
		}

		// Start slide
		toSlide.position = from.position;
		// Stops any earlier tween so two slides never fight over the position.
		ZestKit.StopOn(toSlide);
		ITween<Vector3> tween = toSlide.ZKpositionTo(to.position, 0.4f * timeMultiplier).setIsTimeScaleIndependent().setEaseType(onOrOff ? EaseType.ExpoOut : EaseType.Linear).setDelay(onOrOff ? 0.25f : 0);
		tween.start();
		while (tween.isRunning())
		{
			yield return null;
		}

		if(!onOrOff && toSlide != null)
		{
			toSlide.gameObject.SetActive(false);
		}
		if (toSlideCG != null && toSlideCG != null)
		{
			toSlideCG.interactable = onOrOff;
		}
	}

	void CursorStuff()
	{
		if(!InputController.I().UsingMouse())
		{
			return;
		}
		// The dark cursor shows while the EventSystem has a selected object; cursorDark limits
		// SetCursor calls to actual changes.
		bool shouldBeDark = InputController.I().GetEventSystem() != null && InputController.I().GetEventSystem().currentSelectedGameObject != null;
		if (cursorDark != shouldBeDark)
		{
			cursorDark = shouldBeDark;
			Cursor.SetCursor(shouldBeDark ? DataLibrary.Get().cursor2 : DataLibrary.Get().cursor, new Vector2(7, 2), CursorMode.Auto);
		}
	}

	void Update()
	{
		CursorStuff();
		// Panel updates and camera effects run even when the game is not running.
		UpdateCallsOnBaseClasses();
		CameraFX();

		if (!GameManager.I().gameRunning)
		{
			return;
		}

		// A modal or non-game scene hides HUD pieces and removes any cutscene frame, skipping the
		// state logic below.
		if (modalOpen || GameManager.I().InNonGameScene())
		{
			BeginCutSceneMode(false);
			return;
		}

		// Normal play opens any missing HUD panels and ensures both special modes are off.
		if (GameManager.I().InNormalState())
		{
			if (alertQueue != null && alertQueue.Count > 0)
			{
				if (UI_QueuedAlert.ShouldAlert() && UI_QueuedAlert.instance == null)
				{
					GetPanel<UI_QueuedAlert>();
				}
			}

			if (UI_GameHUD.instance == null)
			{
				UI_GameHUD.instance = GetPanel<UI_GameHUD>();
			}

			if (UI_HotBar.instance == null)
			{
				GetHotBar();
			}

			if(UI_TooltipHUD.instance == null)
			{
				UI_TooltipHUD.instance = GetPanel<UI_TooltipHUD>();
			}

			EndCutSceneMode();
			EndFurniturePlacementMode();
			return;
		}

		// currentState is compared against distinct values, so at most one of these branches runs
		// per frame.
		if(GameManager.I().currentState == GameManager.GameState.preBattle)
		{
			EndFurniturePlacementMode();
		}
		if (GameManager.I().currentState == GameManager.GameState.battle)
		{
			EndFurniturePlacementMode();
		}

		if (GameManager.I().currentState == GameManager.GameState.dialogue)
		{
			BeginCutSceneMode();
			EndFurniturePlacementMode();
		}
		if (GameManager.I().currentState == GameManager.GameState.cutscene)
		{
			BeginCutSceneMode();
			EndFurniturePlacementMode();
		}
		if (GameManager.I().currentState == GameManager.GameState.nonGame)
		{
			EndCutSceneMode();
		}
		if (GameManager.I().currentState == GameManager.GameState.balloon)
		{
			BeginCutSceneMode(false);
		}
		if (GameManager.I().currentState == GameManager.GameState.furniturePlacement)
		{
			EndCutSceneMode();
			BeginFurniturePlacementMode();
		}
		if (GameManager.I().currentState == GameManager.GameState.cutscene_noFrame)
		{
			BeginCutSceneMode(false);
			EndFurniturePlacementMode();
		}
	}

	public UI_HotBar GetHotBar()
	{
		// Returns null outside normal state or during cutscene mode, so the hot bar is not
		// reopened then.
		if (GameManager.I().currentState != GameManager.GameState.normal)
		{
			return null;
		}
		if(cutsceneMode)
		{
			return null;
		}

		UI_HotBar.instance = GetPanel<UI_HotBar>();
		return UI_HotBar.instance;
	}

	public void BeginCutSceneMode(bool makeFrame = true)
	{
		cutsceneMode = true;
		if(makeFrame)
		{
			GetPanel<UI_CutsceneFrame>();
		}
		// Without a frame, any existing frame is closed, which is how balloon and frameless
		// cutscenes hide it.
		if (!makeFrame)
		{
			UI_CutsceneFrame.CloseLatest();
		}

		UI_GameHUD.CloseLatest();
		UI_HotBar.CloseLatest();
		UI_TooltipHUD.CloseLatest();
	}

	public void BeginFurniturePlacementMode()
	{
		UI_GameHUD.CloseLatest();
		UI_HotBar.CloseLatest();
		GetPanel<UI_FurniturePlacementMode>();
		UI_TooltipHUD.CloseLatest();
	}

	public void EndCutSceneMode(float delay = 0)
	{
		// Delays under 0.05 s act immediately; longer ones wait on scaled time and then call again
		// with no delay.
		if (delay < 0.05)
		{
			cutsceneMode = false;
			UI_CutsceneFrame.CloseLatest();
		}
		else
		{
			StartCoroutine(EndCutSceneModeRoutine(delay));
		}

	}

	public void EndFurniturePlacementMode()
	{
		UI_FurniturePlacementMode.CloseLatest();
	}

	IEnumerator EndCutSceneModeRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		EndCutSceneMode();
	}

	void PanelLaunched(MonoBehaviour p)
	{
		// Non-panel behaviours are ignored. Launching only turns flags on; turning them off
		// happens in PanelClosed.
		UI_Panel uip = p as UI_Panel;
		if (uip == null) return;
		if (openAndVisible == null) openAndVisible = new List<UI_Panel>();
		openAndVisible.Add(uip);
		if (uip.isModal) { modalOpen = true; highestModal = uip; }
		if (uip.lowPass) { shouldLowpass = true; }
		if (uip.usePersp)
		{
			UICam().orthographic = false;
		}
		if (uip.blur)
		{
			SetupBlur(true);
		}
		UpdateCallsOnBaseClasses();
	}

	
	void OnLevelWasLoaded()
	{
		// Panels from the old scene are forgotten by replacing the list rather than closing them.
		modalOpen = false;
		shouldLowpass = false;
		ClearOutDestroyedPanels();
	}

	void ClearOutDestroyedPanels()
	{
		openAndVisible = new List<UI_Panel>();
	}

	public GameObject GetPanelPrefabByType(Type type, int index = 0)
	{
		return UILibrary.Get().GetPanelPrefabByType(type, index);
	}

	/// <summary>
	/// Returns the oldest open panel holding a T, skipping destroyed entries.
	/// </summary>
	public T GetOpenPanel<T>() where T : Component
	{
		if (openAndVisible == null)
		{
			return null;
		}
		for (int i = 0; i < openAndVisible.Count; i++)
		{
			if (openAndVisible[i] == null) continue;
			T possible = openAndVisible[i].GetComponent<T>();
			if (possible != null)
			{
				return possible;
			}
		}
		return null;
	}

	/// <summary>
	/// True only when a modal was launched after panel; an absent panel gives false.
	/// </summary>
	public bool NewerModalsExist(UI_Panel panel)
	{
		if (openAndVisible == null)
		{
			Debug.LogWarning("something wrong..");
			return false;
		}
		bool foundIt = false;

		for (int i = 0; i < openAndVisible.Count; i++)
		{
			if (foundIt && openAndVisible[i].isModal)
			{
				return true;
			}
			if (openAndVisible[i] == panel)
			{
				foundIt = true;
			}
		}

		return false;
	}

	public bool OtherPausersExist(UI_Panel panel)
	{
		if (openAndVisible == null)
		{
			return false;
		}
		for (int i=0;i<openAndVisible.Count;i++)
		{
			if(openAndVisible[i] != panel && openAndVisible[i].pausesGame)
			{
				return true;
			}
		}
		return false;
	}

	// MARK: PANEL CLASSMANAGEMENT
	public void PanelClosed(MonoBehaviour p)
	{

		// Flags are rebuilt from the panels that remain. Example: with [A modal, B, C modal],
		// closing C leaves highestModal as A and modalOpen true.
		bool lowpass = false;
		bool usePersp = false;
		bool useBlur = false;

		UI_Panel uip = p as UI_Panel;
		if (uip == null) return;
		// openAndVisible must already exist, which holds once any panel has launched or a level
		// has loaded.
		openAndVisible.Remove(uip);
		highestModal = null;

		// iterate over remaining to see if anything uses the modal
		for (int i = 0; i < openAndVisible.Count; i++)
		{
			if (openAndVisible[i].isModal) { modalOpen = true; highestModal = openAndVisible[i]; }
			if (openAndVisible[i].lowPass) { lowpass = true; }
			if (openAndVisible[i].usePersp) { usePersp = true; }
			if (openAndVisible[i].blur) { useBlur = true; }
		}

		if (highestModal == null)
		{
			modalOpen = false;
		}

		UpdateCallsOnBaseClasses();
		shouldLowpass = lowpass;
		UICam().orthographic = !usePersp;
		SetupBlur(useBlur);
	}

	void SetupBlur(bool toggle)
	{
		// The amBlurred guard keeps MakeBlur from adding a second blur component.
		if (amBlurred == toggle)
		{
			return;
		}
		if (toggle)
		{
			MakeBlur();
		}
		else
		{
			EndBlur();
		}
		amBlurred = toggle;
	}

	void MakeBlur()
	{
		BlurOptimized blur = Camera.main.gameObject.AddComponent<BlurOptimized>();
		blur.blurShader = UILibrary.Get().blurShader;
		blur.enabled = true;
	}

	void EndBlur()
	{
		BlurOptimized blur = Camera.main.gameObject.GetComponent<BlurOptimized>();
		if (blur != null)
		{
			Destroy(blur);
		}
	}
	
	/// <summary>
	/// Serializable pair of sprite and position, editable in the inspector.
	/// </summary>
	[Serializable]
	public class SpritePosition
	{
		public Sprite sprite;
		public Vector2 position;
	}

	/// <summary>
	/// When a panel of type T is already open it is returned as is, and index and tt are ignored;
	/// index picks a prefab variant only for a new instance.
	/// </summary>
	public T GetPanel<T>(UIPanelTween tt = null, int index = 0) where T : UI_Panel
	{
		T existing = GetOpenPanel<T>();
		if (existing != null)
		{
			return existing;
		}

		// Instantiate is designed to work with any MonoBehaviour subclass
		T ret = Instantiate(GetPanelPrefabByType(typeof(T), index)).GetComponent<T>();
		if(ret is IRecordInstance)
		{
			(ret as IRecordInstance).RecordInstance();
		}
		ret.LaunchAnimation(tt);
		PanelLaunched(ret);
		return ret;
	}

	/// <summary>
	/// Creates a new instance on every call, even if one of the same type is open.
	/// </summary>
	public T GetPanelMultiInstance<T>(UIPanelTween tt = null) where T : UI_Panel
	{
		UI_Panel ret = Instantiate(GetPanelPrefabByType(typeof(T))).GetComponent<UI_Panel>();
		if (ret is IRecordInstance)
		{
			(ret as IRecordInstance).RecordInstance();
		}
		ret.LaunchAnimation(tt);
		PanelLaunched(ret);
		return ret as T;
	}
	
	// MARK: UTILITIES
	public Vector3 ScreenPosition(Vector3 worldPosition, bool clamp, Canvas canvas)
	{
		if (!mainCamera)
		{
			mainCamera = Camera.main;
		}
		if (!mainCamera) { return new Vector3(0, 0, 0); }
		return ScreenPosition_Cam(worldPosition, clamp, canvas, mainCamera);
	}

	public Vector3 ScreenPosition_Cam(Vector3 worldPosition, bool clamp, Canvas canvas, Camera customCam)
	{
		// Dividing by scaleFactor converts screen pixels to canvas units. With a factor of 2, a
		// point at (3000, 500) becomes (1500, 250). Clamping keeps the result within 1920 by 1080.
		Vector3 v = customCam.WorldToScreenPoint(worldPosition) / canvas.scaleFactor;
		if (clamp)
		{
			v.x = Mathf.Clamp(v.x, 0, 1920f);
			v.y = Mathf.Clamp(v.y, 0, 1080f);
			return v;
		}
		return v;
	}


	/// <summary>
	/// Snapshot of each panel's interactable state taken when panels are paused.
	/// </summary>
	Dictionary<UI_Panel, bool> m_prePausePanelStates = new Dictionary<UI_Panel, bool>();
	bool m_allPanelsPaused = false;
	public void TogglePauseAllPanels(bool pause)
	{
		// The guard keeps a repeated pause from overwriting the snapshot with already-disabled
		// states.
		if (m_allPanelsPaused != pause)
		{
			if (pause)
			{
				PauseAllPanels();
			}
			else
			{
				UnpauseAllPanels();
			}
			m_allPanelsPaused = pause;
		}
	}

	/// <summary>
	/// Records the prior interactable value of each open panel and then disables it; a panel listed
	/// twice would throw on Add.
	/// </summary>
	void PauseAllPanels()
	{
		m_prePausePanelStates.Clear();
		for(int i=0; i < openAndVisible.Count; ++i)
		{
			var panel = openAndVisible[i];
			m_prePausePanelStates.Add(panel, panel.GetCanvasGroup().interactable);
			panel.GetCanvasGroup().interactable = false;
		}
	}

	/// <summary>
	/// Panels opened during the pause are not in the snapshot and keep whatever state they have.
	/// </summary>
	void UnpauseAllPanels()
	{
		for(int i=0; i < openAndVisible.Count; ++i)
		{
			var panel = openAndVisible[i];
			bool shouldBeActive = false;
			if(m_prePausePanelStates.TryGetValue(panel, out shouldBeActive))
			{
				panel.GetCanvasGroup().interactable = shouldBeActive;
			}
		}
		m_prePausePanelStates.Clear();
	}
}
