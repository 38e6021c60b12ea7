/*
 * Detail panel for one crop chosen in the almanac list. Render stores the crop tag and its
 * harvested item, activates the panel and calls Refresh, which reads the harvest statistic for
 * that item. Until the crop has been harvested at least once, the name shows ?, both meshes use
 * the greyed-out material, and the description, count, location and grow time are not updated.
 * Hide deactivates the panel and clears the stored crop.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stats;
using static WorldItemManager;

public class UI_G_Almanac_CropInfo : MonoBehaviour
{
    public ContainedText oobletSpecies;
    HarvestedItem cropItem;
    CropTag cropTag;

    public RenderUIMesh harvestMesh;
    public RenderUIMesh cropMesh;
    public Material greyedOut;
    public ContainedText description;
    public ContainedText harvestCount;
    public TMP_Text foundIn, growTime;
    public bool appendDetails = true;






    public void Hide()
    {
        gameObject.SetActive(false);
        cropTag = CropTag.notApplicable;
        cropItem = null;
    }

    public void Render(CropTag tag)
    {
        cropItem = FullItemLibrary.Get().GetCropItem(tag);
        cropTag = tag;

        gameObject.SetActive(true);
        Refresh();
    }

    void Refresh()
    {
        SeedItem seed = FullItemLibrary.Get().GetSeedItem(cropTag);
        int timesHarvested = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.harvestCrop_specific, -1, cropItem);
        bool seenIt = timesHarvested >= 1;

        description.transform.parent.gameObject.SetActive(seenIt);

        oobletSpecies.SetText(seenIt ? cropItem.DisplayName(false) : "?");

        harvestMesh.Render(cropItem.GetUIMesh(true),
            seenIt ? GraphicsLibrary.Get().biggerSwatch : greyedOut, null);



        // The last mesh in the crop's list is centred and used for the preview, so the crop type
        // needs at least one mesh.
        Mesh[] arr = FarmingLibrary.Get().GetCropType(cropTag).meshes;
        Mesh finalMesh = arr[arr.Length - 1];
        finalMesh = GraphicsLibrary.GetCentered(finalMesh);
        cropMesh.Render(finalMesh, seenIt ? GraphicsLibrary.Get().biggerSwatch : greyedOut, null);

        if (!seenIt)
        { return; }

        description.SetText(cropItem.GetDescription(appendDetails));
        // For example, 4 harvests display harvested: followed by a highlighted 4.
        harvestCount.SetText("harvested: <color=#F5FF87>[n]".Replace("[n]", timesHarvested.ToString()));

        CropData cro = FarmingLibrary.Get().GetCropType(cropItem.associatedCrop2);
        foundIn.text = SceneDataLibrary.Get().GetSceneInfo(cro.seedFoundIn).sceneVisualName;
        growTime.text = seed.GrowTimeString(true) + " days";
    }
}
