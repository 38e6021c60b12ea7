/*
 * Holds the shared ooblet tuning data in a ScriptableObject: species records, accessory lists,
 * animation groups, habitat preferences, level scaling and per-biome species arrays; it is reached
 * through the static Get via DataLibrary. Eligible species pools start from every OobletSpecies
 * value and then remove the exclusion arrays. Wild spawning builds a weighted pool in which each
 * eligible species appears once per unit of its occurrence rate, which depends on biome
 * membership, tier unlock, weather and rarity. Species lookups index allCreatures by the enum's
 * integer value, so that array must be ordered to match the enum.
 */
using System.Collections.Generic;
using UnityEngine;

public class OobletLibrary : ScriptableObject
{
    [Header("Testingz")]
    public int animTest;
    public Vector3 test;
    public NumberLibrary.ColourPairing[] workerColors;
    public NumberLibrary.ColourPairing[] biomeColors;
    public Sprite[] workerIcns;

    [Header("Species")]
    public OobletSpeciesData[] allCreatures;

    [Header("Accessories")]
    public OobletAccessory pleaseJustTestThisAccessory;
    public OobletSpecies pleaseJustTestthisOoblet;
    public List<OobletAccessory> workerAccessories;
    public List<OobletAccessory> workerAccessories_noHand;
    public List<OobletAccessory> processorAccessories;

    public enum AnimationSystemMode
    {
        runtime_old,
        runtime_new,
        baked,
    }

    [System.Serializable]
    public class AccessoryComboForValidate
    {
        public GameObject prefab;
        public OobletAccessory accessory;
    }

    public const AnimationSystemMode animationSystemMode = AnimationSystemMode.runtime_new;

    [Header("Anims")]
    public AnimationClip[] eatAnimations_perRig;
    public GameObject rootBouncer;
    public AnimationClip[] clips;
    public float[] levelMoveModifiers;
    public GameObject[] shinyFX;
    public OobletHerdData homebuddyHerd;
    public OobletHerdData coopHerd;
    public OobletAnimationGroup[] danceIdles;
    public OobletAnimationGroup[] standardIdles;
    public OobletAnimationGroup processingIdle;
    public OobletAnimationGroup shiver;
    public OobletAnimationGroup soHappy;
    public OobletAnimationGroup starjump;
    public OobletAnimationArray petting;
    public OobletAnimationGroup challengeMe;
    public OobletAnimationArray justGoofinAnimations;
    public OobletAnimationGroup newOoblet;
    [Header("Play Settings")]
    [Space()]
    public int testOobletLevel;
    public int multiJibberQuantity = 4;
    public float multiJibberWait = .15f;

    [Header("Peep Habitat Prefs")]
    public int[] habitatPref_neutral;
    public int[] habitatPref_lovesNight;
    public int[] habitatPref_prefersNight;
    public int[] habitatPref_prefersRain;
    public int[] habitatPref_lovesDay;
    public int[] habitatPref_prefersDry;
    public int[] habitatPref_lovesDry;
    public int[] habitatPref_lovesRain;

    [Header("Moblets")]
    public float perLevelMultiplier = 10f;
    public float[] levelScales;
    public float levelScaleMultiplier;
    public ItemLibrary.ItemAndAmountGroup[] moveUpgradeCosts; 
    public NumberLibrary.NavAgentProps genericHerdingOoblet_defaultProps;
    public NumberLibrary.NavAgentProps paraderOoblet_props;
    public CollectableItem[] GotsaponSet_Sophisticated;
    public GameObject secretOobletPrefab;
    public OobletSpecies[] inappropriateOoblets;
    public OobletSpecies[] inappropriateOoblets_forTournament;
    public BattleTestHelper.OobletTemplateHelper deliveryOoblet;
    public AccessoryComboForValidate[] accesoryCombosForValidate;
    public string[] clubStarterOoblets;

    /// <summary>
    /// The loop turns each index into an enum value, so it treats OobletSpecies as contiguous
    /// values starting at 0. Each species is added once, so every Remove call drops at most that
    /// single entry.
    /// </summary>
    public List<OobletSpecies> AppropriateOoblets_ForTournament()
    {
        List<OobletSpecies> appropriateOoblets = new List<OobletSpecies>();

        for (int i = 0; i < System.Enum.GetNames(typeof(OobletSpecies)).Length; i++)
        {
            appropriateOoblets.Add((OobletSpecies)i);
        }

        for (int i = 0; i < inappropriateOoblets_forTournament.Length; i++)
        {
            appropriateOoblets.Remove(inappropriateOoblets_forTournament[i]);
        }

        appropriateOoblets.Remove(OobletSpecies.none);

        return appropriateOoblets;
    }

