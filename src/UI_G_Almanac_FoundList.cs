/*
 * Builds the almanac list of collectable items from the randomization helper's resource and bait
 * lists, adds four items looked up by ID, removes two by ID, drops duplicates and then fills the
 * list. Rows are drawn by UI_G_Almanac_FoundListItem, and the select and deselect handlers show or
 * hide the shared info panel for the chosen index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stats;
using static WorldItemManager;

public class UI_G_Almanac_FoundList : MonoBehaviour
{
    public ListBehaviourHandler list;
    List<CollectableItem> allFound;

    public UI_G_Almanac_FoundInfo foundInfo;

    public void Init()
    {
        gameObject.SetActive(true);
        allFound = new List<CollectableItem>();

        AddItems(allFound, RandomizationHelperLibrary.Get().resources_badgetownStandard);
        AddItems(allFound, RandomizationHelperLibrary.Get().resources_beachStuff);
        AddItems(allFound, RandomizationHelperLibrary.Get().resources_mamoonia);
        AddItems(allFound, RandomizationHelperLibrary.Get().resources_rainplop);
        AddItems(allFound, RandomizationHelperLibrary.Get().resources_snowplop);
        AddItems(allFound, RandomizationHelperLibrary.Get().resources_nullwhere);

        AddItems(allFound, RandomizationHelperLibrary.Get().lowQualityBait);
        AddItems(allFound, RandomizationHelperLibrary.Get().highQualityBait);

        // These items are fetched by UUID rather than from a randomization list; they are appended
        // before the removals and the duplicate pass.
        allFound.Add(FullItemLibrary.Get().GetItemByUUID("b43e0fcb64ae6d84caca39c9d102b6da"));
        allFound.Add(FullItemLibrary.Get().GetItemByUUID("ee6d73e617b5b2f4789e753fe8074ae2"));
        allFound.Add(FullItemLibrary.Get().GetItemByUUID("1851de59b2076a54588f53c6706d72f9"));
        allFound.Add(FullItemLibrary.Get().GetItemByUUID("30ca0995b20249349b4d83b7a82337f6"));

        allFound.Remove(FullItemLibrary.Get().GetItemByUUID("36f90e36f083ec445a5e02b663d45633"));
        allFound.Remove(FullItemLibrary.Get().GetItemByUUID("90ec136e23173664d834918de338bdc8"));


        // Done before FillList, so the count passed to the list and the indices used by the
        // handlers match the final list.
        allFound = HelperMonkey.ClearDuplicates(allFound);

        list.renderDelegate += RenderRecipe;
        list.deselectDelegate += HideRecipeInfo;
        list.selectDelegate += ShowRecipeInfo;
        list.FillList(allFound.Count);
    }

    /// <summary>
    /// Skips entries whose name contains NullItem, proxy items and anything that is not a
    /// CollectableItem; the remaining items are appended in list order.
    /// </summary>
    void AddItems(List<CollectableItem> allFound, ItemLibrary.RandomizationHelper items)
    {
        for (int i = 0; i < items.items.Length; i++)
        {
            if (items.items[i].name.Contains("NullItem")) // legacy null placeholder
            { continue; }

            CollectableItem thisGuy = (items.items[i] as CollectableItem);

            if (thisGuy as ProxyItem != null)
            { continue; };

            if (thisGuy == null)
            { continue; }

            allFound.Add(thisGuy);
        }
    }

    public void RenderRecipe(int index, Transform root)
    {
        root.GetComponent<UI_G_Almanac_FoundListItem>().Refresh(allFound[index]);
    }

    void HideRecipeInfo(int index, Transform root)
    {
        foundInfo.Hide();
    }

    void ShowRecipeInfo(int index, Transform root)
    {
        foundInfo.Render(allFound[index]);
    }
}
