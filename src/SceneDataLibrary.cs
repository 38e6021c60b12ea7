using System;
using System.Collections.Generic;
using UnityEngine;

public class SceneDataLibrary : ScriptableObject
{
    public SceneInfo[] sceneInfo;
    public NPCJourney[] journeys;
    public NPCSchedule[] danceBarnMatch_hooks;

    public SceneTag[] badgetownScenes;

    public Bounds farmBounds0;
    public Bounds farmBounds1;
    public Vector3[] farmTiles_0;
    public Vector3[] farmTiles_1;
    public Vector3[] houseTiles_0;
    public GameObject[] farmTilesNatureJunk;
    public GameObject oobletDropHooks;

    public static SceneTag NextAlphabetical(SceneTag of, int direction)
    {
        List<string> vls = HelperMonkey.ArrayToList(Enum.GetNames(typeof(SceneTag)));
        vls.Sort();

        string f = "";
        for (int i = 0; i < vls.Count; i++) {
            if(vls[i] == of.ToString()) {
                int num = i + direction;
                if(num >= vls.Count) {
                    num -= vls.Count;
                }
                if(num < 0) {
                    num += vls.Count;
                }
                f = vls[num];
                break;
            }
        }

        for (int i = 0; i < Enum.GetNames(typeof(SceneTag)).Length; i++) {
            if(((SceneTag)i).ToString() == f) {
                return (SceneTag)i;
            }
        }

        return SceneTag.notApplicable;
    }

    public static SceneDataLibrary Get()
    {
        return DataLibrary.Get().sceneData;
    }

    public SceneInfo GetSceneInfo(SceneTag tag)
    {
#if UNITY_EDITOR
        if(sceneInfo.Length <= (int)tag) {
            Debug.LogError("scene tag missing: " + tag.ToString());
        }
#endif

        return sceneInfo[(int)tag];
    }

    public SceneInfo GetSceneInfo(string s)
    {
        for (int i = 0; i < sceneInfo.Length; i++) {
            if(sceneInfo[i] == null)
                continue;
            if(sceneInfo[i].sceneActualNames == null || sceneInfo[i].sceneActualNames.Length == 0)
                continue;
            if(sceneInfo[i].sceneActualNames[0].ToLower() == s.ToLower()) {
                return sceneInfo[i];
            }
        }

        return null;
    }

    public bool PrecisionNow()
    {
        if(Player.instance == null) {
            return false;
        }

        return PrecisionNow(Player.instance.transform.position + Player.instance.transform.forward);
    }

    public bool PrecisionNow(Vector3 pos)
    {
        SceneTag tonight = GameManager.I().WhatSceneAreWeIn();

        if(GameManager.I().currentState == GameManager.GameState.furniturePlacement && tonight == SceneTag.playerHouse) {
            return true;
        }

        if(tonight == SceneTag.playerFarm) {
            return true;
        }

        return false;
    }

    public enum GrowthPreset
    {
        unknown,
        badgetownStandard,
        fallenBranch,
        trash,
        beachStuff,
        badgetownWilds,
        justRainplop,
        mamoonia,
        nullwhere,
        justSnowplop,
        spicySpears,
        nurnyrock
    }

    [Serializable]
    public class GrowthPresetTemplate
    {
        public GrowthPreset preset;
        public CollectableItem[] items;
        public float[] likelyhoods;
        public ItemLibrary.RandomizationHelper rand;

        public CollectableItem GetItem()
        {
            return items[GetRan()];
        }

        public int GetRan()
        {
            float total = 0;

            for (int i = 0; i < likelyhoods.Length; i++) {
                total += likelyhoods[i];
            }

            float spot = UnityEngine.Random.Range(0, total);
            float combine = 0;
            for (int i = 0; i < likelyhoods.Length; i++) {
                combine += likelyhoods[i];

                if(spot <= combine) {
                    return i;
                }
            }

            return -1;
        }
    }

    public NPCJourney FindJourney(SceneTag from, SceneTag to)
    {
        if(from == to) {
            NPCJourney fill = ScriptableObject.CreateInstance<NPCJourney>();
            fill.journey = new NPCJourney.JourneySegment[1];
            fill.journey[0] = new NPCJourney.JourneySegment();
            fill.journey[0].scene = from;
            fill.from = from;
            fill.to = to;

            return fill;
        }

        for (int i = 0; i < journeys.Length; i++) {
            if(journeys[i] == null)
                continue;
            if(journeys[i].from == from && journeys[i].to == to) {
                return journeys[i];
            }
        }

        return null;
    }

    [Serializable]
    public class MissingJourney
    {
        public SceneTag s_from;
        public SceneTag s_to;
        public NPCName whoIsResponsible;

        public MissingJourney(SceneTag a, SceneTag b, NPCName who)
        {
            s_from = a;
            s_to = b;
            whoIsResponsible = who;
        }
    }

    public MissingJourney[] missingJourneys;
}
