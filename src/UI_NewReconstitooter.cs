/*
 * Drives the reconstitooter panel, where the player feeds tagged inventory items into a machine's
 * queue and spends that machine's slurry on baits. Init looks up the machine's RegionData record
 * by identifier and attaches render, select and submit callbacks to three list handlers: the
 * player's inventory, the processing queue and the bait list. Each change that goes through Init
 * or a submit callback then calls Refresh, which redraws all three lists and the slurry counter
 * from that record. Update pushes the first queued item's progress into its meter every frame.
 * Init has to run before Refresh or Update, because both read the record it binds.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_NewReconstitooter : UI_Panel, IRecordInstance
{
    /// <summary>
    /// Set by RecordInstance. The static RefreshIfInstanced and CloseIfInstanced do nothing while
    /// it is null.
    /// </summary>
    public static UI_NewReconstitooter instance;
    public Canvas canvas;

    /// <summary>
    /// Set together in SelectCell and read by ShowInfoBox. hoverItem is null for an empty cell,
    /// which makes ShowInfoBox close the describer instead of positioning it on lastHoverBtn.
    /// </summary>
    CollectableItem hoverItem;
    GameObject lastHoverBtn;

    public ContainedText invName;

    public ListBehaviourHandler processingLbh;
    public ListBehaviourHandler baitsLbh;
    public NewInventoryRenderer invRend;

    public Vector3 offset;
    public TMP_Text baitCost;

    public MyContentSizeFitter[] fitters;

    public TMP_Text slurryCount;

    public void RecordInstance()
    {
        instance = this;
    }



    public void ShowInfoBox()
    {
        if (CanReconstitoot(hoverItem))
        {
            UIManager.I().GetPanel<UI_FloatingItemDescriber>().Position(lastHoverBtn.transform).Mode_Slurry().DescribeThis(hoverItem);
        } else
        {
            UI_FloatingItemDescriber.CloseIfInstanced();
        }
    }

    public override void OnPanelIsClosing()
    {
        UI_FloatingItemDescriber.CloseIfInstanced();
    }

    /// <summary>
    /// The bound machine's record. Slurry and processingItems are read and changed directly on it,
    /// so purchases and queued items go straight into the region data.
    /// </summary>
    private RegionData.ReconstitooterData r;
    public void Init(NewReconstitooter rec)
    {
        NewInventoryRenderer.GummyCell();

        r = RegionData.ReconstitooterData.Get(rec.identifier);

        invRend.lbh.submitDelegate += ClickedOnInventoryCell;

        invRend.Init();

        invRend.lbh.selectDelegate += SelectCell_Inventory;
        // Added to the inventory renderer's render delegate, so each drawn cell is also greyed out
        // or enabled and gets its tooltip action from SecondaryRenderCell.
        invRend.lbh.renderDelegate += SecondaryRenderCell;




        processingLbh.renderDelegate += RenderProcessingItems;

        slurryCount.text = r.slurry.ToString();

        baitsLbh.renderDelegate += RenderBait;
        baitsLbh.submitDelegate += SubmitBait;
        baitsLbh.selectDelegate += SelectBait;
        baitsLbh.deselectDelegate += DeselectBait;

        Refresh();
    }

    private void DeselectBait(int index, Transform root)
    {
        baitCost.transform.parent.gameObject.SetActive(false);
        UI_FloatingItemDescriber.CloseIfInstanced();
    }

    private void RenderBait(int index, Transform root)
    {
        // baits and baits_slurryCost are parallel arrays indexed by list position. Refresh shows
        // at most three entries, so index only runs over the first one to three baits.
        int cost = ItemLibrary.Get().baits_slurryCost[index];
        CollectableItem i = ItemLibrary.Get().baits[index];

        root.Find("btn/icon").GetComponent<Image>().sprite = i.Sprite;

        // Each submit hands over exactly one bait, so the amount label is fixed at one.
        root.Find("btn/amt_bg/amt").GetComponent<TMP_Text>().text = "1";

        // Greyed out when slurry is below cost. For example, 4 slurry against a cost of 5 greys
        // the entry, while 5 against 5 does not.
        bool canAfford = r.slurry >= cost;
        GraphicsLibrary.GreyOut(root.gameObject, !canAfford);
    }

    private void SelectBait(int index, Transform root)
    {
        int cost = ItemLibrary.Get().baits_slurryCost[index];
        CollectableItem i = ItemLibrary.Get().baits[index];

        UIManager.I().GetPanel<UI_FloatingItemDescriber>().Position(root.GetComponentInChildren<AltButtonJuice2>().gameObject.transform);
        UI_FloatingItemDescriber.instance.DescribeThis(i);

        baitCost.text = "x" + cost.ToString();
        baitCost.transform.parent.gameObject.SetActive(true);
    }

    private void SubmitBait(int index, Transform root)
    {
        int cost = ItemLibrary.Get().baits_slurryCost[index];
        CollectableItem i = ItemLibrary.Get().baits[index];

        // Submitting a greyed-out bait still reaches this method. This check stops it without
        // spending slurry or granting the item.
        if(r.slurry < cost)
        {
            return;
        }

        r.slurry -= cost;
        InventoryManager.PlayerInventoryGetItem(i, false);
        // Refresh redraws the slurry counter and re-greys every bait against the reduced total.
        Refresh();
    }





    private void RenderProcessingItems(int index, Transform root)
    {
        root.Find("btn/icon").GetComponent<Image>().sprite = r.processingItems[index].Sprite;

        SinScaleAnimate animator = root.GetComponentInChildren<SinScaleAnimate>();
        // Only the head of the queue is being processed, so it alone pulses and gets the lighter
        // colour. The others are reset to scale one so an element that pulsed before does not keep
        // a mid-pulse size.
        animator.enabled = index == 0;

        if (!animator.enabled)
        {
            animator.transform.localScale = Vector3.one;
        }

        root.Find("btn").GetComponent<Image>().color = index == 0 ? HelperMonkey.HexToColor(0XAA69FF) : HelperMonkey.HexToColor(0X7D4EBA);
    }

    /// <summary>
    /// The single eligibility rule: the item must be non-null and tagged reconstitootable.
    /// </summary>
    public static bool CanReconstitoot(CollectableItem item)
    {
        return item != null && item.IsTaggedAs(ItemTag.reconstitootable);
    }

    public static bool CanReconstitoot(InventoryCell cell)
    {
        if(cell == null)
        {
            return false;
        }

        // An empty cell is rejected before its template is looked at.
        return !cell.IsEmpty() && CanReconstitoot(cell.template);
    }

    private void SecondaryRenderCell(int index, Transform root)
    {
        // A null slot is replaced by the placeholder from NewInventoryRenderer.GummyCell, so the
        // checks below always run on a cell object.
        InventoryCell cell = InventoryManager.PlayerInv().GetContents(index);

        if (cell == null)
        {
            cell = NewInventoryRenderer.GummyCell();
        }

        bool can = CanReconstitoot(cell);

        Image icon = root.Find("btn/icon").GetComponent<Image>();

        GraphicsLibrary.GreyOut(root.gameObject, !can);

        // Ineligible cells get an empty action label, and eligible ones get "process".
        root.GetComponentInChildren<ToolTippableUI>().aButton = !can ? "" : "process";
    }

    public void SelectCell_Inventory(int index, Transform root)
    {
        SelectCell(InventoryManager.PlayerInv().GetContents(index), root);
    }

    public void SelectCell(InventoryCell cell, Transform root)
    {
        hoverItem = cell == null || cell.IsEmpty() ? null : cell.template;
        lastHoverBtn = root.GetComponentInChildren<AltButtonJuice2>().gameObject;
        ShowInfoBox();
    }

    public static void RefreshIfInstanced(bool resetMeters)
    {
        if (instance == null)
            return ;

        instance.Refresh();

        if (resetMeters)
        {
            // With resetMeters, every meter under the panel is set to 0 out of 1, including the
            // queue-head meter, which Update fills again on its next frame.
            var meters = instance.GetComponentsInChildren<UI_LinearMeter>();

            foreach(var meter in meters)
            {
                meter.HardSet(0, 1);
            }
        }
    }

    public static void CloseIfInstanced()
    {
        if (instance == null)
            return;

        // Skips BeginClose if a close is already under way, so the close is not restarted.
        if (!instance.closing)
            instance.BeginClose();
    }

    void Refresh()
    {
        invRend.Refresh();

        // The queue section is hidden when the list is null or has no entries.
        processingLbh.transform.parent.gameObject.SetActive(r.processingItems != null && r.processingItems.Count > 0);

        processingLbh.FillList(r.processingItems == null ? 0 : r.processingItems.Count);

        slurryCount.text = r.slurry.ToString();

        // The number of baits offered follows reconstitooterLvl: below 2 gives 1, 2 gives 2, and 3
        // or more gives 3. For example, level 5 shows three baits.
        int barLevel = 1;

        if (WorldManager.I().reconstitooterLvl >= 2)
            barLevel = 2;

        if (WorldManager.I().reconstitooterLvl >= 3)
            barLevel = 3;

        baitsLbh.FillList(barLevel);

        // Refit runs last, after every list has taken its new size.
        MyContentSizeFitter.RefitThese(fitters);
    }



    InventoryContainer Inv()
    {
        return InventoryManager.PlayerInv();
    }

    public void ClickedOnInventoryCell(int index, Transform root)
    {
        InventoryCell cell = InventoryManager.PlayerInv().GetContents(index);

        if (cell == null)
        {
            cell = NewInventoryRenderer.GummyCell();
        }

        // Clicking an empty cell does nothing. A filled but ineligible cell gets an error tip
        // instead.
        if (cell.IsEmpty())
        {
            return;
        }

        if (!CanReconstitoot(cell))
        {
            CantReconstitootError();
            return;
        }



        // Capacity is checked only after eligibility, so an ineligible item shows the "can't"
        // error even when the machine is full.
        if (ReconstitooterIsFull(r))
        {
            ItsFullError();
            return;
        }


        AddToReconstitooter(cell);
        Refresh();
    }

    public static void ItsFullError()
    {
        UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("It's full!");
    }

    public static void CantReconstitootError()
    {
        UIManager.I().GetPanel<UI_ErrorTip>().Init("Can't reconstitoot this!");
    }

    public static bool ReconstitooterIsFull(RegionData.ReconstitooterData reconstitooter)
    {
        // A null queue counts as empty. Twelve or more queued items counts as full.
        return reconstitooter.processingItems != null && reconstitooter.processingItems.Count >= 12;
    }

    void AddToReconstitooter(InventoryCell c)
    {
        AddToReconstitooter_S(r, c);
    }

    public static void AddToReconstitooter_S(RegionData.ReconstitooterData reconstitooter, InventoryCell cell)
    {
        // Eligibility is checked again here because this static entry point can be reached without
        // going through ClickedOnInventoryCell. One unit is taken from the cell and its template
        // is passed to ProcessItem.
        if (!CanReconstitoot(cell)) return ;

        cell.ConsumeOne();

        reconstitooter.ProcessItem(cell.template);
    }

    void Update()
    {
        // The queue meter is not updated while the panel is animating open or closed.
        if (opening || closing)
            return;

        if (r.processingItems == null || r.processingItems.Count == 0) return ;

        // Shows progress against the head item's slurryValue. For example, currentItem_progress 3
        // with slurryValue 10 is drawn as 3 of 10. This relies on Refresh having filled
        // processingLbh with at least one element.
        processingLbh.uiList.items[0].GetComponentInChildren<UI_LinearMeter>().SetValues(r.currentItem_progress, r.processingItems[0].slurryValue);
    }
}
