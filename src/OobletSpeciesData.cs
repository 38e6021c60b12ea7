/*
 * Stores one species' data asset: stat templates, variations per rarity, a level table, movement
 * preferences, faces and nicknames. It also creates world and UI instances of the species.
 * MakeOobletAsset picks the variation prefab by the stats' rarity, places the accessory visuals
 * and scales the result for the ooblet's level. SpawnOoblet then binds it to an OobletController,
 * while SpawnUIMoblet strips the navigation and controller components and wraps the model for UI
 * display. Biome membership is derived from OobletLibrary's per-biome arrays and cached on first
 * use, and Friends builds on that cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OobletSpeciesData: ReferenceableObject
{
    public OobletSpecies species;
    public OobletTier tier;
    public ItemLibrary.ItemAndAmountGroup favouriteFoods;
    public string notes;
    public OobletRarity rarity;
    public string visualName;
    public RigType rigType;
    public SpeciesVariation[] variations;
    public string[] temp_navMeshAgentDataAsJSON;
    public float followBaby_walkSpeed;
    public float followBaby_animatorMultiplier;
    public HerdingPreferences herdingPreferences;

    //Allows you to not render this in the library list, and spawn it manually
    public bool secretOoblet = false;

    public bool noHands = false;

    public int baseHP;

    public Sprite sprite;

    public OobletStats[] defaultStats;
    public OobletLevelUnlock[] levelUnlocks;

    public BattleMoveSet idealMoveSet;
    public UIManager.SpritePosition battlePortrait;

    ///////////////////////
    //     //PROPS         //
    ///////////////////////

    public ColliderBounds colliderBounds;
    public float scaleMultiplierInUI;


    ///////////////////////
    //     //GACHA         //
    ///////////////////////
    public SeedItem seed;
    public SeedItem gleamySeed;
    public SeedItem unusualSeed;
    public string[] oobletNicknameVariations;

    ///////////////////////
    //     //COLORS        //
    ///////////////////////

    public Color[] rainbow;

    public float groundHideAmount;

    [TextArea(15,100)]
    public string infoAboutOoblet2;

    ///////////////////////
    //     //ANIMATION     //
    ///////////////////////
    public OobletSpeciesJointOffsets animationOffsets;

    ///////////////////////
    //     //Misc          //
    ///////////////////////

    [System.NonSerialized]
    public OobletStats[] variationPreviewHelpers;

    public FaceRoutine neutralFace;
    public FaceRoutine perturbedFace;
    public FaceRoutine happyFace;

    

    /// <summary>
    /// When no favourite foods are set, this returns a new group holding one quib crop with an
    /// amount of 1, built fresh on every call.
    /// </summary>
    public ItemLibrary.ItemAndAmountGroup FavouriteFoods()
    {
        if(favouriteFoods == null || favouriteFoods.IsEmpty())
        {
            var foodGroup = new ItemLibrary.ItemAndAmountGroup().BuildFrom(new[]{FullItemLibrary.Get().GetCropItem(WorldItemManager.CropTag.quib)}, new[]{1});
            return foodGroup;
        }
        return favouriteFoods;
    }

    /// <summary>
    /// Relies on OobletLibrary.allCreatures being ordered by the enum's integer value.
    /// </summary>
    public static OobletSpeciesData Get(OobletSpecies sp)
    {
        return OobletLibrary.Get().allCreatures[(int)sp];
    }

    /// <summary>
    /// Marked NonSerialized, so the cache is never saved with the asset. It is filled on the first
    /// WhatBiomesAmIIn call and never refreshed afterwards.
    /// </summary>
    [System.NonSerialized]
    private List<Biome> biomes_cached;

    /// <summary>
    /// Lists every other eligible species whose first biome and tier both equal this species';
    /// species found in no biome are skipped. The list is rebuilt on each access.
    /// </summary>
    public List<OobletSpecies> Friends
    {
        get{
            var theFriends = new List<OobletSpecies>();
            var allSpecies = OobletLibrary.Get().AppropriateOoblets();

            for(int i = 0; i < allSpecies.Count; i++)
            {
                if(allSpecies[i] != species)
                {
                    var biomesThisGuyIsIn = Get(allSpecies[i]).WhatBiomesAmIIn();

                    if(biomesThisGuyIsIn.Count == 0)
                    {
                        continue;
                    }

                    // Only the first biome is compared, and indexing this species' own list
                    // requires it to be in at least one biome.
                    if(biomesThisGuyIsIn[0] == WhatBiomesAmIIn()[0] && Get(allSpecies[i]).tier == this.tier)
                    {
                        theFriends.Add(allSpecies[i]);
                    }
                }
            }

            return theFriends;
        }
    }

    /// <summary>
    /// Walks the Biome values by integer index, skipping forceSpecificSpecies, and keeps each biome
    /// whose species array contains this species. The results are in enum order, so [0] is the
    /// lowest-numbered biome.
    /// </summary>
    public List<Biome> WhatBiomesAmIIn()
    {
        if(biomes_cached != null)
        {
            return biomes_cached;
        }

        biomes_cached = new List<Biome>();

        for (int i = 0; i < System.Enum.GetNames(typeof(Biome)).Length; i++)
        {
            var isIn = false;
            var b = ((Biome)i);
            if(b != Biome.forceSpecificSpecies)
            {
                foreach(var j in OobletLibrary.Get().GetSpeciesForThisBiome(b))
                {
                    if(j == species)
                    {
                        isIn = true;
                        break;
                    }
                }
                if(isIn)
                {
                    biomes_cached.Add(b);
                }
            }
        }

        return biomes_cached;
    }
    
    public string cardsStatus = "";

    public BattleMoveSet ClonedMovesetForLevel(int level, bool doUpgradeSomeCards = false)
    {
        return BattleMoveSet.ClonedMoveset_Simple(idealMoveSet, level);
    }

    /// <summary>
    /// Appends "s" unless the name already ends in a lowercase s, so "Bud" becomes "Buds" and
    /// "Moss" stays "Moss". visualName must be non-empty.
    /// </summary>
    public string PluralName()
    {
        if(visualName[visualName.Length - 1] == "s"[0])
        {
            return visualName;
        }

        return visualName+"s";
    }

    /// <summary>
    /// Reads the entry for the next level, so a level of 2 uses levelUnlocks[3], clamped to the
    /// last entry as described in GetLevelInfo.
    /// </summary>
    public int XPTargetForNextMobletLevel(int currentLevel)
    {
        var custom = GetLevelInfo(currentLevel + 1);

        return custom.xpRequiredToUnlock;
    }

    /// <summary>
    /// Levels past the end reuse the last entry; for example, with 5 entries, levels 5 and up all
    /// get entry 4.
    /// </summary>
    public OobletLevelUnlock GetLevelInfo(int lvl)
    {
        if(lvl >= levelUnlocks.Length)
        {
            return levelUnlocks[levelUnlocks.Length - 1];
        }

        return levelUnlocks[lvl];
    }

    /// <summary>
    /// If HelperMonkey.OutOfRange reports that the index is invalid for the variations array, this
    /// falls back to variation 0.
    /// </summary>
    public SpeciesVariation SafeRangeVariation(int var)
    {
        var index = HelperMonkey.OutOfRange(var, variations.Length) ? 0 : var;
        return variations[index];
    }

    [Serializable]
    public class SpeciesVariation
    {
        public GameObject prefab;

        [Header("Optional anim overrides")]
        public GameObject prefab_runtimeAnim;
        public GameObject prefab_bakedAnim;

        public int researchValue;
        public string variationName;
        public enum Rarity
        {
            common,
            unusual,
            gleamy
        }
        public Rarity rarity;
        public float unscaledHeight;

        public Mesh[] bodyMeshes;

        public bool secret = false;

        /// <summary>
        /// Secret variations borrow the body meshes of shrumbo's first variation.
        /// </summary>
        public Mesh[] BodyMeshes()
        {
            if(secret)
            {
                return OobletLibrary.Get().GetOobletType(OobletSpecies.shrumbo).variations[0].bodyMeshes;
            }

            return bodyMeshes;
        }

        /// <summary>
        /// Prefers the runtime-animation prefab when it is set, otherwise uses the base prefab.
        /// </summary>
        public GameObject Prefab()
        {
            if(prefab_runtimeAnim != null)
            {
                return prefab_runtimeAnim;
            }

            return prefab;
        }

    }

    [Serializable]
    public class OobletLevelUnlock
    {
        public int xpRequiredToUnlock;
        public int maxHP;
    }

    [Serializable]
    public class ColliderBounds
    {
        public Vector3 center;
        public float radius;
        public float height;

        public void CopyTo(CapsuleCollider c)
        {
            c.center = center;
            c.radius = radius;
            c.height = height;
        }
    }
   
    [Serializable]
    public class SpeciesUIScaleAndOffset
    {
        public float scale;
        public Vector2 anchoredPosition;
    }

    [Serializable]
    public class HerdingPreferences
    {
        public float animatorMultiplier;
        public float fleeSpeed;
        public float trotSpeed;
        public float runSpeed;
        public float fleeFromProximity;
        public float trotDistance;
        public float runDistance;

        public enum HerdingBehaviourType
        {
            timid,
            neutral,
            aggressive,
        }
        public HerdingBehaviourType herdingBehaviourType;
    }

    public enum RigType
    {
        stubbyBoy, longLeg, ghosty
    }

    /// <summary>
    /// Multiplies four factors: the levelScales entry (clamped to the last entry), the variation
    /// prefab's x scale, levelScaleMultiplier and the embiggen multiplier. For example, with
    /// levelScales [0.8, 0.9, 1.0] and level 5, the entry is 1.0; with a prefab x of 1, a
    /// multiplier of 1.2 and an embiggen factor of 1, the result is 1.2.
    /// </summary>
    public float GetLevelScale(OobletStats stats)
    {
        var lvl = stats.level;
        var multiplerFromOobletLibrary = 0f;
        var lscs = OobletLibrary.Get().levelScales;
        
        if(lvl > lscs.Length -1)
        {
            multiplerFromOobletLibrary = lscs[lscs.Length -1];
        }
        else
        {
            multiplerFromOobletLibrary = lscs[lvl];
        }

        var emb = stats.EmbiggenedToMultiplier();

        // The variation is chosen by the rarity's integer value, so variations must be ordered
        // common, unusual, gleamy.
        return multiplerFromOobletLibrary * variations[(int)stats.rarity].Prefab().transform.localScale.x
        * OobletLibrary.Get().levelScaleMultiplier * emb;
    }

    /// <summary>
    /// Lazily instantiates one copy of defaultStats[0] per variation and sets each copy's rarity to
    /// the matching index. The field is not serialized, so the copies are rebuilt after a reload.
    /// </summary>
    public OobletStats[] GetVariationPreviewHelpers()
    {
        if(variationPreviewHelpers == null || variationPreviewHelpers.Length == 0)
        {
            variationPreviewHelpers = new OobletStats[variations.Length];
            for (int i = 0; i < variationPreviewHelpers.Length; i++)
            {
                variationPreviewHelpers[i] = GameObject.Instantiate(defaultStats[0]);
                variationPreviewHelpers[i].rarity = (OobletSpeciesData.SpeciesVariation.Rarity)i;
            }
        }

        return variationPreviewHelpers;
    }

    public UIOoblet SpawnUIMoblet(OobletStats m, bool renderAsGleamyIfApplicable)
    {
        GameObject spesh = MakeOobletAsset(m, Vector3.zero, Quaternion.identity);

        if(m.AmGleamy() && renderAsGleamyIfApplicable)
        {
            MakeOobletShiny(spesh, true);
        }
        //the above line has to happen before anyone possibly turns off the mesh renderer, if id didn't, theshines wouldn't renderr    
        
        GameObject.Destroy(spesh.GetComponent<UnityEngine.AI.NavMeshAgent>());
        // Unity defers Destroy to the end of the frame, so OverrideIdle still runs on a live
        // controller before it is removed.
        var controller = spesh.GetComponent<OobletController>();
        controller.stats = m;
        controller.OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
        GameObject.Destroy(controller);

        //here we switch off his animation system, instead we do it manually in UIOoblets Update()
        Animator animators = spesh.GetComponentInChildren<Animator>();
        animators.SetBool("moving", false);
        // Unscaled time keeps the UI model animating while Time.timeScale is 0.
        animators.updateMode = AnimatorUpdateMode.UnscaledTime;
        
        // Each spawned copy gets its own random value for the animator's cycleOffset parameter.
        animators.SetFloat("cycleOffset", UnityEngine.Random.Range(0f,1f));

        // The model sits at the origin of a new "uiMoblet" parent that carries the UIOoblet
        // component.
        var t = new GameObject().transform;
        t.gameObject.name = "uiMoblet";

        spesh.transform.parent = t;
        spesh.transform.localPosition = Vector3.zero;
        spesh.transform.localRotation = Quaternion.identity;

        var res = t.gameObject.AddComponent<UIOoblet>();
        res.Init(spesh, m);
        res.RenderOnUILayer();

        return res;
    }

    public GameObject SpawnOoblet(OobletStats m, Vector3 position) { return SpawnOoblet(m, position, Quaternion.identity); }

    /// <summary>
    /// Stats that have not been instanced are rejected with a warning and a null return. Otherwise,
    /// the spawned object is recorded on the stats before the controller's Init receives them.
    /// </summary>
    public GameObject SpawnOoblet(OobletStats m, Vector3 position, Quaternion rotation)
    {
        if(!m.hasBeenInstanced)
        {
            Debug.LogWarning("you didn't instantiate the mobletsstats first dum dum");
            return null;
        }
        
        GameObject spesh = MakeOobletAsset(m, position, rotation);

        m.oobletInWorld = spesh;

        spesh.GetComponent<OobletController>().Init(m);
        
        if(m.AmGleamy())
        {
            MakeOobletShiny(spesh);
        }

        return spesh;
    }
    /// <summary>
    /// Attaches effects to the hands and belly when those child paths exist, otherwise to the root:
    /// in the world, effects 0, 0, 1 and 2; in the UI, only effect 3. It then swaps every renderer
    /// using the biggerSwatch material to shinySwatch.
    /// </summary>
    public void MakeOobletShiny(GameObject ooblet, bool ui = false)
    {
        var lh = ooblet.transform.Find("root/leftArm/hand");
        var rh = ooblet.transform.Find("root/rightArm/hand");
        var bl = ooblet.transform.Find("root/belly");
        if(!ui)
        {
            GameObject.Instantiate(OobletLibrary.Get().shinyFX[0], lh == null? ooblet.transform : lh);
            GameObject.Instantiate(OobletLibrary.Get().shinyFX[0], rh == null? ooblet.transform : rh);
            GameObject.Instantiate(OobletLibrary.Get().shinyFX[1], bl == null? ooblet.transform : bl);

            GameObject.Instantiate(OobletLibrary.Get().shinyFX[2], bl == null ? ooblet.transform : bl);
        }
        if(ui)
        {
            GameObject.Instantiate(OobletLibrary.Get().shinyFX[3], bl == null ? ooblet.transform : bl);
        }
        
        foreach(var meshR in ooblet.GetComponentsInChildren<MeshRenderer>())
        {
            // The comparison is by material reference, and assigning sharedMaterial avoids
            // creating a per-renderer material instance.
            if(meshR.sharedMaterial == GraphicsLibrary.Get().biggerSwatch)
            {
                meshR.sharedMaterial = GraphicsLibrary.Get().shinySwatch;
            }
        }
    }

    /// <summary>
    /// The stats' rarity selects both the variation prefab and the body meshes handed to
    /// PlaceAccessoryVisuals. The level scale is then applied uniformly on all three axes.
    /// </summary>
    GameObject MakeOobletAsset(OobletStats o, Vector3 position, Quaternion rotation)
    {
        GameObject spesh = GameObject.Instantiate(variations[(int)o.rarity].Prefab(), position, rotation);
        o.PlaceAccessoryVisuals(spesh.transform, variations[(int)o.rarity].BodyMeshes(), true);
        var scaleMultiplier = GetLevelScale(o);
        spesh.transform.localScale = Vector3.one * scaleMultiplier;

        return spesh;
    }

    public string RandomOobletName(bool justSpeciesName = false)
    {
        if(justSpeciesName)
        {
            return visualName;
        }

        var botPhrases = new []{
            "Lil oob",
            "Good lil oob",
            "Ice oob",
            "oob jones",
            "Bestest oob",
            "Cutest oob",
            "Lil Blep oob",
            "Biddlebuddy oob",
            "Da Real oob",
            "Big oob",
            "oob Train",
            "Flippin oob",
            "Supa Dupa oob",
            "oob Rhymez",
            "Smooth oob",
            "Wicky Woop oob",
            "The oob",
            "oob"
        };

        // Picks one phrase at random and replaces each "oob" in it with a random nickname
        // variation, so oobletNicknameVariations must be non-empty.
        var chosenPhrase = botPhrases[UnityEngine.Random.Range(0, botPhrases.Length)].Replace("oob", oobletNicknameVariations[UnityEngine.Random.Range(0, oobletNicknameVariations.Length)]);

        return chosenPhrase;
    }
}
