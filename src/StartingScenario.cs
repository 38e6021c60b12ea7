/*
 * Holds the settings a new game starts from and applies them. Initialize sets the start time and
 * tints NPC materials. BeginGameRunning then enters the game state, installs copied event chain
 * flags and system toggles, builds the event chains, creates a save file and starts the first day.
 * Separate methods place the pre-placed furniture, nature hooks and farm pickups. The current
 * scenario comes from MetaManager, and CustomDevSettings.Get relies on that as well.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scenario", menuName = "Custom/Scenario", order = 1)]
public class StartingScenario : ReferenceableObject
{
    public string visualName;

    public bool[] eventLoad;
    public SystemToggle systemToggle;
    public int money;
    public BattleTestHelper.OobletTemplateHelper[] starterOoblets;
    public CollectableItem[] starterItems;
    public SceneTag defaultScene;
    public int startTime;
    public int startDay;
    public TownProjects.TownProjectTag[] autoCompleteTheseProjects;
    public TownProjects.TownProjectTag[] autoStartTheseProjects;
    public bool autoStartNewFlatProjects;
    public bool autoCompleteAllProjects;
    public string playerName;
    public int playerPreset;
    public NumberLibrary.PlayerCharacterProperties defaultPlayerCharacterProperties;
    public enum GameInitType { quickstart_debug, normal, quickstart_normal };
    public GameInitType gameInitType;

    public int beginAtBundle = -1;

    public bool[] doBeginDailies;


    public CustomDevSettings customDevSettings;
    [System.Serializable]
    public class CustomDevSettings
    {
        public bool holdFarmingTrigger;
        public bool ignoreFarmingTrigger;

        public static CustomDevSettings Get()
        {
            return StartingScenario.Get().customDevSettings;
        }
        public bool disableCameraMovementDuringPettingCutscene;
    }

    public Color temp_npcColor;

    [System.Serializable]
    public class PrePlacedItem
    {
        public PlaceableItem item;
        public SceneTag scene;
        public Vector3 position;
        public int rotation;

        public PrePlacedItem()
        {

        }
        /// <summary>
        /// Copies item, scene, position and rotation from an existing furniture tile object.
        /// </summary>
        public PrePlacedItem(TileStuff.TileObject_Furniture itm)
        {
            item = itm.item;
            scene = itm.scene;
            position = itm.position;
            rotation = itm.rot;
        }

        /// <summary>
        /// Rotation counts quarter turns about the vertical axis, and the stored position and
        /// rotation go to the tile manager unchanged.
        /// </summary>
        public void Place()
        {
            ItemLibrary.ItemFootprintData footprint = ItemLibrary.Get().GetFootprint(item.size_n);

            // Converts quarter turns into degrees, so rotation 1 gives 90 and rotation 2 gives
            // 180.
            Quaternion rot = Quaternion.Euler(0, (rotation * 90), 0);
            Vector3 newPos = position;

            newPos -= rot * new Vector3((float)footprint.relativeTilePositions[0].x, 0, (float)footprint.relativeTilePositions[0].y);
            Vector3[] tPos = new Vector3[footprint.relativeTilePositions.Length];
            for (int i = 0; i < tPos.Length; i++)
            {
                tPos[i] = rot * new Vector3((float)footprint.relativeTilePositions[i].x, 0, (float)footprint.relativeTilePositions[i].y);
                tPos[i] += newPos;
            }

            TileStuff.TileManager.I().PlaceItem_New(item, position, rotation, scene,false);
        }

    }

    public PrePlacedItem[] prePlacedItems;
    public GameObject[] preplacedItems_hooks;



    /// <summary>
    /// Places each pre-placed item in array order, then places every nature hook.
    /// </summary>
    public void PrePlacedItems()
    {
        for (int i = 0; i < prePlacedItems.Length; i++)
        {
            prePlacedItems[i].Place();
        }
        PlaceNatureJunk(preplacedItems_hooks);
    }

    public static void PlaceNatureJunk(GameObject[] hooks)
    {
        for (int i = 0; i < hooks.Length; i++)
        {
            TileStuff.TileManager.PlaceNatureJunk(hooks[i]);
        }
    }

    public RegionLog.StaticPickupData[] preExistingPickups_playerFarm;



    /// <summary>
    /// A null array is skipped. Each entry is turned into JSON and passed to CreateStaticPickup on
    /// the player farm's RegionLog.
    /// </summary>
    public void PlacePreExistingPickups()
    {
        if(preExistingPickups_playerFarm == null)
        {
            return;
        }

        for (int i = 0; i < preExistingPickups_playerFarm.Length; i++)
        {
            RegionLog.Get(SceneTag.playerFarm, true).CreateStaticPickup(JsonUtility.ToJson(preExistingPickups_playerFarm[i]));
        }
    }

    public static StartingScenario Get()
    {
        return MetaManager.I().currentScenario;
    }

    /// <summary>
    /// Instantiate copies the whole asset and returns that copy's array, so later edits to
    /// GameManager's flags leave this scenario asset unchanged.
    /// </summary>
    public bool[] GetEventChains()
    {
        return Instantiate(this).eventLoad;
    }
    public SystemToggle GetSystemToggle()
    {
        return Instantiate(this).systemToggle;
    }

    /// <summary>
    /// Runs in a fixed order: chain flags and toggles are assigned before CreateEventChains runs,
    /// and the save file exists before gameRunning is set and FirstEverDay is called.
    /// </summary>
    public void BeginGameRunning()
    {
        MetaManager.I().EnterState(MetaManager.MetaManagerState.game);
        GameManager.I().eventChains = GetEventChains();
        GameManager.I().systemToggle = GetSystemToggle();
        GameManager.I().CreateEventChains(true, true, true);
        MetaManager.I().CreateNewSaveFile();


        GameManager.I().gameRunning = true;

        GameManager.I().FirstEverDay();
    }

    public string description;
    public enum BadgeVersion {versionA, versionB, versionC};
    public BadgeVersion badgeVersion;



    [System.Serializable]
    public class BattleAIOverride
    {
        public BattleMove_New[] moves;
        public int[] byWhom_ifApplicable;
    }
    public BattleAIOverride[] battleAIOverrides;

    /// <summary>
    /// The start time is written to both the integer tick count and its float form so the two
    /// agree. tomorrowTag is assigned after BeginGameRunning, so sunny replaces any value set
    /// during the start sequence.
    /// </summary>
    public void Initialize()
    {
        GameManager.I().timeOfDayInTicks = startTime;
        GameManager.I().ticksAsFloat = startTime;
        for (int i = 0; i < GraphicsLibrary.Get().npcMaterials_forBrighty.Length; i++)
        {
            GraphicsLibrary.Get().npcMaterials_forBrighty[i].color = temp_npcColor;
        }
       
        BeginGameRunning();
        GameManager.I().tomorrowTag = GameManager.DayTag.sunny;
    }
}
