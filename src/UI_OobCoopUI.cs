/*
 * Panel for managing an oobcoop piece of furniture: assigning ooblets to its worker slots, filling
 * up to three seed slots, showing the stat bonuses its level grants and starting upgrades. Init
 * wires render and submit delegates on the three list handlers, then calls Refresh, which sizes
 * the coop's ooblet array to its level and refills every list and stat row. The coop's arrays are
 * edited in place, so the panel's ooblets field and the furniture share one array. Selections made
 * in other panels come back through callbacks that read a slot index stored here before the other
 * panel opened.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TileStuff;

public class UI_OobCoopUI : UI_Panel, IRecordInstance
{
    public static UI_OobCoopUI instance;
    public ListBehaviourHandler oobletList;
    public ListBehaviourHandler upgradeList;
    public ListBehaviourHandler seedsList;
    public GameObject seedsLst_rt;
    public Color upgrade_default;
    public Color upgrade_available;
    public Color spriteShadow_upgrade;
    public Color spriteShadow_unavailable;
    public Transform stats_bonus;
    public Transform stats_clear;
    public Transform stats_water;
    public Transform stats_harvest;
    public Transform stats_plant;
    public Transform stats_heat;
    OobletStats[] ooblets;
    CollectableItem[] upgrades;
    TileObject_Furniture coop;
    /// <summary>
    /// Slot that SubmitThisSeed writes to; set in SubmitSeed before the inventory list opens.
    /// </summary>
    int selectedSeedSlot = -1;
    public Material shadowShader;
    /// <summary>
    /// Per ooblet slot, the unscaled time after which its work comment may be re-rolled.
    /// </summary>
    float[] refreshCommentTimers;
    /// <summary>
    /// Slot that OobCoop_SubmitThisOoblet writes to; set in SubmitOoblet before the picker opens.
    /// </summary>
    int selectedOobletSlot;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(TileObject_Furniture currentCoop)
    {
        upgrades = ItemLibrary.Get().oobcoops;
        coop = currentCoop;
        // Delegates are added with +=, so each call to Init adds one more subscription per
        // handler.
        oobletList.renderDelegate += RenderOoblet;
        oobletList.submitDelegate += SubmitOoblet;
        seedsList.renderDelegate += RenderSeedGrp;
        seedsList.submitDelegate += SubmitSeed;
        upgradeList.renderDelegate += RenderUpgrade;
        Refresh();
    }

    int GetCurrentCoopLevel()
    {
        // -1 stands for no coop or no item; otherwise the level comes from the placed item, which
        // UpgradeCoop swaps.
        if (coop == null) return -1;
        if (coop.item == null) return -1;
        return coop.item.oobcoopLevel;
    }

    void Refresh()
    {
        coop.RefreshOobcoopBonus();
        int lvl = GetCurrentCoopLevel();
        // The number of ooblet slots follows the coop level, e.g. level 3 gives three slots; the
        // array is only resized when its length differs.
        if (coop.oobcoop_assignedOoblets == null || coop.oobcoop_assignedOoblets.Length != lvl) coop.oobcoop_assignedOoblets = HelperMonkey.ResizeArray(coop.oobcoop_assignedOoblets, lvl);
        ooblets = coop.oobcoop_assignedOoblets;
        oobletList.FillList(ooblets.Length);
        upgradeList.FillList(upgrades.Length);
        // There are always three seed slots, the size SubmitThisSeed enforces; their group is
        // shown only from level 4.
        seedsList.FillList(3);
        seedsLst_rt.transform.parent.gameObject.SetActive(GetCurrentCoopLevel() >= 4);
        RenderStats();
    }

    void RenderStats()
    {
        int lvl = GetCurrentCoopLevel();
        // Bonus percent indexed by level, e.g. level 3 shows 20%; it drops to 0 while no ooblet is
        // assigned.
        int[] xpBonuses = new int[] { -1, 5, 10, 20, 40, 45 };
        int bonus = xpBonuses[lvl];
        bool nowork = coop.NoOobletsAssigned();
        if (nowork) bonus = 0;
        stats_bonus.GetComponent<ContainedText>().SetText("bonus: <voffset=-2.5><size=150%>[n]%</size></voffset>".Replace("[n]", bonus.ToString()));
        // Each stat unlocks from its own level upward (clear 1, water 2, harvest 3, plant 4, heat
        // 5), and all of them stay unchecked while no ooblet works.
        RenderStat(stats_clear, lvl >= 1 & !nowork);
        RenderStat(stats_water, lvl >= 2 & !nowork);
        RenderStat(stats_harvest, lvl >= 3 & !nowork);
        RenderStat(stats_plant, lvl >= 4 & !nowork);
        RenderStat(stats_heat, lvl >= 5 & !nowork);
    }

    void RenderStat(Transform root, bool toggle)
    {
        GraphicsLibrary.GreyOut(root.gameObject, !toggle);
        root.Find("check").gameObject.SetActive(toggle);
    }

    void RenderOoblet(int index, Transform root)
    {
        OobletStats stats = ooblets[index];
        // A null entry is an open slot, and its A-button tooltip offers selection instead of
        // removal.
        bool empty = stats == null;
        root.Find("btn/content").gameObject.SetActive(!empty);
        root.GetComponentInChildren<ToolTippableUI>().aButton = empty ? "select ooblet" : "remove ooblet";
        if (empty) return;
        root.Find("btn/content/oobletName").GetComponent<TMP_Text>().text = stats.nickName;
    }

    void RenderSeedGrp(int index, Transform root)
    {
        ItemLibrary.ItemAndAmount grp = HelperMonkey.SafeFetch(index, coop.oobcoop_assignedSeeds);
        // A group with an amount of 0 counts as empty, which is how TryToRemoveSeeds frees a slot
        // without removing the entry.
        bool empty = grp == null || !(grp.amount > 0);
        root.Find("btn/content/seedSprite").gameObject.SetActive(!empty);
        root.Find("btn/content/seedName").gameObject.SetActive(!empty);
        root.Find("btn/content/amtbg").gameObject.SetActive(!empty);
        if (empty) return;
        root.Find("btn/content/seedSprite").GetComponent<Image>().sprite = grp.itm.sprite;
        root.Find("btn/content/amtbg/amt").GetComponent<TMP_Text>().text = grp.amount.ToString();
        root.Find("btn/content/seedName").GetComponent<TMP_Text>().text = grp.itm.DisplayName(false);
    }

    void SubmitSeed(int index, Transform root)
    {
        ItemLibrary.ItemAndAmount grp = HelperMonkey.SafeFetch(index, coop.oobcoop_assignedSeeds);
        bool empty = grp == null || !(grp.amount > 0);
        selectedSeedSlot = index;
        // For a filled slot, the press returns its seeds instead of opening the picker.
        if (!empty) { TryToRemoveSeeds(index);  return; }
        // The seed picker opens only when the inventory holds seeds; SubmitThisSeed is then
        // subscribed to receive the chosen cell and amount.
        if (!UI_FilteredInventoryList.LaunchIfFilterHasResults(ItemLibrary.ItemIsSeed, "Add some seeds to your oobcoop auto-planter:", "Add"))  
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have any seeds!");
        else UI_FilteredInventoryList.instance.action += SubmitThisSeed;
        Refresh();
    }

    void TryToRemoveSeeds(int index)
    {
        ItemLibrary.ItemAndAmount grp = HelperMonkey.SafeFetch(index, coop.oobcoop_assignedSeeds);
        // Seeds stay in the coop if the whole amount does not fit in the player's inventory.
        if (!InventoryManager.PlayerInv().CanAcceptItem(grp.itm, grp.amount)) { UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!"); return; }
        InventoryManager.PlayerInv().Add(grp.itm, grp.amount);
        grp.amount = 0;
        Refresh();
    }

    void SubmitThisSeed(InventoryCell cell, int amount)
    {
        // Makes sure there are three seed slots before writing to the stored slot index.
        if (coop.oobcoop_assignedSeeds == null || coop.oobcoop_assignedSeeds.Length != 3) coop.oobcoop_assignedSeeds = HelperMonkey.ResizeArray(coop.oobcoop_assignedSeeds, 3);
        coop.oobcoop_assignedSeeds[selectedSeedSlot] = new ItemLibrary.ItemAndAmount(cell.template, amount);
        // The chosen amount is taken out of the inventory cell after it is recorded in the coop.
        cell.ConsumeAmt(amount);
        Refresh();
    }

    void RenderUpgrade(int index, Transform root)
    {
        // Zero-based index of the current level; e.g. a level 2 coop gives 1, so index 1 is
        // current, 2 is available, 0 is below and 3 and up are above.
        int lvl = GetCurrentCoopLevel() - 1;
        Image bg = root.Find("rt").GetComponent<Image>();
        Image icon = root.Find("rt/sprite").GetComponent<Image>();
        icon.sprite = upgrades[index].sprite;
        GameObject border = root.Find("rt/border").gameObject;
        bool locked = !BlueprintUnlocked(index);
        bool current = index == lvl;
        bool upgradeAvailable = index == lvl + 1;
        bool below = index < lvl;
        bool above = index > lvl + 1;
        // A next level whose blueprint is not unlocked is drawn like the levels above it.
        if (upgradeAvailable && locked) { upgradeAvailable = false; above = true; }
        // Icons for lower and current levels use the default material; available and higher ones
        // use the shadow material tinted by the colour set below.
        icon.material = below | current ? null : shadowShader;
        icon.color = upgradeAvailable ? spriteShadow_upgrade : above ? spriteShadow_unavailable : Color.white;
        bg.color = upgradeAvailable ? upgrade_available : current ? Color.white : upgrade_default;
        root.Find("rt/lvl").GetComponent<TMP_Text>().text = (index + 1).ToString();
        // The last upgrade has no arrow after it.
        root.Find("arrow").gameObject.SetActive(!(index == upgrades.Length - 1));
        border.gameObject.SetActive(current);
    }

    bool BlueprintUnlocked(int index)
    {
        return ItemLibrary.Get().oobCoops_recipes[index].IsUnlocked(); 
    }

    void Update()
    {
        if (closing || opening) return;
        // Input is ignored while another modal sits above this one.
        if (UIManager.I().modalOpen && UIManager.I().highestModal != this) return;
        if (InputController.I().CancelBtn()) BeginClose();
        DrawOoblets();
        if (InputController.I().AltBtnB()) // attempt upgrade
        {
            int lvl = GetCurrentCoopLevel() - 1;
            // Stops at the last upgrade index, e.g. with 5 upgrades a level 5 coop gives 4 and
            // shows the fully-upgraded tip.
            if (lvl == ItemLibrary.Get().oobcoops.Length - 1) { UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("This oobcoop is fully upgraded!"); return; }
            if (!BlueprintUnlocked(lvl + 1)) {UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("You haven't discovered this blueprint yet!"); return; }
            // The upgrade panel receives the zero-based current index; UpgradeCoop runs only if
            // the player confirms there.
            UIManager.I().GetPanel<UI_OobCoopUpgrade>().Init(lvl);
            UI_OobCoopUpgrade.instance.action += UpgradeCoop;
        }
    }

    public override void OnPanelIsDestroyed()
    {
        FindObjectOfType<OobCoopInteriorSystem>().EndOobCoop();
    }

    void UpgradeCoop()
    {
        int lvlCurrent = GetCurrentCoopLevel() - 1;
        int lvlNext = lvlCurrent + 1;
        // Upgrading swaps the furniture's item for the next level's item, so GetCurrentCoopLevel
        // reads the new level and Refresh resizes the slot array.
        coop.item = ItemLibrary.Get().oobcoops[lvlNext] as PlaceableItem;
        Refresh();
    }

    void DrawOoblets()
    {
        if (ooblets == null || oobletList.uiList.items == null) return;
        // Drawing waits until the list has one UI item per slot, as it does after FillList.
        if (ooblets.Length != oobletList.uiList.items.Length) return;
        // The timer array follows the slot count.
        refreshCommentTimers = HelperMonkey.ResizeArray(refreshCommentTimers, ooblets.Length);
        for (int i = 0; i < oobletList.uiList.items.Length; i++)
        {
            if (ooblets[i] == null) continue;
            Transform targetTform = oobletList.uiList.items[i].transform;
            UIOoblet asNPC = ooblets[i].UIOoblet();
            targetTform = targetTform.Find("btn/content/oobletHook");
            asNPC.BeDrawn(targetTform);
            // A comment is re-rolled only after its timer passes; the next roll comes 10 to 12
            // seconds later.
            if (Time.unscaledTime <= refreshCommentTimers[i]) continue;
            RefreshComment(i);
            refreshCommentTimers[i] = Time.unscaledTime + Random.Range(10f, 12f);
        }
    }

    void RefreshComment(int i)
    {
        Transform commentAnchor = oobletList.uiList.items[i].transform.Find("btn/content/comment_anchor");
        string[] strs = ooblets[i].GetWorkComment();
        ContainedText aa = commentAnchor.GetComponentInChildren<ContainedText>(true);
        // When PercentBasedChance(20, 100) hits, the text is empty and the bubble is hidden;
        // otherwise a random entry from the ooblet's work comments is shown.
        string printThis = (HelperMonkey.PercentBasedChance(20f, 100)) ? "" : (strs[Random.Range(0, strs.Length)]);
        aa.gameObject.SetActive(printThis != "");
        if (printThis != "") aa.SetText(printThis);
    }

    void SubmitOoblet(int index, Transform root)
    {
        // An empty slot opens the ooblet picker with the slot remembered; a filled slot sends its
        // ooblet out.
        if (ooblets[index] == null) { selectedOobletSlot = index; UIManager.I().GetPanel<UI_GenericOobletList>().Init("select ooblet", OobCoop_SubmitThisOoblet); }
        else TakeOobletOutOfCoopOrProcessor(ooblets, index, ItemTag.oobcoop, coop);
        Refresh();
    }

    /// <summary>
    /// Shared removal for coops and processors: it frees the ooblet's job tile, sends the ooblet to
    /// the entourage if there is room and home otherwise, and detaches it from its work place.
    /// </summary>
    public static void TakeOobletOutOfCoopOrProcessor(OobletStats[] ooblets, int index, ItemTag tag, TileObject_Furniture furn) 
    {
        bool spaceInFollowers = OobletManager.I().Followbabies_SpaceInEntourage(); 
        OobletStats oob = ooblets[index];
        ClearJobsForThisOoblet(oob);
        oob.status = spaceInFollowers ? OobletStats.Status.following : OobletStats.Status.atHome;
        oob.workScene = SceneTag.notApplicable;
        oob.cached_coop = null;
        // A processor drops the furniture's whole assigned array; a coop clears just this slot,
        // which the shared array shows to the caller too.
        if (tag == ItemTag.processor) { ooblets = null; furn.oobcoop_assignedOoblets = null; }
        if (tag == ItemTag.oobcoop) ooblets[index] = null;
        oob.RefreshBehaviour();
    }

    static void ClearJobsForThisOoblet(OobletStats oobletStats)
    {
        PlayerOoblet.OobletJob job = oobletStats.job;
        // Frees the tile's job link so the tile no longer points at this ooblet.
        if (job != null) if (job.jobLocation_tile != null) job.jobLocation_tile.oobletJobOnThisTile = null;
        oobletStats.job = null;
    }

    void OobCoop_SubmitThisOoblet(OobletStats oob)
    {
        // Ooblets that UI_Processor.BusyOoblet reports are not placed.
        if (UI_Processor.BusyOoblet(oob)) return;
        // The ooblet is marked as new to the coop, and the interior system is refreshed once the
        // slot is filled.
        oob.status = OobletStats.Status.oobcoop_new; 
        ooblets[selectedOobletSlot] = oob;
        FindObjectOfType<OobCoopInteriorSystem>().Refresh();
        Refresh();
        UI_GenericOobletList.instance.BeginClose();
    }
}
