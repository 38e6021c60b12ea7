/*
 * Fills the almanac crop list with every crop type not flagged dontShowInAlmanac. Each row is
 * drawn by UI_G_Almanac_CropListItem, and the shared info panel is shown or hidden as rows are
 * selected or deselected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stats;
using static WorldItemManager;

public class UI_G_Almanac_CropList : MonoBehaviour
{
    public ListBehaviourHandler list;
    List<CropTag> allCropTypes;

    public UI_G_Almanac_CropInfo cropInfo;

    public void Init()
    {
        gameObject.SetActive(true);
        allCropTypes = FarmingLibrary.Get().GetAllCropTypes();
        // Filtering happens before FillList, so list indices match allCropTypes, which the render
        // and select handlers index directly.
        allCropTypes = FilterOutNonAlmanac(allCropTypes);

        list.renderDelegate += RenderCrop;
        list.deselectDelegate += HideCropInfo;
        list.selectDelegate += ShowCropInfo;
        list.FillList(allCropTypes.Count);
    }


    List<CropTag> FilterOutNonAlmanac(List<CropTag> allCropTypes)
    {
        List<CropTag> newlist = new List<CropTag>();
        foreach (CropTag cropTag in allCropTypes)
        {
            if (!FarmingLibrary.Get().GetCropType(cropTag).dontShowInAlmanac)
            {
                newlist.Add(cropTag);
            }
        }
        return newlist;
    }

    public void RenderCrop(int index, Transform root)
    {
        root.GetComponent<UI_G_Almanac_CropListItem>().Refresh(allCropTypes[index]);
    }

    void HideCropInfo(int index, Transform root)
    {
        cropInfo.Hide();
    }

    void ShowCropInfo(int index, Transform root)
    {
        cropInfo.Render(allCropTypes[index]);
    }
}
