/*
 * Draws one crop row. Both images get the crop's sprite; the normal image is shown once the crop
 * has been harvested at least once, and the not-seen image is shown otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stats;
using static WorldItemManager;

public class UI_G_Almanac_CropListItem : MonoBehaviour
{
    public Image cropImage;
    public Image cropImage_notSeen;

    public UI_Panel panelIBelongTo;

    bool ready;
    public void Refresh(CropTag crop)
    {
        HarvestedItem cr = FullItemLibrary.Get().GetCropItem(crop);


        bool seenIt = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.harvestCrop_specific, -1, cr) >= 1;

        cropImage.sprite = cr.sprite;
        cropImage_notSeen.sprite = cr.sprite;

        cropImage.gameObject.SetActive(seenIt);
        cropImage_notSeen.gameObject.SetActive(!seenIt);
    }
}
