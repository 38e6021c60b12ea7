/*
 * Panel for selling inventory items to the shop merchant. It has two sections: a list of sellable
 * items (section 0) and a detail view for one item with a quantity picker (section 1). The two
 * slide past each other through HideSection and ShowSection, and input is ignored while either
 * tween runs. Selling consumes items, pays price times quantity, logs statistics and rebuilds the
 * list through Refresh. MerchantTalk coroutines write the merchant's lines into a single dialogue
 * box.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Mathf;
using static Prime31.ZestKit.ZestKit;
using Prime31.ZestKit;
using Stats;

public class UI_Seller : UI_Panel, IRecordInstance
{
    public static UI_Seller instance;
    List<InventoryCell> itemsWhichCanBeSold;
    public ListBehaviourHandler itemsLbh;

    public TMP_Text priceTotal;
    public TMP_Text[] selectedItem_nameB;

    public RectTransform sellSection;
    public RectTransform selectSection;
    public TMP_Text quantity;

    public RenderUIMesh selectedItem_mesh2;

    public AltButtonJuice2 sellBtn;

    public MerchantData merchant;
    public GameObject noItems;

    public RenderUIMesh gummiesIcon;
    public TMP_Text playerMoney;
    public TMP_Text priceEach;

    public Image portrait;
    public TMP_Text[] npcNames;

    public NewScrollingText dialogue;

    /// <summary>
    /// 0 means the item list has focus and 1 means the sell detail view is open; Update and
    /// SelectCell both branch on it.
    /// </summary>
    int section = 0;

    /// <summary>
    /// offset1 and offset2 are the x positions for the list and the detail view when a cell is
    /// chosen; offset3 and offset4 are their positions when going back.
    /// </summary>
    public float offset1;
    public float offset2;

    public float offset3;
    public float offset4;


    public GameObject buySection;

    //dat transition
    public EaseType easeType;
    public EaseType easeType2;
    public float transitionTime;
    public float transitionTime2;


    public ITween<Vector2> hideTween;
    ITween<Vector2> showTween;


    /// <summary>
    /// Kept between 1 and the selected cell's amount, because QuantityUpdated disables the button
    /// that would cross either limit.
    /// </summary>
    int sellQuantity = 0;
    int selectedIndex;


    /// <summary>
    /// True when no line is being written, so a new MerchantTalk can start without waiting.
    /// </summary>
    bool canWrite = true;
    public void RecordInstance()
    {
        instance = this;
    }

    void Start()
    {
        canWrite = true;

        StartCoroutine(MerchantTalk("What do you want to sell to me?"));
    }

    public override void OnPanelIsClosing()
    {
        RenderUIMesh[] eye = GetComponentsInChildren<RenderUIMesh>();
        foreach (RenderUIMesh r in eye)
        {
            r.End(0.05f);
        }
    }

    /// <summary>
    /// The merchant is chosen by the current scene, and that merchant is passed to every
    /// GetSellPrice call, so the same item can be priced differently in each shop.
    /// </summary>
    NPCName MerchantNPC()
    {
        switch (GameManager.I().WhatSceneAreWeIn())
        {
            case SceneTag.seedShop:
                return NPCName.meed;
            case SceneTag.cafe:
                return NPCName.dubble;
            default:
                return NPCName.nobody;
        }
    }

    void VisNPCStuff()
    {
        StaticNPCData vis = StaticNPCData.Get(MerchantNPC());

        foreach (TMP_Text t in npcNames)
        {
            t.text = vis.visualName;
        }

        portrait.sprite = vis.portrait;
    }

    /// <summary>
    /// Binds the repeat buttons, draws the merchant's name, portrait and the player's money, then
    /// rebuilds the item list from merch. Refresh calls this again after every sale.
    /// </summary>
    public void Init(MerchantData merch)
    {
        moreButton.SetRepeatAction(IncreaseQuantity);
        lessButton.SetRepeatAction(DecreaseQuantity);

        VisNPCStuff();

        gummiesIcon.Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);

        playerMoney.text = "x gummies".Replace("x", InventoryManager.I().money.ToString());



        merchant = merch;
        itemsWhichCanBeSold = merch.GetItems();

        // With nothing to sell, both sections are hidden and only the "no items" message shows.
        if (itemsWhichCanBeSold.Count == 0)
        {
            sellSection.gameObject.SetActive(false);
            selectSection.gameObject.SetActive(false);

            noItems.SetActive(true);
        }

        itemsLbh.renderDelegate += DrawCell;
        itemsLbh.selectDelegate += SelectCell;
        itemsLbh.submitDelegate += CellChosen;
        itemsLbh.FillList(itemsWhichCanBeSold.Count);

        // Keeps the previous selection inside the new list. For example, if index 4 was selected
        // and a sale leaves 3 items, selection moves to index 2.
        if (selectedIndex >= itemsWhichCanBeSold.Count)
            selectedIndex = itemsWhichCanBeSold.Count - 1;

        if(itemsWhichCanBeSold.Count != 0)
            UIManager.I().SelectAButton(itemsLbh.uiList.items[selectedIndex].transform);
    }


    /// <summary>
    /// If another line is still being written, this calls End on the dialogue each frame until the
    /// earlier coroutine sees it complete and sets canWrite back to true. Only then does it write
    /// its own line and hold canWrite false until that line finishes.
    /// </summary>
    IEnumerator MerchantTalk(string t)
    {
        while(!canWrite)
        {
            dialogue.End();
            yield return null;
        }

        dialogue.BeginWrite(t);

        canWrite = false;


        while (!dialogue.IsComplete())
        {
            yield return null;
        }

        canWrite = true;
    }

    /// <summary>
    /// Resets the list handler and runs Init again with the current scene's merchant, then has any
    /// child Scroller fetch the rebuilt buttons.
    /// </summary>
    public void Refresh()
    {
            itemsLbh.Reset();
            Init(SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).merchant);

        Scroller scroller = GetComponentInChildren<Scroller>();
        if (scroller)
            scroller.FetchButtons();
    }


    /// <summary>
    /// Cancel backs out of the detail view first and closes the panel only from the list. Input is
    /// ignored during slides or while the panel is closing.
    /// </summary>
    void Update()
    {
        if (closing)
            return;

        if (Tweening())
            return;

        if (InputController.I().CancelBtn())
        {
            if (section == 1)
            {
                StartCoroutine(MerchantTalk("What else you got?"));
                SectionBack();
            }
            else
            {
               BeginClose();
            }
        }
    }

    bool Tweening()
    {
        if (showTween != null && showTween.isRunning())
            return true;

        if (hideTween != null && hideTween.isRunning())
            return true;

        return false;
    }

    /// <summary>
    /// Slides the detail view out and the list back in, then returns focus to the item that was
    /// selected.
    /// </summary>
    void SectionBack()
    {
        if (Tweening())
            return;

        StartCoroutine(HideSection(sellSection, offset3));
        StartCoroutine(ShowSection(selectSection, offset4));

        section = 0;

        UIManager.I().SelectAButton(itemsLbh.uiList.items[selectedIndex].transform);


        buySection.SetActive(false);
    }

    public void DrawCell(int index, Transform root)
    {
        CollectableItem itm = itemsWhichCanBeSold[index].template;

        root.Find("btn/img").GetComponent<Image>().sprite = itm.Sprite;


        int price = merchant.GetSellPrice(itemsWhichCanBeSold[index].template, MerchantNPC());
        UI_Panel.SetText("priceText", root, (price).ToString());

        UI_Panel.SetText("quantity_text", root, itemsWhichCanBeSold[index].amt.ToString());
    }

    /// <summary>
    /// Ignored in section 1, so moving the highlight cannot overwrite the detail view of the item
    /// being sold.
    /// </summary>
    public void SelectCell(int index, Transform root)
    {
        if (section == 1)
            return;


        InventoryCell cell = itemsWhichCanBeSold[index];
       

        foreach (TMP_Text t in selectedItem_nameB)
        {
            t.text = cell.template.DisplayName(false);
        }
        selectedItem_mesh2.Render(cell.template.GetUIMesh(true), GraphicsLibrary.Get().biggerSwatch);

        UI_Panel.SetText("quantity_text", sellSection, "you have " + cell.amt.ToString());

        int price = merchant.GetSellPrice(cell.template, MerchantNPC());
        priceEach.text = ("" + price);
    }


    /// <summary>
    /// Opens the detail view for the chosen item with quantity reset to 1 and focus on the sell
    /// button, and has the merchant quote the unit price.
    /// </summary>
    public void CellChosen(int index, Transform root)
    {
        if (Tweening())
            return;

        section = 1;


        StartCoroutine(HideSection(selectSection, offset1));
        StartCoroutine(ShowSection(sellSection, offset2));

        selectedIndex = index;
        sellQuantity = 1;

        RenderSellSection();

        buySection.SetActive(true);

        UIManager.I().SelectAButton(sellBtn.transform);


        CollectableItem itm = itemsWhichCanBeSold[index].template;

        int price = merchant.GetSellPrice(itm, MerchantNPC());
        string text = "Ooohh a [x], I can give you <color=#BF318C>[n] gummies</color> for each of these";
        text = text.Replace("[x]", itm.DisplayName(false));
        text = text.Replace("[n]", price.ToString());

        StartCoroutine(MerchantTalk(text));

    }

    

    /// <summary>
    /// Pays the unit price times the quantity; for example, a price of 12 with quantity 3 gives 36.
    /// The items are consumed before the list is rebuilt, so Refresh sees the reduced stock.
    /// </summary>
    public void SellItem()
    {
        if (Tweening())
            return;

        InventoryCell cell = itemsWhichCanBeSold[selectedIndex];
        cell.ConsumeAmt(sellQuantity);

        int price = merchant.GetSellPrice(cell.template, MerchantNPC());
        price *= sellQuantity;

        InventoryManager.I().RecieveMoney(price);


        SectionBack();
        StartCoroutine(Thanks());

        Refresh();

        // Besides the general sellItem count, crafted items and sales to each of the two named
        // merchants are logged under their own action types.
        if (cell.template != null && cell.template.canBeCrafted)
            Statistics.I().LogAction(ActionType.sellCraftedItem, sellQuantity);

        
        if(MerchantNPC() == NPCName.meed)
            Statistics.I().LogAction(ActionType.sellItem_meed, sellQuantity);

        if (MerchantNPC() == NPCName.dubble)
            Statistics.I().LogAction(ActionType.sellItem_dubble, sellQuantity);


        Statistics.I().LogAction(ActionType.sellItem, sellQuantity);

        Statistics.I().LogAction_SpecificItem(ActionType.sellItem_specific, cell.template, sellQuantity);


    }

    /// <summary>
    /// Shows "Thank you!", then after one real-time second queues the follow-up line, which waits
    /// in MerchantTalk until the first finishes.
    /// </summary>
    IEnumerator Thanks()
    {
        StartCoroutine(MerchantTalk("Thank you!"));
        yield return new WaitForSecondsRealtime(1f);
        StartCoroutine(MerchantTalk("Got anything else?"));
    }

    public void MaxQuantity()
    {
        sellQuantity = itemsWhichCanBeSold[selectedIndex].amt;
        QuantityUpdated();
    }

    


    /// <summary>
    /// Waits for any earlier hide slide to finish, then dims the section, makes it non-interactive
    /// and slides it to x = pos. The tween is stored in hideTween so Tweening can block input until
    /// it ends.
    /// </summary>
    public IEnumerator HideSection(RectTransform rt, float pos)
    {
        if(hideTween != null)
        while (hideTween.isRunning())
        {
            yield return null;
        }


        var panelImg = rt.Find("dimmer");
        if (panelImg)
            panelImg.GetComponent<Image>().ZKalphaTo(0.8f, 0.3f).setIsTimeScaleIndependent().start();


        rt.GetComponent<CanvasGroup>().interactable = false;
        hideTween = rt.ZKanchoredPositionTo(new Vector2(pos, -93.8f), transitionTime2).setIsTimeScaleIndependent().setEaseType(easeType2);
        hideTween.start();
    }
    /// <summary>
    /// The counterpart of HideSection: it waits on showTween, re-enables interaction, removes the
    /// dimmer and slides the section to x = pos.
    /// </summary>
    public IEnumerator ShowSection(RectTransform rt, float pos)
    {
        if (showTween != null)
            while (showTween.isRunning())
            {
                yield return null;
            }


        rt.GetComponent<CanvasGroup>().interactable = true;

        var panelImg = rt.Find("dimmer");
        if (panelImg)
            panelImg.GetComponent<Image>().ZKalphaTo(0f, 0.3f).setIsTimeScaleIndependent().start();

        showTween = rt.ZKanchoredPositionTo(new Vector2(pos, -93.8f), transitionTime).setIsTimeScaleIndependent().setEaseType(easeType);
        showTween.start();
    }

    public void RenderSellSection()
    {
        InventoryCell cell = itemsWhichCanBeSold[selectedIndex];
        selectedItem_mesh2.Render(cell.template.GetUIMesh(true), GraphicsLibrary.Get().biggerSwatch);
        foreach (TMP_Text t in selectedItem_nameB)
        {
            t.text = cell.template.DisplayName(false);
        }
        int price = merchant.GetSellPrice(cell.template, MerchantNPC());
        priceEach.text = ("" + price);


        QuantityUpdated();
    }
    /// <summary>
    /// Updates the total and clamps the buttons. For example, with 5 held: quantity 1 disables the
    /// less button, and quantity 5 disables the more button.
    /// </summary>
    public void QuantityUpdated()
    {
        quantity.text = "x " + sellQuantity.ToString();

        int price = merchant.GetSellPrice(itemsWhichCanBeSold[selectedIndex].template, MerchantNPC());
        price *= sellQuantity;
        priceTotal.text = price.ToString();


        if (sellQuantity <= 1)
            lessButton.Disable();
        else
            lessButton.UnDisable();

       if (sellQuantity >= itemsWhichCanBeSold[selectedIndex].amt)
            moreButton.Disable();
        else
            moreButton.UnDisable();
    }
    public AltButtonJuice2 moreButton;
    public AltButtonJuice2 lessButton;
    public void IncreaseQuantity()
    {
        if (moreButton.IsDisabled())
            return;

        sellQuantity++;
        QuantityUpdated();
    }
    public void DecreaseQuantity()
    {
        if (lessButton.IsDisabled())
            return;

        sellQuantity--;
        QuantityUpdated();
    }
}
