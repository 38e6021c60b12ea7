/*
 * Offers the player's edible items to a wild ooblet and reports the choice or the refusal to
 * BattleRewarder. Init fills the list from the inventory. Submit feeds the chosen item and
 * consumes one unit, Cancel reports the refusal, and both start closing. ClosingOrClosed lets
 * other code poll the panel's state.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_TreabieFeedy : UI_Panel, IRecordInstance
{
    public static UI_TreabieFeedy instance;
    public ListBehaviourHandler lbh;
    List<CollectableItem> treabies;
    public GameObject tooltip;
    public GameObject noTreabies;
    public TMPro.TMP_Text header;
    OobletStats ooblet;
    public void RecordInstance()
    {
        instance = this;
    }
    public void Init(OobletStats oob)
    {
        ooblet = oob;
        header.text = "Give this wild moogy a consolation treabie??".Replace("moogy", GraphicsLibrary.Get().HighlightRichText(ooblet.oobletType.visualName));
        // Only inventory items tagged oobletEat are offered. With none, the tooltip is hidden, the
        // empty notice is shown and no list delegates are attached.
        treabies = InventoryManager.PlayerInv().GetFilteredItemList_ByTag(ItemTag.oobletEat);
        if (treabies.Count == 0)
        {
            tooltip.SetActive(false);
            noTreabies.SetActive(true);
            return;
        }
        lbh.renderDelegate += Render;
        lbh.submitDelegate += Submit;
        lbh.FillList(treabies.Count);
    }
    private void Render(int index, Transform root)
    {
        root.Find("btn/img").GetComponent<Image>().sprite = treabies[index].Sprite;
        int count = InventoryManager.PlayerInv().NumberOfThisItem(treabies[index]);
        root.Find("quant/txt").GetComponent<TMPro.TMP_Text>().text = count.ToString();
        int percentage = Mathf.RoundToInt(100);
        string tt = "offer [treabieName] (<color=#e61ffe>% chance</color>)".Replace("[treabieName]", treabies[index].DisplayName()).Replace("%", percentage.ToString() + "%");
        root.GetComponentInChildren<ToolTippableUI>().aButton = tt;
    }
    private void Update()
    {
        // Input is ignored once closing, so a repeated cancel press cannot report the cancellation
        // to BattleRewarder twice.
        if (closing)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            Cancel();
        }
    }
    public void Cancel()
    {
        BattleRewarder.I().CancelledTreabieFeed();
        BeginClose();
    }
    public void Submit(int index, Transform root)
    {
        // BattleRewarder is told the chosen item before one unit is removed from the player's
        // inventory.
        BattleRewarder.I().FeedChosenTreabie(treabies[index]);
        InventoryManager.PlayerInv().ConsumeThis(treabies[index], 1);
        BeginClose();
    }
    public static bool ClosingOrClosed()
    {
        // Reports closed both when no instance has been recorded and while the panel is closing.
        if(instance == null)
        {
            return true;
        }
        if(instance.closing)
        {
            return true;
        }

        return false;
    }
}
