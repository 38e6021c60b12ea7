/*
 * Runs a crafting panel for an oven-like machine. One of two Init overloads loads and sorts a
 * recipe group, then hooks render, select and submit delegates onto the recipe list. Ingredient
 * counts come from InventoriesCombined, which caches either the player inventory or a merged copy
 * of the player's items plus those in container furniture in the current scene. Any change that
 * can alter counts clears that cache and refills the list. Submitting consumes ingredients from
 * the real containers and sets the crafting flag, then a coroutine waits on the world machine's
 * animation before granting the output one item at a time.
 */
using System.Collections;
using System.Collections.Generic;
using TileStuff;
using UnityEngine;
using UnityEngine.UI;

public class UI_Oven : UI_Panel, IRecordInstance
{
    /// <summary>
    /// Static handle set by RecordInstance; it points at whichever panel recorded itself last.
    /// </summary>
    public static UI_Oven instance;

    /// <summary>
    /// Assigned when a row is selected; RefreshDescriber reads it, so a selection must exist before
    /// any refresh reaches the describer.
    /// </summary>
    public CraftingRecipe selectedRecipe;

    public ListBehaviourHandler craftableItems_lbh;
    public UI_NewItemDescriber itemDescriber;
    public UI_LinearMeter craftingMeter;
    float timeHeld = 0;

    public Transform infoboxHelper;

    public CanvasGroup listCanvasGroup;

    public ContainedText ovenName;
    CollectableItem oven;
    /// <summary>
    /// Display order of the rows; a list row index is used directly as an index into this list.
    /// </summary>
    List<CraftingRecipe> recipes;

    /// <summary>
    /// Null means the next InventoriesCombined call rebuilds it. With containers included it is a
    /// merged copy used only for counting, so consumption goes through GetInventoriesInThisScene
    /// instead.
    /// </summary>
    [System.NonSerialized]
    InventoryContainer inventories_cached = null;

    public static bool includeContainers = false; //archiving, that way it doesn't have to reset and also it can be toggled to be "always on" if the player wants that.

    public GameObject checkmark;

    OvenMachine machineInWorld;

    GameObject instancedSpoon;

    /// <summary>
    /// True from CraftItem_Begin until the machine animation finishes; while set, submit, the
    /// container toggle and cancel do nothing.
    /// </summary>
    bool crafting = false;

    CraftingRecipe currentlyCrafting;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Turns sleepiness off until End turns it back on, then loads recipes and finds the world
    /// machine on the furniture's interactor before the shared Init.
    /// </summary>
    public void Init(TileObject_Furniture pwi)
    {
        PlayerAnimator.sleepinessAllowed = false;
        oven = pwi.item;
        ovenName.SetText(pwi.item.DisplayName(false));
        GetRecipes(pwi.item.recipeGroup);
        machineInWorld = pwi.interactor.GetComponent<OvenMachine>();
        Init();
    }

    void GetRecipes(Items.RecipeGroup recipeGroup)
    {
        // Sort key is the original index, plus 1000 for locked recipes, so unlocked ones come
        // first and each half keeps its order. Example: [A locked, B, C locked] gives keys 1000,
        // 1, 1002, sorted to B, A, C.
        recipes = (HelperMonkey.ArrayToList<CraftingRecipe>(ItemLibrary.Get().GetRecipeGroup(recipeGroup)));
        for (int i = 0; i < recipes.Count; i++)
        {
            recipes[i].sortHelper = i;
            if (recipes[i].IsUnlocked()==false)
            {
                recipes[i].sortHelper += 1000;
            }
        }

        recipes.Sort((x, y) => x.sortHelper.CompareTo(y.sortHelper));
    }

