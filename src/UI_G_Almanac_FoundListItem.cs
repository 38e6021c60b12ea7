/*
 * Draws one found-item row. Both images use the item's sprite, and the collection count decides
 * which one is visible: a single collection is enough to show the normal image instead of the
 * not-seen one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stats;
using static WorldItemManager;

public class UI_G_Almanac_FoundListItem : MonoBehaviour
{
    public Image recipeImage;
    public Image recipeImage_notSeen;

    public UI_Panel panelIBelongTo;

    bool ready;
    public void Refresh(CollectableItem cr)
    {
        bool seenIt = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.forageableCollected_specific, -1, cr) >= 1;

        recipeImage.sprite = cr.Sprite;
        recipeImage_notSeen.sprite = cr.Sprite;

        recipeImage.gameObject.SetActive(seenIt);
        recipeImage_notSeen.gameObject.SetActive(!seenIt);
    }
}