    public List<OobletSpecies> AppropriateOoblets()
    {
        List<OobletSpecies> appropriateOoblets = new List<OobletSpecies>();

        // The loop starts at index 1, so the value with integer 0 is never added; none is still
        // removed afterwards.
        for (int i = 1; i < System.Enum.GetNames(typeof(OobletSpecies)).Length; i++)
        {
            appropriateOoblets.Add((OobletSpecies)i);
        }

        for (int i = 0; i < inappropriateOoblets.Length; i++)
        {
            appropriateOoblets.Remove(inappropriateOoblets[i]);
        }

        appropriateOoblets.Remove(OobletSpecies.none);

        return appropriateOoblets;
    }

    public AnimationClip GetRandomClip(OobletSpeciesData.RigType rig)
    {
        return justGoofinAnimations.Get(rig);
    }

    /// <summary>
    /// Entry 0 is set to -1, and from entry 1 on the multiplier grows by perLevelMultiplier percent
    /// per entry. With the default of 10, entries 1, 2 and 3 become 1.0, 1.1 and 1.2.
    /// </summary>
    public void CalculatePowerMultipliers()
    {
        var mult = 1.0f;

        for (int i = 0; i < levelMoveModifiers.Length; i++)
        {
            if(i == 0){
                levelMoveModifiers[i] = -1f;
            }
            else{
                levelMoveModifiers[i] = mult;
                mult = mult + perLevelMultiplier * .01f;
            }
        }
    }

    public static OobletLibrary Get()
    {
        return DataLibrary.Get().oobletLibrary;
    }

    [Header("Each Biome's Species")]
    public OobletSpecies[] biome_badgetown;
    public OobletSpecies[] biome_nullwhere;
    public OobletSpecies[] biome_mamoonia;
    public OobletSpecies[] biome_portforward;
    public OobletSpecies[] biome_elswair;

    /// <summary>
    /// Any biome without a case, such as forceSpecificSpecies, falls back to a new one-element
    /// array holding shrumbo.
    /// </summary>
    public OobletSpecies[] GetSpeciesForThisBiome(Biome b)
    {
        switch(b)
        {
            case Biome.badgetown:
                return biome_badgetown;

            case Biome.nullwhere:
                return biome_nullwhere;

            case Biome.mamoonia:
                return biome_mamoonia;

            case Biome.elswair:
                return biome_elswair;

            case Biome.portForward:
                return biome_portforward;
        }

        return new OobletSpecies[]{OobletSpecies.shrumbo};
    }

    /// <summary>
    /// Each eligible species is added to randomCollection once per unit of its occurrence rate, so
    /// a rate of 3 makes it three times as likely as a rate of 1.
    /// </summary>
    public OobletSpecies GetRandomSpeciesForWorld(Biome b)
    {
        List<OobletSpecies> randomCollection = new List<OobletSpecies>();

        List<OobletSpecies> appropriateOoblets = AppropriateOoblets();

        for (int i = 0; i < appropriateOoblets.Count; i++)
        {
            bool tierUnlocked = OobletManager.I().TierUnlocked(appropriateOoblets[i]);
            var occurance = GetOccuranceRateForThisOoblet(appropriateOoblets[i], b, tierUnlocked);

            for(int j = 0; j < occurance; j++)
            {
                randomCollection.Add(appropriateOoblets[i]);
            }
        }

        // The integer Random.Range excludes its upper bound, so the index always falls inside the
        // pool. An empty pool becomes giles and logs an error naming the biome.
        OobletSpecies chosenOoblet = randomCollection.Count == 0? OobletSpecies.none : randomCollection[UnityEngine.Random.Range(0, randomCollection.Count)];

        if(chosenOoblet == OobletSpecies.none)
        {
            chosenOoblet = OobletSpecies.giles;
            Debug.LogError("what are the circumstances of this problem??    " + b);
        }

        return chosenOoblet;
    }

    /// <summary>
    /// Gives 0 outside the species' biomes or while its tier is locked. Otherwise the rate is the
    /// special rate (0 or 1) times a rarity weight: common 3, uncommon 2, rare 1, and any other
    /// rarity leaves it unchanged. For example, an unlocked common species in this biome gets a
    /// rate of 3.
    /// </summary>
    int GetOccuranceRateForThisOoblet(OobletSpecies ooblet, Biome b, bool tierUnlocked)
    {
        var sD = GetOobletType(ooblet);
        var isThisSpeciessHomeLand = sD.WhatBiomesAmIIn().Contains(b);

        if(!isThisSpeciessHomeLand)
        {
            return 0;
        }

        if(!tierUnlocked)
        {
            return 0;
        }

        var base_ = 1;
        base_ = SpecialOccuranceRate(ooblet);

        switch(sD.rarity)
        {
            case OobletRarity.common:
                base_ = base_ * 3;
                break;
            case OobletRarity.uncommon:
                base_ = base_ * 2;
                break;
            case OobletRarity.rare:
                base_ = base_ * 1;
                break;
        }

        return base_;
    }

