/*
 * A tooltip box that describes an inventory item: name, tag badge, description and, for food, ego
 * and energy stats, plus an optional recipe ingredient list. Rendering fills the text, moves the
 * lower section under the description, then sets the box height to the lowest active rect in
 * fitBoxToTheseRects plus padding. When given a Transform, Update keeps the box on it each frame.
 */
using UnityEngine;

using System;
using UnityEngine.UI;
using TMPro;

public class UI_ItemDescriber : MonoBehaviour
{

    

    public GameObject box;
    public TMP_Text header;
    public TMP_Text desc;
    public int boxWidth = 234;

    public TMP_Text stats_oobletEgo;
    public TMP_Text stats_playerEnergy;

    public ListBehaviourHandler ingredients;

    CraftingRecipe recipe;

    public ContainedText headerContainer;
    public ContainedText tagContainer;
    public ContainedText descContainer;

    public RectTransform lowerSection;
    public RectTransform[] fitBoxToTheseRects;

    public void RenderDescription_FromInventory(CollectableItem item, Vector3 pos)
    {
        // Clears any earlier hook so the box stays at this fixed position.
        hookTo = null;

        box.gameObject.SetActive(true);
        box.transform.position = pos;
        // Moves the box 50 units down from the given position.
        box.transform.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 50);

        RenderDescription_Generic(item);
    }

    Transform hookTo;
    public void RenderDescription_FromInventory(CollectableItem item, Transform hook)
    {
        RenderDescription_FromInventory(item, hook.position);

        // Set after the call because the overload it calls clears hookTo.
        hookTo = hook;
    }
    
    public void HideDescription()
    {
        box.gameObject.SetActive(false);
    }

    public void Update()
    {
        if (hookTo != null) {
            box.transform.position = hookTo.position;
        }
    }

    public RectTransform helper;
    public float boxHeightPadding;
    
    public void RenderDescription_Generic(CollectableItem item)
    {
        if (item == null)
        {
            // A null item hides this whole describer, not only the box.
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);
        
         

        var overallTag = item.overallTag;

        headerContainer.SetText(item.DisplayName(false));
        descContainer.SetText(item.GetDescription(true));


        if (tagContainer != null)
        {
            // tagStrings and tagColors are indexed by the enum value, so both need an entry for
            // every tag in use.
            tagContainer.SetText(ItemLibrary.Get().tagStrings[(int)overallTag]);
            tagContainer.container.GetComponent<Image>().color =
                ItemLibrary.Get().tagColors[(int)overallTag];
        }


        if (lowerSection != null)
        {
            // Puts the lower section's top at the description container's bottom edge, its y minus
            // its height.
            lowerSection.anchoredPosition = new Vector2(lowerSection.anchoredPosition.x,
            descContainer.container.anchoredPosition.y - descContainer.container.sizeDelta.y);

            RenderFoodStats_Inventory(item);
            // Forces the grid to lay out now so that its size is current when measured below.
            LayoutRebuilder.ForceRebuildLayoutImmediate(lowerSection.GetComponentInChildren<GridLayoutGroup>().transform as RectTransform);

        }

        
        
        var basePosition = GetLowestBase(fitBoxToTheseRects);

        // For example, a lowest base of 180 with padding 20 gives a 234 × 200 box at the default
        // width.
        box.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(boxWidth, basePosition + boxHeightPadding);

        


    }

    /// <summary>
    /// Moves helper to r's world position to read r's offset in helper's anchored space. The
    /// negated y plus r's height gives how far down r's bottom edge lies.
    /// </summary>
    private float GetBasePositionOf(RectTransform r)
    {
        helper.position = r.position;
        return -helper.anchoredPosition.y + r.sizeDelta.y;
    }

    private float GetLowestBase(RectTransform[] r)
    {
        // Starting at -1 lets any active rect win. If none is active, -1 is returned and the box
        // height becomes boxHeightPadding minus 1.
        float basePositionOf =  -1;

        for (int i = 0; i < r.Length; i++)
        {
            if (r[i].gameObject.activeInHierarchy)
            {
                float v = GetBasePositionOf(r[i]);
                if (v > basePositionOf)
                {
                    basePositionOf = v;
                }
            }
        }
        return basePositionOf;
    }

    private void RenderFoodStats_Inventory(CollectableItem itm)
    {
        // The lower section shows only for items tagged as food for the player or for ooblets.
        if (itm.IsTaggedAs(ItemTag.playerEat) || 
            itm.IsTaggedAs(ItemTag.oobletEat))
        {
            lowerSection.gameObject.SetActive(true);
        }
        else
        {
            lowerSection.gameObject.SetActive(false);
            return;
        }

        RenderFoodStats(itm);
    }

    private void RenderFoodStats(CollectableItem itm)
    {
        HarvestedItem hi = itm as HarvestedItem;

        // The stat rows need a HarvestedItem; any other edible item shows the section with both
        // rows hidden.
        bool playerEat = itm is HarvestedItem && itm.IsTaggedAs(ItemTag.playerEat);
        bool oobletEat = itm is HarvestedItem && itm.IsTaggedAs(ItemTag.oobletEat);
        
        stats_oobletEgo.transform.parent.gameObject.SetActive(oobletEat);
        stats_playerEnergy.transform.parent.gameObject.SetActive(playerEat);

        if (hi == null) {
            return;
        }

        // For example, an oobletEgoInc of 3 gives "+3 ego".
        stats_oobletEgo.text = "+[n] ego".Replace("[n]", hi.oobletEgoInc.ToString());
        stats_playerEnergy.text = "+[n] energy".Replace("[n]", hi.PlayerEnergyInc.ToString());
    }
    
    public void RenderRecipe(CraftingRecipe r)
    {
        recipe = r;

        // RenderIngredient reads recipe, so recipe is set before FillList calls the delegate.
        ingredients.renderDelegate += new ListBehaviourHandler.ItemDelegate(RenderIngredient);
        ingredients.FillList(recipe.inItems.Length);
    }

    void RenderIngredient(int index, Transform root)
    {
        CollectableItem item = recipe.inItems[index].itm;
        // Counts only the player's own inventory.
        int num = InventoryManager.I().playerInventory.NumberOfThisItem(item);
        int recipeNum = recipe.inItems[index].amt;

        root.Find("name").GetComponent<TMP_Text>().text = item.DisplayName(false);
        root.Find("sprite").GetComponent<Image>().sprite = item.Sprite;
        root.Find("amt").GetComponent<TMP_Text>().text = NumberLibrary.FractionStr(num, recipeNum);
    }
}
