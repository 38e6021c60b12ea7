/*
 * Settings panel that keeps pending "desired" values. Arrow and toggle buttons change these values
 * and DisplayText redraws them; Apply pushes them to MetaManager, within what the platform allows,
 * and closes the panel. Volume steps are the exception and change the mixer immediately. Init
 * loads the current values and must run before the panel is shown. The panel also offers a
 * stuck-player teleport and a credits button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class UI_Settings : UI_Panel
{
    public TMP_Text controlSchemeText;
    public TMP_Text windowedText;
    public TMP_Text graphicsQualityText;
    public TMP_Text musicVolText;
    public TMP_Text sfxVolText;
    public TMP_Text resolutionText;
    public TMP_Text maskModeText;
    public TMP_Text farmModeText;

    public static readonly string[] controllerNames = { "controller", "keyboard and mouse", "keyboard [disabled]" };
    public DeveloperSettings.ControlScheme desiredCS;
    public MetaManager.UserPreferences.Resolution desiredResolution;

    public GameObject[] pcSpecificSettings;

    public int desiredGraphicsQuality;
    public bool desiredWindowed;
    public bool desiredFarmToggled;

    public void Credits()
    {
        UIManager.I().GetPanel<UI_Credits>();
    }

    /// <summary>
    /// On platforms that cannot change graphics settings, the PC-only rows are hidden and the
    /// desired quality, windowed and resolution values are left as they are.
    /// </summary>
    public void Init(bool onLaunchScreen)
    {
        if (!ServiceManager.Service.CanChangeGraphicsSettings())
        {
            foreach (GameObject child in pcSpecificSettings)
            {
                child.SetActive(false);
            }
        }
        else
        {
            desiredGraphicsQuality = QualitySettings.GetQualityLevel();
            desiredWindowed = MetaManager.I().UserPrefs().windowed;

            // A stored resolution of -1 is written back as 0 before the cast, so the enum gets its
            // first member.
            if (MetaManager.I().UserPrefs().resolution == -1)
            {
                MetaManager.I().UserPrefs().resolution = 0;
            }
            desiredResolution = (MetaManager.UserPreferences.Resolution)MetaManager.I().UserPrefs().resolution;
        }

        desiredCS = MetaManager.I().ControlScheme();
        desiredFarmToggled = MetaManager.I().UserPrefs().farmToggle;
        DisplayText();
        // The clear-save button is hidden every time the panel opens.
        clearSaveBtn.SetActive(false);
    }

    /// <summary>
    /// Moves the player one unit in front of the player spot of the scene connection tagged
    /// notApplicable, facing the same way, then closes settings and the pause menu. If there is no
    /// player, scene data, connection or spot, nothing happens.
    /// </summary>
    public void StuckButton()
    {
        if (Player.instance == null)
        {
            return;
        }

        InputController.I().ExitPrecisionMode();

        if (SceneData.instance != null)
        {
            var spot = SceneData.instance.GetSceneConnection(SceneTag.notApplicable);

            if (spot != null)
            {
                var target = spot.Player();

                if (target != null)
                {
                    // A Transform is built only to carry the position and rotation into Teleport.
                    Transform dest = new GameObject().transform;
                    dest.position = target.position + target.forward;
                    dest.rotation = target.rotation;

                    Player.instance.Teleport(dest);
                    this.BeginClose();

                    if (UI_PauseMenu.instance != null)
                    {
                        UI_PauseMenu.instance.BeginClose();
                    }
                }
            }
        }
    }

    public GameObject clearSaveBtn;
    public void ClearSaveDataBtn()
    {
    }

    private void ClearSaveData()
    {
        MetaManager.ClearSaveData();
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Mixer volume range in decibels, from -50 (shown as 0%) to 0 (shown as 100%).
    /// </summary>
    public const float maxVol = 0f;
    public const float minVol = -50f;

    public void DisplayVol(string audio, TMP_Text text)
    {
        float val;
        AudioManager.I().audioMixer.GetFloat(audio, out val);
        // For example, a channel at -25 gives (-50 + 25) / -50 = 0.5, which is shown as "50%".
        float num = ((minVol - val) / minVol);
        num *= 100f;
        text.text = Mathf.Round(num).ToString() + "%";
    }
    public const string musicChannel = "userMusicVolume";
    public const string sfxChannel = "userSFXVolume";

    public void DisplayText()
    {
        controlSchemeText.text = ControlSchemeString();
        windowedText.text = desiredWindowed ? "on" : "off";
        farmModeText.text = desiredFarmToggled ? "on" : "off";
        // desiredGraphicsQuality is used directly as an index into Unity's quality level names.
        graphicsQualityText.text = QualitySettings.names[desiredGraphicsQuality];

        DisplayVol(musicChannel, musicVolText);
        DisplayVol(sfxChannel, sfxVolText);
        resolutionText.text = ResolutionString();
    }

    public void ToggleMaskMode()
    {
    }

    public void WindowedToggle()
    {
        desiredWindowed = !desiredWindowed;
        DisplayText();
    }

    public void FarmModeToggle()
    {
        desiredFarmToggled = !desiredFarmToggled;
        DisplayText();
    }

    public void ControlSchemeInc(int amt)
    {
        int num = (int)desiredCS;
        num = CycleEnum(num + amt, typeof(DeveloperSettings.ControlScheme));
        desiredCS = (DeveloperSettings.ControlScheme)num;

        // justKeyboard is skipped by stepping again in the same direction. For example, with three
        // schemes, one step that lands on it moves on to the next member.
        if (desiredCS == DeveloperSettings.ControlScheme.justKeyboard)
        {
            ControlSchemeInc(amt);
        }
        else
        {
            DisplayText();
        }
    }

    public void ResolutionInc(int amt)
    {
        int num = (int)desiredResolution;
        num = CycleEnum(num + amt, typeof(MetaManager.UserPreferences.Resolution));
        desiredResolution = (MetaManager.UserPreferences.Resolution)num;

        DisplayText();
    }

    public void QualitySettingsInc(int amt)
    {
        int num = desiredGraphicsQuality;
        num = CycleNumber(num + amt, QualitySettings.names.Length);
        desiredGraphicsQuality = num;
        DisplayText();
    }

    public string ControlSchemeString()
    {
        // controllerNames is indexed by the enum's integer value, so its order has to follow the
        // ControlScheme members.
        return controllerNames[(int)desiredCS];
    }

    public string ResolutionString()
    {
        // Underscores are removed and the name is split at 'x', so a member named like _1280x720
        // is shown as "1280 x 720". This needs exactly one 'x' in the name.
        var spot = (desiredResolution.ToString()).Replace("_", "").Split("x"[0]);
        return spot[0] + " x " + spot[1];
    }

    public void MusicInc(int amt)
    {
        // Each arrow press moves the volume by two steps, applied right away rather than on Apply.
        MetaManager.I().IncreaseMusicVolume(amt * 2);
        DisplayText();
    }

    public void SFXInc(int amt)
    {
        MetaManager.I().IncreaseSFXVolume(amt * 2);
        DisplayText();
    }

    public static int CycleEnum(int i, System.Type enumType)
    {
        // Wraps over the number of enum names, which only matches the values when they run 0 to
        // n-1.
        return CycleNumber(i, System.Enum.GetNames(enumType).Length);
    }
    public static int CycleNumber(int i, int length)
    {
        int num = i % length;
        // C# % keeps the sign of the left operand, so a negative result is shifted up. For
        // example, -1 with length 3 gives -1, then 2.
        if (num < 0) num += length;
        return num;
    }
    public void Apply()
    {
        // The control scheme is only applied where non-joystick controllers exist. Resolution,
        // windowed, farm toggle and quality are applied only where graphics settings can change.
        if (ServiceManager.Service.SupportsNonJoystickControllers())
        {
            MetaManager.I().SetControlSchemeTo(desiredCS, false);
        }

        if (ServiceManager.Service.CanChangeGraphicsSettings())
        {
            MetaManager.I().SetResolutionTo(desiredResolution);
            MetaManager.I().SetWindowedTo(desiredWindowed);
            MetaManager.I().SetFarmToggleTo(desiredFarmToggled);
            MetaManager.I().SetQualityLevelTo(desiredGraphicsQuality);
        }
        BeginClose();
    }

    private void Update()
    {
        // Cancel is only read while this is the topmost modal.
        if(UIManager.I().highestModal != this)
        {
            return;
        }
        if (closing)
        {
            return;
        }

        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
