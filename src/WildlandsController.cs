/*
 * Gates the wildlands areas by the world's wildlands level. At Start each area is unlocked or
 * blocked, and its no-entry radii are read from scene data. Every half second, a player standing
 * inside a locked area's radii is teleported to the badgetown wilds entrance. It also spawns the
 * wildlands sign when the new badgetown scene loads.
 */
using UnityEngine;

public class WildlandsController : MonoBehaviour
{
    public Transform spicyArea, fishingArea, nurnyArea;
    public WildlandsArea spicy, fishing, nurnyMine;

    NumberLibrary.Radius[] noEntry_spicy, noEntry_fishing, noEntry_nurnyMine;
    float lastTick = 0;

    private void Start()
    {
        spicy.Enable(2);
        fishing.Enable(6);
        nurnyMine.Enable(10);

        noEntry_spicy = SceneData.GetRadii(spicyArea);
        noEntry_fishing = SceneData.GetRadii(fishingArea);
        noEntry_nurnyMine = SceneData.GetRadii(nurnyArea);
    }

    private void Update()
    {
        // Runs the check about every 0.5 s rather than every frame; lastTick starts at 0, so the
        // first check runs once Time.time passes 0.5.
        if(Time.time > lastTick + 0.5f)
        {
            CheckPos();
            lastTick = Time.time;
        }
    }
    void CheckPos()
    {
        if (!spicy.enabled)
            NoEntry(noEntry_spicy);

        if (!fishing.enabled)
            NoEntry(noEntry_fishing);

        if (!nurnyMine.enabled)
            NoEntry(noEntry_nurnyMine);
    }
    void NoEntry(NumberLibrary.Radius[] radii)
    {
        if (Player.instance == null)
            return;
        
        Vector3 pos = Player.instance.transform.position;

        if(HelperMonkey.PositionIsInsideRadii(radii, pos))
        {
            Player.instance.Teleport(SceneInfo.Get(SceneTag.badgetownWilds).GetEntranceHookTo(SceneTag.newBadgetown_whitebox).position, Quaternion.identity);
        }
    }
    internal static void SceneWasLoaded(SceneTag s)
    {
        if(s == SceneTag.newBadgetown_whitebox)
        {
            Instantiate(WildlandsSystemLibrary.Get().wildlandsSign);
        }
    }

    [System.Serializable]
    public class WildlandsArea
    {
        public bool enabled;
        public GameObject[] obstacles;
        public GameObject trafficCone;

        internal void Enable(int playerFacingLevel)
        {
            // Levels shown to the player are one higher than the stored level; for example,
            // Enable(6) needs wildlandsLevel >= 5.
            int playerBackendLevel = playerFacingLevel - 1;
            enabled = WorldManager.I().wildlandsLevel >= playerBackendLevel;

            // Obstacles and the traffic cone are active only while the area is locked.
            for (int i = 0; i < obstacles.Length; i++)
                obstacles[i].SetActive(!enabled);

            trafficCone.SetActive(!enabled);
        }
    }
}
