/*
 * Lists the player's inventory accessories for the ooblet shown in the info panel and toggles
 * wearing one on submit. Init binds the list handler's render and submit delegates, and Refresh
 * rebuilds the item list from the inventory, so the indices the handler passes point into that
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OobletInfo_AccessoriesInInventory : MonoBehaviour
{
    public ListBehaviourHandler lbh;

    OobletStats ooblet;

    List<CollectableItem> items;

    public UI_OobletInfoNew oobletInfo;

    public void RenderAccessory(int index, Transform root)
    {
        OobletAccessory thisAccessory = items[index] as OobletAccessory;

        // Each row shows the accessory sprite on the child found at btn/sprite.
        root.Find("btn/sprite").GetComponent<Image>().sprite = thisAccessory.Sprite;
    }

    public void Init(OobletStats o)
    {
        lbh.Reset();
        ooblet = o;
        lbh.renderDelegate += RenderAccessory;
        lbh.submitDelegate += SubmitAccessory;
        Refresh();
    }

    public void Refresh()
    {
        items = InventoryManager.PlayerInv().GetFilteredItemList(ItemLibrary.ItemIsOobletAccessory);
        lbh.FillList(items.Count);
    }

    bool AlreadyWorn(OobletAccessory acc)
    {
        return ooblet.accessories != null && ooblet.accessories.Contains(acc);
    }

    void SubmitAccessory(int index, Transform root)
    {
        OobletAccessory acc = items[index] as OobletAccessory;
        if (acc == null)
        {
            return;
        }
        // Wands are refused for ooblet types flagged noHands, with an error naming the type.
        if (acc.type == OobletAccessory.AccessoryType.wand)
        {
            if (ooblet.oobletType.noHands)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init(
                    "[ooblet] has no hands :(".Replace("[ooblet]", ooblet.oobletType.visualName)
                    , -1, false, true);

                return;
            }
        }
        Debug.Log("attempting to wear " + acc.name);

        // Submitting toggles: a worn accessory is removed, otherwise it is worn from the inventory
        // cell holding it. The list is then rebuilt, and selection returns to the same index or
        // the closest one if the list shrank.
        if (AlreadyWorn(acc))
        {
            ooblet.UnWearAccessory(acc);
        }
        else
        {
            ooblet.WearAccessory(acc, InventoryManager.PlayerInv().GetCellContainingItem(acc));
        }
        Refresh();
        UI_Tooltip.ForceRefresh_S();
        lbh.TryToSelectIndex_FallBacktoClosest(index);
        oobletInfo.Refresh(false);
    }

}
