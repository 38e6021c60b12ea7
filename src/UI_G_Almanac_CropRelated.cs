/*
 * Builds the almanac's ooblet and recipe tabs. Each list component pulls its entries from a
 * library, orders them if needed and hands each row to a list-item component to draw. Selecting a
 * row renders the matching info panel, and deselecting hides it. The ooblet side works with three
 * variations per species, freezing or greying each preview by whether it was owned or seen, and
 * draws the live previews every frame in Update. The recipe side shows details only for unlocked
 * recipes and "?" otherwise.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ListBehaviourHandler;

public class UI_G_Almanac_OobletList : MonoBehaviour
{
    public ListBehaviourHandler list;
    List<OobletSpecies> allOobletTypes;

    public UI_G_Almanac_OobletInfo oobletInfo;

    public void Init()
    {
        // Activating here undoes the deactivation done when the almanac leaves this tab.
        gameObject.SetActive(true);

        allOobletTypes = OobletLibrary.Get().AppropriateOoblets();
        // Species are reordered before the list is filled, so the row indexes given to
        // RenderOoblet and ShowOobletInfo follow this order.
        allOobletTypes = SortOobletTypes(allOobletTypes);

        list.renderDelegate += RenderOoblet;
        list.deselectDelegate += HideOobletInfo;
        list.selectDelegate += ShowOobletInfo;
        list.FillList(allOobletTypes.Count);
        list.TryToSelectIndex_FallBacktoClosest(0);
    }

    public void RenderOoblet(int index, Transform root)
    {
        root.GetComponent<UI_G_Almanac_OobletListItem>().Refresh(allOobletTypes[index]);
    }
    void HideOobletInfo(int index, Transform root)
    {
        oobletInfo.Hide();
    }
    void ShowOobletInfo(int index, Transform root)
    {
        // The variation helpers are read as a fixed triple that fills the panel's c, u and g slots
        // in that order, so at least three entries are expected.
        OobletStats[] stasi = OobletLibrary.Get().GetOobletType(allOobletTypes[index]).GetVariationPreviewHelpers();
        oobletInfo.Render(stasi[0], stasi[1], stasi[2]);
    }
    private List<OobletSpecies> SortOobletTypes(List<OobletSpecies> src)
    {
        // Builds the order bucket by bucket: owned species, then seen ones, then by biome in the
        // order badgetown, mamoonia, nullwhere, portForward, elswair, and last anything left. For
        // [D with no biome, C in nullwhere, A owned], the result is [A, C, D].
        List<OobletSpecies> ret = new List<OobletSpecies>();
        ret = SortOobletIf(Stats.LoggedOoblet.OobletHasOwned, src, ret);
        ret = SortOobletIf(Stats.LoggedOoblet.OobletWasSeen, src, ret);
        ret = SortOobletIf(OobletIsBadgetown, src, ret);
        ret = SortOobletIf(OobletIsMamoonia, src, ret);
        ret = SortOobletIf(OobletIsNullwhere, src, ret);
        ret = SortOobletIf(OobletIsPortforward, src, ret);
        ret = SortOobletIf(OobletIsElswair, src, ret);
        // NoFilter takes every species not yet placed, so no entry of src is dropped.
        ret = SortOobletIf(NoFilter, src, ret);

        return ret;
    }
    private bool NoFilter(OobletSpecies arg) { return true; }
    private bool OobletIsElswair(OobletSpecies arg)
    {
        return OobletLibrary.Get().GetOobletType(arg).WhatBiomesAmIIn().Contains(Biome.elswair);
    }
    private bool OobletIsPortforward(OobletSpecies arg)
    {
        return OobletLibrary.Get().GetOobletType(arg).WhatBiomesAmIIn().Contains(Biome.portForward);
    }
    private bool OobletIsNullwhere(OobletSpecies arg)
    {
        return OobletLibrary.Get().GetOobletType(arg).WhatBiomesAmIIn().Contains(Biome.nullwhere);
    }
    private bool OobletIsMamoonia(OobletSpecies arg)
    {
        return OobletLibrary.Get().GetOobletType(arg).WhatBiomesAmIIn().Contains(Biome.mamoonia);
    }
    private bool OobletIsBadgetown(OobletSpecies arg)
    {
        return OobletLibrary.Get().GetOobletType(arg).WhatBiomesAmIIn().Contains(Biome.badgetown);
    }
    private List<OobletSpecies> SortOobletIf(System.Func<OobletSpecies, bool> filter, List<OobletSpecies> src, List<OobletSpecies> ret)
    {
        // Appends, in src order, each species that passes the filter and is not already in ret. An
        // earlier bucket therefore wins and no species appears twice; ret is changed in place and
        // also returned.
        for (int i = 0; i < src.Count; i++)
        {
            var cr = src[i];
            if (ret.Contains(cr)) { continue; }
            if (filter(cr) == false) { continue; }
            ret.Add(cr);
        }
        return ret;
    }
}
public class UI_G_Almanac_OobletListItem : MonoBehaviour
{
    public Transform oobHook;
    OobletStats ooblet;

    public SimpleScroller2 scroller;
    public UI_Panel panelIBelongTo;
    bool ready;

    Stats.LoggedOoblet loggedOob;
    public void Refresh(OobletSpecies oob)
    {
        var all = OobletLibrary.Get().GetOobletType(oob);
        // Only the first variation is shown in a list row.
        ooblet = all.GetVariationPreviewHelpers()[0];
        loggedOob = Stats.Statistics.I().GetLoggedOoblet(oob, false);
        bool hasOwned = Stats.LoggedOoblet.OobletHasOwned(ooblet.oobletType.species);
        bool wasSeen = Stats.LoggedOoblet.OobletWasSeen(ooblet.oobletType.species);

        // Owned species draw unfrozen, seen but unowned ones freeze with the greyed material, and
        // unseen ones freeze with no material.
        if (hasOwned)
        {
            ooblet.UIOoblet(0, false).TryFreeze(false, null);
        }
        else if (wasSeen)
        {
            ooblet.UIOoblet(0, false).TryFreeze(true, GraphicsLibrary.Get().greyedOutOobletMatB);
        }
        else
        {
            ooblet.UIOoblet(0, false).TryFreeze(true, null);
        }
    }

    public void Update()
    {
        // Drawing is skipped when no species is set yet, when the row is outside the scroller's
        // view with a 50-unit margin, or when the panel is missing or closing.
        if (ooblet == null) { return; }
        if(OnScreen() == false) { return; }
        if (panelIBelongTo == null || panelIBelongTo.closing) { return; }
        ooblet.UIOoblet(0, false).BeDrawn(oobHook);
    }

    bool OnScreen()
    {
        // A result of -1 from IsOutsideBounds is taken as on screen.
        return scroller.IsOutsideBounds(transform as RectTransform, 50f) == -1;
    }
}
public class UI_G_Almanac_OobletInfo : MonoBehaviour
{
    /// <summary>
    /// Clearing ooblet also stops Update from drawing the three previews.
    /// </summary>
    public void Hide() { gameObject.SetActive(false); ooblet = null; }
    OobletStats ooblet;
    OobletStats u_ooblet;
    OobletStats g_ooblet;
    public Transform oobletHook;
    public Transform u_oobletHook;
    public Transform g_oobletHook;
    public ContainedText oobletSpecies;
    Stats.LoggedOoblet lo;

    public ListBehaviourHandler generalInfoList;
    public ListBehaviourHandler likesList;
    public void Render(OobletStats o, OobletStats u_o, OobletStats g_o)
    {
        // Reads the logged entry for the first variation's species; Refresh then redraws
        // everything from the three stored variations.
        lo = Stats.Statistics.I().GetLoggedOoblet(o.oobletType.species, false);
        gameObject.SetActive(true);

        ooblet = o;
        u_ooblet = u_o;
        g_ooblet = g_o;

        Refresh();
    }
    public Transform c_root;
    public Transform u_root;
    public Transform g_root;

    private void SetupVisOfOoblet(OobletStats _a, bool seen, Transform root)
    {
        // Stored in the static cache so ItemIsSeedForOoblet, which only receives the item, can
        // compare against this variation. It must be set before the inventory filter below runs.
        cache = _a;
        var lo = Stats.Statistics.I().GetLoggedOoblet(_a.oobletType.species, false);
        // Ownership is checked per rarity here, so one variation can be owned while another is
        // not; a missing log counts as not owned.
        bool hasOwned = lo == null ? false : lo.RarityHasOwned(_a);

        var hasBeenResearched = WorldManager.ResearchOoblet.OobletHasBeenResearched(_a);

        if (hasOwned)
        {
            _a.UIOoblet(1, true).TryFreeze(false, null);
        }
        else if (seen)
        {
            // seen is the species-wide flag from Refresh, so unowned variations grey out together
            // once the species was seen.
            _a.UIOoblet(1, false).TryFreeze(true, GraphicsLibrary.Get().greyedOutOobletMatB);
        }
        else
        {
            _a.UIOoblet(1, false).TryFreeze(true, null);
        }

        // far is set once at least one tile has been planted with this species at this rarity, and
        // plan once the player's inventory holds at least one matching ooblet bulb seed.
        bool far = Stats.Statistics.I().CountTilesPlantedWithOoblet(_a.oobletType.species, _a.rarity) >= 1;
        bool plan = InventoryManager.I().playerInventory.GetFilteredItemList(ItemIsSeedForOoblet).Count >= 1;
        // The label uses a half-transparent color until the variation is owned, then a fully
        // opaque one.
        root.Find("txt").GetComponent<TMP_Text>().color = hasOwned == false ? HelperMonkey.HexToColor_Alpha(0x7867B1, 0.5f) : HelperMonkey.HexToColor_Alpha(0x3BBE70, 1f) ;
        root.Find("checkbox/check").gameObject.SetActive(hasOwned);
        // The rugnolia icon appears only for owned variations that are not yet researched.
        root.Find("infoIcons/rugnolia").gameObject.SetActive(hasBeenResearched == false && hasOwned);
        root.Find("infoIcons/planted").gameObject.SetActive(far);
        root.Find("infoIcons/seedFound").gameObject.SetActive(plan);
    }

    static OobletStats cache;
    private static bool ItemIsSeedForOoblet(CollectableItem itm)
    {
        // With no cache set nothing matches; a match needs an ooblet-bulb seed of the same species
        // and rarity.
        if (cache == null) { return false; }
        SeedItem seed = itm as SeedItem;
        if (seed == null) { return false; }
        if (seed.associatedCrop == WorldItemManager.CropTag.oobletBulb &&
            seed.associatedOoblet == cache.oobletType.species &&
            seed.oobletRarity == cache.rarity)
        {
            return true;
        }
        return false;
    }

    public void Refresh()
    {
        // These flags are species-wide; ownership of each variation is worked out inside
        // SetupVisOfOoblet.
        bool wasSeen = Stats.LoggedOoblet.OobletWasSeen(ooblet.oobletType.species);
        bool hasOwned = Stats.LoggedOoblet.OobletHasOwned(ooblet.oobletType.species);
        SetupVisOfOoblet(ooblet, wasSeen, c_root);
        SetupVisOfOoblet(u_ooblet, wasSeen, u_root);
        SetupVisOfOoblet(g_ooblet, wasSeen, g_root);
        // The name stays "?" until the species has been seen or owned.
        oobletSpecies.SetText(wasSeen || hasOwned ? ooblet.oobletType.visualName : "?");

        // The biome rows are rebuilt on every refresh, one per biome the species lives in.
        SetupGeneralInfo(generalInfoList, RenderGeneralInfo, ooblet);

        // Favourite foods are filled only for seen species; for unseen ones the list's parent is
        // hidden below and the list is not refilled.
        if (wasSeen)
        {
            likes = ooblet.oobletType.FavouriteFoods().AsFlatItemList();
            likesList.Reset();
            likesList.renderDelegate += RenderFavItem;
            likesList.FillList(likes.Count);
        }

        likesList.transform.parent.gameObject.SetActive(wasSeen);
    }

    private List<CollectableItem> likes;
    public void RenderFavItem(int index, Transform root)
    {
        UI_OobletChallengePopup2.RenderFavItem_S(index, root, likes);
    }

    public static void SetupGeneralInfo(ListBehaviourHandler lbh, ListBehaviourHandler.ItemDelegate delgert, OobletStats ooblet)
    {
        // Shared helper: it resets the list, hooks the given render delegate and makes one row per
        // biome of the species.
        lbh.Reset();
        lbh.renderDelegate += delgert;
        lbh.FillList(ooblet.oobletType.WhatBiomesAmIIn().Count);
    }

    public void RenderGeneralInfo(int index, Transform root)
    {
        RenderGeneralInfo(ooblet.oobletType, index, root);
    }
    public static void RenderGeneralInfo(OobletSpeciesData oobletType, int index, Transform root)
    {
        var biomeList = oobletType.WhatBiomesAmIIn();
        root.Find("50").gameObject.SetActive(true);
        var txt = root.GetComponentInChildren<ContainedText>(false);
        
        // The row index points into the species' biome list, while biomeColors is indexed by the
        // biome's enum value, with B used for the text and A for the label background.
        var colorForBioms = OobletLibrary.Get().biomeColors[(int)biomeList[index]];
        // portForward gets a spaced label; every other biome shows its enum name as is.
        string txt_2 = biomeList[index] == Biome.portForward ? "port forward" : biomeList[index].ToString();
        txt.SetText(txt_2);
        txt.textComponent.color = colorForBioms.B;
        txt.container.GetComponent<Image>().color = colorForBioms.A;
    }
    private void Update()
    {
        // Only ooblet is null-checked, so u_ooblet and g_ooblet are expected to be set whenever
        // ooblet is.
        if (ooblet == null) { return; }
        ooblet.UIOoblet(1, false).BeDrawn(oobletHook);
        u_ooblet.UIOoblet(1, false).BeDrawn(u_oobletHook);
        g_ooblet.UIOoblet(1, false).BeDrawn(g_oobletHook);
    }
}
public class UI_G_Almanac_RecipeInfo : MonoBehaviour
{
    public void Hide() { gameObject.SetActive(false); item = null; recipe = null; }
    CraftingRecipe recipe;
    CollectableItem item;
    public ContainedText oobletSpecies;
    public RenderUIMesh harvestMesh;
    public Material greyedOut;
    public ContainedText description;
    public ContainedText harvestCount;

    public TMP_Text foundIn;
    public TMP_Text growTime;

    public ListBehaviourHandler ingredients;
    public bool appendDetails = true;
    public void Render(CraftingRecipe cr)
    {
        recipe = cr;
        // The item shown is the recipe's output.
        item = cr.outItem.itm;
        gameObject.SetActive(true);
        Refresh();
    }
    private void Refresh()
    {
        int craftCount = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.craftItem_specific, -1, item);

        // Locked recipes show "?", the output mesh in the greyedOut material and no description;
        // the return below skips ingredients, count and station.
        bool seen = recipe.IsUnlocked();

        description.transform.parent.gameObject.SetActive(seen);
        oobletSpecies.SetText(seen ? item.DisplayName(false) : "?");
        harvestMesh.Render(item.GetUIMesh(true), seen ? GraphicsLibrary.Get().biggerSwatch : greyedOut, null);

        if (seen == false) { return; }

        RenderIngredients();
        // Resized after the ingredients are filled so the container fits the new rows.
        ingredients.transform.parent.GetComponent<MyContentSizeFitter>().Resize();

        description.SetText(item.GetDescription(appendDetails));
        // The crafted count comes from the action statistics for this output item.
        string harvests = "crafted: <color=#F5FF87>[n]"
            .Replace("[n]", craftCount.ToString())
            ;
        harvestCount.SetText(harvests);

        string foundln = "";
        // Each later station check overwrites an earlier match, so a recipe in several lists shows
        // the last one, crunchster before hotplate; a recipe in none leaves the text empty.
        if (HelperMonkey.ArrayContains(ItemLibrary.Get().hotplateRecipes, recipe)) { foundln = "hotplate"; }
        if (HelperMonkey.ArrayContains(ItemLibrary.Get().swooshlerRecipes, recipe)) { foundln = "swooshler"; }
        if (HelperMonkey.ArrayContains(ItemLibrary.Get().fabricuterRecipes, recipe)) { foundln = "fabricuter"; }
        if (HelperMonkey.ArrayContains(ItemLibrary.Get().crunchsterRecipes, recipe)) { foundln = "crunchster"; }
        foundIn.text = foundln;
    }

    public void RenderIngredients()
    {
        ingredients.renderDelegate += RenderIngredient;
        // One ingredient row per input item of the recipe.
        ingredients.FillList(recipe.inItems.Length);
    }

    void RenderIngredient(int index, Transform root)
    {
        UI_NewItemDescriber.RenderIngredient(recipe, index, root);
    }
}
public class UI_G_Almanac_RecipeList : MonoBehaviour
{
    public ListBehaviourHandler list;
    List<CraftingRecipe> allRecipes;

    public UI_G_Almanac_RecipeInfo recipeInfo;

    public void Init()
    {
        gameObject.SetActive(true);

        allRecipes = ItemLibrary.Get().AllUsedRecipes();

        list.renderDelegate += RenderRecipe;
        list.deselectDelegate += HideRecipeInfo;
        list.selectDelegate += ShowRecipeInfo;
        // Recipes keep library order, and unlike the ooblet list no row is selected here.
        list.FillList(allRecipes.Count);
    }

    public void RenderRecipe(int index, Transform root)
    {
        root.GetComponent<UI_G_Almanac_RecipeListItem>().Refresh(allRecipes[index]);
    }
    void HideRecipeInfo(int index, Transform root)
    {
        recipeInfo.Hide();
    }
    void ShowRecipeInfo(int index, Transform root)
    {
        recipeInfo.Render(allRecipes[index]);
    }
}
public class UI_G_Almanac_RecipeListItem : MonoBehaviour
{
    public Image recipeImage;
    public Image recipeImage_notSeen;
    public UI_Panel panelIBelongTo;
    bool ready;

    public void Refresh(CraftingRecipe cr)
    {
        bool isUnlocked = cr.IsUnlocked();
        int craftCount = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.craftItem_specific, -1, cr.outItem.itm);

        // Both images get the output sprite, and only which one is active changes; the not-seen
        // image shows for locked recipes.
        recipeImage.sprite = cr.outItem.itm.sprite;
        recipeImage_notSeen.sprite = cr.outItem.itm.sprite;
        recipeImage.gameObject.SetActive(isUnlocked);
        recipeImage_notSeen.gameObject.SetActive(isUnlocked == false);
    }

}
