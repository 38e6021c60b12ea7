/*
 * A list of the worn items where selecting a button removes that item. Awake registers the static
 * instance and draws the list. Selected looks up the button's index, removes the item through
 * InventoryManager, redraws, and then moves selection to a neighbouring button so focus stays in
 * the list. Refresh resizes the UI_List to the worn count and fills each entry's icon and tooltip
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UI_WornItems : MonoBehaviour {
    public UI_List wornItems;
    public static UI_WornItems instance;

    public List<GameObject> wornItemsAsList;

    // Use this for initialization
    void Awake() {
        instance = this;
        Refresh();
        
    }
    /// <summary>
    /// Unwears the item at the selected button's index and redraws the list.
    /// </summary>
    public void Selected(GameObject btnObj) {
        int i = wornItems.GetIndex(btnObj);
        WearableItem removed = InventoryManager.I().wornItems[i];
        InventoryManager.I().UnWearItem(removed);
        Refresh();

        // A nonzero increasesInventorySize means removing the item can change the inventory's
        // capacity, so the inventory UI is told to check it.
        if(removed.wearableProperties.increasesInventorySize != 0) {
                
        UI_Inventory.instance.InventorySizeMayHaveChanged();

        }

        // After removal the list is one shorter, so i - 1 is still valid. If the first item was
        // removed, focus moves to the list root, and only when items remain.
        if (i != 0) {
            UIManager.I().SelectAButton(wornItems.items[i - 1].transform);
        } else {
            if (InventoryManager.I().wornItems.Count > 0) {
                UIManager.I().SelectAButton(wornItems.transform);
            }
        }
    }

    /// <summary>
    /// Icons are clamped to size 70, and wornItemsAsList is rebuilt afterwards so it matches the
    /// resized items.
    /// </summary>
    public void Refresh() {
        wornItems.ResizeTo(InventoryManager.I().wornItems.Count);
        for (int i = 0; i < InventoryManager.I().wornItems.Count; i++) {
            Image icon = wornItems.items[i].transform.Find("btn/icon").GetComponent<Image>();
            icon.sprite = InventoryManager.I().wornItems[i].Sprite;
            wornItems.items[i].transform.Find("btn").GetComponent<ToolTippableUI>().tooltipMessage = InventoryManager.I().wornItems[i].DisplayName(false);
            HelperMonkey.I().SpriteSizeClamped(icon, 70);
        }
        wornItemsAsList = HelperMonkey.ArrayToList<GameObject>(wornItems.items);
    }
}
