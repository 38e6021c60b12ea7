/*
 * Holds build and developer configuration in one asset, reached through the shared data library
 * via Get. It answers questions about the build: platform from buildType, branch from buildBranch,
 * and whether developer tools show. VersionString builds the version label by joining the
 * three-part version with one-letter codes for branch, build type and auth type. BulkDevTools
 * flips a set of debug toggles together. ChangeLogDay formats one dated change list as rich text.
 */
using System;
using UnityEngine;

public class DeveloperSettings : ScriptableObject
{
    public bool skipPlayerCreation;
    public bool skipCutscene;
    public bool requiresTokenFile;
    public bool muteMusicByDefault = true;
    public const float percentChanceOfAccessory = 0f;
    public DevTools devTools;
    public DevToolsType devToolsType;
    public int[] version;
    public float altFreeCamSpeed;
    public float altFreeCamMoveSpeed = 1;
    public float altFreeCamLerpFactor = 1;
    public bool disableInteractableHighlighting;

    public string VersionString(bool inc = false, bool includeTagPrefix = false)
    {
        string s = "";
        s += "_";
        // Each enum becomes one letter from its integer value, with a for 0, b for 1, and so on.
        // For example, branch release (4), type steam (0) and auth patreon (2) give "_e_ac". This
        // only works while each enum has at most 26 members.
        s += "abcdefghijklmnopqrstuvwxyz"[(int) buildBranch];
        s += "_";
        s += "abcdefghijklmnopqrstuvwxyz"[(int) buildType];
        s += "abcdefghijklmnopqrstuvwxyz"[(int) authType];

        // The first three numbers are copied, so inc bumps the patch only in the returned text and
        // not in the stored version. version must hold at least three entries. For example,
        // {1,2,3} with inc gives "v1.2.4" before the suffix, and includeTagPrefix puts "Early
        // Access " in front.
        int[] sendVersion = new int[]{version[0], version[1], version[2]};
        if (inc) {sendVersion[2]++;}
        
        string prefix = includeTagPrefix ? "Early Access " : "";
        return prefix + "v" + sendVersion[0] + "." + sendVersion[1] + "." + sendVersion[2] + s;
    }
    internal static bool DebugBuild()
    {
        // Always true inside the editor, whatever the branch.
        return Get().buildBranch ==  BuildBranch.developerDebug || Application.isEditor;
    }
    internal bool Experimental()
    {
        return buildBranch == BuildBranch.experimental || buildBranch == BuildBranch.releaseExperimental;
    }
    public string ShortVersionString()
    {
        return $"{version[0]}.{version[1]}.{version[2]}";
    }
    public bool IsConsole()
    {
        return buildType == BuildType.xbox;
    }
    public bool IsDesktop()
    {
        // The exact inverse of IsConsole, so the none and egs build types count as desktop.
        return buildType != BuildType.xbox;
    }
    public static bool SteamBuild()
    {
        return Get().buildType == BuildType.steam;
    }
    /// <summary>
    /// Achievements need a Steam build type and also must not be disabled at runtime on
    /// AchievementManager.
    /// </summary>
    public static bool UseAchievements() {return SteamBuild() && AchievementManager.disableAchievements == false;}

    public bool whenChoosingRandomOobletForceSpecies;
    public OobletSpecies species;
    public string renameMeshTo;


    
    public static DeveloperSettings Get()
    {
        return DataLibrary.Get().devSettings;
    }
    public bool UglyDevTools()
    {
        
        // toolsOnly_noUgly suppresses these tools even when devTools is on. Otherwise the rule is
        // the same as PrettyDevTools.
        if (devToolsType == DevToolsType.toolsOnly_noUgly) {return false;}

        if (devTools == DevTools.on) {return true;}
        if (devTools == DevTools.editorOnly && Application.isEditor) {return true;}
        
        return false;
    }
    public bool PrettyDevTools()
    {
        if (devTools == DevTools.on) {return true;}
        if (devTools == DevTools.editorOnly && Application.isEditor) {return true;}
        return false;
    }

    public void BulkDevTools()
    {
        // Does nothing unless PrettyDevTools is true. The first three assignments read
        // massDevToolsEnabled before it flips, and the last reads it after. Starting from false, a
        // call passes true to ToggleUI and sets disableInteractableHighlighting false,
        // clearsightEnabled true, massDevToolsEnabled true and disableLookAtInteractables false.
        // The next call reverses each of these.
        if (!PrettyDevTools()) {return;}
        UIManager.I().ToggleUI(!massDevToolsEnabled);
        disableInteractableHighlighting = massDevToolsEnabled;
        clearsightEnabled = !massDevToolsEnabled;
        massDevToolsEnabled = !massDevToolsEnabled;
        disableLookAtInteractables = !massDevToolsEnabled;
    }
    public bool massDevToolsEnabled;
    public bool clearsightEnabled = true;

    public long dateOfBuild;
    public bool allowOnGUIDebug;
    public uint steam_appID;

    public BuildType buildType;
    public BuildBranch buildBranch;
    public AuthType authType;

    public WorldItemManager.CropTag[] autoFillCrops;
    public OobletSpecies[] autoFillCrops_ooblets;
    public BattleTestHelper battleHelper;
    public UnityEngine.Object[] debugScenarios;
    public NPCName[] friendshipHelper;
    public Color[] debugScenarioColors;
    public const bool disableAch = true;
    public bool tickA;
    public const bool autoSave = true;
    public UnityEngine.Object[] replace;
    public UnityEngine.Object[] @with;
    public ChangeLogDay[] changeLog;
    public StartingScenario quickStart;
    public StartingScenario normalStart;
    public StartingScenario quickIntro;
    public bool debugMode_dialogue;
    public bool debugMode_cutscenes;
    public bool forceError;
    public bool disableLookAtInteractables;

    [System.Serializable]
    public class ChangeLogDay
    {
        public long day;
        public string[] changes;
        /// <summary>
        /// day is read as DateTime ticks. Only the bold date header goes through HighlightRichText.
        /// Each change then gets its own line starting with a &lt;sprite=0&gt; tag, and a blank
        /// line ends the entry.
        /// </summary>
        public string GetText()
        {
            string s = "";
            DateTime date = new DateTime(day);
            s += "<b>";
            s += $"{date.ToShortDateString()} ({date.DayOfWeek})</b>";
            s = GraphicsLibrary.Get().HighlightRichText(s);
            s += "\n";
            for (int i = 0; i < changes.Length; i++)
            {
                s += "<sprite=0>";
                s += changes[i];
                s += "\n";
            }
            s += "\n";
            return s;
        }
    }

    /// <summary>
    /// The integer values of AuthType, BuildBranch and BuildType feed the letter codes in
    /// VersionString, so reordering their members changes the version string.
    /// </summary>
    public enum AuthType
    {
        none,
        legacy_steamID,
        patreon,
        legacy_partnerMicrosoft,
        partner_internal,
        preview_external,
    }
    public enum BuildBranch
    {
        legacy,
        stable,
        experimental,
        external_preview,
        release,
        releaseExperimental,
        developerDebug,
    }
    public enum BuildType
    {
        steam,
        xbox,
        none,
        egs,
    }
    public enum ControlScheme
    {
        controller,
        keyboardAndMouse,
        justKeyboard,
    }
    public enum DevTools
    {
        off,
        editorOnly,
        on,
    }
    public enum DevToolsType
    {
        toolsOnly_noUgly,
        all,
    }

}
