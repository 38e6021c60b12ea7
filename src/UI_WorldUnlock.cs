/*
 * Confirmation panel for unlocking a world region through a town project. Init fills the header
 * and description by project id and lists one cost row per requirement. It sizes the box to the
 * rows and disables the button if the project cannot yet be activated. Unlock opens a "Really?"
 * confirmation and connects its confirm and cancel to this panel's unlockAction and cancelAction
 * events, which outside code subscribes to.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class UI_WorldUnlock : UI_Panel, IRecordInstance {

    public static UI_WorldUnlock instance;

    public ContainedText header;
    public TMP_Text description;

    WorldUnlock source;
    TownProjectState townProject;

    public ListBehaviourHandler costLbh;
    public RectTransform boxRoot;

    public delegate void DoThis();
    public event DoThis unlockAction;
    public event DoThis cancelAction;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(TownProjectState tp, WorldUnlock src)
    {
        source = src;
        townProject = tp;

        // The project id, cast to int, indexes both text arrays, so they must have an entry for
        // every id.
        header.SetText(TextLibrary.Get().regionUnlockHeaders[(int)tp.id]);
        description.text = TextLibrary.Get().regionUnlockDescriptions[(int)tp.id];

        costLbh.renderDelegate += RenderReq;
        costLbh.FillList(tp.NumReq());
        // Height is 218 plus 60 per requirement. Three requirements give 580 by 398, and the
        // wobble effect is given the same size.
        boxRoot.sizeDelta = new Vector2(580, 218 + (tp.NumReq() * 60));
        GetComponentInChildren<WobbleDriver>().OverrideDims(boxRoot.sizeDelta);

        tp.EV().OpenedIngredientUI(null);

        if (!townProject.CanBeActivated())
        {
            GetComponentInChildren<AltButtonJuice2>().Disable();
        }
    }

    public void RenderReq(int index, Transform root)
    {
        // When gummies cost more than zero, row 0 shows money and every item row moves down by
        // one. With gummies, row 2 shows item 1.
        bool hasGummies = townProject.Data().gummiesCost > 0;
        bool firstIsGummies = hasGummies && index == 0;
        TMP_Text quant = root.Find("quantity").GetComponent<TMP_Text>();
        UnityEngine.UI.Image itemImg = root.Find("itmsprite").GetComponent<UnityEngine.UI.Image>();
        TMP_Text itemName = root.Find("item").GetComponent<TMP_Text>();

        ItemLibrary.ItemAndAmountGroup req = townProject.Data().ItemCost();
        if (firstIsGummies)
        {
            quant.text = NumberLibrary.FractionStr(InventoryManager.I().money, townProject.Data().gummiesCost);
            itemImg.sprite = UILibrary.Get().gummiesSprite;
            itemName.text = "gummies";
        }
        else
        {
            int actualIndex = hasGummies ? index - 1 : index;
            CollectableItem itm = req.items[actualIndex].itm;
            int requireAmnt = req.items[actualIndex].amount;
            int hasAmnt = InventoryManager.PlayerInv().NumberOfThisItem(itm);
            // An item named "GummiesItem" counts the player's money instead of the inventory
            // amount.
            if(itm.name == "GummiesItem")
            {
                hasAmnt = InventoryManager.I().money;
            }
            quant.text = NumberLibrary.FractionStr(hasAmnt, requireAmnt);
            itemImg.sprite = itm.Sprite;
            itemName.text = itm.DisplayName(false);
        }

    }

    void Update()
    {
        // While an info or confirmation dialog exists, cancel is left to that dialog.
        if(UI_InfoDialog.instance != null)
        {
            return;
        }
        if(UI_ConfirmationDialog.instance != null)
        {
            return;
        }
        if(InputController.I().CancelBtn())
        {
            // cancelAction subscribers run before the panel starts closing.
            Cancel();
            BeginClose();
        }
    }

    public void Unlock()
    {
        if (townProject.CanBeActivated())
        {
            // The panel starts closing before the dialog opens. DoUnlock and Cancel are still
            // wired to this instance's events, so subscribers hear the dialog's answer.
            BeginClose();
            // If the project cannot be activated, only an info message is shown and no dialog
            // opens.
            UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Really?", 0);
            UI_ConfirmationDialog.instance.action += DoUnlock;
            UI_ConfirmationDialog.instance.cancelAction += Cancel;
        }
        else
        {
            UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You don't have all the required items for this!");
        }
    }

    void DoUnlock()
    {
        if (unlockAction == null)
        {
            return;
        }
        unlockAction();
    }

    void Cancel()
    {
        if(cancelAction == null)
        {
            return;
        }
        cancelAction();
    }
}
