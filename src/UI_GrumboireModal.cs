/*
 * Frame of the grumboire book. It keeps the current page in statics (lastPage and currentPage),
 * draws the page dots and number, tints the book per page, plays the open, turn and close sounds,
 * and slides an energy meter in for a short time. Pages are opened by OpenPage, which uses the
 * empty tween, or by OpenOnPage, which uses the default one. ClickedOnPage serves the tabs, and
 * OpenNext serves the pages' own keys. The static methods other than Close and ClosingOrClosed use
 * the instance directly, so the modal must already exist.
 */
using UnityEngine;
using TMPro;
using static UILibrary;

public class UI_GrumboireModal : UI_Panel, IRecordInstance
{
    public static UI_GrumboireModal instance;

    public Color[] pageColours;
    public UI_List pagination;
    public TMP_Text pageNumber;

    /// <summary>
    /// Static, so it survives this panel being closed and recreated. OpenLast reopens from it.
    /// </summary>
    public static GrumboirePage lastPage;

    public RectTransform book;
    public EnergyMeter energyMeter;

    public Transform meterOnScreen, meterOffscreen;

    bool energyShowing = false;
    float showEnergyUntil = 0;

    public Material recolourMaterial;

    /// <summary>
    /// Set only by OpenPage and OpenOnPage. ClickedOnPage uses it to skip reopening the same page
    /// and to close the old one.
    /// </summary>
    private static IGrumboirePage currentPage;

    public void RecordInstance()
    {
        instance = this;
    }

    private void Start()
    {
        energyMeter.Refresh(true);
        energyMeter.StaminaMeter(true);

        AudioManager.I().PlaySequence(AudioLibrary.Get().grumboireOpenSound);
    }

    /// <summary>
    /// Resizes the dots to the page count and doubles the scale of the matching dot. It shows a
    /// 1-based page number: the third page shows "3", and a page not in the list leaves the index
    /// at -1 and shows "0".
    /// </summary>
    public static void PageNumber(GrumboirePage pg)
    {
        int index = -1;
        lastPage = pg;
        instance.PageChanged();

        instance.pagination.ResizeTo(UILibrary.Get().grumboirePages.Length);
        for(int i = 0; i < instance.pagination.items.Length; i++)
        {
            var p = UILibrary.Get().grumboirePages[i];
            instance.pagination.items[i].transform.Find("dotImg").localScale = (p == pg) ? Vector3.one * 2f : Vector3.one;
            if (p == pg) index = i;
        }

        instance.pageNumber.text = (index + 1).ToString();

        AudioManager.I().PlaySequence(AudioLibrary.Get().grumboirePageTurnSound);
    }

    public void PageChanged()
    {
        GetComponentInChildren<GrumboireTabs>().PageUpdate(lastPage);
    }

    /// <summary>
    /// Does nothing with no instance or while it is closing. After starting to close, it refreshes
    /// the held hotbar item.
    /// </summary>
    public static void Close()
    {
        if (instance)
        {
            if (instance.closing) return;
            instance.BeginClose();

            InventoryCell heldItem = InventoryManager.I().SelectedHotbarItem();
            InventoryManager.I().RefreshHeldItem(heldItem);
        }
    }
    public static bool ClosingOrClosed()
    {
        if (instance == null)
        {
            return true;
        }

        if (instance.closing)
        {
            return true;
        }
        return false;
    }

    public override void OnPanelIsClosing()
    {
        base.OnPanelIsClosing();
        AudioManager.I().PlaySequence(AudioLibrary.Get().grumboireCloseSound);
    }

    public void ShowEnergyMeter(bool onOrOff)
    {
        energyShowing = onOrOff;
        // When true it slides the meter's parent from offscreen to onscreen, and when false the
        // reverse.
        UIManager.I().SlideSection(energyMeter.transform.parent, (onOrOff) ? meterOffscreen : meterOnScreen, (onOrOff) ? meterOnScreen : meterOffscreen, onOrOff);
    }


    private void Update()
    {
        energyMeter.Refresh();
        energyMeter.StaminaMeter();

        // Hides the meter on the first frame after its deadline. For example, ShowMeter at t=10
        // hides it just after t=11.5, and each further call pushes the deadline back.
        if (Time.unscaledTime > showEnergyUntil)
        {
            if (!energyShowing)
            {
                return;
            }
            ShowEnergyMeter(false);
        }
    }

