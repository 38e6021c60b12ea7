/*
 * Fills an item description box with a header, a description, a coloured category tag and optional
 * stat rows for energy, grow time and slurry, then refits the layout. Which stats may appear is
 * set beforehand by the Mode methods through the allow flags. RenderDescription_Generic draws a
 * real item. CustomDescription draws free text with a tag and passes a null item so every stat row
 * is hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_SimpleItemDescriber : MonoBehaviour
{
    public ContainedText headerContainer;
    public ContainedText descContainer;
    public ContainedText tagContainer;

    public MyContentSizeFitter[] fitters;

    public TMP_Text stats_playerEnergy;
    public TMP_Text stats_growTime;
    public TMP_Text stats_slurryValue;
    public GameObject statsGrp;

    public bool allowEnergy;
    public bool allowGrowTime;
    public bool allowSlurry;

    public void RenderDescription_Generic(CollectableItem item)
    {
        OverallTag tag = item.overallTag;
        // The header is optional; the description container is not.
        if (headerContainer != null)
        {
            headerContainer.SetText(item.DisplayName());
        }
        descContainer.SetText(item.GetDescription());
        RenderTag(tag);
        RenderFoodStats_Inventory(item);
        // Refit runs last because the new texts change the sizes the fitters measure.
        MyContentSizeFitter.RefitThese(fitters);
    }

    public void RenderTag(OverallTag tag)
    {
        if (tagContainer != null)
        {
            tagContainer.gameObject.SetActive(true);
            // Tag strings and colours are looked up by the tag's integer value.
            tagContainer.SetText(ItemLibrary.Get().tagStrings[(int)tag]);
            tagContainer.container.GetComponent<Image>().color = ItemLibrary.Get().tagColors[(int)tag];
        }
    }

    public void Mode_None()
    {
        allowEnergy = false; allowGrowTime = false; allowSlurry = false;
    }

    public void Mode_Inventory()
    {
        // allowSlurry is left as it was, so it keeps whatever an earlier mode set.
        allowEnergy = true; allowGrowTime = true;
    }

    public void Mode_Slurry()
    {
        // Cleared first so slurry is the only stat this mode allows.
        Mode_None();
        allowSlurry = true;
    }

    void RenderFoodStats_Inventory(CollectableItem itm)
    {
        // The as casts give null for other item types, and the matching text then falls back to
        // empty.
        HarvestedItem harvestItem = itm as HarvestedItem;
        SeedItem seedItem = itm as SeedItem;

        bool hasEnergy = false;
        bool hasGrowTime = false;
        bool hasSlurry = false;

        if (itm != null)
        {
            if (allowEnergy && itm.IsTaggedAs(ItemTag.playerEat))
            {
                hasEnergy = true;
            }
            if (allowSlurry && itm.IsTaggedAs(ItemTag.reconstitootable))
            {
                hasSlurry = true;
            }
            if (allowGrowTime && itm.AsSeed() != null)
            {
                hasGrowTime = true;
            }
        }

        // The whole stats group hides when no row is shown.
        bool hasNoStats = !hasEnergy && !hasGrowTime && !hasSlurry;

        // Each row's parent is toggled, so a row's label and value hide together.
        stats_playerEnergy.transform.parent.gameObject.SetActive(hasEnergy);
        stats_growTime.transform.parent.gameObject.SetActive(hasGrowTime);
        stats_slurryValue.transform.parent.gameObject.SetActive(hasSlurry);
        statsGrp.SetActive(!hasNoStats);

        // With a null item the texts are left unchanged; their rows are already hidden.
        if (itm != null)
        {
            stats_growTime.text = seedItem == null ? "" : seedItem.GrowTimeString() + " days";
            // For example, a PlayerEnergyInc of 5 reads "+5 energy".
            stats_playerEnergy.text = harvestItem == null ? "" : "+[n] energy".Replace("[n]", harvestItem.PlayerEnergyInc.ToString());
            stats_slurryValue.text = "[n] slurry".Replace("[n]", itm.slurryValue.ToString());
        }
    }

    public void CustomDescription(string description, string header, OverallTag tag)
    {
        if (headerContainer != null)
        {
            headerContainer.SetText(header);
        }
        descContainer.SetText(CollectableItem.Highlight(description));
        RenderTag(tag);
        RenderFoodStats_Inventory(null);
        MyContentSizeFitter.RefitThese(fitters);
    }
}
