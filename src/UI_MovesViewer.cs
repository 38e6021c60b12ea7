/*
 * Shows an ooblet's dance moves as cards, one card per move slot. Init stores the ooblet and fills
 * the list. Unlocked cards show the move name and a special mesh render; locked cards show "?".
 * Each frame Update draws the ooblet's UI model at oobletHook and closes the panel on cancel when
 * it is the top modal. When the panel starts closing, every RenderUIMesh child is ended over 0.2
 * s.
 */
using UnityEngine;

public class UI_MovesViewer : UI_Panel, IRecordInstance
{
    public static UI_MovesViewer instance;
    public ListBehaviourHandler cardRenderers;
    public OobletStats oobletToView;
    public Mesh msh;
    public Texture2D tex;
    public ContainedText header;
    public Transform oobletHook;
    public void RecordInstance() { instance = this; }

    public void Update()
    {
        if (closing) { return; }

        // Drawing sits before the opening check, so the model is also shown during the open
        // animation.
        oobletToView.UIOoblet().BeDrawn(oobletHook);

        if (opening) { return; }
        if (UIManager.I().highestModal != this) { return; }

        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }

    }

    public override void OnPanelIsClosing()
    {
        foreach (var rum in GetComponentsInChildren<RenderUIMesh>())
        {
            rum.End(0.2f);
        }
    }

    public void Init(OobletStats ooblet)
    {
        oobletToView = ooblet;
        var moveCount = ooblet.moveSet.moves.Length;

        cardRenderers.renderDelegate += RenderCard;
        cardRenderers.FillList(moveCount);

        header.SetText(ooblet.nickName + "'s dance moves");
    }

    void RenderCard(int index, Transform root)
    {
        var component = root.GetComponentInChildren<RenderUIMesh>();
        var move = oobletToView.moveSet.moves[index].moveObj;
        bool unlocked = oobletToView.moveSet.moves[index].hasBeenUnlocked;

        // Every card first renders the shared mesh and texture. Unlocked cards then have that
        // rendered mesh changed for their move.
        component.Render(msh, null, tex);
        root.Find("nameOfCard_unlocked").gameObject.SetActive(unlocked);
        root.Find("nameOfCard_locked").gameObject.SetActive(!unlocked);
        if (unlocked)
        {
            root.Find("nameOfCard_unlocked").GetComponent<ContainedText>().SetText(move.visualName);
            OtugItem.SpecialMeshRender_Static(component.GetRendereredMesh(), move);
        }
        else
        {
            root.Find("nameOfCard_locked").GetComponent<ContainedText>().SetText("?");
        }
    }
}
