/*
 * Shows an ooblet's worn accessories as one list row per accessory type and lets the player take
 * one off into their inventory. Init binds the ooblet and must run before the list draws, since
 * DrawWornItem and RemoveAccessory both read it. The list index doubles as the accessory type
 * value, so row 0 is the first AccessoryType, row 1 the second, and so on.
 */
using System.Collections.Generic;
using UnityEngine;

public class Accessories_Worn : MonoBehaviour
{
    public ListBehaviourHandler wornLbh;
    public List<OobletAccessory> worn;
    private OobletStats oob;
    public UI_OobletInfoNew oobletInfo;


    public void Init(OobletStats o)
    {
        wornLbh.Reset();
        oob = o;
        // A missing accessory list is replaced by an empty one so the reads below need no null
        // checks.
        if (oob.accessories == null)
        {
            oob.accessories = new List<OobletAccessory>();
        }

        InitWornLbh();
    }

    private void InitWornLbh()
    {
        worn = oob.accessories;
        wornLbh.renderDelegate += DrawWornItem;
        wornLbh.submitDelegate += RemoveAccessory;
        // Ooblet types flagged noHands get three rows instead of four, so the last type value gets
        // no row.
        wornLbh.FillList(oob.oobletType.noHands ? 3 : 4);
    }

    public void Refresh()
    {
        wornLbh.FillList(4);
        Scroller autoScroll = GetComponentInChildren<Scroller>();
        if (autoScroll)
        {
            autoScroll.FetchButtons();
        }
    }

    public void DrawWornItem(int index, Transform root)
    {

        // The row index is cast straight to AccessoryType, so row order follows the enum's
        // declaration order.
        OobletAccessory.AccessoryType accType = (OobletAccessory.AccessoryType)index;
        OobletAccessory acc = oob.WornAccessoryOfType(accType);
        bool isEmpty = true;
        if (acc != null)
        {
            isEmpty = false;
        }

        root.Find("type").GetComponent<ContainedText>().SetText(accType.ToString());
        root.Find("btn").gameObject.SetActive(!isEmpty);
        root.Find("empty").gameObject.SetActive(isEmpty);
        if (isEmpty) return;

        root.Find("btn/img").GetComponent<UnityEngine.UI.Image>().sprite = acc.Sprite;
        ToolTippableUI tt = root.Find("btn").GetComponent<ToolTippableUI>();
        tt.tooltipMessage = acc.DisplayName();
        tt.aButton = "remove";
}

    public void RemoveAccessory(int index, Transform root)
    {
        OobletAccessory.AccessoryType accType = (OobletAccessory.AccessoryType)index;
        OobletAccessory acc = oob.WornAccessoryOfType(accType);

        if (acc == null) return;

        // Removal is refused while the player inventory cannot take one more of this item, so the
        // accessory stays worn.
        if (!InventoryManager.PlayerInv().CanAcceptItem(acc, 1))
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!", -1, false);
            return;
        }
        
        oob.UnWearAccessory(acc);

        oobletInfo.Refresh(false);

        // After the list redraws, selection returns to this row or the nearest valid one.
        wornLbh.TryToSelectIndex_FallBacktoClosest(index);
    }
}
