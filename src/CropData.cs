using UnityEngine;

/// <summary>
/// Data for a read-only spawnable version of a crop.
/// </summary>
public class CropData : ReferenceableObject
{
    public WorldItemManager.CropTag cropTag;
    public OobletSpecies associatedOoblet;

    public int growTime;
    public int fruitTime;
    /// <summary>
    /// The number of meshes sets the number of growth stages.
    /// </summary>
    public Mesh[] meshes;
    public Mesh[] deadMeshes;
    public int harvestYields;
    public int numberOfHarvests;
    public float recurringReturnToValue;

    public GameObject cropHarvestReplacementPrefab;

    public bool dontShowInAlmanac;
    public SceneTag seedFoundIn;

    public float vOffset;

    public int Stages()
    {
        return meshes.Length;
    }

    /// <summary>
    /// With a day being 1440 units, growTime is stored in in-game minutes per day.
    /// </summary>
    public float GrowTimeInDays()
    {
        // Dividing by 1440 converts to days; 2880 becomes 2 days.
        return growTime * 1 / 1440f; //to game seconds to 24 hours to days
    }
    public float FruitTimeInDays()
    {
        return fruitTime * 1/1440f; //to game seconds to 24 hours to days
    }
}
