/*
 * Shared ScriptableObject asset that holds references to recipes, items, player appearance data,
 * footprints and bait tables, reached through the static Get. Recipe helpers return or combine the
 * per-processor arrays and can filter them to unlocked recipes. The type checks classify an item
 * by its exact runtime type plus a sub-type field. ItemAndAmount and ItemAndAmountGroup wrap item
 * and quantity pairs that are checked against an inventory, consumed, turned into rewards or text,
 * and saved through OobSave. RandomizationHelper makes weighted random picks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemLibrary : ScriptableObject
{
    public FigurineLibrary figurineLibrary;

    /// <summary>
    /// CollectableItem.GetRecipe and GetProcessorRecipeForItem search this array.
    /// </summary>
    public CraftingRecipe[] allRecipes;
    public CraftingRecipe[] partialRecipes;
    public CollectableItem[] foods;

    public CraftingRecipe[] fabricuterRecipes;
    public CraftingRecipe[] hotplateRecipes;
    public CraftingRecipe[] crunchsterRecipes;
    public CraftingRecipe[] swooshlerRecipes;

    public CollectableItem[] oobcoops;
    public CraftingRecipe[] oobCoops_recipes;
    public float seedItemValueMultiplier = 3f;
    public const float itemValueMultiplierPerCraftingStep = 1.25f;


    /// <summary>
    /// Copies hotplate, crunchster, swooshler and fabricuter recipes, in that order, into a new
    /// list. allRecipes, partialRecipes and oobCoops_recipes are not included, and a recipe listed
    /// in two groups appears twice.
    /// </summary>
    internal List<CraftingRecipe> AllUsedRecipes()
    {
        List<CraftingRecipe> craftingRecs = new List<CraftingRecipe>();

        foreach (CraftingRecipe c in hotplateRecipes)
        {
            craftingRecs.Add(c);
        }
        foreach (CraftingRecipe c in crunchsterRecipes)
        {
            craftingRecs.Add(c);
        }
        foreach (CraftingRecipe c in swooshlerRecipes)
        {
            craftingRecs.Add(c);
        }
        foreach (CraftingRecipe c in fabricuterRecipes)
        {
            craftingRecs.Add(c);
        }
        return craftingRecs;
    }


    /// <summary>
    /// Without filtering, this returns the library's own array, so writing to it changes the asset.
    /// With filtering, it builds a new array of only the unlocked recipes, in their original order.
    /// </summary>
    public CraftingRecipe[] GetRecipeGroup(Items.RecipeGroup grp, bool filterUnlearned)
    {
        CraftingRecipe[] allRecs = GetRecipeGroup(grp);
        if (!filterUnlearned)
        {
            return allRecs;
        }

        List<CraftingRecipe> learnedRecs = new List<CraftingRecipe>();

        for (int i = 0; i < allRecs.Length; i++)
        {

            if (allRecs[i].IsUnlocked())
            {
                learnedRecs.Add(allRecs[i]);
            }
        }

        return learnedRecs.ToArray();
    }
    /// <summary>
    /// Groups not listed here return null.
    /// </summary>
    public CraftingRecipe[] GetRecipeGroup(Items.RecipeGroup grp)
    {
        switch (grp)
        {
            case Items.RecipeGroup.fabricuter: return fabricuterRecipes;
            case Items.RecipeGroup.hotplate: return hotplateRecipes;
            case Items.RecipeGroup.crunchster: return crunchsterRecipes;
            case Items.RecipeGroup.swooshler: return swooshlerRecipes;
        }
        return null;
    }

    /// <summary>
    /// Exact, case-sensitive name match. The first match wins, and null is returned when nothing
    /// matches.
    /// </summary>
    public ItemCollection GetItemCollection(string n)
    {
        for (int i = 0; i < itemCollections.Length; i++)
        {
            if (itemCollections[i].collectionName == n)
            {
                return itemCollections[i];
            }
        }
        return null;
    }

    public bool[] describeMe;
    public string[] tagStrings;
    public Color[] tagColors;
    #region bait management
    public CollectableItem[] baits;
    public int[] baits_slurryCost;

    #endregion

    #region players and avatars

    #region player skins/outfits
    [System.Serializable]
    public class PlayerBaseSkin
    {
        public Texture2D texture;
        public NumberLibrary.ColourPairing asColour;
        public int matchingEyebrow;
    }
    public PlayerBaseSkin[] playerSkins;

    public GameObject playerFullFBX;

    public Material characterMaterial;

    public GameObject headMannequin;
    public GameObject headMannequin_forHair;
    public GameObject headMannequin_forIcons;
    public GameObject torsoMannequin;

    public FaceData[] faceDatas;
    #endregion


    #region randomization and preset helpers
    [System.Serializable]
    public class RandomizationHelper
    {
        public string groupName;

        [System.NonSerialized]
        public bool toggle;
        public int[] vals;
        public Object[] items;
        public int[] quantities_ifApplicable;

        public class ObjectHolder
        {
            public Object obj;
            public int quantity;
        }

        /// <summary>
        /// Draws a weighted index and pairs the item with the quantity at that same index, so
        /// quantities_ifApplicable must reach every index that vals can pick.
        /// </summary>
        public ObjectHolder GetObjectHolder()
        {
            int i = GetRandomIndex();
            return new ObjectHolder { obj = items[i], quantity = quantities_ifApplicable[i] };
        }

        /// <summary>
        /// Gives an entry's weight as a percentage of the total weight. It returns -1 when vals and
        /// items differ in length. With vals {1,3}, index 1 gives 3/4 × 100 = 75.
        /// </summary>
        public float GetPercentChance(int index)
        {
            if (vals.Length != items.Length)
            {
                return -1;
            }

            float sum = 0;
            for (int i = 0; i < vals.Length; i++)
            {
                sum += vals[i];
            }
            return vals[index] / sum * 100;
        }

        public Object GetRandom()
        {
            return items[GetRandomIndex()];
        }

        /// <summary>
        /// Builds a wheel in which index i appears vals[i] times, then draws uniformly from it, so
        /// the odds follow the weights. With vals {2,1} the wheel is [0,0,1], and index 0 comes up
        /// two times in three. A weight of zero or less is never drawn.
        /// </summary>
        public int GetRandomIndex()
        {
            List<int> wheel = new List<int>();
            for (int i = 0; i < vals.Length; i++)
            {
                for (int j = 0; j < vals[i]; j++)
                {
                    wheel.Add(i);
                }
            }

            return wheel[Random.Range(0, wheel.Count)];
        }

        internal bool Contains(CollectableItem item)
        {
            return HelperMonkey.ArrayContains(items, item);
        }
    }
    public PlayerVisPreset[] playerVisPresets;
    public PlaceableItem[] rocks;
    public PlaceableItem[] branches;
    public RandomizationHelper helper1;
    public Mesh[] fallenTreeBranches, trashMeshes;
    #endregion

    public ItemFootprintData[] futureFootprints;

    public GameObject[] mannequins;
    public Mesh cakeStand;

    public NumberLibrary.ColourPairing[] hairColours;
    public int[] playerCreator_possibleHairColours;
    public int[] playerCreator_possibleSkinColours;
    public HairMeshItem[] playerCreator_possibleHairs;
    public PlayerVisPreset[] playerCreator_possibleOutfits;

    public ItemCollection[] itemCollections;

    public Mesh[] hairPoops;

    /// <summary>
    /// Finds the prefab named skinName + "_mannequin" and instantiates it. It then gives the child
    /// "clothingMesh", if present, a material carrying clothingTexture. It returns null when no
    /// prefab matches.
    /// </summary>
    public GameObject MakeMannequin(string skinName, Texture2D clothingTexture)
    {
        for (int i = 0; i < mannequins.Length; i++)
        {
            if (mannequins[i].gameObject.name == skinName + "_mannequin")
            {
                GameObject mannequin = Instantiate(mannequins[i]);
                Material mat = GraphicsLibrary.Get().biggerSwatch;
                // Copies the material so that setting the texture does not alter the shared
                // biggerSwatch for every other user.
                mat = Instantiate(mat);
                mat.mainTexture = clothingTexture;
                Transform clothing = mannequin.transform.Find("clothingMesh");
                if (clothing != null)
                {
                    clothing.GetComponent<MeshRenderer>().sharedMaterial = mat;
                }
                return mannequin;
            }
        }
        return null;
    }

    #endregion


    public WearableItem[] stuffForWearables;

    public OobletsItem planklet, nurny, gummy, trash, sparkle, zowie;
    public CollectableItem frunbunsToken, mimpinsToken, peaksnubsToken, mossproutsToken, gember, halloweenCandy;

    public WateringCanItem wateringCan_level0, wateringCan_level1, wateringCan_level2;

    public LayerMask furnitureRaycastMask;

    /// <summary>
    /// Static entry point; the asset instance comes from DataManager.
    /// </summary>
    public static ItemLibrary Get()
    {
        return DataManager.I().ItemLibrary();
    }

    public ShopLibrary shopLibrary;

    public CollectableItem GetRandomQuestItem(StaticNPCData npc)
    {
        // Uniform pick from the NPC's favourite items, so the array must not be empty.
        return npc.favouriteItems[Random.Range(0, npc.favouriteItems.Length)];
    }

    #region footprint management
    [System.Serializable]
    public class ItemFootprintData
    {
        public Vector2[] relativeTilePositions;
        public Vector3 footprintSize;
        public bool small;
        public bool seemsToBeUsed;
        public Vector2 offset;

        public Vector3 GetWorldSize()
        {
            // Halves the footprint size and trims 0.4 on x and z. A size of (4,2,6) becomes
            // (2,1,3) − (0.4,0,0.4) = (1.6,1,2.6).
            return footprintSize * .5f - new Vector3(.4f, 0, .4f);
        }

    }
    public RandomizationHelperLibrary randomizationHelperLibrary;
    public RandomizationHelper lowQualityBait, highQualityBait, superBait, oobletBait;

    /// <summary>
    /// GetFootprint uses each value's position as an index into futureFootprints, so the order here
    /// must match that array. Inserting or reordering values shifts every lookup after that point.
    /// </summary>
    public enum Footprint
    {
        _2x2,
        _2x4,
        _4x2,
        _4x6,
        _6x4,
        _4x4,
        _6x2,
        _8x8,
        _6x8,
        _3x4,
        _4x3,
        _5x7,
        _3x6,
        _6x3,
        _3x2,
        _3x3,
        _5x3,
        _2x3,
        _7x3,
        _5x2,
        _1x2,
        _2x1,
        _1x1,
        _2x2plus1,
        _0x0
    }

    public ItemFootprintData GetFootprint(Footprint i)
    {
        return futureFootprints[(int)i];
    }
    #endregion


    #region item type checks
    /// <summary>
    /// These checks compare the exact runtime type, so subclasses of OobletAccessory, WearableItem,
    /// DecorativeItem, PlaceableItem or SeedItem do not match. The sub-type field is read only
    /// after the type test passes, thanks to short-circuit &amp;&amp;.
    /// </summary>
    public static bool ItemIsOobletHat(CollectableItem itm)
    {
        return itm.GetType() == typeof(OobletAccessory) && ((OobletAccessory)itm).type == OobletAccessory.AccessoryType.hat;
    }

    public static bool ItemIsOobletGlasses(CollectableItem itm)
    {
        return itm.GetType() == typeof(OobletAccessory) && ((OobletAccessory)itm).type == OobletAccessory.AccessoryType.glasses;
    }

    public static bool ItemIsOobletFancy(CollectableItem itm)
    {
        return itm.GetType() == typeof(OobletAccessory) && ((OobletAccessory)itm).type == OobletAccessory.AccessoryType.neck;
    }

    public static bool ItemIsOobletAccessory(CollectableItem itm)
    {
        return itm.GetType() == typeof(OobletAccessory);
    }

    public static bool ItemIsBoots(CollectableItem itm)
    {
        return itm.GetType() == typeof(WearableItem) && ((WearableItem)itm).wearableProperties.wearableType == WearableType.boots;
    }

    public static bool ItemIsOuterWalls(CollectableItem itm)
    {
        return itm.GetType() == typeof(DecorativeItem) && ((DecorativeItem)itm).decorData.type == PlayerBuildingDecor.DecorType.outerWalls;
    }

    public static bool ItemIsBackpack(CollectableItem itm)
    {
        return itm.GetType() == typeof(WearableItem) && ((WearableItem)itm).wearableProperties.wearableType == WearableType.backpack;
    }

    public static bool ItemIsPlayerAccessory(CollectableItem itm)
    {
        return itm.GetType() == typeof(WearableItem) && ((WearableItem)itm).wearableProperties.wearableType == WearableType.accessory;
    }

    public static bool ItemIsPlayerTop(CollectableItem itm)
    {
        return itm.GetType() == typeof(WearableItem) && ((WearableItem)itm).wearableProperties.wearableType == WearableType.top;
    }

    public static bool ItemIsPlayerBottoms(CollectableItem itm)
    {
        return itm.GetType() == typeof(WearableItem) && ((WearableItem)itm).wearableProperties.wearableType == WearableType.bottoms;
    }

    /// <summary>
    /// Decided only by the canBeSold tag, not by type.
    /// </summary>
    public static bool ItemIsSellable(CollectableItem itm)
    {
        return itm.IsTaggedAs(ItemTag.canBeSold);
    }

    public static bool ItemIsInteriorDecor(CollectableItem itm)
    {
        return itm.GetType() == typeof(DecorativeItem) && ((DecorativeItem)itm).decorData.type == PlayerBuildingDecor.DecorType.interiorDecor;
    }

    public static bool ItemIsWallpaper(CollectableItem itm)
    {
        return itm.GetType() == typeof(DecorativeItem) && ((DecorativeItem)itm).decorData.type == PlayerBuildingDecor.DecorType.innerWalls;
    }

    public static bool ItemIsFlooring(CollectableItem itm)
    {
        return itm.GetType() == typeof(DecorativeItem) && ((DecorativeItem)itm).decorData.type == PlayerBuildingDecor.DecorType.flooring;
    }

    public static bool ItemIsPaint(CollectableItem itm)
    {
        return itm.GetType() == typeof(DecorativeItem) && ((DecorativeItem)itm).decorData.type == PlayerBuildingDecor.DecorType.outerWalls;
    }

    public static bool ItemIsExteriorDecor(CollectableItem itm)
    {
        return itm.GetType() == typeof(DecorativeItem) && ((DecorativeItem)itm).decorData.type == PlayerBuildingDecor.DecorType.exteriorDecor;
    }

    public static bool ItemIsFurniture(CollectableItem itm)
    {
        return itm.GetType() == typeof(PlaceableItem);
    }

    public static bool ItemIsSeed(CollectableItem itm)
    {
        return itm.GetType() == typeof(SeedItem);
    }
    #endregion

    /// <summary>
    /// Returns the cached recipe when one is set. Otherwise it takes the first recipe in allRecipes
    /// that is a processor recipe with exactly one input equal to itm, and stores it on the item. A
    /// miss is not cached, so each later call scans again.
    /// </summary>
    public static CraftingRecipe GetProcessorRecipeForItem(CollectableItem itm)
    {
        if (itm.cachedProcessorRecipe != null)
        {
            return itm.cachedProcessorRecipe;
        }
        CraftingRecipe[] recs = Get().allRecipes;
        for (int i = 0; i < recs.Length; i++)
        {
            CraftingRecipe rec = recs[i];
            if (rec.inItems.Length == 1 && rec.inItems[0].itm == itm && rec.isProcessorRec)
            {
                itm.cachedProcessorRecipe = rec;
                return rec;
            }
        }
        return null;
    }

    /// <summary>
    /// Maps a purchase currency to its token item; currencies not listed return null.
    /// </summary>
    public CollectableItem CurrencyToToken(PurchaseHook.Currency currency)
    {
        switch (currency)
        {
            case PurchaseHook.Currency.frunbunsToken: return frunbunsToken;
            case PurchaseHook.Currency.mimpinsToken: return mimpinsToken;
            case PurchaseHook.Currency.mossproutsToken: return mossproutsToken;
            case PurchaseHook.Currency.peaksnubsToken: return peaksnubsToken;
            case PurchaseHook.Currency.gember: return gember;
            case PurchaseHook.Currency.candies: return halloweenCandy;
        }
        return null;
    }


    #region inventory item holder

    /// <summary>
    /// Pairs one item with a count, serves as cost or reward, and carries its own save state.
    /// </summary>
    [System.Serializable]
    public class ItemAndAmount : SaveableClass
    {
        public CollectableItem itm;
        public int amount;

        public ItemAndAmount()
        {

        }

        public ItemAndAmount(CollectableItem _itm, int _amt)
        {
            itm = _itm;
            amount = _amt;
        }
        public Reward[] AsRewards()
        {
            return new Reward[]{
                AsReward()
            };
        }

        public Reward AsReward()
        {
            // A missing item yields a null reward rather than an empty one.
            if(itm == null)
            {
                return null;
            }
            CollectableItem it = itm;
            // A ProxyItem is resolved to the item it stands for before the reward type is chosen.
            if(it.GetType() == typeof(ProxyItem))
            {
                it = ((ProxyItem)it).GetItem();
            }
            // An item named "GummiesItem" becomes a money reward with no item attached. In both
            // cases the quantity is the stored amount.
            Reward r = new Reward { rewardType = (it.name == "GummiesItem" ? Reward.RewardType.money : Reward.RewardType.item) };
            r.item = r.rewardType == Reward.RewardType.money ? null : it;
            r.quantity = amount;
            return r;
        }
        /// <summary>
        /// When an inventory is passed, only that inventory is checked, including for gummies.
        /// Otherwise gummies are compared with the player's money, and other items with the player
        /// inventory.
        /// </summary>
        public bool DoHave(InventoryContainer checkThisInstead)
        {
            if (checkThisInstead != null)
            {
                return checkThisInstead.HasItem(itm, amount);
            }

            if (itm.name == "GummiesItem")
            {
                return InventoryManager.I().money >= amount;
            }
            return InventoryManager.PlayerInv().HasItem(itm, amount);
        }

        public bool IsEmpty()
        {
            // Empty when there is no item or the amount is zero or negative.
            return itm == null || amount <= 0;
        }

        /// <summary>
        /// Removes one unit per iteration. Gummies take 1 from money each time. For other items,
        /// the cell holding the item is looked up again for each unit and consumes one; if none is
        /// found, that unit is passed over.
        /// </summary>
        public void Consume()
        {
            for (int i = 0; i < amount; i++)
            {
                if (itm.name == "GummiesItem")
                {
                    InventoryManager.I().money -= 1;
                    continue;
                }
                InventoryCell ic = InventoryManager.PlayerInv().GetCellContainingItem(itm);
                if(ic != null)
                {
                    ic.ConsumeOne();
                }
            }
        }


        /// <summary>
        /// Produces "amount name", using the plural when the amount is over one. With doColor, the
        /// number is green when the inventory holds enough and red otherwise. Only in that case
        /// does a null inventory default to the player's.
        /// </summary>
        public string Description(bool doColor = false, InventoryContainer inv = null)
        {
            if (doColor && inv == null)
            {
                inv = InventoryManager.PlayerInv();
            }
            string str = "[n] [itemName]";
            if (doColor)
            {
                str = "<color=[color]>[n]</color> [itemName]";
                if (inv.HasItem(itm, amount))
                {
                    str = str.Replace("[color]", "#38c19f");
                }
                else
                {
                    str = str.Replace("[color]", "#ff4343");
                }
            }
            str = str.Replace("[n]", amount.ToString());
            bool pl = amount > 1;

            str = str.Replace("[itemName]", itm.DisplayName(pl));

            return str;
        }

        #region saving and loading

        public int savedIndex { get; set; }

        public bool isSaved { get; set; }
        /// <summary>
        /// Saving is handed to a matching OobSave saver.
        /// </summary>
        public void Save()
        {
            OobSave.ItemLibraryItemAndAmount_Save s = new OobSave.ItemLibraryItemAndAmount_Save();
            s.Save(this);
        }
        #endregion
    }

    /// <summary>
    /// An ordered list of item and amount pairs, handled as one cost or reward.
    /// </summary>
    [System.Serializable]
    public class ItemAndAmountGroup : SaveableClass
    {
        public ItemAndAmount[] items;

        public void Consume()
        {
            // Consumes each entry in order, with no check first that all of them are held;
            // PlayerHas does that check.
            for (int i = 0; i < items.Length; i++)
            {
                items[i].Consume();
            }
        }

        /// <summary>
        /// A null or zero-length array counts as empty. Entries whose own amount is zero are not
        /// checked here.
        /// </summary>
        public bool IsEmpty()
        {
            if (items == null || items.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// itms and amts are read in parallel, so amts must be at least as long as itms. It
        /// replaces any existing entries and returns this for chaining.
        /// </summary>
        public ItemAndAmountGroup BuildFrom(CollectableItem[] itms, int[] amts)
        {
            items = new ItemAndAmount[itms.Length];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new ItemAndAmount();
                items[i].itm = itms[i];
                items[i].amount = amts[i];
            }
            return this;
        }


        /// <summary>
        /// Keeps one reward per entry in order, so entries with no item give null elements.
        /// </summary>
        public Reward[] AsRewards()
        {
            Reward[] r = new Reward[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                r[i] = items[i].AsReward();
            }
            return r;
        }

        /// <summary>
        /// A null list means nothing is required, so it returns true, as does an empty array. The
        /// first missing entry returns false.
        /// </summary>
        public bool PlayerHas(InventoryContainer checkThisInstead)
        {
            if (items == null)
            {
                return true;
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (!items[i].DoHave(checkThisInstead))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One entry gives "A", two give "A and B", and three give "A, B, and C". The comma before
        /// the final "and" is added only when there are three or more entries.
        /// </summary>
        public string GetItemList(bool doColor, InventoryContainer inv)
        {
            string str = "";
            for (int i = 0; i < items.Length; i++)
            {
                str += items[i].Description(doColor, inv);
                if (items.Length == 2 && i == 0)
                {
                    str += " and ";
                }
                if (items.Length >= 3)
                {
                    if (i == items.Length - 2)
                    {
                        str += ", and ";
                    }
                    else if (i != items.Length - 1)
                    {
                        str += ", ";
                    }
                }
            }
            return str;
        }

        #region saving and loading

        public int savedIndex { get; set; }

        public bool isSaved { get; set; }
        public void Save()
        {
            OobSave.ItemLibraryItemAndAmountGroup_Save s = new OobSave.ItemLibraryItemAndAmountGroup_Save();
            s.Save(this);
        }
        #endregion

        public bool IncludesThis(CollectableItem template)
        {
            // A null items array is treated as empty.
            for (int i = 0; i < (items == null ? 0 : items.Length); i++)
            {
                if (items[i].itm == template)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Repeats each item once per unit of its amount, so {A×2, B×1} gives [A, A, B].
        /// </summary>
        public List<CollectableItem> AsFlatItemList()
        {
            List<CollectableItem> listOfAll = new List<CollectableItem>();
            for (int i = 0; i < items.Length; i++)
            {
                for (int j = 0; j < items[i].amount; j++)
                {
                    listOfAll.Add(items[i].itm);
                }
            }
            return listOfAll;
        }

        /// <summary>
        /// The clone gets new entries, so changing its amounts leaves the original untouched. The
        /// item references themselves are shared.
        /// </summary>
        public ItemAndAmountGroup Clone()
        {
            ItemAndAmountGroup c = new ItemAndAmountGroup();
            c.items = new ItemAndAmount[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                c.items[i] = new ItemAndAmount();
                c.items[i].itm = items[i].itm;
                c.items[i].amount = items[i].amount;
            }
            return c;
        }
    }

    #endregion


    #region item collections
    [System.Serializable]
    public class ItemCollection
    {
        public string collectionName;
        /// <summary>
        /// The items a named collection grants, returned by GetItemCollection.
        /// </summary>
        public Reward[] itemsAsReward;
    }
    #endregion

    #region player outfit preset
    [System.Serializable]
    public class PlayerVisPreset
    {
        public string description;
        /// <summary>
        /// Items worn by a player look preset. Skin and hair colours are stored as indexes.
        /// </summary>
        public CollectableItem[] wornItems;

        public int skinIndex;
        public HairMeshItem hair, facialHair;
        public int hairColor;
        public int eyebrowBeardColor;
    }
    #endregion
}

/// <summary>
/// An item that stands for bundleSize units of bundleOf; it adds only these two fields.
/// </summary>
public class BundleItem : CollectableItem
{
    public CollectableItem bundleOf;
    public int bundleSize;
}