    /// <summary>
    /// Starts the world machine, syncs the checkmark with the static toggle, hides the describer
    /// until a row is selected, and builds one row per recipe.
    /// </summary>
    public void Init()
    {
        Begin();

        checkmark.SetActive(includeContainers);
        itemDescriber.gameObject.SetActive(false);

        craftableItems_lbh.renderDelegate += RenderRecipeListItem;
        craftableItems_lbh.selectDelegate += SelectRecipeListItem;
        craftableItems_lbh.submitDelegate += SubmitRecipeListItem;
        craftableItems_lbh.FillList(recipes.Count);
    }

    /// <summary>
    /// Ignored mid-craft; locked or unaffordable recipes show a centred error instead of crafting.
    /// </summary>
    private void SubmitRecipeListItem(int index, Transform root)
    {
        if (crafting)
        {
            return;
        }
        if (recipes[index].IsUnlocked() == false)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("You don't know this recipe!");
            return;
        }
        if (recipes[index].HowManyCanIMake(InventoriesCombined()) <=0)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("You don't have the ingredients!");
            return;
        }
        CraftItem_Begin(recipes[index], index);
    }

    /// <summary>
    /// Returns the cached container if present, otherwise builds it from the player inventory alone
    /// or from every container in the current scene, depending on includeContainers.
    /// </summary>
    public InventoryContainer InventoriesCombined()
    {
        if (inventories_cached != null)
        {
            return inventories_cached;
        }
        if (includeContainers)
        {
            inventories_cached = CombineContainersInThisScene(GameManager.I().WhatSceneAreWeIn());
        }
        else
        {
            inventories_cached = InventoryManager.PlayerInv();
        }
        return inventories_cached;
    }
    /// <summary>
    /// Sums every non-empty cell of each inventory into one fresh container, so counts reflect
    /// totals across bags without touching the originals.
    /// </summary>
    InventoryContainer CombineContainersInThisScene(SceneTag sceneTag)
    {
        InventoryContainer newContainer = new InventoryContainer();
        List<InventoryContainer> allContainers = GetInventoriesInThisScene(sceneTag);
        for (int i = 0; i < allContainers.Count; i++)
        {
            CombineInventories(newContainer, allContainers[i]);
        }
        return newContainer;
    }
    /// <summary>
    /// The player inventory is always first. Furniture is added only when containers are included
    /// and it is in the given scene, has contents and an item, and that item carries the container
    /// tag.
    /// </summary>
    List<InventoryContainer> GetInventoriesInThisScene(SceneTag sceneTag)
    {
        List<InventoryContainer> bags = new List<InventoryContainer>();

        bags.Add(InventoryManager.PlayerInv());

        if (!includeContainers)
        {
            return bags;
        }

        if (TileManager.I().furniture == null)
        {
            return bags;
        }

        List<TileObject_Furniture> allfurn = TileManager.I().furniture;

        for (int i = 0; i < TileManager.I().furniture.Count; i++)
        {
            if (allfurn[i].scene != sceneTag)
            {
                continue;
            }
            if (allfurn[i].contents == null)
            {
                continue;
            }
            if (allfurn[i].item == null)
            {
                continue;
            }
            if (allfurn[i].item.IsTaggedAs(ItemTag.container) == false)
            {
                continue;
            }
            else
            {
                bags.Add(TileManager.I().furniture[i].contents);
            }
        }
        return bags;
    }
    /// <summary>
    /// Copies each non-null, non-empty cell's template and amount into the target.
    /// </summary>
    void CombineInventories(InventoryContainer addTo, InventoryContainer addThis)
    {
        for (int i = 0; i < addThis.itms.Count; i++)
        {
            if (addThis.itms[i] != null && !addThis.itms[i].IsEmpty())
            {
                addTo.Add(addThis.itms[i].template, addThis.itms[i].amt);
            }
        }
    }

    /// <summary>
    /// Flips the static setting and rebuilds counts; blocked while crafting so the ingredient
    /// source can't change mid-craft.
    /// </summary>
    public void ToggleIncludeNearbyContainers()
    {
        if (crafting)
        {
            return;
        }
        includeContainers = !includeContainers;
        checkmark.SetActive(includeContainers);
        RefreshAll();
    }
    void RefreshAll()
    {
        // The cache must be cleared before refilling, or rows would recount against stale totals.
        inventories_cached = null;
        craftableItems_lbh.FillList(recipes.Count);
        RefreshDescriber();
    }

    /// <summary>
    /// Same flow as the furniture overload but without changing sleepiness; the name and recipe
    /// group come from the static machine.
    /// </summary>
    public void Init(StaticCraftingMachine machine)
    {
        ovenName.SetText(machine.visualName);
        GetRecipes(machine.recipeGroup);
        machineInWorld = machine.transform.GetComponent<OvenMachine>();
        Init();
    }

    /// <summary>
    /// Cancel closes the panel only when it is neither already closing nor crafting.
    /// </summary>
    private void Update()
    {
        if (closing)
        {
            return;
        }
        if (crafting)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            End();
        }
    }

    void Begin()
    {
        machineInWorld.Begin();
    }
    /// <summary>
    /// Stops the world machine, starts closing and re-enables sleepiness, whichever Init overload
    /// opened the panel.
    /// </summary>
    void End()
    {
        machineInWorld.End();

        BeginClose();
        PlayerAnimator.sleepinessAllowed = true;
    }

    public void CraftItem_Begin(CraftingRecipe rec, int index)
    {
        currentlyCrafting = rec;
        // Ingredients are taken from the real inventories, not the merged copy, and the cache is
        // dropped so counts recompute. The output is granted later, in GetOutItems.
        currentlyCrafting.ConsumeFromContainers(GetInventoriesInThisScene(GameManager.I().WhatSceneAreWeIn()));
        inventories_cached = null;
        //Items should be given as the Stirr-into thing ends

        crafting = true;
        // Progress is reset before the animation coroutine starts driving it.
        machineInWorld.craftingProgress = 0;
        RefreshAll();
        StartCoroutine(CraftAnimation(index, rec.outItem.itm.mesh));
        
    }

    public void CraftItem_End()
    {
        StartCoroutine(GetOutItems());
        RefreshAll();
    }

    IEnumerator CraftAnimation(int index, Mesh msh)
    {
        // Looks up the meter background and meter by child path in the row, so the row prefab must
        // contain btn/quantMeter_bg and btn/quantMeter.
        Transform craftingActive = craftableItems_lbh.uiList.items[index].transform.Find("btn/quantMeter_bg");
        Transform craftingMeter = craftableItems_lbh.uiList.items[index].transform.Find("btn/quantMeter");

        craftingActive.gameObject.SetActive(true);
        craftingMeter.gameObject.SetActive(true);
        craftingMeter.GetComponent<UI_LinearMeter>().HardSet(0, 1);

        yield return StartCoroutine(machineInWorld.CraftAnimation_PT1(msh, craftingMeter.GetComponent<UI_LinearMeter>(), craftingActive, craftingMeter, currentlyCrafting));
        // Cleared before CraftItem_End so its RefreshAll draws rows that can be submitted again.
        crafting = false;
        CraftItem_End();
    }
    /// <summary>
    /// Logs edible and sprinkler stats by tag and the specific item, then adds the output one unit
    /// every 0.25 real seconds. This uses WaitForSecondsRealtime, so it is not slowed by timeScale.
    /// Each unit clears the cache and refreshes the describer.
    /// </summary>
    IEnumerator GetOutItems()
    {
        if (currentlyCrafting.outItem.itm.IsTaggedAs(ItemTag.playerEat))
        {
            Stats.Statistics.I().LogAction(Stats.ActionType.craftItem_edible, currentlyCrafting.outItem.amt);
        }
        if (currentlyCrafting.outItem.itm.IsTaggedAs(ItemTag.sprinkler))
        {
            Stats.Statistics.I().LogAction(Stats.ActionType.craftItem_sprinkler, currentlyCrafting.outItem.amt);
        }
        Stats.Statistics.I().LogAction_SpecificItem(Stats.ActionType.craftItem_specific, currentlyCrafting.outItem.itm, currentlyCrafting.outItem.amt);

        for (int i = 0; i < currentlyCrafting.outItem.amt; i++)
        {
            InventoryManager.PlayerInventoryGetItem(currentlyCrafting.outItem.itm, false, 0, 1);
            inventories_cached = null;
            RefreshDescriber();
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }
    /// <summary>
    /// Stays -1 until the first selection.
    /// </summary>
    int lastSelectedIndex = -1;
    void RenderRecipeListItem(int index, Transform root)
    {
        Image btnBg = root.Find("btn").GetComponent<Image>();
        Image btnBg2 = root.Find("btn/btnBg2").GetComponent<Image>();


        // Row state: 0 is craftable, -1 is no ingredients, -2 is locked. Locked is checked last,
        // so a locked recipe with ingredients for 3 still renders as -2.
        int itemsToCraft = recipes[index].HowManyCanIMake(InventoriesCombined());

        int outputType = 0;
        if (itemsToCraft <= 0)
            outputType = -1;
        if (recipes[index].IsUnlocked() == false)
            outputType = -2;



        //render sprite
        Image spr = root.Find("btn/sprite").GetComponent<Image>();
        spr.sprite = recipes[index].outItem.itm.Sprite;

        //if actively cookable:
        if (outputType == 0)
        {
            // Only craftable rows show the count and a normal sprite; the others get the
            // greyed-out shader and a hidden count.
            spr.material = null;
            root.Find("btn/quant").gameObject.SetActive(true);
            root.Find("btn/quant/txt").GetComponent<TMPro.TMP_Text>().text = itemsToCraft.ToString();
        }
        else
        {
            spr.material = GraphicsLibrary.Get().greyedOutUIShader;
            root.Find("btn/quant").gameObject.SetActive(false);
        }


        // c1, c2 and c3 are the colour pairs for craftable, missing-ingredient and locked rows; A
        // tints the button and B its inner background.
        NumberLibrary.ColourPairing colours = null;
        switch (outputType)
        {
            case (0):
                colours = c1;
                break;
            case (-1):
                colours = c2;
                break;
            case (-2):
                colours = c3;
                break;
        }
        btnBg.color = colours.A;
        btnBg2.color = colours.B;

    }

    public NumberLibrary.ColourPairing c1, c2, c3;

    /// <summary>
    /// Vertical bounds for the describer's anchored position after it is moved beside a selected
    /// row.
    /// </summary>
    public float yMin, yMax;
    //SELECTION
    void SelectRecipeListItem(int index, Transform root)
    {



        lastSelectedIndex = index;
        selectedRecipe = recipes[index];

        RefreshDescriber(root);

        RectTransform rt = itemDescriber.transform as RectTransform;

        // RefreshDescriber has just placed the box at the row's height; this clamps it into
        // yMin..yMax while keeping x.
        float newHeight = Mathf.Clamp(rt.anchoredPosition3D.y, yMin, yMax);
        rt.anchoredPosition3D = new Vector3(rt.anchoredPosition3D.x, newHeight, 0);

    }

    //DESCRIBING
    void RefreshDescriber(Transform root = null)
    {
        // Locked recipes hide the describer and return before ingredients, fitting and
        // positioning. With no root, as from RefreshAll, the box keeps its current position.
        itemDescriber.RenderGeneric(selectedRecipe.outItem.itm);
        itemDescriber.gameObject.SetActive(selectedRecipe.IsUnlocked());
        if (selectedRecipe.IsUnlocked())
            itemDescriber.RenderIngredients(selectedRecipe);
        else
            return;
        itemDescriber.Fit();

        if (root != null)
        {
            itemDescriber.transform.position = new Vector3(infoboxHelper.position.x, root.position.y);
        }
    }
}
