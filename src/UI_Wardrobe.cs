/*
 * The wardrobe panel: a filtered list of clothing on one side and a list of worn items on the
 * other, with the player model drawn at playerHook. Init passes each worn item to the clothing
 * inventory and shows that whole list, then registers the render, select and submit callbacks on
 * both ListBehaviourHandlers and wires the tabs. A tab change replaces wardrobe with a filtered
 * copy of the clothing inventory. Wearing or removing an item goes through InventoryManager and
 * then Refresh redraws both lists. Closing also closes the floating item describer and the generic
 * modal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Wardrobe : UI_Panel, IRecordInstance {
    public void RecordInstance() {
        instance = this;
    }
    public static UI_Wardrobe instance;
    public Transform playerHook;
    public ListBehaviourHandler wardrobeLbh, wornItemsLbh;

    public List<WearableItem> wardrobe;

    public RectTransform wornItemRoot;

    public UI_Tabs tabs;

    /// <summary>
    /// Requests a UI_GenericModal from UIManager when the panel wakes; OnPanelIsClosing closes it
    /// again.
    /// </summary>
    void Awake() {
        UIManager.I().GetPanel<UI_GenericModal>(null, 3);
    }

    public void Init() {
        for (int i = 0; i < InventoryManager.I().wornItems.Count; i++) {
            InventoryManager.I().SendToClothingInventory(InventoryManager.I().wornItems[i]);
        }
        // wardrobe refers to the inventory's own list, not a copy, until a tab change replaces it
        // with a filtered list.
        wardrobe = InventoryManager.I().clothingInventory;
        wardrobeLbh.renderDelegate += DrawWardrobeItem;
        wardrobeLbh.selectDelegate += SelectWardrobeItem;
        wardrobeLbh.submitDelegate += SubmitWardrobeItem;

        wornItemsLbh.renderDelegate += DrawWornItem;
        wornItemsLbh.submitDelegate += SubmitWornItem;

        wornItemsLbh.FillList(InventoryManager.I().wornItems.Count);
        // The worn-items column grows by 90 per item on a base of 40, clamped to 130–10000; e.g. 0
        // or 1 item gives 130, and 3 items give 310.
        wornItemRoot.sizeDelta = new Vector2(106, Mathf.Clamp(40 + InventoryManager.I().wornItems.Count * 90, 130, 10000));

        tabs.tabChanged += ChangedTab;
        tabs.Fill();
    }


    public delegate bool ItemFilterDelegate(WearableItem itm);

    /// <summary>
    /// Indexes the current filtered list, so the row index matches the drawn wardrobe rather than
    /// the full inventory.
    /// </summary>
    private void SelectWardrobeItem(int index, Transform root) { //delegate function
        UIManager.I().GetPanel<UI_FloatingItemDescriber>(null, 0).Position(root.GetComponentInChildren<AltButtonJuice2>().transform).Mode_None().DescribeThis(wardrobe[index]);
    }

    /// <summary>
    /// Tabs 0–6 show all, shirts, pants, outfits, shoes, backpacks and accessories. Any other index
    /// keeps the previous list. The first row is then described, or the describer is closed when
    /// the tab is empty.
    /// </summary>
    private void ChangedTab(int index, Transform root) {
        switch (index) {
            case 0:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, EmptyFilter); break;
            case 1:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, ItemIsShirt); break;
            case 2:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, IsPants); break;
            case 3:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, IsOutfit); break;
            case 4:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, ItemIsShoes); break;
            case 5:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, ItemIsBackpack); break;
            case 6:
                wardrobe = FilterList(InventoryManager.I().clothingInventory, IsAccessory); break;

        }
        wardrobeLbh.FillList(wardrobe.Count);
        if (wardrobe.Count == 0) {
            UI_FloatingItemDescriber.CloseIfInstanced(true);
            return;
        }
        SelectWardrobeItem(0, wardrobeLbh.uiList.items[0].transform);
    }

    bool IsAccessory(WearableItem itm) {
        return itm.IsAccessory();
    }

    bool IsPants(WearableItem itm) {
        return itm.IsPants();
    }

    bool ItemIsShoes(WearableItem itm) {
        return itm.IsShoes();
    }

    bool ItemIsBackpack(WearableItem itm) {
        return itm.IsBackpack();
    }

    bool EmptyFilter(WearableItem itm) {
        return true;
    }

    bool ItemIsShirt(WearableItem itm) {
        return itm.IsShirt();
    }

    bool IsOutfit(WearableItem itm) {
        return itm.IsOutfit();
    }

    /// <summary>
    /// Returns a new list in source order and leaves the source list unchanged.
    /// </summary>
    List<WearableItem> FilterList(List<WearableItem> list, ItemFilterDelegate filter) {
        List<WearableItem> newList = new List<WearableItem>();

        for (int i = 0; i < list.Count; i++) {
            if (filter(list[i])) {
                newList.Add(list[i]);
            }
        }

        return newList;
    }



    public override void OnPanelIsClosing() {
        UI_GenericModal.CloseIfInstanced();
        UI_FloatingItemDescriber.CloseIfInstanced(true);
    }

    /// <summary>
    /// Toggles the item: a worn item is removed and any other is worn. The clothing-change
    /// statistic is logged only when wearing.
    /// </summary>
    public void SubmitWardrobeItem(int index, Transform root) {
        if (InventoryManager.I().wornItems.Contains(wardrobe[index])) {
            UnwearItem(wardrobe[index]);
        } else {
            WearItem(wardrobe[index]);
            Stats.Statistics.I().LogAction(Stats.ActionType.changeClothing, 1);
        }
    }

    public void SubmitWornItem(int index, Transform root) {
        UnwearItem(InventoryManager.I().wornItems[index]);
    }

    void UnwearItem(WearableItem itm) {
        InventoryManager.I().UnWearItem(itm);
        Refresh();
    }


    /// <summary>
    /// Worn items get a check mark and a "remove" prompt, and the rest get "wear". A null entry
    /// shows no sprite.
    /// </summary>
    public void DrawWardrobeItem(int index, Transform root) {
        
        WearableItem itm = wardrobe[index];

        bool inBody = InventoryManager.I().wornItems.Contains(itm);
        Image icon = root.Find("btn/icon").GetComponent<Image>();
        icon.gameObject.SetActive(true);
        Sprite spr = (itm == null ? null : itm.Sprite);
        icon.sprite = spr;
        ToolTippableUI ttp = root.GetComponentInChildren<ToolTippableUI>();
        ttp.aButton = inBody ? "remove" : "wear";
        ttp.xButton = "";
        root.Find("check").gameObject.SetActive(inBody);
    }

    public void DrawWornItem(int index, Transform root) {
        WearableItem itm = InventoryManager.I().wornItems[index];
        Image icon = root.Find("btn/icon").GetComponent<Image>();
        icon.gameObject.SetActive(true);
        Sprite spr = (itm == null ? null : itm.Sprite);
        icon.sprite = spr;
        ToolTippableUI ttp = root.GetComponentInChildren<ToolTippableUI>();
        ttp.aButton = "remove";
        ttp.xButton = "";
        
    }

    public static void RefreshIfInstanced() {
        if (instance != null) {
            instance.Refresh();
        }
    }
    public static void CloseIfInstanced() {
        if (instance != null) {
            if (!instance.closing) {
                instance.BeginClose();
            }
        }
    }
    /// <summary>
    /// Redraws from the current wardrobe list without re-applying the tab filter. A null list draws
    /// no rows, and the worn column is resized as in Init.
    /// </summary>
    void Refresh() {
        wardrobeLbh.FillList(wardrobe == null ? 0 : wardrobe.Count);

        wornItemsLbh.FillList(InventoryManager.I().wornItems.Count);
        wornItemRoot.sizeDelta = new Vector2(106, Mathf.Clamp(40 + InventoryManager.I().wornItems.Count * 90, 130, 10000));
        
    }

    InventoryContainer Inv() {
        return InventoryManager.PlayerInv();
    }
	
	void DrawPlayer() {
    }

    /// <summary>
    /// The UI player model is hidden while the panel opens or closes and is drawn at playerHook
    /// every other frame.
    /// </summary>
    void Update() {
        if (closing || opening) {
            UIPlayer.I().BeHidden();
            return;
        }
        UIPlayer.I().BeDrawn(playerHook);
        if (InputController.I().CancelBtn()) {
            BeginClose();
        }
    }
    
    /// <summary>
    /// If InventoryManager refuses the item, nothing plays and the lists are not refreshed.
    /// </summary>
    public void WearItem(WearableItem wi) {
        if (!InventoryManager.I().WearItem(wi, false)) {
            return;
        }
        
        UIPlayer.I().ParticleEffect(GraphicsLibrary.Get().eatEffect);
        Refresh();
    }
}
