/*
 * Runs a clubhouse picker: Start fills one list entry per clubhouse, and up/down input slides the
 * current entry out one side while the next slides in from the other. Slot 0 of the entries, npcs
 * and ooblets is the none slot, so loops run 1 to 4. Showing an entry has its NPC give a pitch in
 * a dialogue bubble, and Chosen asks for confirmation before reporting the choice and closing.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

using System;

public class UI_ClubhouseChooser2 : UI_Panel , IRecordInstance
{
    public static UI_ClubhouseChooser2 instance;

    public Transform onScreen;
    public Transform offScreen_left;
    public Transform offScreen_right;

    public ListBehaviourHandler clubhouseDeets;

    public void RecordInstance() {
        instance = this;
    }

    void Awake() {
        // Opens a generic modal alongside this panel; OnPanelIsClosing closes it again.
        UIManager.I().GetPanel<UI_GenericModal>(null, 3);
    }

    public void Start() {
        UI_DialogueBubble_WithinModal.screenP = Vector2.zero;
        clubhouseDeets.renderDelegate += RenderClubHouseDetails;
        // Both arrays are built before FillList because RenderClubHouseDetails, added as the
        // render delegate, writes ooblets and reads npcs by entry index.
        ooblets = new OobletStats[5];

        npcs = new NPCStatus[5] {
            null,
            NPCStatus.Get( NPCName.outgrid),
            NPCStatus.Get( NPCName.melda),
            NPCStatus.Get( NPCName.bazil),
            NPCStatus.Get( NPCName.videon)
        };

        clubhouseDeets.FillList(5);
        // Frunbuns is parked off screen left at once and then slid in from the right as the
        // current entry; the other three stay parked off screen.
        HideClubhouse( Clubhouse.frunbuns, true,true);
        ShowClubhouse(Clubhouse.frunbuns, true);
        HideClubhouse(Clubhouse.mimpins, true, true);
        HideClubhouse(Clubhouse.mossprouts, true, true);
        HideClubhouse(Clubhouse.peaksnubs, true, true);
    }

    Clubhouse currentClubhouse;

    private OobletStats[] ooblets;
    NPCStatus[] npcs;

    #region closing
    public override void OnPanelIsClosing() {
        UI_GenericModal.CloseIfInstanced();
    }
    #endregion

    public void ClubhouseUp() {
        // Wraps around: going up from mimpins lands on mossprouts, otherwise the enum value goes
        // up by one.
        Clubhouse next = ( currentClubhouse == Clubhouse.mimpins )
        ? Clubhouse.mossprouts 
        : currentClubhouse + 1;

        HideClubhouse( currentClubhouse ,true);
        ShowClubhouse(next,true);
    }
    
    public void ClubhouseDown() {
        Clubhouse next = (currentClubhouse == Clubhouse.mossprouts)
         ? Clubhouse.mimpins 
         : currentClubhouse - 1;
        
        HideClubhouse(currentClubhouse, false);
        ShowClubhouse(next, false);
    }

    public void Update() {
        if (closing) return;
        if (UIManager.I().highestModal != this) return;
        if (InputController.I().HotItemUp()) {
            ClubhouseUp();
        }
        if (InputController.I().HotItemDown()) {
            ClubhouseDown();
        }

        // Each frame redraws the cloned starter ooblet of every visible entry onto its hook,
        // skipping the none slot.
        for (int i = 1; i < 5; i++) {
            Transform hk = clubhouseDeets.uiList.items[i].transform.Find("oobletHook");
            if( hk.gameObject.activeInHierarchy ) {
                ooblets[i].UIOoblet().BeDrawn(hk);
            }
        }
    }

    /// <summary>
    /// With instant set, the entry jumps straight to offScreen_left whatever fwd is; otherwise it
    /// slides off left going forward and right going back.
    /// </summary>
    private void HideClubhouse( Clubhouse ch ,bool fwd, bool instant = false) {
        var item = clubhouseDeets.uiList.items[(int)ch].transform;
        if (instant) {
            UIManager.I().SlideSection_Instant(item, offScreen_left);
            return;
        }
        UIManager.I().SlideSection(item, onScreen, fwd? offScreen_left: offScreen_right,false,0.5f);
    }

    public void ShowClubhouse(Clubhouse ch,bool fwd) {
        
        int detailsIndex = (int)ch;
        NPCName n = npcs[detailsIndex].npc;

        currentClubhouse = ch;

        var item = clubhouseDeets.uiList.items[detailsIndex].transform;
        // Enters from the side opposite to where HideClubhouse sends the old entry, so when moving
        // forward both entries travel leftward.
        UIManager.I().SlideSection(item, fwd ? offScreen_right : offScreen_left, onScreen, true, 0.75f);
        // Each line is spoken by the NPC at the same index in npcs.
        string[] probDon = new string[] {
            "",
            "If you like adventure, the outdoors, and nature, you should join me at Mossprouts!",
            "We'd love to have you join Frunbuns! We're delightful!",
            "Peaksnubs don't do pitches. You should be pitching to me.",
            " I don't really know what to say about Mimpins. Or what to do with my hands."
        };
        UINPC.BeDrawn(n, item.Find("npcHook"));

        UIManager.I().GetPanel<UI_DialogueBubble_WithinModal>(null, 0).Write_NPC(probDon[detailsIndex], n);
        UI_DialogueBubble_WithinModal.instance.customHk = UINPC.Gat(n).mouth;
    }


    public override void OnPanelIsDestroyed() {
        // Releases the NPC views of slots 1 to 4; slot 0 has no NPC.
        for (int i = 1; i < 5; i++) {
            UINPC.End(npcs[i].npc);
            
        }

        UI_DialogueBubble_WithinModal.instance.BeginClose();
    }
    public void Chosen() {
        string deet = UI_ClubhouseChooser.GetClubhouseDeets(currentClubhouse)[0];
        deet = GraphicsLibrary.Get().HighlightRichText(deet);
        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Join [clubhouse]?".Replace("[clubhouse]", deet ), 0f);
        // Only accepting runs ConfirmChoose; no cancel handler is attached.
        UI_ConfirmationDialog.instance.action += ConfirmChoose;
    }
    public void ConfirmChoose() {
        EventChain_Cola_A.instance.ChoseClubhouse(currentClubhouse);
        BeginClose();
    }
    public void RenderClubHouseDetails(int index, Transform root) {
        Clubhouse ch = (Clubhouse)index;
        // The none slot's entry is hidden and gets no ooblet, leaving ooblets[0] null.
        if (ch == Clubhouse.none) {
            root.gameObject.SetActive(false);
            return;
        }

        string[] oobGuids = OobletLibrary.Get().clubStarterOoblets;
        // clubStarterOoblets is read by the same clubhouse index, and a clone is stored for Update
        // to draw.
        ooblets[index] = OobletLibrary.Get().GetTemplate( oobGuids[index]).Clone();
        UINPC.Get(npcs[index].npc, root.Find("npcHook"));

        string[] snopes = UI_ClubhouseChooser.GetClubhouseDeets(ch);
        
        // This also fills the colour child that gets the rainbow treatment below, so its text is
        // set first.
        foreach (TMP_Text t in root.Find("top/clubhouseName").GetComponentsInChildren<TMP_Text>()) {
            t.text = snopes[0];
        }

        root.Find("top/oobletName").GetComponent<TMP_Text>().text = snopes[1];
        root.GetComponentInChildren<ContainedText>().SetText( snopes[2] );

        RainbowText.RenderRainbowText( GraphicsLibrary.Get().rainbowText, root.Find("top/clubhouseName/colour").GetComponent<TMP_Text>() );

    }
}
