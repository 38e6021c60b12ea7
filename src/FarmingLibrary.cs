/*
 * Holds crop definitions and farming visuals (weed meshes, emitters, fertilization materials)
 * reached through the shared data library, and looks crops up by tag or by seed. Seeds for ooblet
 * bulbs are matched on their ooblet, and all other seeds on their crop tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmingLibrary : ScriptableObject
{
    public CropData[] crops;
    public Material deadSwatch;
    public Mesh[] weeds;
    public GameObject weedyEmitter;
    public GameObject readyEmitter;
    public Material[] fertilizationMaterials;
    public GameObject                   lvl5fertEmitter;
    public GameObject                   lvl10fertEmitter;
    public GameObject[]                 cropParticles;

    public List<WorldItemManager.CropTag> GetAllCropTypes()
    {
        List<WorldItemManager.CropTag> ret = new List<WorldItemManager.CropTag>();
        // oobletBulb is left out, so the list covers ordinary crops only. A tag used by several
        // crops appears once per crop.
        foreach (CropData d in crops) {if (d.cropTag != WorldItemManager.CropTag.oobletBulb) {ret.Add(d.cropTag);}}
        return ret;
    }




    public static FarmingLibrary Get()
    {
        return DataLibrary.Get().farmingLibrary;
    }
    public CropData GetCropType(WorldItemManager.CropTag t)
    {
        // Returns the first crop with the tag, or null.
        for (int i = 0; i < crops.Length; i++) {if (crops[i].cropTag == t) {return crops[i];}}

        return null;
    }
    public CropData GetCropForSeed(SeedItem seed)
    {
        if (seed.associatedCrop == WorldItemManager.CropTag.oobletBulb)
        {
            // For bulb seeds the crop tag is not used. The first crop whose associatedOoblet
            // equals the seed's is returned, or null if none does.
            for (int i = 0; i < crops.Length; i++) {if (crops[i].associatedOoblet == seed.associatedOoblet) {return crops[i];}}
        }
        else
        {
            return GetCropType(seed.associatedCrop);
        }
            
       

        return null;
    }
    public Mesh RandomWeed()
    {
        // weeds must not be empty, since the integer Random.Range picks an index from 0 to
        // Length-1.
        return weeds[Random.Range(0, weeds.Length)];
    }



}
