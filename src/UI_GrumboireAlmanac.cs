/*
 * Builds the almanac page of the Grumboire, with four tabs, each a list plus an info panel. Init
 * subscribes to tab changes, fills the tabs and opens the ooblet list. On each change the previous
 * tab's list and info are hidden before the new list's Init runs. Update reacts only while this
 * panel is the top modal, closing on cancel or Tab and paging with the hot-item keys.
 */
using TMPro;
using UnityEngine;

public class UI_GrumboireAlmanac : UI_Panel, IRecordInstance, IGrumboirePage
{
    public void RecordInstance()
    {
        instance = this;
    }
    public static UI_GrumboireAlmanac instance;
    public UI_Tabs tabs;
    public UILibrary.GrumboirePage PageOfGrumboire() { return UILibrary.GrumboirePage.almanac; }

    public UI_G_Almanac_OobletInfo oobletInfo;
    public UI_G_Almanac_OobletList ooblets;

    public UI_G_Almanac_CropInfo cropInfo;
    public UI_G_Almanac_CropList crops;

    public UI_G_Almanac_RecipeInfo recipeInfo;
    public UI_G_Almanac_RecipeList recipes;

    public UI_G_Almanac_FoundInfo foundInfo;
    public UI_G_Almanac_FoundList found;


    public void Init()
    {
        tabs.tabChanged += ChangedTab;
        tabs.Fill();

        ooblets.Init();
    }

    public int currentTab;
    private void ChangedTab(int index, Transform root)
    {
        // currentTab starts at 0, so the first change hides the ooblet tab that Init opened.
        ExitedTab(currentTab);

        currentTab = index;

        // Indexes outside 0 to 3 still update currentTab but open nothing.
        switch (index)
        {
            case 0:
                ooblets.Init();
                break;
            case 1:
                crops.Init();
                break;
            case 2:
                recipes.Init();
                break;
            case 3:
                found.Init();
                break;
        }
    }
    private void ExitedTab(int tab)
    {
        switch (tab)
        {
            case 0:
                ooblets.gameObject.SetActive(false);
                oobletInfo.gameObject.SetActive(false);
                break;
            case 1:
                crops.gameObject.SetActive(false);
                cropInfo.gameObject.SetActive(false);
                break;
            case 2:
                recipes.gameObject.SetActive(false);
                recipeInfo.gameObject.SetActive(false);
                break;
            case 3:
                found.gameObject.SetActive(false);
                foundInfo.gameObject.SetActive(false);
                break;
        }
    }

    void Update()
    {
        if (closing) { return; }
        // Input is ignored unless this panel is the highest modal, so a panel opened above it gets
        // the keys.
        if (UIManager.I().highestModal != (UI_Panel)this) { return; }

        if (
            InputController.I().CancelBtn()
            ||
            Input.GetKeyDown(KeyCode.Tab)
            )
        {
            UI_GrumboireModal.Close();
            BeginClose();
        }

        // Steps to the next (+1) or previous (-1) Grumboire page from the almanac.
        if (InputController.I().HotItemUp())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.almanac, 1);
        }
        if (InputController.I().HotItemDown())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.almanac, -1);
        }
    }
}
