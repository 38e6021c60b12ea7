/*
 * Holds the data each collectable item carries and the behaviour built on it. Every price is a
 * percentage of one basePrice, taken through Price or FloatPrice, so changing basePrice moves
 * merchant, buy and gotsaplop prices together. Mesh helpers choose what to draw in the shop, the
 * UI and the wild, with fallbacks when a mesh is unset. Tag checks, recipe lookup, description
 * text and the nested wearable types read these fields. WearableItem passes its referenceUUID into
 * WearableProperties to choose attachments, and CreateAttachable turns each one into a scene
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectableItem : OobletsItem
{
    /// <summary>
    /// integerProperty is written into the description wherever "[int]" appears; see
    /// GetDescription.
    /// </summary>
    [System.Serializable]
    public class HandyProperties
    {
        public int integerProperty;
        public string stringProperty;
    }

    public float basePrice;

    public HoldableItemProperties holdableItemProperties;
    /// <summary>
    /// Virtual getter; the base version returns the serialized field unchanged.
    /// </summary>
    public virtual HoldableItemProperties Holdable { get { return holdableItemProperties; } }

    public Mesh forSaleMesh, uiMesh;
    public bool uiMeshCenterPivot;
    /// <summary>
    /// GetWildMesh picks one entry at random and falls back to the shared mesh when this is null or
    /// empty.
    /// </summary>
    public Mesh[] wildMeshes;

    public bool excludeFromItemLibrary;

    public ItemTag[] tags;

    public HandyProperties handyProperties;


    public List<MerchantData.MerchantSellType> sellTypes;
    public bool canBeDeleted = true;

    public SeedItem AsSeed()
    {
        // Returns null when the item is not a SeedItem or a subclass of it, because a failed `as`
        // cast yields null.
        return this as SeedItem;
    }
    public bool canBeCrafted;
    public bool canBeGrown;
    public float worldSizeMultiplier = 1, uiMultiplier_sparkleSpend = 1;
    public PurchaseDisplayType displayType;
    public bool flipDisplay;
    public int slurryValue = 3;

    /// <summary>
    /// When forSaleMesh is unset it returns a green placeholder sphere. The quantity argument is
    /// not used in this base version.
    /// </summary>
    public virtual GameObject CreateForSaleMesh(int quantity)
    {
        if(forSaleMesh == null)
        {
            return HelperMonkey.DrawSphere(Vector3.zero, Color.green, .5f);
        }
        return HelperMonkey.MakeMesh(forSaleMesh);
    }

    /// <summary>
    /// Order of preference is uiMesh, then the base mesh, then the library's gummies mesh. With
    /// center set, that same choice is copied and recentred.
    /// </summary>
    public override Mesh GetUIMesh(bool center = false)
    {
        if (center)
        {
            // The mesh is copied before centring, because CenterObjectPivot rewrites vertices in
            // place and would otherwise shift the shared asset for everyone using it.
            Mesh m = Instantiate(GetUIMesh(false));
            CenterObjectPivot(m);
            return m;
        }
        if (uiMesh != null)
        {
            return uiMesh;
        }
        if(mesh != null)
        {
            return mesh;
        }
        return GraphicsLibrary.Get().gummiesMesh;
    }

    public override float GetSparkleSpendMultiplier()
    {
        return uiMultiplier_sparkleSpend;
    }

    public override bool PreciousOrRare()
    {
        return IsTaggedAs(ItemTag.preciousOrRare);
    }

    /// <summary>
    /// Subtracts the bounds centre from each vertex, so the geometry's centre lands on the local
    /// origin. For example, with a bounds centre of (0,1,0), a vertex at (0,2,0) moves to (0,1,0).
    /// </summary>
    public static void CenterObjectPivot(Mesh mesh)
    {
        Vector3 cnt = mesh.bounds.center;
        Vector3[] vs = mesh.vertices;
        for (int i = 0; i < vs.Length; i++)
        {
            vs[i] -= cnt;
        }
        mesh.vertices = vs;
    }

    /// <summary>
    /// percentMultiplier is a percentage, and the result is floored. Base 7 at 150 gives 7 × 1.5 =
    /// 10.5, which becomes 10.
    /// </summary>
    public int Price(int percentMultiplier)
    {
        float multiplier = percentMultiplier * .01f;
        return (int)(Mathf.Floor(basePrice * multiplier));
    }

    /// <summary>
    /// Same scaling as Price but with no flooring or int conversion, so fractions are kept.
    /// </summary>
    public float FloatPrice(float percent)
    {
        float multiplier = percent * .01f;
        return basePrice * multiplier;
    }

    /// <summary>
    /// 100 percent, so this is basePrice floored.
    /// </summary>
    public virtual int MerchantPrice()
    {
        return Price(100);
    }

    /// <summary>
    /// The full buy price is double the base. With discounted set it falls to the base itself, so
    /// base 12 gives 24 or 12.
    /// </summary>
    public virtual int BuyPrice(bool discounted = false)
    {
        return Price(discounted ? 100 : 200);
    }


    #region gotsaplops
    /// <summary>
    /// Levels 0 to 3 map to 130, 160, 200 and 240 percent of base, and any other level yields 0.
    /// Base 10 at level 2 gives 20.
    /// </summary>
    public float GotsaplopPrice(int level)
    {
        switch (level)
        {
            case 0: return FloatPrice(130);
            case 1: return FloatPrice(160);
            case 2: return FloatPrice(200);
            case 3: return FloatPrice(240);
        }
        return 0;
    }
    #endregion

    /// <summary>
    /// Compares the exact runtime type, so a subclass of HarvestedItem is not treated as giftable.
    /// </summary>
    public bool IsGiftable()
    {
        if (GetType() == typeof(HarvestedItem))
        {
            return true;
        }
        return false;
    }

    public bool doesntGoInInventory;

    public virtual bool IsShoes()
    {
        return false;
    }

    public OverallTag overallTag;

    /// <summary>
    /// The plural form is used only for amounts above one; zero and negative amounts get the
    /// singular.
    /// </summary>
    public string QuantifiedName(int amt)
    {
        return DisplayName(amt > 1);
    }

    /// <summary>
    /// Linear scan of the tags array; a null array counts as having no tags.
    /// </summary>
    public bool IsTaggedAs(ItemTag tag)
    {
        if (tags == null) { return false; }
        for (int i = 0; i < tags.Length; i++)
        {
            if (tags[i] == tag)
            {
                return true;
            }
        }
        return false;
    }



    public bool IsPlaceable()
    {

        // Exact type match, so subclasses of PlaceableItem return false.
        return GetType() == typeof(PlaceableItem);
    }


    public virtual Mesh GetWildMesh()
    {
        if (wildMeshes == null || wildMeshes.Length == 0) { return mesh; }
        return wildMeshes[Random.Range(0, wildMeshes.Length)];
    }

    public virtual void SpecialMeshRender(GameObject renderedMesh)
    {

    }

    /// <summary>
    /// A btnPress of 1 returns before adding anything. Otherwise an item whose asset name contains
    /// "musicalInstrument" subscribes Toot to completeAction, so Toot runs when the interaction
    /// completes.
    /// </summary>
    public virtual void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 1)
        {
            return;
        }
        if (name.Contains("musicalInstrument"))
        {
            i.completeAction += Toot;
        }
    }

    public void Toot(PlayerInteraction i)
    {
        // Plays the template of the hotbar item held by the interaction, not necessarily this
        // instance.
        CollectableItem itm = i.hotbarItem.template;
        Player.instance.Toot(itm);
    }

    public override string GetDescription(bool appendDetails = true)
    {
        // Highlights the text first and then replaces every "[int]" with the coloured
        // integerProperty, so handyProperties must be set. appendDetails is not read here.
        string src = Highlight(description);
        string desc = "<color=#6e67ff>" + handyProperties.integerProperty + "</color>";
        return src.Replace("[int]", desc);

    }

    /// <summary>
    /// Filled lazily by ItemLibrary.GetProcessorRecipeForItem and not serialized with the asset.
    /// </summary>
    [System.NonSerialized]
    public CraftingRecipe cachedProcessorRecipe;

    public static string Highlight(string src)
    {
        return GraphicsLibrary.Highlight(src);
    }

    public virtual int WildQuantity()
    {
        return 1;
    }

    /// <summary>
    /// Returns the first recipe whose output item is this asset. When nothing matches it logs a
    /// warning and returns null.
    /// </summary>
    public CraftingRecipe GetRecipe(CraftingRecipe[] allRecipes)
    {
        foreach (CraftingRecipe c in allRecipes)
        {
            if (c.outItem.itm == this)
            {
                return c;
            }
        }
        Debug.LogWarning("couldn't find recipe for this item " + name);
        return null;
    }

    public CraftingRecipe GetRecipe()
    {
        return GetRecipe(ItemLibrary.Get().allRecipes);
    }

    [System.Serializable]
    public class WearableProperties
    {
        public int increasesInventorySize;
        public WearableType wearableType;
        public WearableMesh[] wearableMeshes;

        public string skin;
        public Texture2D skinTexture;

        public bool hideLowerBody;
        public bool addTextureRegardless = false;

        public WearableMesh[] GetWearableMeshes(string uuid)
        {
            // The player farm and the player house both count as home.
            bool isInHome = GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm || GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse;
            // For the two listed uuids, a single mesh is returned: entry 1 at home and entry 0
            // elsewhere, so those items need at least two entries. Any other uuid gets the whole
            // array.
            switch (uuid)
            {
                case "33c9944cefcbc53498f98d0faecc7dea":
                    return new WearableMesh[] { isInHome ? wearableMeshes[1] : wearableMeshes[0] };
                case "bd1e00a52ae7d5249b73fdab1eef3bb9":
                    return new WearableMesh[] { isInHome ? wearableMeshes[1] : wearableMeshes[0] };

            }
            return wearableMeshes;
        }
    }

    [System.Serializable]
    public class WearableMesh
    {
        public WearableHook hook;
        public Mesh mesh;
        public GameObject prefab_alt;
        public Vector3 pos, rot, scale;

        public bool useBiggerSwatch;

        /// <summary>
        /// mesh takes priority over prefab_alt. When neither is set, the result is whatever
        /// prefab_alt holds.
        /// </summary>
        public Object Attachable()
        {
            if (mesh != null)
            {
                return mesh;
            }
            return prefab_alt;
        }

        /// <summary>
        /// A prefab is instantiated and renamed to the prefab's own name. A mesh is built with the
        /// shared biggerSwatch material. It returns null when neither is set.
        /// </summary>
        internal GameObject CreateAttachable()
        {
            Object att = Attachable();
            if (att == null)
            {
                return null;
            }
            if (att as GameObject != null)
            {
                GameObject g = Instantiate(att as GameObject);
                g.name = att.name;
                return g;
            }
            return HelperMonkey.MakeMesh_CustomMaterial(att as Mesh, GraphicsLibrary.Get().biggerSwatch);
        }
    }
}
