/*
 * Holds per-scene references and answers scene-level queries through a static instance set in
 * Awake. It decides which footstep sound tag applies at a point, which entrance leads to a given
 * scene, where fleeing characters go and which camera setting to use. Awake converts the
 * foot-surface child transforms into area lists once. Init() instantiates the current scene's
 * connections prefab, if it has one, and repoints sceneEntrances at that copy.
 */
using UnityEngine;
using System;
using System.Linq;

public class SceneData : MonoBehaviour
{
    public static SceneData instance;
    public Transform arenaBattleHook;
    public CameraSetting cameraSetting;
    public Transform mobletFleePosition;
    public Transform starsPosition;
    public int layoutIndex;
    public Transform sceneEntrances;
    public Transform npcStandHooks;

    public Transform footRadii_grass;
    public Transform footRadii_stone;
    public Transform footRadii_gravel;
    public Transform footRadii_wood;
    public Transform footRadii_sand;
    NumberLibrary.Radius[] rad_grass;
    NumberLibrary.Radius[] rad_stone;
    NumberLibrary.Radius[] rad_gravel;
    NumberLibrary.Radius[] rad_wood;
    NumberLibrary.Radius[] rad_sand;
    public FootSteps.FootTag defaultFootSoundTag;

    [NonSerialized]
    private Transform instancedConnectionPrefab;
    private void Awake()
    {
        instance = this;
        rad_grass = GetRadii(footRadii_grass);
        rad_stone = GetRadii(footRadii_stone);
        rad_gravel = GetRadii(footRadii_gravel);
        rad_wood = GetRadii(footRadii_wood);
        rad_sand = GetRadii(footRadii_sand);
    }

    /// <summary>
    /// Turns each child into an area. A child whose name contains "rect" becomes a rectangle sized
    /// by its x and z scale. Any other child becomes a circle on the ground plane. A null parent
    /// gives an empty array.
    /// </summary>
    public static NumberLibrary.Radius[] GetRadii(Transform parent)
    {
        NumberLibrary.Radius[] x = new NumberLibrary.Radius[parent == null? 0:parent.childCount];
        for (int i = 0; i < x.Length; i++)
        {
            Transform child = parent.GetChild(i);
            x[i] = new NumberLibrary.Radius();
            if (child.name.Contains("rect"))
            {
                x[i].Square(parent.GetChild(i).position, new Vector2(parent.GetChild(i).localScale.x, parent.GetChild(i).localScale.z));
                
            }
            else 
            {
                x[i].position = parent.GetChild(i).position;
                x[i].position.y = 0f;
                // A child scaled to 4 on x gives a circle of radius 2.
                x[i].radius = parent.GetChild(i).localScale.x*.5f;
            }            
        }
        return x;
    }

    /// <summary>
    /// Surfaces are tested in a fixed order, so where areas overlap, grass wins over stone, stone
    /// over gravel, and so on. A point outside every area gets defaultFootSoundTag.
    /// </summary>
    public FootSteps.FootTag GetFootAudioTag(Vector3 pos)
    {
        Vector3 pos2 = pos;
        // Height is flattened to match the circle centres, which are stored at y 0.
        pos2.y = 0f;
        if (HelperMonkey.PositionIsInsideRadii(rad_grass, pos2))
        {
            return FootSteps.FootTag.grass;
        }
        if (HelperMonkey.PositionIsInsideRadii(rad_stone, pos2))
        {
            return FootSteps.FootTag.stone;
        }
        if (HelperMonkey.PositionIsInsideRadii(rad_gravel, pos2))
        {
            return FootSteps.FootTag.gravel;
        }
        if (HelperMonkey.PositionIsInsideRadii(rad_wood, pos2))
        {
            return FootSteps.FootTag.wood;
        }
        if (HelperMonkey.PositionIsInsideRadii(rad_sand, pos2))
        {
            return FootSteps.FootTag.sand;
        }
        return defaultFootSoundTag;
    }

    public void Init()
    {
        ConnectionPrefab();

    }

    /// <summary>
    /// The farm always maps to the first entrance, and a scene with no matching entrance also falls
    /// back to the first one.
    /// </summary>
    public SceneEntrance GetSceneConnection(SceneTag connectedScene)
    {
        
        SceneEntrance[] all = sceneEntrances.GetComponentsInChildren<SceneEntrance>();

        if (connectedScene == SceneTag.playerFarm)
        {
            return all[0]; //farm entrance is zero per good practice
        }

        SceneEntrance s = FindSceneConnection(connectedScene, all);
        if (s != null)
        {
            return s;
        }


        return all[0];
    }

    public SceneEntrance GetFallbackSceneConnection()
    {
        SceneEntrance[] all = sceneEntrances.GetComponentsInChildren<SceneEntrance>();

        return all[0];
    }

    public static SceneEntrance FindSceneConnection(SceneTag scene, SceneEntrance[] entrances)
    {
        for (int i = 0; i < entrances.Length; i++)
        {
            if (entrances[i].connectedScene == scene)
            {
                return entrances[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Falls back from the flee position to an object named sceneEntrance_0, then to the player's
    /// transform.
    /// </summary>
    public static Transform GetOobEntranceHook()
    {
        if (instance!= null && instance.mobletFleePosition!=null)
        {
            return instance.mobletFleePosition;
        }

        

        GameObject standin = GameObject.Find("sceneEntrance_0");
        if (standin != null)
        {
            return standin.transform;
        }

        return Player.instance.transform;
    }

    public static Vector3 GetFleePosition()
    {
        NPCJourney j = SceneDataLibrary.Get().FindJourney(GameManager.I().WhatSceneAreWeIn(), SceneTag.playerFarm);
       
        
        SceneEntrance connection = null;
        if (j != null)
        {
            // Uses the entrance toward the second scene in the journey from the current scene to
            // the farm.
            connection = instance.GetSceneConnection(j.journey[1].scene);
        }

        
        if (connection == null)
        {
            connection = instance.GetFallbackSceneConnection();
        }

        // Fleeing characters go to the entrance's child named npc; without one, Vector3.zero is
        // returned.
        if (connection != null && connection.transform.Find("npc")!=null)
        {
            return connection.transform.Find("npc").position;
        }

        return Vector3.zero;
    }

    float IgnoreHeightDistance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
    }

    /// <summary>
    /// A missing scene instance and an unset camera setting both fall back to the "default"
    /// setting.
    /// </summary>
    public static CameraSetting GetCameraSetting()
    {
        if (instance == null)
        {
            return DataLibrary.Get().GetCameraSetting("default");
        }
        if (instance.cameraSetting == null)
        {
            return DataLibrary.Get().GetCameraSetting("default"); 
        }
        return instance.cameraSetting;
    }

    /// <summary>
    /// Runs at most once per instance, because later calls see the stored copy and return early.
    /// </summary>
    void ConnectionPrefab()
    {
        if (instancedConnectionPrefab != null)
        {
            return;
        }
        SceneInfo currScene = SceneDataLibrary.Get().GetSceneInfo(GameManager.I().WhatSceneAreWeIn());
        if (currScene.sceneConnectionsPrefab == null)
        {
            return;

        }
        instancedConnectionPrefab = Instantiate(currScene.sceneConnectionsPrefab).transform;
        // From here on, entrance lookups search the instantiated copy instead of the serialized
        // reference.
        sceneEntrances = instancedConnectionPrefab.Find("sceneEntrances");
        
    }
    

    // Update is called once per frame
    void Update()
    {
        
    }
}