    /// <summary>
    /// wuddlin can only occur on days tagged snowy; every other species gets 1.
    /// </summary>
    int SpecialOccuranceRate(OobletSpecies ooblet)
    {
        switch (ooblet)
        {
            case OobletSpecies.wuddlin:
                if(GameManager.I().todayTag == GameManager.DayTag.snowy)
                {
                    return 1;
                }
                return 0;
        }

        return 1;
    }

    /// <summary>
    /// Draws uniformly from the raw biome array, with no tier or rarity weighting, so the array
    /// must be non-empty, including after whirlitzer is removed. Remove drops only the first
    /// whirlitzer in the array.
    /// </summary>
    public static OobletSpecies RandomOobletForBiome(Biome b, bool removeWhirlitzer = false)
    {
        OobletSpecies[] speciesInBiome = OobletLibrary.Get().GetSpeciesForThisBiome(b);

        if(removeWhirlitzer)
        {
            var speciesList = HelperMonkey.ArrayToList(speciesInBiome);
            speciesList.Remove(OobletSpecies.whirlitzer);
            speciesInBiome = speciesList.ToArray();
        }

        return speciesInBiome[Random.Range(0,speciesInBiome.Length)];
    }

    /// <summary>
    /// Indexes directly by the enum's integer value; the sibling GetTemplate instead searches
    /// allCreatures for a matching species field.
    /// </summary>
    public OobletSpeciesData GetOobletType(OobletSpecies s)
    {
        return allCreatures[(int)s];
    }

    /// <summary>
    /// Iterates the accessories array after HelperMonkey.RandomizeBuiltinArray has run on it and
    /// returns the first one of the requested type, or null with a warning if none has it.
    /// </summary>
    public OobletAccessory RandomAccessoryOfType(OobletAccessory.AccessoryType t)
    {
        var accessories = FullItemLibrary.Get().GetOobletAccessories();
        Debug.Log(accessories.Length);
        HelperMonkey.RandomizeBuiltinArray(accessories);
       
        for(int i = 0; i < accessories.Length; i++)
        {
            if((accessories[i] as OobletAccessory).type == t)
            {
                return accessories[i] as OobletAccessory;
            }
        }

        Debug.LogWarning("couldn't find accesory of that type");
        return null;
    }

    public OobletStats GetRandomStarterMobletStats(bool randomizeVariation = true, bool notGleamy = false)
    {
        // The integer Random.Range excludes the upper bound, so species indices run from 1 to the
        // value count minus 1, and index 0 is never picked.
        var species = (OobletSpecies)UnityEngine.Random.Range(1, System.Enum.GetNames(typeof(OobletSpecies)).Length);
        return GetRandomStarterMobletStats(species, randomizeVariation, notGleamy);
    }

    public OobletStats GetRandomStarterMobletStats(OobletSpecies species, bool randomizeVariation = true, bool notGleamy = false)
    {
        // Works on a clone of the species' first default stats, so randomizing the variation
        // leaves the shared template untouched.
        var template = GetOobletType(species).defaultStats[0].Clone();

        if(randomizeVariation)
        {
            template.RandomizeVariation(false, notGleamy);
        }

        return template;
    }

    /// <summary>
    /// templateIndex must be a valid index into that species' defaultStats; an unknown species
    /// returns null.
    /// </summary>
    public OobletStats GetTemplate(OobletSpecies s, int templateIndex)
    {  
        for (int i = 0; i < allCreatures.Length; i++)
        {
            if(allCreatures[i].species == s)
            {
                return allCreatures[i].defaultStats[templateIndex];
            }
        }

        return null;
    }

    public OobletStats[] mobletTemplates;

    /// <summary>
    /// Both names are lowercased before comparing, so the match ignores case; the first match wins.
    /// </summary>
    public OobletStats GetTemplate(string n)
    {
        for (int i = 0; i < mobletTemplates.Length; i++)
        {
            if (mobletTemplates[i].name.ToLower() == n.ToLower())
            {
                return mobletTemplates[i];
            }
        }

        return null;
    }

    public OobletStats GetTemplate(OobletSpecies s)
    {
        return GetTemplate(s, 0);
    }

    public const bool justClicky = false;

    public int doingAnim_debug;
}
