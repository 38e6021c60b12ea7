/*
 * Grumboire page that lists every badge in BadgeLibrary. Init attaches the render, select and
 * deselect handlers before FillList creates one cell per badge, then refreshes the grid layout a
 * frame later. Each cell is drawn from BadgeManager's achieved and got flags, and selecting a cell
 * hands that badge to the UI_BadgeInfo panel. Update closes the page or flips to the neighbouring
 * grumboire page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Badges;

public class UI_GrumboireBadges : UI_Panel,IRecordInstance, IGrumboirePage
{
    public static UI_GrumboireBadges instance;
    public ListBehaviourHandler badgesLbh;
    Transform selectedBadgeRoot;
    public SimpleScroller2 scroller;
    public CustomScrollbar scrollbar;
    Reward[] currentRewards;
    public void RecordInstance()
    {
        instance = this;
    }

    public void Init()
    {
        scroller.transform.AsRect().sizeDelta = new Vector2(1340, 750);
        scrollbar.transform.AsRect().sizeDelta = new Vector2(18, 750);
        // Handlers are added with +=, so each extra Init call adds another subscription to the
        // same list.
        badgesLbh.renderDelegate += RenderBadge;
        badgesLbh.selectDelegate += ShowInfoBox;
        badgesLbh.deselectDelegate += HideInfoBox;

        badgesLbh.FillList(BadgeLibrary.Get().Badges().Length);

        StartCoroutine(Grid());
    }

    IEnumerator Grid()
    {
        // The grid update waits one frame after the list is filled instead of running inside Init.
        yield return null;
        GetComponentInChildren<CustomGridLayoutGroup>().UpdateGrid();
    }

    public void ShowInfoBox(int index, Transform root)
    {
        UIManager.I().GetPanel<UI_BadgeInfo>().Render(BadgeLibrary.Get().Badges()[index], root);
    }

    /// <summary>
    /// Returns true both when no instance is recorded and when the recorded one is closing.
    /// </summary>
    public static bool ClosedOrClosing()
    {
        if(instance != null && !instance.closing)
        {
            return false;
        }
        return true;
    }

    public void HideInfoBox(int index, Transform root)
    {
        // Only the stored root is cleared; nothing is done to the UI_BadgeInfo panel here.
        selectedBadgeRoot = null;
    }

    public void RenderBadge(int index, Transform root)
    {
        UI_LinearMeter meter = root.GetComponentInChildren<UI_LinearMeter>();
        BadgeTag tag = BadgeLibrary.Get().Badges()[index];
        bool achieved = BadgeManager.I().BadgeIsAchieved(tag);
        bool got = BadgeManager.I().BadgeIsGot(tag);
        Badges.BadgeObject badge = BadgeObject.Get(tag);

        Image backingImg = root.Find("backing").GetComponent<Image>();
        Image badgeImg = root.Find("badge").gameObject.GetComponent<Image>();
        Image slotImg = root.Find("slot").gameObject.GetComponent<Image>();
        badgeImg.sprite = badge.graphic;
        slotImg.sprite = badge.solid_graphic;
        backingImg.sprite = badge.solid_graphic;

        backingImg.SetNativeSize();
        slotImg.SetNativeSize();
        badgeImg.SetNativeSize();

        // The progress meter appears only for badges not yet achieved. It shows ValAchieved out of
        // Target and takes the badge's solid graphic as its fill sprite.
        meter.gameObject.SetActive(!achieved);
        if (!achieved)
        {
            meter.HardSet(badge.ValAchieved(), badge.Target());

            meter.meterImg.sprite = badge.solid_graphic;
            meter.meterImg.SetNativeSize();
        }

        // The slot is shown until the badge is got, and the badge art only once it is got. An
        // achieved but not-got badge gets its slot button's normal colour set to 0xfcd364 to set
        // it apart.
        slotImg.gameObject.SetActive(!got);
        badgeImg.gameObject.SetActive(got);
        if(!got && achieved)
        {
            ColorBlock cb = slotImg.GetComponent<Button>().colors;
            cb.normalColor = HelperMonkey.HexToColor(0xfcd364);
            slotImg.GetComponent<Button>().colors = cb;
        }
    }

    void Update()
    {
        if (closing)
        {
            return;
        }
        // Tab closes the page the same way as the cancel button.
        if (InputController.I().CancelBtn() || Input.GetKeyDown(KeyCode.Tab))
        {
            CloseThis();
        }
        // HotItemUp opens the page at offset +1 and HotItemDown the page at -1, both measured from
        // the badges page.
        if (InputController.I().HotItemUp())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.badges, 1);
        }
        if (InputController.I().HotItemDown())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.badges, -1);
        }
    }

    void CloseThis()
    {
        // The grumboire modal is closed before this panel starts its own close.
        UI_GrumboireModal.Close();
        BeginClose();
    }

    public UILibrary.GrumboirePage PageOfGrumboire()
    {
        return UILibrary.GrumboirePage.badges;
    }
}
