/*
 * Confirmation panel for raising an oobcoop one level: it shows two coop previews side by side and
 * lists the next recipe's ingredients against what the player holds. Init takes the zero-based
 * current index, and Confirm checks and consumes the recipe from the player inventory, then fires
 * action and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_OobCoopUpgrade : UI_Panel, IRecordInstance
{
    public static UI_OobCoopUpgrade instance;
    public ListBehaviourHandler cost;
    public Transform oobcoop1;
    public Transform oobcoop2;
    public ContainedText header;
    CraftingRecipe recipe;
    public event DoThis action;
    public delegate void DoThis();

    public void RecordInstance()
    {
        instance = this;
    }

    void Start()
    {
    }

    void Update()
    {
        if (closing) return;
        if (InputController.I().CancelBtn()) BeginClose();
    }

    public void Init(int coopIndex)
    {
        // The recipe and the second preview both use coopIndex + 1, the next zero-based level.
        int targetLevel = coopIndex + 1;
        header.SetText("upgrade oobcoop to <color=#50fff5>level [n]</color>?".Replace("[n]", targetLevel.ToString()));
        recipe = ItemLibrary.Get().oobCoops_recipes[coopIndex + 1];
        // Subscribed before the list is filled, so each ingredient row is rendered by RenderCost.
        cost.renderDelegate += RenderCost;
        cost.FillList(recipe.inItems.Length);
        RenderCoop(oobcoop1, coopIndex);
        RenderCoop(oobcoop2, coopIndex + 1);
    }

    void OnGUI()
    {
    }

    public void Confirm()
    {
        // Nothing is consumed unless every ingredient is met, and the panel stays open on failure.
        if (!recipe.IsMet(InventoryManager.PlayerInv())) { UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have the necessary ingredients!");  return; }
        recipe.ConsumeFromContainer(InventoryManager.PlayerInv());
        // Subscribers run after the ingredients are consumed and before the panel closes.
        if (action != null) action();
        BeginClose();
    }

    public void Cancel()
    {
        BeginClose();
    }



    void RenderCoop(Transform coop, int level)
    {
        CollectableItem itm = ItemLibrary.Get().oobcoops[level];
        coop.Find("sprite").GetComponent<Image>().sprite = itm.sprite;
        coop.Find("desc").GetComponent<TMP_Text>().text = TextLibrary.Get().oobcoopDescriptions[level];
        coop.Find("circle/lvl").GetComponent<TMP_Text>().text = (level + 1).ToString();
    }


    public void RenderCost(int index, Transform root)
    {
        Render2(index, root);
    }

    void Render2(int index, Transform root)
    {
        CraftingRecipe.ProcessorRecipeItem grp = recipe.inItems[index];
        int playerPossesion = InventoryManager.PlayerInv().NumberOfThisItem(grp.itm);
        // When the player holds none, the badge shows only the required amount at a narrower
        // width, e.g. '3' at 40 instead of '1/3' at 100.
        bool empty = playerPossesion <= 0;
        root.GetComponentInChildren<UI_LinearMeter>().SetValues(playerPossesion, grp.amt);
        Image img = root.Find("icon").GetComponent<Image>();
        img.sprite = grp.itm.Sprite;
        GraphicsLibrary.GreyOut(img.gameObject, empty, true);
        img.enabled = true;
        GameObject bg = root.Find("amt_bg").gameObject;
        bg.GetComponentInChildren<TMP_Text>().text = empty ? grp.amt.ToString() : (playerPossesion.ToString() + "/" + grp.amt.ToString());
        (bg.transform as RectTransform).sizeDelta = new Vector2(empty ? 40 : 100, 40);
    }
}
