/*
 * Ooblets page of the grumboire. Init wires the ooblet list module: hovering renders an ooblet
 * into the info panel, submitting focuses that panel, and the alternate submit sends the ooblet
 * home and refreshes. Input is read only while this is the topmost modal. While the info panel is
 * focused, cancel steps back within it. Otherwise cancel or Tab closes the book, and hot-item keys
 * page through it.
 */
using static UILibrary;
using UnityEngine;

public class UI_GrumboireNewOoblets : UI_Panel, IRecordInstance, IGrumboirePage
{
    public static UI_GrumboireNewOoblets instance;

    public UI_GenericOobletListModule oobletList;
    public UI_OobletInfoNew oobletInfo;

    public void RecordInstance()
    {
        instance = this;
    }

    public GrumboirePage PageOfGrumboire()
    {
        return GrumboirePage.ooblets;
    }

    // Use this for initialization
    public void Init()
    {

        // The list module is given four action labels and false.
        oobletList.Init( new string[4] {"manage", "send home", "manage", "" }, false);
        oobletList.SetSubmitAction(ChooseOoblet);
        oobletList.SetHoverAction(HoverOoblet);
        oobletList.SetAltSubmitAction(SendOobletHome);

        oobletList.SelectFirstOoblet();

    }

    void SendOobletHome(OobletStats ooblet)
    {
        OobletManager.I().OobletGoToHomeLocation(ooblet, OobletStats.Status.atHome);
        Refresh();
    }

    public void ChooseOoblet(OobletStats ooblet)
    {
        Debug.Log("did cluck submit 2");
        // Unfocuses first so that HoverOoblet, which returns early while the panel is focused,
        // re-renders the chosen ooblet. Only then is the panel focused.
        if (oobletInfo.state != UI_OobletInfoNew.State.unfocus) oobletInfo.EnterState(UI_OobletInfoNew.State.unfocus, true);
        HoverOoblet(ooblet);
        oobletInfo.EnterState(UI_OobletInfoNew.State.focus);
    }

    void HoverOoblet(OobletStats ooblet)
    {
        if(oobletInfo.IsFocussed()) return;
        oobletInfo.Render(ooblet);
    }

    // Update is called once per frame
    private void Update()
    {
        if (closing) return;
        // Only the topmost modal reacts, so input meant for a dialog above this page is ignored.
        if (UIManager.I().highestModal != this) return;

        if (oobletInfo.IsFocussed())
        {
            if (InputController.I().CancelBtn()) oobletInfo.BackState();
            // Returning here keeps one cancel press from also closing the book.
            return;
        }
        if (InputController.I().CancelBtn() || Input.GetKeyDown(KeyCode.Tab))
        {
            CloseGrumboire();                       
        }
        if (InputController.I().HotItemUp())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.ooblets, 1);                                  
        }
        if (InputController.I().HotItemDown())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.ooblets, -1);                                  
        }
    }

    public override void OnPanelIsClosing()
    {
        base.OnPanelIsClosing();
    }

    public void CloseGrumboire()
    {
        UI_GrumboireModal.Close();
        BeginClose();
    }

    /// <summary>
    /// Runs after an ooblet is sent home, so the info panel and the lists show its new status.
    /// </summary>
    internal void Refresh()
    {
        oobletInfo.EnterState(UI_OobletInfoNew.State.unfocus);
        oobletList.RefreshLists();
    }

    internal void OobletInfoWasUnfocused()
    {
        // Lets the list take input again once the info panel has been unfocused.
        oobletList.MakeInteractable(true);
    }
}
