/*
 * Groups the item randomization tables for bait and for each area's regrowing resources in one
 * ScriptableObject, reached through the ItemLibrary asset. GetGrowthPreset translates a
 * SceneDataLibrary.GrowthPreset into the matching resources_ table.
 */
using UnityEngine;

public class RandomizationHelperLibrary : ScriptableObject
{
    public static RandomizationHelperLibrary Get()
    {
        return ItemLibrary.Get().randomizationHelperLibrary;
    }

    public ItemLibrary.RandomizationHelper lowQualityBait;
    public ItemLibrary.RandomizationHelper highQualityBait;
    public ItemLibrary.RandomizationHelper superBait;
    public ItemLibrary.RandomizationHelper oobletBait;

    public ItemLibrary.RandomizationHelper lowQualityBait_wildlands;
    public ItemLibrary.RandomizationHelper highQualityBait_wildlands;
    public ItemLibrary.RandomizationHelper superBait_wildlands;
    public ItemLibrary.RandomizationHelper resources_badgetownStandard;
    public ItemLibrary.RandomizationHelper resources_beachStuff;
    public ItemLibrary.RandomizationHelper resources_badgetownWilds;
    public ItemLibrary.RandomizationHelper resources_mamoonia;
    public ItemLibrary.RandomizationHelper resources_rainplop;
    public ItemLibrary.RandomizationHelper resources_nullwhere;
    public ItemLibrary.RandomizationHelper resources_snowplop;
    public ItemLibrary.RandomizationHelper resources_spicySpears;
    public ItemLibrary.RandomizationHelper resources_nurnyMine;

    /// <summary>
    /// Eight presets map to a table. unknown, fallenBranch, trash and nurnyrock have no case, so
    /// they fall out of the switch, log an error and return null. Callers must handle that null.
    /// </summary>
    public ItemLibrary.RandomizationHelper GetGrowthPreset(SceneDataLibrary.GrowthPreset preset)
    {
        switch (preset) {
            case SceneDataLibrary.GrowthPreset.badgetownStandard:
                return resources_badgetownStandard;
            case SceneDataLibrary.GrowthPreset.beachStuff:
                return resources_beachStuff;
            case SceneDataLibrary.GrowthPreset.badgetownWilds:
                return resources_badgetownWilds;
            case SceneDataLibrary.GrowthPreset.mamoonia:
                return resources_mamoonia;
            case SceneDataLibrary.GrowthPreset.justRainplop:
                return resources_rainplop;
            case SceneDataLibrary.GrowthPreset.nullwhere:
                return resources_nullwhere;
            case SceneDataLibrary.GrowthPreset.justSnowplop:
                return resources_snowplop;
            case SceneDataLibrary.GrowthPreset.spicySpears:
                return resources_spicySpears;
        }

        Debug.LogError("no preset defined for " + preset);
        return null;
    }
}
