/*
 * Catalogue asset of cutscene templates and camera settings, arranged in story sections for
 * editing in the inspector. The header_ bool fields sit between the groups as section dividers,
 * and nothing in this class reads them. The [Header] attributes add labels inside each section.
 * Get reaches the shared instance through DataLibrary.Get, which loads the data library on first
 * use, so no reference to this asset is needed anywhere else.
 */
using UnityEngine;

public class CutsceneLibrary : ScriptableObject
{
    /// <summary>
    /// Two standalone camera settings, kept apart from the arrays further down.
    /// </summary>
    public CameraSetting test1;
    public CameraSetting test2;

    public bool header_colaIntro;

    /// <summary>
    /// Unity's Header attribute only draws a label above the next field in the inspector; it has no
    /// effect at runtime.
    /// </summary>
    [Header("arrive")]
    public CutsceneTemplate cola_arrivalCutscene;

    [Header("join clubhouse")]
    public CutsceneTemplate cola_clubhouseJoiny;
    public CutsceneTemplate cola_clubhouseJoiny2;

    [Header("after battle")]
    public CutsceneTemplate cola_afterBattle;

    [Header("farm tutorial")]
    public CutsceneTemplate cola_farmArrival;
    public CutsceneTemplate cola_wateringDone;

    public bool header_townProjects;

    [Header("town hall")]
    public CutsceneTemplate townHallCutscene1;
    public CutsceneTemplate townHallCutscene2;
    public CutsceneTemplate townHallCutscene3;

    /// <summary>
    /// The header text lists what this group of templates relates to; the field is a single
    /// template.
    /// </summary>
    [Header("bundle 0: farmHouse, stickers, mystery cans,scanner")]
    public CutsceneTemplate fixupHouse;

    [Header("bundle 0 complete")]
    public CutsceneTemplate mimpinsCutscene1;
    public CutsceneTemplate mimpinsCutscene2;


    [Header("bundle 2: wildlands, frunbuns")]
    public CutsceneTemplate tp_wildsCutscene1;

    [Header("bundle 3: frunbuns,balloon,danceBarn")]
    public CutsceneTemplate tp_danceBarn1;
    public CutsceneTemplate tp_danceBarn2;

    public bool header_introEventChain;

    [Header("arrive")]
    public CutsceneTemplate arrivalCutscene;
    public CutsceneTemplate grumboireCutscene;

    [Header("farm")]
    public CutsceneTemplate farmArrivalCutscene;
    public CutsceneTemplate wateringIntroCutscene;
    public CutsceneTemplate wateringDoneCutscene;

    [Header("day 2")]
    public CutsceneTemplate wakeUpCutscene;

    [Header("join a club")]
    public CutsceneTemplate bumpIntoTinstle;
    public CutsceneTemplate clubhouseJoin;
    public CutsceneTemplate clubhouseJoin2;

    [Header("after tutorial battle")]
    public CutsceneTemplate afterBattle;
    public CutsceneTemplate goodbyeTinstle;


    /// <summary>
    /// This section and the next have no [Header] labels, so only the divider fields set them
    /// apart.
    /// </summary>
    public bool header_mamoonia;
    public CutsceneTemplate meetDownmark;
    public CutsceneTemplate mamoonia_doneA;
    public CutsceneTemplate mamoonia_doneB;
    public CutsceneTemplate mamoonia_doneC;
    public CutsceneTemplate landingInMamoonia;

    public CutsceneTemplate landingInBadgetown;
    public CutsceneTemplate mamoonia_insideBadgetownTower;

    public bool header_nullwhere;
    public CutsceneTemplate meetNilda;
    public CutsceneTemplate meetPersimmy;
    public CutsceneTemplate persimmyPlayerWin;
    public CutsceneTemplate persimmyPlayerLose;

    public CutsceneTemplate nullwhere_leverPulled;

    public CutsceneTemplate landingInBadgetown_nullwhere;
    public CutsceneTemplate nullwhere_insideBadgetownTower;

    public bool header_cameraSettings;
    /// <summary>
    /// Two separate camera setting lists; nothing here joins them or looks through them.
    /// </summary>
    public CameraSetting[] allCameraSettings;
    public CameraSetting[] allCameraSettings2;

    public bool header_testCutscene;
    public CutsceneTemplate testCutscene;

    public bool header_fancyCutsceneThings;
    /// <summary>
    /// A plain prefab rather than a template, placed beside the templates it goes with.
    /// </summary>
    public GameObject boatCutscenePrefab;

    /// <summary>
    /// Two templates side by side, one for the first time and one for later times.
    /// </summary>
    public CutsceneTemplate depositOobletsCutscene;
    public CutsceneTemplate depositOobletsCutscene_subsequent;


    /// <summary>
    /// Nothing is cached here; every call goes through DataLibrary.Get and reads its
    /// cutsceneLibrary field.
    /// </summary>
    public static CutsceneLibrary Get()
    {
        return DataLibrary.Get().cutsceneLibrary;
    }
}
