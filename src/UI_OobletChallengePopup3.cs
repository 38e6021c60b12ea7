/*
 * Passive version of the dance prompt: it lists the herd's first ooblet's favourite foods near the
 * challenger and takes no input. It closes itself after five seconds of real time, or as soon as
 * any modal opens. Cells are drawn with UI_OobletChallengePopup2's renderer, so tick marks follow
 * the same per-unit rule.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class UI_OobletChallengePopup3 : UI_Panel,IRecordInstance
{
    public static UI_OobletChallengePopup3 instance;
    public HerdLog herd;
    bool init;
    public ListBehaviourHandler itemList;
    public RectTransform uiRoot;
    List<CollectableItem> favItems;
    SimpleHerder challenger;
    Transform target;
    public Canvas canvas;

    public const float speed = 2;
    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(HerdLog _herd, SimpleHerder _challenger)
    {
        this.herd = _herd;
        this.target = _challenger.OC().FindTop();
        challenger = _challenger;
        itemList.renderDelegate += RenderFavItem;


        ItemLibrary.ItemAndAmountGroup itemsNeeded = _herd.ooblets[0].oobletType.FavouriteFoods();
        favItems = itemsNeeded.AsFlatItemList();
        itemList.FillList(favItems.Count);
        // The prompt is placed at the target at once, so the easing in Update starts from the
        // right spot rather than the prompt's previous position.
        Vector2 pos = UIManager.I().ScreenPosition(target.position, true, canvas);
        uiRoot.anchoredPosition = pos;

        StartCoroutine(CloseInABit());
    }

    IEnumerator CloseInABit()
    {
        // Real time is used, so the five seconds pass even while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(5);
        BeginClose();
    }
    public void RenderFavItem(int index, Transform root)
    {
        RenderFavItem_S(index, root, favItems);
    }

    public static void RenderFavItem_S(int index, Transform root, List<CollectableItem> items)
    {
        UI_OobletChallengePopup2.RenderFavItem_S(index, root, items);
    }

    public static bool ClosingOrClosed()
    {
        return instance == null || instance.closing;
    }

    public void Update()
    {
        if (closing)
        {
            return;
        }

        if (UIManager.I().modalOpen)
        {
            BeginClose();
        }

        Vector2 pos = UIManager.I().ScreenPosition(target.position, true, canvas);
        // This is a plain Lerp with no snap distance. At 60 fps, t is about 0.033, so the prompt
        // covers roughly 3% of the remaining gap each frame.
        uiRoot.anchoredPosition = Vector2.Lerp(uiRoot.anchoredPosition, pos, Time.deltaTime * speed);
    }
}
