/*
 * Defines a crafting recipe as a list of ingredient entries and one output entry. It checks and
 * counts what an inventory container can afford, and takes ingredients out of one container or
 * spread over several. It draws the recipe into a UI panel. It tracks unlock state in the shared
 * unlockedRecipes list on InventoryManager, which is created the first time a recipe is unlocked.
 */
using System.Collections.Generic;
using UnityEngine;


public class CraftingRecipe : OobletsItem
{
    /// <summary>
    /// Marked NonSerialized, so Unity does not save it with the asset and it starts at 0 on load.
    /// </summary>
    [System.NonSerialized] public int sortHelper;
    public bool isBlueprint;

    public ProcessorRecipeItem[] inItems;
    public ProcessorRecipeItem outItem;

    public string recipeHelper; // is something i put in the spreadsheet to assist with crafting recipe consistency. can't do a programmatic check by checking its value, so that's my method to assure things are consistency. later this might get a live check

    public int durationInTicks;
    public float craftDuration;
    public float energyCost;
    public bool autoUnlock;

    public bool isProcessorRec;
    
    public override string DisplayName(bool plural=false)
    {
        // The name comes from the output item, so the recipe never needs a display name of its
        // own, for example "Wood recipe".
        return outItem.itm.DisplayName()+" recipe";
    }
    public void CheatGiveIngredients()
    {
        for (int i = 0; i < inItems.Length; i++)
        {
            InventoryManager.PlayerInv().Add (inItems[i].itm, inItems[i].amt);
        }
    }
    public bool IsMet (InventoryContainer c)
    {
        // A missing container counts as unable to pay for anything.
        if (c == null) {
            return false;
        }
        // Every ingredient must be present in at least its listed amount. A recipe with no
        // ingredients passes straight to true.
        for (int i = 0; i < inItems.Length; i++)
        {
            if (c.HasItem( inItems[i].itm, inItems[i].amt)) {
            }
            else {
                return false;
            }
        }
        return true;
    }
    public int HowManyCanIMake (InventoryContainer c)
    {
        // Integer division gives whole crafts per ingredient, and the smallest of these limits the
        // batch. For example, a recipe needing 2 wood and 3 stone with 7 wood and 10 stone gives 3
        // and 3, so 3 crafts.
        int[] craftableAmts = new int [inItems.Length];
        for (int i = 0; i < inItems.Length; i++)
        {
            int hasAmt = c.HowManyOfThis(inItems [i].itm);
            int canCraftAmt = hasAmt / inItems [i].amt;
            craftableAmts [i] = canCraftAmt;
        }
        // The starting value is what is returned when inItems is empty.
        int min =  999999;
        for (int i = 0; i < craftableAmts.Length; i++)
        {
            if (craftableAmts [i] < min) {
                min = craftableAmts [i];
            }
        }
        return min;
    }
    public void ConsumeFromContainer (InventoryContainer c) 
    {
        // no lockers because crafting tables can't pull from lockers

        for (int i = 0; i < inItems.Length; i++)
        {
            // Takes each ingredient's full amount from the one cell found for that item, so it
            // relies on a single cell holding enough.
            c.GetCellContainingItem(inItems [i].itm).ConsumeAmt(inItems [i].amt);
        }
    }
    public void ConsumeFromContainers (List<InventoryContainer> containers) // used to consume ingredients
    {
        for (int i = 0; i < inItems.Length; i++)
        {
            // Removes ingredients one unit at a time so that one ingredient's amount can be drawn
            // from several containers.
            for (int m = 0; m < inItems [i].amt; m ++)
                {
                CollectableItem toConsume = inItems [i].itm;
                ConsumeOneOfThisFromContainers (toConsume, containers);
            }
        }
    }
    private void ConsumeOneOfThisFromContainers (CollectableItem toConsume, List<InventoryContainer> containers) 
    {
        // Containers are tried in list order, and the first that holds a unit gives it up. If none
        // holds one, nothing is taken for that unit.
        for (int i = 0; i < containers.Count; i++)
        {                    
                if (containers [i].HasItem(toConsume, 1))
                {
                    containers [i].ConsumeThis(toConsume, 1);
                    return;
                }
        }
    }
    public void UI_Draw (bool unlocked, Transform uiRoot)
    {
        HelperMonkey.SetText ("name", uiRoot, outItem.VisualName());

        UI_List inputs = uiRoot.GetComponentInChildren<UI_List>();
        // Sizes the row list to the ingredient count before filling it. The loop below indexes
        // inputs.items by ingredient index.
        inputs.ResizeTo ( inItems.Length );

        // Only real item entries have a mesh to render. Legacy entries show no preview.
        if (outItem.type == ProcessorRecipeItem.ItemType.item) {
            uiRoot.GetComponentInChildren<RenderUIMesh>().Render (outItem.itm.mesh, GraphicsLibrary.Get().biggerSwatch);
        }

        for (int i = 0; i < inItems.Length; i++)
        {
            // Each row reads as the ingredient name and amount, for example "Wood x2".
            HelperMonkey.SetText ("desc", inputs.items[i].transform, inItems [i].VisualName()+" x"+inItems[i].amt.ToString());
            if (inItems [i].type == ProcessorRecipeItem.ItemType.item)  {
                HelperMonkey.SetSprite ("sprite", inputs.items[i].transform, inItems [i].itm.Sprite, 50);
            }
        }
    }
    public bool IsUnlocked()
    {
        // A list that has never been created means no recipe has been unlocked yet.
        if (InventoryManager.I().unlockedRecipes == null) {
            return false;
        }
        return InventoryManager.I ().unlockedRecipes.Contains (this);
    }
    public void Unlock()
    {
        // The shared list is created lazily, so the first Unlock call works before anything else
        // has set it up.
        if (InventoryManager.I().unlockedRecipes == null) {
            InventoryManager.I ().unlockedRecipes = new List<CraftingRecipe> ();
        }
        InventoryManager.I ().unlockedRecipes.Add (this);
    }
    public static void DayOneAutoUnlock()
    {
        // Unlocks every library recipe flagged autoUnlock.
        foreach (var recipe in ItemLibrary.Get().allRecipes) {
            if (recipe.autoUnlock) {
                recipe.Unlock();
            }
        }
    }
    public static void DebugGUI()
    {

        // This debug button unlocks only the hotplate recipe group, not every recipe.
        if (GUILayout.Button("Unlock all recipes", new GUILayoutOption [0]))
        {
            List<CraftingRecipe> recs = ItemLibrary.Get().GetRecipeGroup(Items.RecipeGroup.hotplate).ArrayToList();
            for (int i = 0; i < recs.Count; i++)
            {
                recs[i].Unlock();
            }
        }
    }

