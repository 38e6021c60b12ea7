/*
 * Keeps one scene-persistent MetaManager that holds the session's shared state (save name, save
 * index, last known scene and pose, meta state) and the user's preferences. Preferences are read
 * once from a JSON string in PlayerPrefs and cached in userPrefs. Each Set or Increase method
 * changes that cache, applies it to the screen, the quality settings or the audio mixer, and then
 * writes it back. Update runs an autosave about every 60 seconds of game time. The static helpers
 * list, clear and load save directories through ServiceManager callbacks.
 * VerifyResolutionAppropriate picks a preset resolution that fits the monitor.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using OobSave;

//globally accessible object for manager references and shared variables/triggers etc
public class MetaManager : MonoBehaviour, SaveableClass
{
    public static MetaManager instance = default(MetaManager);
    /// <summary>
    /// Returns the cached instance. On first access it creates a new GameObject carrying this
    /// component, and later calls reuse that object.
    /// </summary>
    public static MetaManager I()
    {
        if (instance == null)
        {
            instance = new GameObject("MetaManager").AddComponent<MetaManager>();
            instance.SingletonBehaviour();
        }
        return instance;
    }
    void SingletonBehaviour()
    {
        DontDestroyOnLoad(this.gameObject);
        // If any other MetaManager exists, this new object is destroyed, and Destroy takes effect
        // only at the end of the frame.
        if (FindObjectsOfType<MetaManager>().Length != 1)
        {
            Destroy(this.gameObject);
        }
    }

    public MetaManagerState state;
    public enum MetaManagerState
    {
        none,
        createNewGame,
        loadSavedGame,
        game,
        disclaimer,
        splash
    }

    public string gameName;
    public float lastSaved;
    public long saveFileDate;
    public SceneTag lastKnownScene;
    public Vector3 lastKnownPosition;//where the player was when the body left, save as transition position
    public Quaternion lastKnownRotation;//where the player was when the body left, save as transition position
    public int saveIndex;
    /// <summary>
    /// Wraps the growing saveIndex into the platform's saves-per-slot count. For example, with 3
    /// saves per slot an index of 7 gives 1.
    /// </summary>
    public int saveIndex_capped
    {
        get { return saveIndex % ServiceManager.Service.GetNumberOfSavesPerSlot(); }
    }

    public StartingScenario currentScenario;

    public string versionSavedOn;

    /// <summary>
    /// The PlayerPrefs key under which UserPreferences.Save stores the preferences JSON and from
    /// which UserPrefs reads it.
    /// </summary>
    public const string playerPrefsName = "ooblets_prefs2";
    public static BuildValidateState allowPlay = BuildValidateState.unknown;
    public enum BuildValidateState
    {
        unknown,
        failed,
        success
    }

    #region userPrefs
    public UserPreferences userPrefs = null;
    [System.Serializable]
    public class UserPreferences
    {
        public enum Resolution
        {
            _1920x1080,
            _1024x576,
            _1280x720,
            _3840x2160,
            _2560x1440,
        }
        /// <summary>
        /// Holds a Resolution enum value as an int, where -1 means unset; CurrentResolution reads
        /// -1 as 1920x1080.
        /// </summary>
        public int resolution = -1;

        public int controlMode;
        public float musicVolume;
        public float sfxVolume;
        public bool windowed;
        public bool farmToggle = true;
        public int qualityLevel;
        public LocLang lang;
        public bool maskMode;

        public bool MaskMode()
        {
            return false;
        }

        public string ToJson()
        {
            // JsonUtility writes the public fields, so each setting here round-trips through
            // PlayerPrefs.
            return JsonUtility.ToJson(this);
        }

        public void Save()
        {
            PlayerPrefs.SetString(MetaManager.playerPrefsName, ToJson());
        }

        public void ApplyWindowed()
        {
            // Sets both the fullScreen flag and the mode, so when windowed is false it uses a
            // full-screen window rather than exclusive full screen.
            Screen.fullScreen = !windowed;
            Screen.fullScreenMode = windowed ? FullScreenMode.Windowed : FullScreenMode.FullScreenWindow;
        }

        public void ApplyQualityLevel()
        {
            QualitySettings.SetQualityLevel(qualityLevel);
        }

        public void ApplyMaskMode()
        {

        }

        public void ApplyVolume()
        {
            // Both volumes are clamped to -50..0 before being sent to the exposed mixer
            // parameters, and the clamped value is stored back in the field so the next Save keeps
            // it. For example, IncreaseMusicVolume(5) at 0 leaves 0.
            musicVolume = Mathf.Clamp(musicVolume, -50, 0);
            AudioManager.I().audioMixer.SetFloat("userMusicVolume", musicVolume);
            sfxVolume = Mathf.Clamp(sfxVolume, -50, 0);
            AudioManager.I().audioMixer.SetFloat("userSFXVolume", sfxVolume);
        }

        internal float CurrentWidth()
        {
            return ResolutionToVector(CurrentResolution())[0];
        }

        internal float CurrentHeight()
        {
            return ResolutionToVector(CurrentResolution())[1];
        }

        private Resolution CurrentResolution()
        {
            // Unset (-1) becomes 1920x1080, and any other int is cast as is; ResolutionToVector
            // handles values above the last member.
            return ((resolution == -1) ? Resolution._1920x1080: ((Resolution)resolution));
        }

        public void ApplyResolution()
        {
            ApplyResolutionTo(CurrentResolution());
        }

        public static void ApplyResolutionTo(Resolution r)
        {
            int[] resVector = ResolutionToVector(r);
            Screen.SetResolution(resVector[0], resVector[1], Screen.fullScreenMode);
        }

        public static int[] ResolutionToVector(Resolution r)
        {
            // Any value above the last enum index falls back to 1024x576.
            if ((int)r > System.Enum.GetNames(typeof(Resolution)).Length-1)
            {
                return ResolutionToVector(Resolution._1024x576);
            }
            // Width and height are parsed from the member name itself: "_1280x720" loses its
            // underscore, then splits on 'x' into 1280 and 720, so renaming a member changes the
            // size it applies.
            string s = r.ToString().Replace("_", "");
            int w = int.Parse(s.Split("x"[0])[0]);
            int h = int.Parse(s.Split("x"[0])[1]);
            return new int[] { w, h };
        }

        public static Resolution[] GetAllResolutions_SortedBySize(bool reverse)
        {
            // Listed by pixel size, which differs from declaration order; the length check below
            // logs an error when the enum has a member missing from this list.
            Resolution[] res = new Resolution[]
            {
                Resolution._1024x576,
                Resolution._1280x720,
                Resolution._1920x1080,
                Resolution._2560x1440,
                Resolution._3840x2160
            };
            if (res.Length != System.Enum.GetNames(typeof(Resolution)).Length)
            {
                Debug.LogError("supported resolution mismatch");
            }
            if (reverse == true)
            {
                // With reverse true the largest preset comes first, so a fit search picks the
                // biggest one that fits.
                System.Array.Reverse(res);
            }
            return res;
        }

        /// <summary>
        /// Sets the control mode, applies the volume, then applies window and quality settings
        /// where the platform allows them and otherwise forces quality level 4. Resolution is not
        /// applied here.
        /// </summary>
        public void Load()
        {
            if (DeveloperSettings.Get().buildType == DeveloperSettings.BuildType.xbox)
            {
                controlMode = 0;
            }
            else
            {
                DetectController();
            }

            ApplyVolume();

            if (ServiceManager.Service.CanChangeGraphicsSettings())
            {
                ApplyWindowed();
                ApplyQualityLevel();
            }
            else
            {
                qualityLevel = 4;
                ApplyQualityLevel();
                QualitySettings.SetQualityLevel(4);
            }
        }

        public void DetectController()
        {
        }

        /// <summary>
        /// Gives the defaults used when PlayerPrefs has no stored JSON: both volumes at 0 (the top
        /// of the clamp range), full screen, the current quality level, and control mode 0 on xbox
        /// builds and 1 elsewhere. Resolution stays -1.
        /// </summary>
        public UserPreferences Init()
        {
            musicVolume = 0;
            sfxVolume = musicVolume;
            windowed = false;
            farmToggle = true;
            qualityLevel = QualitySettings.GetQualityLevel();

            if (DeveloperSettings.Get().buildType == DeveloperSettings.BuildType.xbox)
            {
                controlMode = 0;
            }
            else
            {
                controlMode = 1;
            }
            return this;
        }
    }
    #endregion
    public DeveloperSettings.ControlScheme ControlScheme()
    {
        // Console builds always report the controller scheme; other builds cast the stored
        // controlMode int to ControlScheme.
        if (DeveloperSettings.Get().IsConsole())
        {
            return DeveloperSettings.ControlScheme.controller;
        }
        else
        {
            return ((DeveloperSettings.ControlScheme)UserPrefs().controlMode);
        }
    }

    /// <summary>
    /// Loads the cache lazily, treating an empty stored string as no saved preferences. This only
    /// reads the settings; Load applies them, and fresh defaults are not written until a setter
    /// calls Save.
    /// </summary>
    public UserPreferences UserPrefs()
    {
        if (userPrefs == null)
        {
            string prefs = PlayerPrefs.GetString(MetaManager.playerPrefsName, "");
            if (prefs != "")
            {
                userPrefs = JsonUtility.FromJson<UserPreferences>(prefs);
            }
            else
            {
                userPrefs = new UserPreferences().Init();
            }
        }
        return userPrefs;
    }

    public delegate void ControlSwitchDelegate(); 
    /// <summary>
    /// SetControlSchemeTo raises this event after the new scheme is saved.
    /// </summary>
    public event ControlSwitchDelegate controlSwitchDelegate = default(ControlSwitchDelegate);

    [System.Serializable]
    private class JsonHelper
    {
        public bool ok;
        public string user;
    }

    public Color test;

    public bool gameLoading = false;//when we actually load the idle scenes, idle sim stops
    public bool quitting = false;//local requests trigger a save and quit to mainmenu

    /// <summary>
    /// Compares the window size (Screen.width/height) with the monitor's current resolution, and
    /// flip is passed on to the size sort. Xbox builds return at once.
    /// </summary>
    public static void VerifyResolutionAppropriate(bool flip, bool displayMessage = false)
    {
        if (DeveloperSettings.Get().buildType == DeveloperSettings.BuildType.xbox)
        {
            return;
        }
        float hh = Screen.currentResolution.height;
        float ww = Screen.currentResolution.width;
        float w = Screen.width;
        float h = Screen.height;

        bool current = false;

        // If the window already matches a preset exactly, that preset is stored and applied.
        for (int i = 0; i < System.Enum.GetNames(typeof(UserPreferences.Resolution)).Length; i++)
        {

            UserPreferences.Resolution r = (UserPreferences.Resolution)i;
            int[] resVector = UserPreferences.ResolutionToVector(r);
            if ((int)w == resVector[0] && (int)h == resVector[1])
            {
                current = true;
                I().SetResolutionTo(r);
                if (displayMessage)
                {
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("valid at " + r.ToString());
                }
            }
        }

        // True when the window is larger than the monitor in either dimension.
        bool deviceIsSmallerThanCurrentResolution = w > ww || h > hh;
        if (!deviceIsSmallerThanCurrentResolution && current)//i confirmed i fit
        {
            return;
        }


        UserPreferences.Resolution[] res = UserPreferences.GetAllResolutions_SortedBySize(flip);
        if (!current | deviceIsSmallerThanCurrentResolution)
        {
            // Applies the first preset, in sorted order, whose width and height both fit the
            // monitor. For example, on a 2560x1440 monitor with flip true, 3840x2160 is skipped
            // and 2560x1440 is chosen; with flip false, 1024x576 is chosen first.
            for (int i = 0; i < res.Length; i++)
            {
                Debug.Log("checked resolution " + i + "   " + res[i].ToString());
                int resX = UserPreferences.ResolutionToVector(res[i])[0];
                int resY = UserPreferences.ResolutionToVector(res[i])[1];
                bool fits = !(resX > ww || resY > hh);
                Debug.Log("fits: " + fits);
                if (fits)
                {
                    I().SetResolutionTo(res[i]);
                    if (displayMessage)
                    {
                        UIManager.I().GetPanel<UI_ErrorTip>().Init("found a fit at" + res[i].ToString() + "   " + i.ToString());
                    }
                    return;
                }
            }
        }
        // When no preset fits, it falls back to the smallest one.
        I().SetResolutionTo(UserPreferences.Resolution._1024x576);
        if (displayMessage)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("no fits");
        }
    }

    /// <summary>
    /// Only for developers, errors and exceptions show as red text in the error tip with a duration
    /// argument of 4; other log types are ignored.
    /// </summary>
    public void ErrorHappened(LogType type, string msg)
    {
        if (DebugGUI.iAmADev == true)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("<color=red>msg</color>".Replace("msg", msg), 4);
            }
        }
    }

    public void EnterState(MetaManagerState s)
    {
        state = s;
    }

    /// <summary>
    /// Warns and returns only when neither a name nor a tag was given. After that only the name
    /// "emptyscene" leads to further work, and the tag is otherwise unused.
    /// </summary>
    public void SceneLoaded(string s = "noneSpecified", SceneTag st = SceneTag.notApplicable)
    {
        if (st == SceneTag.notApplicable)
        {
            if (s == "noneSpecified")
            {
                Debug.LogWarning("no scene was specified");
                return;
            }
        }

        if (s == "emptyscene")
        {
            EmptySceneLoaded();
        }
    }


    public void LoadUserSettings()
    {
        UserPrefs().Load();
    }

    /// <summary>
    /// During battle the change is ignored outside the editor. Otherwise it saves at once,
    /// optionally shows the scheme name from UI_Settings.controllerNames indexed by the scheme's
    /// int, and notifies subscribers.
    /// </summary>
    public void SetControlSchemeTo(DeveloperSettings.ControlScheme sch, bool doAlert = false)
    {
        if (GameManager.I().currentState == GameManager.GameState.battle)
        {
            if (!Application.isEditor)
            {
                return;
            }
        }

        UserPrefs().controlMode = (int)sch;
        UserPrefs().Save();

        if (doAlert)
        {
            UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("switching to " + UI_Settings.controllerNames[(int)sch]);
        }

        if (controlSwitchDelegate != null)
        {
            controlSwitchDelegate();
        }
    }

    /// <summary>
    /// Each setter below follows the same order: change the cached preference, apply it, then
    /// persist it.
    /// </summary>
    public void SetResolutionTo(UserPreferences.Resolution r)
    {
        UserPrefs().resolution = (int)r;
        UserPrefs().ApplyResolution();
        UserPrefs().Save();
    }
    public void SetWindowedTo(bool toggle)
    {
        UserPrefs().windowed = toggle;
        UserPrefs().ApplyWindowed();
        UserPrefs().Save();
    }

    public void SetFarmToggleTo(bool toggle)
    {
        UserPrefs().farmToggle = toggle;
        UserPrefs().Save();
    }

    public void SetMaskModeTo(bool toggle)
    {

    }

    public void SetQualityLevelTo(int desiredGraphicsQuality)
    {
        UserPrefs().qualityLevel = desiredGraphicsQuality;
        UserPrefs().ApplyQualityLevel();
        UserPrefs().Save();
    }

    /// <summary>
    /// amt may be negative to lower the volume, and ApplyVolume keeps the result within -50..0.
    /// </summary>
    public void IncreaseMusicVolume(float amt)
    {
        UserPrefs().musicVolume += amt;
        UserPrefs().ApplyVolume();
        UserPrefs().Save();
    }

    public void IncreaseSFXVolume(float amt)
    {
        UserPrefs().sfxVolume += amt;
        UserPrefs().ApplyVolume();
        UserPrefs().Save();
    }

    public void EmptySceneLoaded()//for the duration of this empty scene, the proper scenario scene is backgrounded by unity
    {
        // Which panel is requested depends on the state set earlier through EnterState; other
        // states do nothing here.
        if (state == MetaManagerState.createNewGame)
        {
            UIManager.I().GetPanel<UI_SaveFileCreator2>();
        }
        if (state == MetaManagerState.loadSavedGame)
        {
            UIManager.I().GetPanel<UI_MultisaveLoadGame>();
        }
    }

    /// <summary>
    /// Autosave waits until GameManager and the platform service exist. Once 60 seconds have passed
    /// since lastSaved and autosave is allowed, it alerts, resets the timer and saves. While saving
    /// isn't allowed, the check repeats every frame.
    /// </summary>
    public void Update()
    {
        if (GameManager.instance == null || ServiceManager.Service == null)
        {
            return;
        }
        if (Time.time > lastSaved + 60)
        {
            if (OobSave.NewSaveManager.SafeToSave_ViaAutoSave())
            {
                UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("Saving...", 25f, "", 2, 250f, 0f, AudioLibrary.Get().genericAlert2);
                // The timer is reset before SaveGame runs, so the next attempt comes 60 seconds
                // later whatever the save does.
                lastSaved = Time.time;
                OobSave.NewSaveManager.I().SaveGame();
            }
        }
    }

    /// <summary>
    /// Directory deletes run asynchronously and their results are ignored. The table of contents is
    /// reset and written straight away, without waiting for them.
    /// </summary>
    public static void ClearSaveData()
    {
        GetExistingSaves(
            (paths) =>
            {
                foreach (string s in paths)
                {
                    ServiceManager.Service.DeleteDirectoryAsync(s, (result) =>
                    {
                    });
                }
            }
        );
        OobletsTOCHolder.I().New();
        OobSave.NewSaveManager.WriteFile_TOC(null);
    }

    /// <summary>
    /// Lists the directories under "SaveData" and passes the paths to the caller's callback.
    /// </summary>
    public static void GetExistingSaves(System.Action<string[]> onGetSavesComplete)
    {
        ServiceManager.Service.GetDirectories("SaveData", (paths) =>
        {
            onGetSavesComplete(paths);
        });
    }

    /// <summary>
    /// On success it builds the event chains, sets a transition to lastKnownScene as it stands
    /// after the load (0.4 fades, fromSave), enters the game state and starts the scene load. On
    /// failure it shows an error and unblocks the load screen.
    /// </summary>
    public void LoadGameViaPath(string gn)
    {
        gameName = gn;
        OobSave.NewSaveManager.I().LoadGame(gameName, () =>
        {
            GameManager.I().CreateEventChains();
            SceneTag st = MetaManager.I().lastKnownScene;
            GameManager.I().sceneTransition = new SceneTransition(st, 0.4f, 0.4f, SceneTransition.TravelMode.fromSave);
            MetaManager.I().EnterState(MetaManagerState.game);
            GameManager.I().BeginLoadScene();

        }, () =>
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("This file doesn't seem to exist");
            if (UI_MultisaveLoadGame.instance != null)
            {
                UI_MultisaveLoadGame.instance.UnblockInteractions();
            }
        });
    }
    /// <summary>
    /// Strips a "SaveData/" or "SaveData\" prefix to get the table-of-contents key, then returns
    /// the latest save file. For example, "SaveData/game_x" with latestSave 3 gives
    /// "SaveData/game_x/3.sav".
    /// </summary>
    public string GetLatestFromDirectory(string path)
    {
        string rootless = path.Replace("SaveData/", "");
        rootless = rootless.Replace("SaveData\\", "");
        Debug.Log(rootless);

        int latest = OobletsTOC.Get().GetSave(rootless).latestSave;
        return path + "/" + latest + ".sav";

    }
    /// <summary>
    /// Turns every separator kind into '*', takes the last segment, drops ".sav" and keeps the
    /// largest number. For example, "a/2.sav" and "a/10.sav" give originalPath/10.sav. Non-numeric
    /// names are skipped, and when none parse the callback gets an empty string. The paths array is
    /// changed in place.
    /// </summary>
    void GetLatestSaveOnGetFilesComplete(string[] paths, string originalPath, System.Action<string> onGetLatestComplete)
    {
        int index = -1;
        for (int x = 0; x < paths.Length; x++)
        {
            paths[x] = paths[x].Replace("∕", "*").Replace("\\", "*").Replace("/", "*");

            string[] dirs = paths[x].Split("*"[0]);
            int thisSave;
            if (int.TryParse(dirs[dirs.Length - 1].Replace(".sav", ""), out thisSave))
            {
                if (thisSave > index)
                {

                    index = thisSave;
                }
            }
        }
        if (index == -1)
        {
            onGetLatestComplete(string.Empty);
            return;
        }
        onGetLatestComplete(originalPath + "/" + "***.sav".Replace("***", index.ToString()));
    }
    /// <summary>
    /// Uses only the hours part of the TimeSpan, so whole days drop out: 3725 gives "01h:02m:05s",
    /// and 90000 gives "01h:00m:00s".
    /// </summary>
    string PrettyTime(int seconds)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);

        return string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);
    }

    /// <summary>
    /// Coroutine that posts the stored key from PlayerPrefs with a placeholder id. Only
    /// isNetworkError is checked, so any completed response shows the thank-you tip; it then waits
    /// one second.
    /// </summary>
    public IEnumerator TellServer_Agreed()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", PlayerPrefs.GetString("Ooblets_key_", ""));
        form.AddField("steamid64", "unknown");

        using (UnityWebRequest www = UnityWebRequest.Post("https://terms-server.example:8083//agreedtoterms", form))
        {
            yield return www.Send();

            if (www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("Thank you!");
                Debug.Log(www.downloadHandler.text);
            }
        }

        yield return new WaitForSeconds(1);
    }

    public void CreateNewSaveFile()
    {
        // The name is "game_", then the weekday and day of the month (empty on xbox), then "_" and
        // the current ticks, such as "game_Tuesday14_<ticks>". saveIndex restarts at 0.
        string dayOfWeek = DeveloperSettings.Get().buildType == DeveloperSettings.BuildType.xbox ? "" : System.DateTime.Now.DayOfWeek.ToString() + System.DateTime.Now.Day.ToString();

        gameName = "game_" + dayOfWeek + "_" + System.DateTime.Now.Ticks;
        saveIndex = 0;
    }

    public int savedIndex { get; set; }
    public bool isSaved { get; set; }

    /// <summary>
    /// Stamps the UTC time and captures the player's position, rotation and current scene before
    /// serializing, so Player.instance must exist when this is called.
    /// </summary>
    public void Save()
    {
        saveFileDate = System.DateTime.UtcNow.Ticks;
        lastKnownPosition = Player.instance.transform.position;
        lastKnownRotation = Player.instance.transform.rotation;
        lastKnownScene = GameManager.I().WhatSceneAreWeIn();

        new MetaManager_Save().Save(this);
    }

    void Awake()
    {
        Awake_Auth();
    }

    void Awake_Auth()
    {
    }

    public void QuitRoutine()
    {
        ServiceManager.Service.Quit();
    }
}
