/*
 * A panel that shows an item's name, description and tag badge, and optionally the ingredient list
 * of a crafting recipe. Fit refits the content size fitters after the text changes, and Position
 * snaps the panel to a transform. The static RenderIngredient is shared and can count items from
 * the oven's combined inventories.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_NewItemDescriber : MonoBehaviour
{
    public ContainedText itemName_container;
    public ContainedText itemDescription_container;
    public ContainedText itemTag_container;

    public ListBehaviourHandler ingredients;

    CraftingRecipe recipe;

    public MyContentSizeFitter[] fitters;
    public Transform ingredientsSection;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void RenderGeneric(CollectableItem item)
    {
        // A null item hides this whole object.
        if (item == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);



        var overallTag = item.overallTag;

        itemName_container.SetText(item.DisplayName(false));
        itemDescription_container.SetText(item.GetDescription(true));


        if (itemTag_container != null)
        {
            // tagStrings and tagColors are indexed by the enum value, so both need an entry for
            // every tag in use.
            itemTag_container.SetText(ItemLibrary.Get().tagStrings[(int)overallTag]);
            itemTag_container.container.GetComponent<Image>().color =
                ItemLibrary.Get().tagColors[(int)overallTag];
        }
    }

    public void Fit()
    {
        MyContentSizeFitter.RefitThese(fitters);
    }

    public void HideIngredients()
    {
        ingredients.gameObject.SetActive(false);
    }

    public void RenderIngredients(CraftingRecipe selectedRecipe)
    {
        ingredients.gameObject.SetActive(true);
        recipe = selectedRecipe;
        // recipe is stored before FillList because the delegate reads it.
        ingredients.renderDelegate += new ListBehaviourHandler.ItemDelegate(RenderIngredient);
        ingredients.FillList(recipe.inItems.Length);
    }

    public void Position(Transform root)
    {
        transform.position = root.position;
    }

    void RenderIngredient(int index, Transform root)
    {
        // Passes true so that the oven's containers can count toward the owned amount.
        RenderIngredient(recipe, index, root, true);
    }

    public static void RenderIngredient(CraftingRecipe rec, int index, Transform root, bool allowIncludeContainers = false)
    {
        // Combined oven inventories are used only when allowed, an oven instance exists and
        // includeContainers is set; otherwise the player's inventory is used.
        var inv =
            allowIncludeContainers
            && UI_Oven.instance != null && UI_Oven.includeContainers

        ? UI_Oven.instance.InventoriesCombined()
        : InventoryManager.PlayerInv();


        CollectableItem item = rec.inItems[index].itm;
        int num = inv.NumberOfThisItem(item);
        int recipeNum = rec.inItems[index].amt;

        root.Find("name").GetComponent<TMP_Text>().text = item.DisplayName(false);
        root.Find("sprite").GetComponent<Image>().sprite = item.Sprite;
        // Shows the owned count against the needed amount through FractionStr.
        root.Find("amt").GetComponent<TMP_Text>().text = NumberLibrary.FractionStr(num, recipeNum);
    }
}
