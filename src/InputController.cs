using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour
{
    public static InputController instance;
    Camera cam;

    public Interactable lookingAt;
    Interactable wasLookingAt;
    float lastLookatChange;

    Vector3 lastMouseCoordinate = Vector3.zero;

    List<Interactable> interactablesInCurrentScene;
    EventSystem eventSystem;
    KeyCode[] keycodes;
    RaycastHit hit, uiHit;

    Vector3 roundedHitPoint;
    bool hittingSomething;

    public bool inPrecisionMode, playerControlsEscaped;

    public float rotSpeed = 10f;

    public float testClamper = 1.2f;
    public float angleThreshold = 45f;
    public float testAmount = 1f;
    public float timeHalt = 0.25f;
    public float angleThreshold2 = 30f;
    public float playerSpeed = 4f;
    public float playerPrecisionSpeed = 7f;
    public float angleThreshold3 = 10f;
    public float rotSpeed2 = 10f;

    float lastRefresh;
    float mouseShouldSleepAt;
    Vector3 lastDirectionThatWasntZero = Vector3.one;
    public LayerMask raycastMask;
    public float speedThresholdForSnap = 5f;

    public bool mouseIsSleeping;
    public bool mouseIsMoving;

    DeveloperSettings.ControlScheme toRevertTo;

    float inputWarningTimer;

    public float vib0, vib1;

    float nextTimeCanMove;
    Vector3 playerTarget;

    public float timeAtWhichWeCanMove;
    float sceneOrientationForPrecisionDirection;

    #region SINGLETONISH

    public static InputController I()
    {
        if (!instance)
        {
            instance = FindObjectOfType<InputController>();
        }

        if (!instance)
        {
            instance = new GameObject().AddComponent<InputController>();
            instance.gameObject.name = "InputController";
        }

        return instance;
    }

    void SingletonBehaviour()
    {
        DontDestroyOnLoad(this.gameObject);

        if (FindObjectsOfType<InputController>().Length != 1)
        {
            Destroy(this.gameObject);
        }
    }

    #endregion
    void Awake()
    {
        RaycastDefault();

        SingletonBehaviour();
    }

    public void RaycastCreaturesOnly()
    {
        raycastMask = DataLibrary.Get().mobletsRaycastMask;
    }

    public void RaycastDefault()
    {
        raycastMask = DataLibrary.Get().defaultRaycastMask;
    }

    public void SceneLoaded()
    {
        interactablesInCurrentScene = HelperMonkey.ClearNulls(interactablesInCurrentScene);

        NewFreeCam.freeCamRunning = false;
    }

    void Start()
    {
        keycodes = new KeyCode[] {
            KeyCode.Alpha1,
            KeyCode.Alpha2,
            KeyCode.Alpha3,
            KeyCode.Alpha4,
            KeyCode.Alpha5,
            KeyCode.Alpha6,
            KeyCode.Alpha7,
            KeyCode.Alpha8,
            KeyCode.Alpha9,
            KeyCode.Alpha0
            };

        cam = Camera.main;
    }

    public EventSystem GetEventSystem()
    {
        if (eventSystem == null)
        {
            eventSystem = FindObjectOfType<EventSystem>();
        }

        return eventSystem;
    }

    public void RegisterInteractable(Interactable i)
    {
        if (interactablesInCurrentScene == null)
        {
            interactablesInCurrentScene = new List<Interactable>();
        }

        interactablesInCurrentScene.Add(i);
    }

    void MouseBehaviour_Update()
    {
        if ((Input.mousePosition - lastMouseCoordinate).sqrMagnitude > 0.1f)
        {
            mouseIsMoving = true;
            mouseIsSleeping = false;
            mouseShouldSleepAt = Time.unscaledTime + 5.0f;
        }
        else
        {
            mouseIsMoving = false;
        }

        if (Time.unscaledTime > mouseShouldSleepAt)
        {
            mouseIsSleeping = true;
        }

        lastMouseCoordinate = Input.mousePosition;

        CursorLockMode shouldBeCursorMode = CursorLockMode.None;

        if (UsingMouse())
        {
            if (!dontOverrideCursorVisibility)
            {
                Cursor.visible = !mouseIsSleeping;
            }

            shouldBeCursorMode = CursorLockMode.None;
        }
        else
        {
            if (!dontOverrideCursorVisibility)
            {
                Cursor.visible = false;
            }

            shouldBeCursorMode = CursorLockMode.Locked;
        }

        if (DeveloperSettings.Get().IsDesktop())
            shouldBeCursorMode = CursorLockMode.None;

        Cursor.lockState = shouldBeCursorMode;
    }

    public bool AnyInput()
    {
        Rewired.Player p = Controller();

        if (p.GetAnyButton() || p.GetAnyNegativeButton())
            return true;

        return false;
    }

    public void SelectThis(GameObject btn)
    {
        GetEventSystem().SetSelectedGameObject(btn);
    }

    public void CheckGameState()
    {
        if (GameManager.I().InNormalState())
        {
            EnablePlayerController();
        }
        else
        {
            DisablePlayerController();
        }
    }

    public bool DebugSpeedGame()
    {
        if (!DeveloperSettings.Get().PrettyDevTools())
            return false;

        if (null == ServiceManager.Manager)
            return false;

        return Controller().GetButton("fastPlay") || Input.GetMouseButton(2);
    }

    public Rewired.Player Controller()
    {
        if (null == ServiceManager.Manager)
            return null;

        return ServiceManager.Manager.GetRewiredPlayer();
    }

    bool BuildIsDesktop()
    {
        return !(DeveloperSettings.Get().buildType == DeveloperSettings.BuildType.xbox);
    }

    bool GameIsRunning()
    {
        return GameManager.instance != null && GameManager.instance.gameRunning;
    }

    void AutoSwitchControlSchemes()
    {
        bool gameRunningCheck = GameManager.instance.gameRunning && !UIManager.I().modalOpen;
        bool menuCheck = UI_NewMainMenu.instance != null;
        bool reuseCheck = GameManager.I().WhatSceneAreWeIn() == SceneTag.reuseableNonGameScenes;

        bool check = gameRunningCheck || menuCheck || reuseCheck;
        if (!check) return;

        if (UI_ConfirmationDialog.instance != null)
            return;

        if (!BuildIsDesktop())
            return;

        Rewired.Controller activeController = Controller().controllers.GetLastActiveController();
        bool mostRecentInput = false;

        if (activeController == null)
            return;

        if (activeController.GetLastTimeActive() == ReInput.time.unscaledTime)
        {
            mostRecentInput = true;
        }

        if (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.justKeyboard)
        {
            MetaManager.I().SetControlSchemeTo(DeveloperSettings.ControlScheme.keyboardAndMouse, false);
        }

        bool inputControlSchemeIsMismatch = false;
        if (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.keyboardAndMouse)
        {
            // ignore keyboardControllerConnection && mouse from active controller stuff
            if ((activeController.type == Rewired.ControllerType.Joystick))
            {
                inputControlSchemeIsMismatch = true;
            }
        }
        else
        {
            if ((activeController.type == Rewired.ControllerType.Keyboard) || (activeController.type == ControllerType.Mouse))
            {
                inputControlSchemeIsMismatch = true;
            }
        }

        if (inputControlSchemeIsMismatch)
        {
            if (mostRecentInput)
            {
                inputWarningTimer += Time.unscaledDeltaTime;
            }
        }
        else
        {
            if (inputWarningTimer > 0)
            {
                inputWarningTimer = 0;
            }
        }

        float threshold = 3;

        if (inputWarningTimer > threshold)
        {
            if ((activeController.type == Rewired.ControllerType.Joystick))
            {
                toRevertTo = MetaManager.I().ControlScheme();

                MetaManager.I().SetControlSchemeTo(DeveloperSettings.ControlScheme.controller, false);

                UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("You seem to be using a gamepad, do you want to enable gamepad mode?", 0);
                UI_ConfirmationDialog.instance.action += SwitchToController;
                UI_ConfirmationDialog.instance.cancelAction += DontSwitch;
            }
            else if ((activeController.type == Rewired.ControllerType.Keyboard) || (activeController.type == ControllerType.Mouse))
            {
                toRevertTo = MetaManager.I().ControlScheme();

                MetaManager.I().SetControlSchemeTo(DeveloperSettings.ControlScheme.keyboardAndMouse, false);

                UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("You seem to be using keyboard & mouse, do you want to enable keyboard & mouse mode?", 0);
                UI_ConfirmationDialog.instance.action += SwitchToKBM;
                UI_ConfirmationDialog.instance.cancelAction += DontSwitch;
            }
        }
    }

    void DontSwitch()
    {
        MetaManager.I().SetControlSchemeTo(toRevertTo, false);
        inputWarningTimer = -10f;
    }
    void SwitchToKBM()
    {
        MetaManager.I().SetControlSchemeTo(DeveloperSettings.ControlScheme.keyboardAndMouse, GameIsRunning());
    }

    void SwitchToController()
    {
        MetaManager.I().SetControlSchemeTo(DeveloperSettings.ControlScheme.controller, GameIsRunning());
    }

    void Update()
    {
        if (Time.time < 1.5f) return;

        if (Controller() == null)
            return;

        AutoSwitchControlSchemes();

        VibrateTest();

        AltFreeCamUpdate();

        if (Controller().GetButtonDown("leftStickPress"))
        {
            DeveloperSettings.Get().BulkDevTools();
        }

        if (Controller().GetButtonDown("gamepad_dpad_down"))
        {
            DeveloperSettings.Get().UglyDevTools();
        }

        // event system cleanup
        if (GetEventSystem().currentSelectedGameObject != null && !GetEventSystem().currentSelectedGameObject.activeInHierarchy)
        {
            SelectThis(null);
        }

        // ensure camera is ok
        if (!cam)
        {
            cam = UnityEngine.Camera.main;
            if (!cam) return;
        }

        // FREE CAM
        if (!NewFreeCam.freeCamRunning && DeveloperSettings.Get().PrettyDevTools())
        {
            if (NewFreeCam.ToggleCombo(Controller()))
            {
                NewFreeCam.ToggleFreeCam();
            }
        }

        // AFC
        if (DeveloperSettings.Get().PrettyDevTools())
        {
            if (Controller().GetButtonDown("afc_launch"))
            {
                ToggleAlternateFreeCam();
            }
        }

        // GAMESTATE CHECK
        CheckGameState();

        // MOUSEBEHAVIOUR
        MouseBehaviour_Update();

        // RAYCAST TO GET INTERACTIONS
        CastRay_MainCam();

        // CLOSESTINTERACTABLE
        GetLookAt();

        // PLACE ITEM ROT
        PlaceableItemRotate();

        // FOR MENUS AND SHIT
        if (playerControlsEscaped || UIManager.I().modalOpen)
        {
            return;
        }

        DeterminePrecisionMode();

        // we're on the game screen 
        if (ConfirmButton() && GetEventSystem().currentSelectedGameObject == null)
        {
            SubmitButtonBehaviour(0);
        }

        if (SecondaryBtn() && GetEventSystem().currentSelectedGameObject == null)
        {
            SubmitButtonBehaviour(1);
        }

        if (TertiaryBtn() && GetEventSystem().currentSelectedGameObject == null)
        {
            SubmitButtonBehaviour(2);
        }

        if (Input.GetKeyDown(KeyCode.Escape) || Controller().GetButtonDown("pauseMenu"))
        {
            if (!inPrecisionMode)
            {
                UIManager.I().GetPanel<UI_PauseMenu>();
            }
            else
            {
                ExitPrecisionMode();
            }
        }

        if (Input.GetKeyDown(KeyCode.Q) || LeftTrigger())
        {
            PlaceItemHelper.TryEdit();
        }

        if (OpenDecorBtn())
        {
            UI_NewFurnitureEditor.TryFurnish();
        }

        if (!NewFreeCam.freeCamRunning)
        {
            if (InventoryOpenBtn())
            {
                UIManager.I().GetPanel<UI_Inventory>().Init();
            }

            if (OpenGrumboireBtn())
            {
                UIManager.I().GetPanel<UI_GrumboireModal>().OpenLast();
            }

            // SEND THE BARN MOBLETS
            if (Controller().GetButtonDown("oobletBarn") && OobletManager.instance != null)
            {
                OobletManager.I().NumberOfBarnMoblets();
            }
        }

        // hotbar keycodes
        InventoryKeyCodes();

        WASDControls();
    }

    public void VibrateTest()
    {
    }

    public bool QuestToggle()
    {

        if (toggleQuest_clickedNow == Time.frameCount)
        {
            return true;
        }

        if (Controller().GetButtonDown("gamepad_dpad_right"))
        {
            return true;
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            return true;
        }

        return false;
    }
    public bool OpenQuestPanel()
    {
        return Controller().GetButtonDown("gamepad_dpad_up") || Input.GetKeyDown(KeyCode.B) || openQuestClickedNow == Time.frameCount;
    }

    public void DeterminePrecisionMode()
    {
        if ((GameManager.I().specialFeature_disableFarming))
        {
            ExitPrecisionMode();
            return;
        }

        bool permaToggle = MetaManager.I().UserPrefs().farmToggle;

        if (!permaToggle)
        {
            // hold to turn on; ONLY on release turns off!
            if (CanPrecisionMode())
            {
                if (LeftTriggerHeld() || Input.GetKey(KeyCode.Q))
                {
                    EnterPrecisionMode();
                    return;
                }
            }

            ExitPrecisionMode();
            return;
        }

        bool pressed = LeftTrigger() || Input.GetKeyDown(KeyCode.Q);

        if (CanPrecisionMode() && !inPrecisionMode)
        {
            if (pressed)
            {
                EnterPrecisionMode();
                return;
            }
        }

        if (inPrecisionMode && pressed)
        {
            ExitPrecisionMode();
            return;
        }
    }

    public bool OpenDecorBtn()
    {
        return Gamepad_X_Btn() || Input.GetKeyDown(KeyCode.C);
    }

    public bool CanPrecisionMode()
    {
        return SceneDataLibrary.Get().PrecisionNow() && GameManager.I().currentState == GameManager.GameState.normal;
    }

    public bool LeftTriggerHeld()
    {
        if (StartingScenario.CustomDevSettings.Get().ignoreFarmingTrigger) return false;

        if (StartingScenario.CustomDevSettings.Get().holdFarmingTrigger) return true;

        return Controller().GetButton("rotateObject+");
    }

    public bool RotateMinus()
    {
        return Controller().GetButtonDown("rotateObject+");
    }

    public bool RotatePlus()
    {
        return Controller().GetButtonDown("rotateObject-");
    }

    public bool RightTrigger()
    {
        return Controller().GetButtonDown("gamepad_rightTrigger");
    }

    public bool LeftTrigger()
    {
        return Controller().GetButtonDown("gamepad_leftTrigger");
    }

    void PlaceableItemRotate()
    {

        bool magicalLarp = GameManager.I().currentState == GameManager.GameState.furniturePlacement;

        if (!magicalLarp)
        {
            if (!inPrecisionMode) return;
        }

        if (magicalLarp)
        {
            if (PlaceItemHelper.I() != null && !PlaceItemHelper.I().ItemIsSelected())
            {
                return;
            }
        }

        if (RotateMinus())
        {
            WorldItemManager.I().nextPlacedItemRotation += 1;
            WorldItemManager.I().nextPlacedItemRotation %= 4;
            AudioManager.I().Play2D(AudioLibrary.Get().woosh);
        }

        if (RotatePlus())
        {
            WorldItemManager.I().nextPlacedItemRotation -= 1;
            WorldItemManager.I().nextPlacedItemRotation %= 4;

            if (WorldItemManager.I().nextPlacedItemRotation < 0)
            {
                WorldItemManager.I().nextPlacedItemRotation += 4;
            }
            AudioManager.I().Play2D(AudioLibrary.Get().woosh);
        }
    }

    public bool ClickOrConfirm()
    {
        return ConfirmButton() || Input.GetMouseButtonDown(0);
    }

    public bool ConfirmButton(bool discardIfTriggerHeld = false)
    {
        if (discardIfTriggerHeld)
        {
            if (Controller().GetButton("leftTriggerHeld"))
                return false;
        }
        
        return Controller().GetButtonDown("confirm") || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return);
    }

    public bool SecondaryBtn()
    {
        return Gamepad_B_Btn() || Input.GetKeyDown(KeyCode.E);
    }

    public bool TertiaryBtn()
    {
        return RightTrigger() || Input.GetKeyDown(KeyCode.Z);
    }

    public bool SecondaryBtn_UI()
    {
        return Gamepad_X_Btn() || Input.GetKeyDown(KeyCode.E);
    }
    public bool InventoryOpenBtn()
    {
        return false;
    }

    public bool OpenGrumboireBtn()
    {
        if (!SystemToggle.Get().grumboire) return false;
        return Gamepad_Y_Btn() || Input.GetKeyDown(KeyCode.Tab) || grumboire_clickedNow == Time.frameCount;
    }

    public bool Gamepad_Y_Btn()
    {
        if (NewFreeCam.freeCamRunning)
            return false;

        return Controller().GetButtonDown("gamepad_yButton");
    }

    public bool Gamepad_X_Btn()
    {
        if (NewFreeCam.freeCamRunning)
            return false;

        if (Controller().GetButtonDown("gamepad_xButton"))
        {
            Debug.Log("HERE");
        }

        return Controller().GetButtonDown("gamepad_xButton");
    }

    public bool AltBtnB()
    {
        return Gamepad_Y_Btn() || Input.GetKeyDown(KeyCode.E);
    }

    public bool AltBtnA()
    {
        return Gamepad_X_Btn() || Input.GetKeyDown(KeyCode.C);
    }

    public bool ConfirmBtnHold()
    {
        return Controller().GetButton("confirm");
    }

    int cancelClickedNow;

    public void Click_CancelBtn()
    {
        cancelClickedNow = Time.frameCount;
    }

    int openQuestClickedNow;
    public void Click_OpenQuestUI()
    {
        openQuestClickedNow = Time.frameCount;
    }

    int toggleQuest_clickedNow;
    public void Click_ToggleQuestHUD()
    {
        toggleQuest_clickedNow = Time.frameCount;
    }

    int grumboire_clickedNow;
    public void Click_Grumboire()
    {
        grumboire_clickedNow = Time.frameCount;
    }

    public bool CancelBtn()
    {
        return Controller().GetButtonDown("cancel") || cancelClickedNow == Time.frameCount;
    }

    public bool Gamepad_B_Btn()
    {
        return Controller().GetButtonDown("gamepad_bButton");
    }

    public bool UsingMouse()
    {
        if (DeveloperSettings.Get().IsConsole())
            return false;

        if (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.keyboardAndMouse)
            return true;

        return false;
    }

    public bool UsingKeyboard()
    {
        return
            (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.justKeyboard) ||
            (MetaManager.I().ControlScheme() == DeveloperSettings.ControlScheme.keyboardAndMouse);
    }


    public bool HotItemDown()
    {
        return (Controller().GetButtonDown("hotbarDown") || Input.GetKeyDown(KeyCode.LeftArrow)) && !NewFreeCam.freeCamRunning;
    }

    public bool HotItemUp()
    {
        return (Controller().GetButtonDown("hotbarUp") || Input.GetKeyDown(KeyCode.RightArrow)) && !NewFreeCam.freeCamRunning;
    }

    Vector3 SnappedVector3(Vector3 original)
    {
        return new Vector3(Mathf.Round(original.x), original.y, Mathf.Round(original.z));
    }

    Quaternion SnapQuat(Quaternion orig)
    {
        Vector3 e = orig.eulerAngles;
        e.y = Mathf.Round(e.y / 90f) * 90f;
        return Quaternion.Euler(e);
    }

    void InventoryKeyCodes()
    {
        for (int i = 0; i < keycodes.Length; i++)
        {
            if (Input.GetKeyDown(keycodes[i]))
            {
                InventoryManager.I().SelectHotbarItem(i);
            }
        }
    }

    void GetLookAt()
    {
        wasLookingAt = lookingAt;

        if (Player.instance == null) return;

        if (inPrecisionMode)
        {
            lookingAt = ClosestInteractable(FarmingCursor.I().cursor, 0.1f);

            // for debug purposes!
            if (lookingAt != null)
            {
                HelperMonkey.DrawSphere(lookingAt.transform.position, Color.red, 0.1f, 0.25f);
            }
        }
        else
        {
            lookingAt = ClosestInteractable(Player.instance.transform.position, excludeNonDirectionalMatches: true, srcDirection: Player.instance.transform);
        }
    }

    public bool LookingAtInteractable(Interactable i)
    {
        if (this.lookingAt == i)
        {
            return true;
        }
        return false;
    }

    void SubmitButtonBehaviour(int btnPressMode)
    {
        Player.instance.SetInteractionTarget(lookingAt, InventoryManager.I().SelectedHotbarItem(), btnPressMode);
    }
    void SubmitButtonBehaviour2(int btnPressMode)
    {
    }

    Interactable ClosestInteractable(Vector3 to, float maxDistance = 3f, bool excludeNonDirectionalMatches =false, Transform srcDirection = null)
    {
        float closestDistance = 99999;
        int index = -1;

        if (interactablesInCurrentScene == null)
        {
            return null;
        }

        for (int i = 0; i < interactablesInCurrentScene.Count; i++)
        {
            if (interactablesInCurrentScene[i] == null ||
                interactablesInCurrentScene[i].disabled ||
                !interactablesInCurrentScene[i].gameObject.activeInHierarchy ||
                !interactablesInCurrentScene[i].CanBeInteractedWith())
            {
                continue;
            }

            bool mightCountDepending = true;

            if (excludeNonDirectionalMatches)
            {
                Vector3 dirToThis = (interactablesInCurrentScene[i].transform.position - to);
                dirToThis.y = 0;
                dirToThis = dirToThis.normalized;

                if (Vector3.Distance(dirToThis, srcDirection.forward) > 1f)
                {
                    mightCountDepending = false;
                }
            }

            float proximity = interactablesInCurrentScene[i].GetProximityToPosition(to);

            if (proximity < closestDistance && proximity < maxDistance && mightCountDepending)
            {
                index = i;
                closestDistance = proximity;
            }
        }

        if (index == -1)
        {
            return null;
        }

        return interactablesInCurrentScene[index];
    }

    void ClickBehaviour(int clickType)
    {
        if (!hittingSomething)
        {
            return;
        }

        if (Player.instance == null)
        {
            return;
        }

        Interactable i = hit.collider.gameObject.GetComponent<Interactable>();
        if (i != null)
        {
            Player.instance.SetInteractionTarget(i, InventoryManager.I().SelectedHotbarItem(), clickType);
        }
        else
        {
            Player.instance.NullInteraction();
            Player.instance.SetPathTarget(hit.point);
        }
    }

    void DisablePlayerController()
    {
        if (playerControlsEscaped)
        {
            return;
        }

        playerControlsEscaped = true;
    }

    void EnablePlayerController()
    {
        playerControlsEscaped = false;
    }

    public bool LeftClick()
    {
        if (!UsingMouse())
            return false;

        return Input.GetMouseButton(0);
    }

    public bool LeftClickDown()
    {
        if (!UsingMouse())
            return false;

        if (Input.GetKey(KeyCode.LeftControl))
            return false;

        return Input.GetMouseButtonDown(0);
    }

    public bool RightClickDown()
    {
        if (!UsingMouse())
            return false;

        if (Input.GetMouseButtonDown(1))
            return true;

        if (Input.GetMouseButtonDown(0) && Input.GetKey(KeyCode.LeftControl))
            return true;

        return false;
    }

    public bool IsCursorHittingThis(GameObject ths)
    {
        if (!UsingMouse())
            return false;

        if (!hittingSomething)
        {
            return false;
        }

        if (hit.collider == null)
        {
            return false;
        }

        if (hit.collider.gameObject == ths)
        {
            return true;
        }

        return false;
    }

    void CastRay_MainCam()
    {
        if (!UsingMouse())
        {
            hittingSomething = false;
            return;
        }

        if (playerControlsEscaped)
        {
            if (!BattleHandler.currentlyInBattle)
            {
                hittingSomething = false;
                return;
            }
        }

        Ray ray = cam.ScreenPointToRay(Input.mousePosition);

        LayerMask targeting = raycastMask;

        if (Physics.Raycast(ray, out hit, 1000f, targeting))
        {
            hittingSomething = true;
            return;
        }
        else
        {
            hittingSomething = false;
        }
    }

    Camera uiCam;

    void CastRay_UICam()
    {
        if (uiCam == null)
        {
            uiCam = UIManager.I().UICam();
        }

        if (uiCam == null)
        {
            return;
        }

        if (!UsingMouse())
        {
            ui_hittingSomething = false;
            return;
        }

        Ray ray = uiCam.ScreenPointToRay(Input.mousePosition);

        LayerMask targeting = UILibrary.Get().uiLayer;

        if (Physics.Raycast(ray, out uiHit, 1000f, targeting))
        {
            ui_hittingSomething = true;
            return;
        }
        else
        {
            ui_hittingSomething = false;
        }
    }

    bool ui_hittingSomething;
    public bool afcEnabled;
    Vector3 lookDirection;
    Vector3 pos;

    public void ToggleAlternateFreeCam()
    {
        Debug.Log("<color=red>LAUNCH</color>");

        afcEnabled = !afcEnabled;

        if (afcEnabled)
        {
            BeginAFC();
        }

        if (!afcEnabled)
        {
            EndAFC();
        }
    }

    void EndAFC()
    {
        dontOverrideCursorVisibility = false;
    }

    static bool dontOverrideCursorVisibility;

    void BeginAFC()
    {
#if UNITY_SWITCH && !UNITY_EDITOR
        NotificationController.I().QueueNotification(NotificationController.NotificationMessage.alert, "Unavailable. Not for Nintendo Switch.");
        NotificationController.I().QueueNotification(NotificationController.NotificationMessage.alert, "Suspending.");
        return;
#endif

        DeveloperSettings.Get().BulkDevTools();

        if (DeveloperSettings.Get().massDevToolsEnabled)
        {
            DeveloperSettings.Get().BulkDevTools();
        }

        CameraLerp.instance.enabled = false;
        Camera.main.transform.parent = null;

        lookDirection = Camera.main.transform.forward;
        pos = Camera.main.transform.position;

        Cursor.visible = false;
        dontOverrideCursorVisibility = true;
    }

    public void AltFreeCamUpdate()
    {
        if (!afcEnabled)
            return;

        if (Controller().GetButtonDown("afc_hideUI"))
        {
            UIManager.I().ToggleUI();
            DeveloperSettings.Get().disableInteractableHighlighting = !DeveloperSettings.Get().disableInteractableHighlighting;
        }

        float fovC = Controller().GetAxis("afc_fovChange");

        Camera.main.fieldOfView += (fovC * Time.deltaTime * 10);

        float hChange = Controller().GetAxis("mouseHorizontal");
        float vChange = Controller().GetAxis("mouseVertical");

        lookDirection += Camera.main.transform.up * vChange * DeveloperSettings.Get().altFreeCamSpeed * Time.deltaTime * 0.25f;
        lookDirection += Camera.main.transform.right * hChange * DeveloperSettings.Get().altFreeCamSpeed * Time.deltaTime * 0.25f;
        lookDirection.Normalize();

        Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, Quaternion.LookRotation(lookDirection), Time.deltaTime * DeveloperSettings.Get().altFreeCamLerpFactor);

        pos += (Camera.main.transform.forward * 2 * Controller().GetAxis("afc_moveF") * DeveloperSettings.Get().altFreeCamMoveSpeed * Time.deltaTime);
        pos += (-1) * Camera.main.transform.right * Controller().GetAxis("afc_moveH") * DeveloperSettings.Get().altFreeCamMoveSpeed * Time.deltaTime;
        pos += (1) * Camera.main.transform.up * Controller().GetAxis("afc_moveV") * DeveloperSettings.Get().altFreeCamMoveSpeed * Time.deltaTime;
        Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, pos, Time.deltaTime * DeveloperSettings.Get().altFreeCamLerpFactor);

        if (Controller().GetButtonDown("freeCamSpeed++"))
        {
            DeveloperSettings.Get().altFreeCamMoveSpeed += 0.4f;
            DeveloperSettings.Get().altFreeCamSpeed += 0.05f;
            UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("inc to " + DeveloperSettings.Get().altFreeCamMoveSpeed, 50, "", 0, 250f);
            UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("mouse inc to " + DeveloperSettings.Get().altFreeCamSpeed, 50, "", 0, 250f);
        }

        if (Controller().GetButtonDown("freeCamSpeed--"))
        {
            DeveloperSettings.Get().altFreeCamMoveSpeed -= 0.2f;
            DeveloperSettings.Get().altFreeCamSpeed -= 0.025f;
            UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("dec to " + DeveloperSettings.Get().altFreeCamMoveSpeed, 50, "", 0, 250f);
            UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("mousedec to " + DeveloperSettings.Get().altFreeCamSpeed, 50, "", 0, 250f);
        }
    }

    void WASDControls()
    {
        if (inPrecisionMode)
        {
            // this is all managed by farming cursor
            FarmingCursor.I();
            return;
        }

        FarmingCursor.Off();

        if (Player.instance != null)
        {
            if (!Player.instance.HasInteraction())
            {
                // no other interations are pending.
                StandardWasd();
            }
        }
    }

    public void ExitPrecisionMode()
    {
        if (!inPrecisionMode)
            return;

        inPrecisionMode = false;

        CameraLerp.instance.DefaultState();

        UI_TooltipHUD.FarmingModeText();
    }

    public void EnterPrecisionMode()
    {
        if (inPrecisionMode)
        {
            return;
        }

        inPrecisionMode = true;

        CameraLerp.instance.DefaultState();

        UI_TooltipHUD.FarmingModeText();
    }

    void StandardWasd()
    {
        switch (GameManager.I().currentState)
        {
            case GameManager.GameState.normal:
            case GameManager.GameState.furniturePlacement:
                bool sprintKeyboard = SprintButtonHeld();

                float cVert2 = Controller().GetAxis("movement_vert");
                float cHoriz2 = Controller().GetAxis("movement_horiz");
                Vector3 forward = Camera.main.transform.forward;
                forward *= cVert2;
                Vector3 direction2 = Camera.main.transform.right * cHoriz2 + forward;
                float magnitude = direction2.magnitude;
                if ((double)magnitude < 0.5)
                {
                    Player.instance.SetVelocity(Vector3.zero, false);
                    break;
                }
                direction2.y = 0.0f;
                direction2.Normalize();
                direction2 *= magnitude;
                if ((bool)Player.instance)
                {
                    Vector3 direction3 = direction2;
                    bool holdBack = false;

                    if (UsingKeyboard())
                    {

                        velocity_lerped_keyboardOnly = Vector3.Lerp(velocity_lerped_keyboardOnly, direction3, Time.deltaTime * 15f);
                        direction3 = velocity_lerped_keyboardOnly;
                        holdBack = velocity_lerped_keyboardOnly.magnitude < 0.7f;
                    }

                    if (!holdBack)
                    {
                        Player.instance.SetVelocity(Vector3.ClampMagnitude(direction3, 1f), sprintKeyboard);
                    }

                    if (direction2.magnitude > 0.1f)
                    {
                        Player.instance.transform.rotation = Quaternion.Lerp(Player.instance.transform.rotation, Quaternion.LookRotation(direction3), Time.deltaTime * 10f);
                    }
                }

                

                break;
        }
    }

    bool NearSnappedPosition(float threshold = 0.1f)
    {
        if (Vector3.Distance(Player.instance.transform.position, SnappedVector3(Player.instance.transform.position)) < threshold)
        {
            return true;
        }

        return false;
    }

    #region Final Tap

    public void FinalTapWait(WaitDelegate del, IRepeatActionHelper rep)
    {
        StartCoroutine(FinalTapWait_Routine(del, rep));
    }

    IEnumerator FinalTapWait_Routine(WaitDelegate del, IRepeatActionHelper rep)
    {
        while (rep.timesTapped_lerp < rep.tapRequirement - 0.1f)
        {
            yield return null;
        }

        del();

        rep.timesTapped = 0;
        rep.timesTapped_lerp = 0;
    }

    #endregion

    #region Other Shit

    Vector3 velocity_lerped_keyboardOnly;

    Vector3 PrecisionWasdC_FlattenedCameraDirection()
    {
        float vert_curr = Controller().GetAxis("movement_vert");
        float horiz_curr = Controller().GetAxis("movement_horiz");

        if (Mathf.Abs(vert_curr) > Mathf.Abs(horiz_curr) && Mathf.Abs(vert_curr) > 0.7f)
        {
            // forward or back
            if (vert_curr > 0) return Vector3.forward;
            else return Vector3.back;

        }
        else if (Mathf.Abs(horiz_curr) > Mathf.Abs(vert_curr) && Mathf.Abs(horiz_curr) > 0.7f)
        {
            // left or right
            if (horiz_curr > 0) return Vector3.right;
            else return Vector3.left;
        }

        return Vector3.zero;


    }
    Vector3 PrecisionWasdC_SnappedPlayerDirection()
    {
        Vector3 fwd = Player.instance.transform.forward;

        if (Mathf.Abs(fwd.z) > Mathf.Abs(fwd.x))
        {
            // forward or back
            if (fwd.z > 0)
            {
                return Vector3.forward;
            }
            else
            {
                return Vector3.back;
            }

        }
        else
        {
            // left or right
            if (fwd.x > 0)
            {
                return Vector3.right;
            }
            else
            {
                return Vector3.left;
            }
        }
    }

    public void KeepMovingIfNotSnapped(Vector3 idealDirection)
    {
        if (!NearSnappedPosition(0.07f))
        {
            Vector3 idealPosition = Player.instance.transform.position + idealDirection;
            idealPosition = SnappedVector3(idealPosition);
            Vector3 distxyx = idealPosition - Player.instance.transform.position;
            Player.instance.SetVelocity(Vector3.ClampMagnitude(distxyx * 8, 1f));
        }
        else
            Player.instance.navMeshAgent.velocity = Vector3.zero;
    }
    bool SprintButtonHeld()
    {
        return Controller().GetButton("sprint");
    }

    #endregion

    public delegate void WaitDelegate();
}