    /// <summary>
    /// One ingredient or output slot. When type is item, itm and amt name the item and how many are
    /// used. The legacy types stand for generic placeholders.
    /// </summary>
    [System.Serializable] public class ProcessorRecipeItem
    {
        public ItemType type;
        public CollectableItem itm;
        public int amt;

        public string VisualName ()
        {
            // Legacy types have no item, so they return fixed text. An unrecognised type returns
            // an empty string.
            if (type == ItemType.item) {
                return itm.DisplayName();
            }
            if (type == ItemType.legacy_unused) {
                return "any seed";
            }
            if (type == ItemType.legacy_unused2) {
                return "any plant";
            }
            return "";
        }
        public string Desc ()
        {
            if (type == ItemType.item) {
                return itm.description;
            }
            if (type == ItemType.legacy_unused) {
                return "desc todo";
            }
            if (type == ItemType.legacy_unused2) {
                return "desc todo";
            }
            return "";
        }
        public Sprite Sprite ()
        {
            // Only item entries have a sprite. Every other type returns null.
            if (type == ItemType.item) {
                return itm.Sprite;
            }
            if (type == ItemType.legacy_unused) {
                return null;
            }
            if (type == ItemType.legacy_unused)
            {
                return null;
            }
            return null;
        }

        public enum ItemType
        {
            item,
            legacy_unused,
            legacy_unused2,
        }
    }
}
