/*
 * Detail panel for one forageable or bait item in the almanac. Render stores the item, activates
 * the panel and calls Refresh, which uses the item's collection count to decide what to reveal.
 * Unseen items show ? as their name and are drawn greyed out, or with a replacement texture when
 * flagged. FoundWhere builds the location text by checking which randomization lists contain the
 * item, removing duplicate names and joining the rest with commas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stats;
using static WorldItemManager;

public class UI_G_Almanac_FoundInfo : MonoBehaviour
{
    public ContainedText oobletSpecies;
    CollectableItem item;

    public RenderUIMesh harvestMesh;
    public Material greyedOut;
    public ContainedText description;
    public ContainedText harvestCount;
    public TMP_Text foundIn, growTime;






    public void Hide()
    {
        gameObject.SetActive(false);
        item = null;
    }

    void Refresh()
    {
        int timesHarvested = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.forageableCollected_specific, -1, this.item);
        bool seenIt = timesHarvested >= 1;

        description.transform.parent.gameObject.SetActive(seenIt);

        oobletSpecies.SetText(seenIt ? item.DisplayName(false) : "?");

        // Seen items, and unseen items without a replacement texture, draw the mesh with the
        // swatch or greyed-out material; only unseen items flagged useReplacementTexture draw it
        // with the replacement texture.
        if (!item.useReplacementTexture | seenIt)
            harvestMesh.Render(item.GetUIMesh(true),
                seenIt ? GraphicsLibrary.Get().biggerSwatch : greyedOut, null);
        else
            harvestMesh.Render(item.GetUIMesh(true), null, item.replacementTexture);

        string where = FoundWhere(item);

        // For unseen items, the description, count and location keep whatever they showed before.
        if (!seenIt)
        { return; }

        description.SetText(item.GetDescription(true));
        harvestCount.SetText("found: <color=#F5FF87>[n]".Replace("[n]", timesHarvested.ToString()));
        foundIn.text = where;
    }

    public string FoundWhere(CollectableItem item)
    {
        List<string> places = new List<string>();

        if (RandomizationHelperLibrary.Get().resources_badgetownStandard.Contains(item))
        {
            places.Add("Badgetown");
        }
        if (RandomizationHelperLibrary.Get().resources_beachStuff.Contains(item))
        {
            places.Add("Badgetown"); // BEACH
        }
        if (RandomizationHelperLibrary.Get().resources_rainplop.Contains(item))
        {
            places.Add("Badgetown");

        }
        if (RandomizationHelperLibrary.Get().resources_snowplop.Contains(item))
        {
            places.Add("Badgetown");

        }
        if (RandomizationHelperLibrary.Get().resources_mamoonia.Contains(item))
        {
            places.Add("Mamoonia");

        }

        if (RandomizationHelperLibrary.Get().lowQualityBait.Contains(item))
        {
            places.Add("Badgetown ocean");
        }
        if (RandomizationHelperLibrary.Get().highQualityBait.Contains(item))
        {
            places.Add("Badgetown ocean");
        }
        if (RandomizationHelperLibrary.Get().superBait.Contains(item))
        {
            places.Add("Badgetown ocean");
        }

        // Several lists map to the same place name, so duplicates are removed before joining; an
        // item found in none of the lists gets an empty string.
        places = HelperMonkey.ClearDuplicates(places);

        // For example, places Badgetown and Mamoonia produce Badgetown, Mamoonia, with no comma
        // after the last entry.
        string ret = "";
        for (int i = 0; i < places.Count; i++)
        {
            ret += places[i];
            if (i != places.Count - 1)
            {
                ret += ", ";
            }
        }
        return ret;
    }


    public void Render(CollectableItem collectableItem)
    {
        this.item = collectableItem;

        gameObject.SetActive(true);
        Refresh();
    }


}
