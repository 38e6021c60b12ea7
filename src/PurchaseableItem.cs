/*
 * Represents a shop item in the world that the player can buy by interacting with it. Pressing
 * button 0 queues the purchase panel, which is handed this object and can read its currency, name
 * and price through FetchHeaders.
 */
using UnityEngine;

public class PurchaseableItem : MonoBehaviour, IInteractable
{
    public ShopInventory.ShopItem sellItem;
    private Interactable interactable;
    public PurchaseHook hook;

    void Start()
    {
        this.interactable = GetComponent<Interactable>();
    }

    public bool CanBeInteractedWith()
    {
        return !this.sellItem.IsEmpty();
    }

    void Update()
    {
        
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            // The panel opens only when completeAction is invoked, not at the moment of the press.
            i.completeAction += this.OpenPurchaseUI;
        }
    }

    public string[] FetchHeaders()
    {
        if (sellItem == null || sellItem.IsEmpty())
        {
            // With no item to sell, callers get an empty array rather than null.
            return new string[] { };
        }

        return new string[]
        {
            hook.currency.ToString(),
            sellItem.item.DisplayName(false),
            sellItem.item.BuyPrice(sellItem.onSale).ToString()
        };
    }

    public void OpenPurchaseUI(PlayerInteraction i)
    {
        UIManager.I().GetPanel<UI_Purchase_New2>().Init(this);
    }

    public void RenderOnSale()
    {
        if (sellItem == null || sellItem.IsEmpty() || !sellItem.onSale)
        {
            return;
        }

        // The sign faces the opposite way to the item, turned 180 degrees around Y.
        GameObject sign = Instantiate(GraphicsLibrary.Get().discountSign, transform.position, transform.rotation * Quaternion.Euler(0, 180, 0));

        // Parenting lets the sign move with the item and be destroyed along with it.
        sign.transform.parent = transform;
    }
}
