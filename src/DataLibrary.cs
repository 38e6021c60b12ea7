/*
 * Central asset holding the sub-libraries, prefabs, layer masks, presets and tuning values that
 * other code reaches through Get. Get loads the asset from Resources on first use and caches it on
 * DataManager. The lookup helpers scan their arrays in order by name or tag and return the first
 * match. The avoidance helpers give each kind of NavMeshAgent a priority from its own band, so
 * agents of different kinds keep a fixed ranking in Unity's avoidance.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using Badges;
using Items;

public class DataLibrary : ScriptableObject
{
    //discoveries
    public DiscoveryLibrary[] discoveryLibraries;

    //non-player actor related
    public ControlsLibrary controlsLibrary;

    //generic libraries
    public Badges.BadgeLibrary badgeLibrary;
    public TextLibrary textLibrary;
    public TutorialTextLibrary tutorialTextLibrary;
    public PlayerBuildingLibrary playerBuildingLibrary;
    public BattleLibrary battleLibrary;
    public EventLibrary eventLibrary;
    public GraphicsLibrary graphicsLibrary;
    public SceneDataLibrary sceneData;
    public OobletLibrary oobletLibrary;
    public PlayerAnimationLibrary playerAnimationLibrary;
    public FarmingLibrary farmingLibrary;
    public UnlockLibrary unlockLibrary;
    public JobLibrary jobLibrary;
    public NPCLibrary npcLibrary;
    public DeveloperSettings devSettings;
    public PhysicMaterial bounceyMaterial;
    public QuestLibrary questLibrary;
    public DaySchedule introLighting;
    public NumberLibrary numberlibrary;
    public CutsceneLibrary cutsceneLibrary;
    /// <summary>
    /// Searched by asset name in GetCameraSetting.
    /// </summary>
    public CameraSetting[] cameraSettings;
    /// <summary>
    /// Searched in array order by GetLightingPresetByTags, so order decides which preset wins when
    /// tags overlap.
    /// </summary>
    public DaySchedule[] dayPresets;

    //refactoring
    public GameObject battleTrigger;

    public GameObject battleWinConfetti;
    public GameObject battleWinConfettiLoop;

    //not sure what these are for
    public Prime31.ZestKit.EaseType easeTest1;
    public float waitTest1;

    public QuestStatus doingQuest;
    public QuestStatus fetchingQuest_forRandom;

    public GameObject blob2;
    public GameObject bouncer;
    public float bounceForce;
    public GameObject blossom;
    public GameObject giftbox;
    public GameObject inventoryIconForShooting;
    public GameObject levelUpVfx;
    public GameObject mobletPoof;
    public GameObject playerLightPrefab;
    public GameObject playerPrefab2;
    public DialogueGroup rerouterDialogue;
    public GameObject sadDrips;
    public GameObject shootingStarSystem;
    public GameObject sparklePrefab;
    public GameObject sparklePrefabB;
    public GameObject sparklePrefabC;
    public GameObject sparks;
    public GameObject starrySky;
    public GameObject tileObject;
    public GameObject tilePrefab;
    public Material xrayMat;
    public GameObject[] battleLayoutPrefabs;
    public GameObject[] dialogueFX;
    /// <summary>
    /// Searched by asset name in GetBuilding.
    /// </summary>
    public FarmBuilding[] farmBuildings;
    public LayerMask defaultRaycastMask;
    public LayerMask everythingExceptUIMask;
    public LayerMask justPlayerRenderLayer;
    public LayerMask mobletsRaycastMask;
    public LayerMask renderUIMask;
    public NPCName[] npcsWhoCanShop;
    public Mesh sphere;
    public GameObject balloonPrefab;
    public NeighbourAwareProperties[] neighbourPatterns;
    public GameObject balloonControllerPrefab;

    public float testMaxAngleFeet = 20;
    
    public float downwardHop = 0.35f;

    public float cameraLerpEntranceSpeed = 1f;
    public float sprintMultiplier = 1.7f;
    public float timeBetweenTicks = 1f;
    public float tickAmount = 1f;

    //event templates
    public EventTemplate badgetownArrival;
    public EventTemplate farmingTutorial;
    public EventTemplate et_default;
    public EventTemplate et_playerFarmEntrance;
    public EventTemplate et_shopping;
    public EventTemplate qt_trail0;
    public EventTemplate qt_trail2;
    public EventTemplate qt_nullwhereTrail;
    public EventTemplate et_debugging;
    public EventTemplate et_supplementaryBadgetown;
    public EventTemplate et_oobletQuests;

    //animators
    public RuntimeAnimatorController noDanceAnimator;
    public RuntimeAnimatorController uiPlayerAnimator;
    public RuntimeAnimatorController salonAnimator;
    public RuntimeAnimatorController wearablesAnimator;

    //cursors
    public Texture2D cursor;
    public Texture2D cursor2;

    public Mesh figurineBase;
    public Vector3 moneyMeshScaleInUI;

    //tooltips
    public bool showTooltips;

    public float cameraLerpEntranceHeight;
    public float cameraLerpEntranceSpeed2;

    public float runningMagnitude;

    public float textLengthButtonWidthMultiplier;

    public int testXPEarnAmt;
    public OobletStats testOoblet;
    public NPCSchedule churlesSchedule;
    public string[] wearableNames;
    public string testMessage;
    public int testClip;
    /// <summary>
    /// Checked by IsThisSceneInBadgetown.
    /// </summary>
    public SceneTag[] badgetownScenes;

    public NPCSchedule testPersimmySchedule;
    public int testAvoidancePriority;

    /// <summary>
    /// The enum order is not the priority order; the numeric bands come from GetAvoidanceRange.
    /// </summary>
    public enum AvoidanceLevel { staticNPC, player, walkingNPC, nudgeableNPC, ooblet, cutsceneActor }
    public static DataLibrary Get()
    {
        // If the resource is missing, "as" gives null, nothing is cached, and the next call tries
        // to load again.
        if (DataManager.I().dataLibrary == null)
        {
            DataManager.I().dataLibrary = Resources.Load("DataLibrary") as DataLibrary;
        }
        return DataManager.I().dataLibrary;
    }

    /// <summary>
    /// Linear scan; an empty array gives false.
    /// </summary>
    public bool IsThisSceneInBadgetown(SceneTag s)
    {
        for(int i = 0; i < badgetownScenes.Length; i++)
        {
            if (badgetownScenes[i] == s)
            {
                return true;
            }
        }

        return false;
    }

    public void TestThign()
    {
        Debug.Log("dsadsa");
    }

    /// <summary>
    /// Matches on the Unity object name and returns the first hit. With no match it logs a warning
    /// and returns null.
    /// </summary>
    public FarmBuilding GetBuilding(string n)
    {
        for(int i = 0; i < farmBuildings.Length; i++)
        {
            if(farmBuildings[i].name == n)
            {
                return farmBuildings[i];
            }
        }

        Debug.LogWarning("no building by that name");
        return null;
    }

    /// <summary>
    /// day type means "sunny", "cloudy", "rainy", etc, different weather and skybox looks
    /// </summary>
    public DaySchedule GetLightingPresetByTags(GameManager.DayTag weather, LightingSceneTag sceneTag)
    {
        // Returns the first preset that has any tag matching both the scene tag and the weather.
        // If none matches, it logs a warning and falls back to the first preset, so the array
        // needs at least one entry.
        for(int i = 0; i < dayPresets.Length; i++)
        {
            for(int j = 0; j < dayPresets[i].tags.Length; j++)
            {
                if(dayPresets[i].tags[j].sceneTag == sceneTag && dayPresets[i].tags[j].weather == weather)
                {
                    return dayPresets[i];
                }
            }
        }
        Debug.LogWarning("no appropriate lighting preset found");
        return dayPresets[0];
    }

    /// <summary>
    /// Unlike GetBuilding, a miss returns null without a warning.
    /// </summary>
    public CameraSetting GetCameraSetting(string n)
    {
        for(int i = 0; i < cameraSettings.Length; i++)
        {
            if(cameraSettings[i].name == n)
            {
                return cameraSettings[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the agent's avoidance priority randomly within a useable range. Does not alter it unless it wasnt already within that range. (by default)
    /// </summary>
    public static void SetAgentAvoidance(NavMeshAgent agent, AvoidanceLevel avoidanceLevel, bool forceSet = false)
    {
        // range[0] is included and range[1] is not.
        int[] range = GetAvoidanceRange(avoidanceLevel);
        // A priority already inside the band is kept unless forceSet is true. For walkingNPC (4 to
        // 23), an agent at 10 stays at 10, while one at 30 is rolled again.
        if (agent.avoidancePriority < range[0] || agent.avoidancePriority >= range[1]
            || forceSet)
        {
            // Unity's integer Random.Range excludes its maximum, so staticNPC always gets 2,
            // player always gets 3, and walkingNPC gets 4 to 23.
            agent.avoidancePriority = Random.Range(range[0], range[1]);
        }
    }

    /// <summary>
    /// returns 2 ints, first is the lower range, second is the higher range, returns [-1] if malared
    /// </summary>
    public static int[] GetAvoidanceRange(AvoidanceLevel avoidanceHelper)
    {
        // The bands touch but do not overlap. In Unity, a lower avoidancePriority means more
        // importance, so cutscene actors rank highest and ooblets lowest of these.
        switch(avoidanceHelper)
        {
            case AvoidanceLevel.cutsceneActor:
                return new int[] { 0,1 };
            case AvoidanceLevel.staticNPC:
                return new int[] { 2,3 };
            case AvoidanceLevel.player:
                return new int[] { 3,4 };
            case AvoidanceLevel.walkingNPC:
                return new int[] { 4, 24 };
            case AvoidanceLevel.nudgeableNPC:
                return new int[] { 24,44 };
            case AvoidanceLevel.ooblet:
                return new int[] { 44, 64 };
            default:
                // A single-element array for any value not listed above.
                return new int[] { -1 };
        }
    }
}
