/*
 * Side panel showing one ooblet's portrait, level, XP toward the next level, name and species,
 * with buttons for petting, sending home, accessories, moves and renaming. Render shows it and
 * snaps the menu off-screen; after that, EnterState decides what is visible by running the entry
 * step of the new state and then the exit step of the previous one. Pet, send home and accessories
 * work only while the ooblet is following. Renaming goes through the on-screen keyboard, whose
 * action and cancel events return the panel to focus.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_OobletInfoNew : MonoBehaviour
{
    OobletStats ooblet;
    public Transform oobletHook;
    public TMP_Text hpText;
    public TMP_Text xpText;
    public TMP_Text oobletLevel;
    public UI_LinearMeter xpMeter;
    public ContainedText oobletNickname;
    public ContainedText oobletSpecies;

    public UI_GenericOobletListModule oobletList;
    public Transform menu;
    public Transform offscreen_right;
    public Transform onScreen;
    public ListBehaviourHandler generalInfoList;

    public AltButtonJuice2 sendHomeBtn;

    public AltButtonJuice2 accessoriesBtn;
    public AltButtonJuice2 petBtn;
    public AltButtonJuice2 renameBtn;
    /// <summary>
    /// EnterState handles unfocus, focus, accessories and rename; unfocus is the resting state.
    /// </summary>
    public enum State {unfocus, focus, unused, unused2, accessories, rename }
    public State state;
    public GameObject increasingIcon;


    public Accessories_Worn accessories;
    public OobletInfo_AccessoriesInInventory accessoriesInInventory;

    public void Render(OobletStats o)
    {
        gameObject.SetActive(true);
        // The menu starts off-screen so that entering focus can slide it in.
        UIManager.I().SlideSection_Instant(menu, offscreen_right);
        ooblet = o;
        Refresh();
    }

    public void RenameClosing()
    {
        EnterState(State.focus);
    }

    public static void RefreshI()
    {
        // Static refresh that finds the panel in the scene, for callers without a reference to it.
        FindObjectOfType<UI_OobletInfoNew>().Refresh();
    }

    public void Refresh(bool incList = false)
    {
        RefreshButtonEnables();
        // The XP text and meter compare XP with the species' target for the current level, e.g.
        // '40/100'.
        int required = ooblet.oobletType.XPTargetForNextMobletLevel(ooblet.level);
        xpText.text = ooblet.XP.ToString() + "/" + required;
        xpMeter.SetValues(ooblet.XP, required);
        oobletNickname.SetText(ooblet.nickName);
        oobletSpecies.SetText("species: <color=#b767a3>bittle".Replace("bittle", ooblet.oobletType.visualName));
        oobletLevel.text = "lvl " + ooblet.level.ToString();
        accessories.Refresh();
        accessoriesInInventory.Refresh();
        // The increasing icon shows only while the ooblet works in a coop.
        increasingIcon.SetActive(ooblet.status == OobletStats.Status.oobcoop);
        // incList also refreshes the surrounding ooblet list, as done after a rename.
        if (incList) oobletList.RefreshLists();
    }

    void RefreshButtonEnables()
    {
        if (ooblet.status != OobletStats.Status.following) //no follow = no access
        {
            accessoriesBtn.Disable();
            petBtn.Disable();
            sendHomeBtn.Disable();
        }
        else
        {
            accessoriesBtn.UnDisable();
            petBtn.UnDisable();
            sendHomeBtn.UnDisable();
        }
    }

    public void RenderGeneralInfo(int index, Transform root)
    {
        UI_G_Almanac_OobletInfo.RenderGeneralInfo(ooblet.oobletType, index, root);
    }

    public void BackState()
    {
        // Back goes from accessories to focus and from focus to unfocus; rename is left through
        // the keyboard callbacks.
        switch (state)
        {
            case State.focus:
                EnterState(State.unfocus);break;
            case State.accessories:
                EnterState(State.focus);break;
        }
    }

    public bool IsFocussed()
    {
        return state != State.unfocus;
    }

    public void Hide()
    {
        // A focussed panel stays visible; only an unfocused one hides and drops its ooblet.
        if (IsFocussed()) return;
        gameObject.SetActive(false);
        ooblet = null;
    }

    void Update()
    {
        if (ooblet == null) return;
        // The ooblet is redrawn into the hook every frame while one is set.
        ooblet.UIOoblet().BeDrawn(oobletHook);
    }

    public void ToggleFocus(bool b)
    {
        if (b) EnterState(State.focus);
        else EnterState(State.unfocus);
    }

    public void PetBtn()
    {
        if (petBtn.IsDisabled()) return;
        PlayerOoblet stats = OobletManager.I().GetPlayerOobletByStats(ooblet);
        OobletManager.I().PetFromGrumboire(stats);
    }

    public void ViewMovesBtn()
    {
        UIManager.I().GetPanel<UI_MovesViewer>().Init(ooblet);
    }

    public void SendHomeBtn()
    {
        if (sendHomeBtn.IsDisabled()) return;
        // Sends the ooblet home as atHome, refreshes this panel and the new-ooblets list if it
        // exists, then unfocuses.
        OobletManager.I().OobletGoToHomeLocation(ooblet, OobletStats.Status.atHome);
        Refresh();
        if (UI_GrumboireNewOoblets.instance != null) UI_GrumboireNewOoblets.instance.Refresh();
        EnterState(State.unfocus);
    }

    public void RenameBtn()
    {
        EnterState(State.rename);
    }

    public void AccessoriesBtn()
    {
        if (accessoriesBtn.IsDisabled()) return;
        EnterState(State.accessories);
    }

    //kind of a hack junk function for the info panel slider thing
    public void ForceMenu()
    {
        UIManager.I().SlideSection_Instant(menu, onScreen, true);
    }

    public void EnterState(State s, bool instant = false)
    {
        Debug.Log("attempting to enter state " + s);
        // Re-entering the current state does nothing, which stops callbacks that call EnterState
        // from looping.
        if (s == state) return; //infinite loop blocker 1
        State prev = state;
        state = s;
        switch (state)
        {
            case State.focus:
                UIManager.I().SlideSection(menu, offscreen_right, onScreen);
                break;
            case State.accessories:
                UIManager.I().FadeSection(accessories.GetComponent<CanvasGroup>(), true);
                accessories.Init(ooblet);
                UIManager.I().SlideSection(accessoriesInInventory.transform, offscreen_right, onScreen);
                accessoriesInInventory.Init(ooblet);
                break;
            case State.rename:
                UIManager.I().GetPanel<UI_NewOnScreenKeyboard>().Init(ooblet.nickName, true);
                // Both keyboard handlers return the panel to focus.
                UI_NewOnScreenKeyboard.instance.action += ChangeOobletName;
                UI_NewOnScreenKeyboard.instance.cancel += CancelOobletName;
                break;
            case State.unfocus:
                break;
        }
        // Exit steps for the previous state run after the entry steps, e.g. going from accessories
        // to focus slides the menu in, then fades the accessories out.
        switch (prev)
        {
            case State.focus:
                UI_GrumboireNewOoblets.instance.OobletInfoWasUnfocused();
                // instant skips the slide-out, but the new-ooblets list is told of the unfocus
                // either way.
                if (!instant) UIManager.I().SlideSection(menu, onScreen, offscreen_right, false, 0.5f);
                break;
            case State.accessories:
                {
                    UIManager.I().FadeSection(accessories.GetComponent<CanvasGroup>(), false);
                    UIManager.I().SlideSection(accessoriesInInventory.transform, onScreen, offscreen_right, false, 0.5f);
                    break;
                }
        }
    }

    //these are for the keyboard renam escenario
    public void ChangeOobletName(string name)
    {
        // The name is stored before focus and the list refresh so both show it.
        ooblet.nickName = name;
        EnterState(State.focus);
        Refresh(true);
    }
    public void CancelOobletName(string empty)
    {
        EnterState(State.focus);
        Refresh();
    }
}
