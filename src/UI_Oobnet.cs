/*
 * Runs the Oobnet panel with three views: main menu, oobay shop and decorator, where opening one
 * view hides the other two. Start shows the menu and fills the shop rows from
 * WorldItemManager.itemsOnOobay. Buying works by row index and then refills the rows. Cancel goes
 * from a subview back to the menu. From the menu it closes the panel, returns the game to the
 * normal state and points the camera back at the player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_Oobnet : UI_Panel, IRecordInstance
{
    public static UI_Oobnet instance;

    public GameObject mainMenu, oobay, decorator;

    public UI_List purchaseableItems;

    public void RecordInstance()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        mainMenu.SetActive(true);

        RefreshPurchaseableItems();
    }

    void RefreshPurchaseableItems()
    {
        // With no offer list, the UI rows are left as they are.
        if (WorldItemManager.I().itemsOnOobay == null)
            return;

        // The row count is set to the offer count, so row i shows offer i. BuyOobayItem relies on
        // this when it turns a button's row into an offer index.
        purchaseableItems.ResizeTo(WorldItemManager.I().itemsOnOobay.Count);
        for(int i =0; i < WorldItemManager.I().itemsOnOobay.Count; i++)
        {
            GameObject itemInstance = purchaseableItems.items[i];

            OobayItem oi = WorldItemManager.I().itemsOnOobay[i];

            itemInstance.transform.Find("itemName").GetComponent<Text>().text = oi.itemForSale.DisplayName();

            itemInstance.transform.Find("amt").GetComponent<Text>().text = oi.quantity.ToString();
            itemInstance.transform.Find("icon").GetComponent<Image>().sprite = oi.itemForSale.Sprite;

            // Clamps the icon's sprite size to 90.
            HelperMonkey.I().SpriteSizeClamped(itemInstance.transform.Find("icon").GetComponent<Image>(), 90);

            itemInstance.transform.Find("price_bg/price").GetComponent<Text>().text = oi.TotalCost().ToString();

            // Rows the player can't afford get a disabled buy button. For example, money 50
            // against a total cost of 60 disables it. The check runs again after every purchase.
            bool canAfford = InventoryManager.I().money >= oi.TotalCost();
            itemInstance.transform.Find("buy_btn/btn").GetComponent<Button>().interactable = canAfford;
        }
    }

    public void OpenOobay()
    {
        oobay.SetActive(true);
        decorator.SetActive(false);
        mainMenu.SetActive(false);
    }

    public void OpenDecorator()
    {
        oobay.SetActive(false);
        decorator.SetActive(true);
        mainMenu.SetActive(false);
    }

    public void BuyOobayItem(GameObject btn)
    {
        int index = purchaseableItems.GetIndex(btn);

        WorldItemManager.I().BuyOobayItem(index);

        RefreshPurchaseableItems();
    }

    void Update()
    {
        if(InputController.I().CancelBtn())
        {
            // A subview open at the time of cancel always leads back to the menu. Only cancelling
            // from the menu closes the panel.
            if(oobay.activeSelf || decorator.activeSelf)
            {
                oobay.SetActive(false);
                mainMenu.SetActive(true);
                decorator.SetActive(false);
            }
            else if(mainMenu.activeSelf)
            {
                BeginClose();

                GameManager.I().TransitionState(GameManager.GameState.normal, 0);

                CameraLerp.instance.DefaultState();
                CameraLerp.instance.ChangeTargetToPlayer();
            }
        }
    }
}
