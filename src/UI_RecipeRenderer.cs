/*
 * Shows one crafting recipe card: the output item's name and description, a tooltip with how many
 * the player can make, and one row per ingredient comparing held and required amounts. Render
 * stores the recipe that Update and both coroutines later read. Each frame Update compares that
 * recipe with the oven panel's selected recipe and calls ShouldBeShown or ShouldBeHidden. Those
 * flip the shown flag and start the fade-in or fade-out coroutine only when the state actually
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Prime31.ZestKit.ZestKit;
using Prime31.ZestKit;
using static UnityEngine.Mathf;

public class UI_RecipeRenderer : MonoBehaviour
{
    public CanvasGroup cg;
    public RenderUIMesh uiMesh;
    public TMP_Text[] title;
    public TMP_Text desc;
    public TMP_Text tooltip;
    public ListBehaviourHandler ingredientsLbh;

    CraftingRecipe recipe;
    /// <summary>
    /// Guards the show and hide coroutines so they start once per change of selection rather than
    /// every frame.
    /// </summary>
    bool shown = false;



    public void Render(CraftingRecipe r)
    {



        recipe = r;

        foreach (TMP_Text t in title)
        {
            t.text = recipe.outItem.VisualName();
        }

        desc.text = recipe.outItem.Desc();


        int howManyCanIMake = r.HowManyCanIMake(InventoryManager.PlayerInv());
        // For example, if HowManyCanIMake returns 3, the tooltip reads "you can make 3 of these"
        // with the number coloured; a result of 0 gives the ingredients warning instead.
        tooltip.text = howManyCanIMake == 0 ? "you need more ingredients!" : ("you can make <color=#38c19f>[n]</color> of these").Replace("[n]", howManyCanIMake.ToString());


        // The list handler calls RenderIngredient once per index from 0 to inItems.Length - 1 when
        // FillList runs.
        ingredientsLbh.renderDelegate += RenderIngredient;
        ingredientsLbh.FillList(recipe.inItems.Length);
    }

    /// <summary>
    /// Expects the row prefab under root to have children named "text", "sprite" and "amt".
    /// </summary>
    public void RenderIngredient(int index, Transform root)
    {
        CraftingRecipe.ProcessorRecipeItem pri = recipe.inItems[index];
        CollectableItem itm = pri.itm;

        TMP_Text nameText = root.Find("text").GetComponent<TMP_Text>();
        string nameVisual = pri.VisualName();
        nameText.text = nameVisual;
        root.Find("sprite").GetComponent<Image>().sprite = pri.Sprite();


        InventoryCell icell = InventoryManager.PlayerInv().GetCellContainingItem(itm);
        // When the player holds none of the item, no cell is found and the held amount counts as
        // 0.
        int playerAmt = icell != null ? icell.amt : 0;
        int fraction = pri.amt;
        // Passes the held amount and the required amount to FractionStr, so each row shows what
        // the player has against what the recipe needs.
        root.Find("amt").GetComponent<TMP_Text>().text = NumberLibrary.FractionStr(playerAmt, fraction, true);
    }



    IEnumerator BeShown()
    {
        // The wait uses real time, so it still runs while the game is paused. shown is checked
        // again afterwards because the selection may have moved away during the delay.
        yield return new WaitForSecondsRealtime(0.3f);
        if (shown)
        {
            uiMesh.Render(recipe.outItem.itm.mesh, GraphicsLibrary.Get().biggerSwatch);
            cg.ZKalphaTo(1, 0.3f).setIsTimeScaleIndependent().start();
            // Starting at 0.95 scale and tweening to 1 over 0.15s gives the card a slight pop as
            // it fades in.
            cg.transform.localScale = Vector3.one * 0.95f;
            cg.transform.ZKlocalScaleTo(Vector3.one, 0.15f).setIsTimeScaleIndependent().start();
        }
    }

    IEnumerator BeHidden()
    {
        uiMesh.End(0.2f);
        cg.ZKalphaTo(0, 0.3f).setIsTimeScaleIndependent().start();
        yield return null;
    }

    void ShouldBeShown()
    {
        if (shown)
            return;

        shown = true;
        StartCoroutine(BeShown());
    }

    void ShouldBeHidden()
    {
        if (!shown)
            return;

        shown = false;
        StartCoroutine(BeHidden());
    }

    private void Update()
    {
        if (SelectedRecipe() == recipe)
        {
            ShouldBeShown();
        }
        else
        {
            ShouldBeHidden();
        }
    }

    /// <summary>
    /// Returns null while no oven panel exists.
    /// </summary>
    CraftingRecipe SelectedRecipe()
    {
        if (UI_Oven.instance == null)
            return null;

        return UI_Oven.instance.selectedRecipe;
    }
}