    public void ShowMeter()
    {
        if (!energyShowing) ShowEnergyMeter(true);
        showEnergyUntil = Time.unscaledTime + 1.5f;
    }

    public void ClickedOnPage(int p)
    {
        // The int from the tab is cast straight to the page enum.
        GrumboirePage toPage = (GrumboirePage)p;

        if(currentPage != null) 
        {
            if(currentPage.PageOfGrumboire() == toPage) return;
        }

        var oldPage = currentPage as UI_Panel;

        // The new page opens before the old one closes instantly, so a page panel is open
        // throughout.
        OpenPage((GrumboirePage)p);
        if (oldPage != null) oldPage.BeginInstantClose();
        PageNumber(toPage);
    }

    public void OpenOnPage(GrumboirePage page)
    {
        switch (page)
        {
            case GrumboirePage.main: UIManager.I().GetPanel<UI_AlmanacMain>().Init(); currentPage = UI_AlmanacMain.instance; break;
            case GrumboirePage.friends: UIManager.I().GetPanel<UI_AlmanacFriends>().Init(); currentPage = UI_AlmanacFriends.instance; break;
            case GrumboirePage.inventory: UIManager.I().GetPanel<UI_Inventory>().Init(); currentPage = UI_Inventory.instance; break;
            case GrumboirePage.badges: UIManager.I().GetPanel<UI_GrumboireBadges>().Init(); currentPage = UI_GrumboireBadges.instance; break;
            case GrumboirePage.almanac: UIManager.I().GetPanel<UI_GrumboireAlmanac>().Init(); currentPage = UI_GrumboireAlmanac.instance; break;
            case GrumboirePage.ooblets: UIManager.I().GetPanel<UI_GrumboireNewOoblets>().Init(); currentPage = UI_GrumboireNewOoblets.instance; break;

            // These pages open nothing and leave currentPage as it was.
            case GrumboirePage.followBaby: break;
            case GrumboirePage.unused2: break;
            case GrumboirePage.unused: break;

        }

    }
    

    public void OpenLast()
    {
        OpenSpecific(lastPage);
    }

    public void OpenSpecific(GrumboirePage page)
    {
        OpenOnPage(page);
        lastPage = page;
        PageChanged();
    }

    /// <summary>
    /// Moves one page in direction dir from current, closes the calling page instantly, and tints
    /// the book using the page's enum value as an index into pageColours. There must be a colour
    /// for every page value.
    /// </summary>
    public static void OpenNext(UI_Panel src, GrumboirePage current, int dir)
    {
        var next = UILibrary.Get().GetNext( current, dir);
        OpenPage(next);
        PageNumber(next);

        src.BeginInstantClose();


        instance.Recolour((int)next);
    }

    public void Recolour(int index)
    {
        recolourMaterial.color = pageColours[index];
    }

    public static void OpenPage(GrumboirePage page)
    {
        lastPage = page;


        UIPanelTween tw = UILibrary.Get().emptyTween;
        // Only the listed pages open anything. Any other value only updates lastPage.
        if (page == GrumboirePage.main) { UIManager.I().GetPanel<UI_AlmanacMain>(tw).Init(); currentPage = UI_AlmanacMain.instance; }
        if (page == GrumboirePage.friends) { UIManager.I().GetPanel<UI_AlmanacFriends>(tw).Init(); currentPage = UI_AlmanacFriends.instance; }
        if (page == GrumboirePage.inventory) { UIManager.I().GetPanel<UI_Inventory>(tw).Init(); currentPage = UI_Inventory.instance; }
        if (page == GrumboirePage.badges) { UIManager.I().GetPanel<UI_GrumboireBadges>(tw).Init(); currentPage = UI_GrumboireBadges.instance; }
        if (page == GrumboirePage.almanac) { UIManager.I().GetPanel<UI_GrumboireAlmanac>(tw).Init(); currentPage = UI_GrumboireAlmanac.instance; }
        if (page == GrumboirePage.ooblets) { UIManager.I().GetPanel<UI_GrumboireNewOoblets>(tw).Init(); currentPage = UI_GrumboireNewOoblets.instance; }
    }
}
