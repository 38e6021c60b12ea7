/*
 * Shows a scrollable list of ooblets with name, level, XP meter and status, and draws each
 * ooblet's UI model into its row every frame. Init sets the row prefab and tooltip labels and
 * hooks the list handler's delegates, and Refresh supplies the data and fills rows. Callers set
 * submit, alternate submit and hover callbacks, each receiving the ooblet at the row index.
 */
using System.Collections.Generic;
using UnityEngine;

public class OobletListRenderer : MonoBehaviour
{
    /// <summary>
    /// When true, rows for ooblets assigned to a coop or processor are greyed out.
    /// </summary>
    [System.NonSerialized] public bool greyOutBusyOoblets = false;
    public ListBehaviourHandler list;
    List<OobletStats> ooblets;
    public GameObject prefab;
    public UI_Panel panelIBelongTo;

    System.Action<OobletStats> submitAction;
    System.Action<OobletStats> hoverAction;
    System.Action<OobletStats> altSubmitAction;

    public void RenderOoblet(int index, Transform root)
    {
        OobletStats stats = ooblets[index];
        if (stats == null)
        {
            root.Find("btn/oobletName/GameObject/name").GetComponent<TMPro.TMP_Text>().text = "null";
            return;
        }

        root.Find("btn/oobletName/GameObject/name").GetComponent<TMPro.TMP_Text>().text = stats.nickName;
        root.Find("btn/oobletLevel/GameObject/n").GetComponent<TMPro.TMP_Text>().text = "lvl" + stats.level;
        // The meter shows current XP against the target for the next level, for example 40 of 100.
        float xph = stats.XP;
        float nxph = stats.oobletType.XPTargetForNextMobletLevel(stats.level);
        root.GetComponentInChildren<UI_LinearMeter>().SetValues(xph, nxph);

        TMPro.TMP_Text statusHand = root.Find("btn/status/n").GetComponent<TMPro.TMP_Text>();
        string line = "";
        // Known statuses get short labels; any other status falls back to its enum name.
        switch (stats.status)
        {
            case OobletStats.Status.following:
                line = "following";
                break;
            case OobletStats.Status.atHome:
                line = "at home";
                break;
            case OobletStats.Status.oobcoop_new:
                line = "coop";
                break;
            case OobletStats.Status.workingAtProcessor:
                line = "busy";
                break;
            case OobletStats.Status.inWildlands:
                line = "wildlands";
                break;
            default:
                line = stats.status.ToString();
                break;
        }
        statusHand.text = line;
        GraphicsLibrary.GreyOut(root.gameObject, stats.AssignedToCoopOrProcessor() && greyOutBusyOoblets, true);
    }

    internal void SetHoverAction(System.Action<OobletStats> _hoverAction)
    {
        hoverAction = _hoverAction;
    }

    internal void SetSubmitAction(System.Action<OobletStats> _submitAction)
    {
        submitAction = _submitAction;
    }

    internal void SetAltSubmitAction(System.Action<OobletStats> _altSubmitAction)
    {
        altSubmitAction = _altSubmitAction;
    }

    internal void Init(List<OobletStats> oobs, string tooltipA, string tooltipB)
    {
        // The prefab copy becomes the list's source item, and its tooltips take tooltipA and
        // tooltipB as the A and X button labels.
        list.uiList.sourceItem = GameObject.Instantiate(prefab, list.uiList.transform);
        foreach (ToolTippableUI ttp in list.uiList.sourceItem.GetComponentsInChildren<ToolTippableUI>())
        {
            ttp.aButton = tooltipA;
            ttp.xButton = tooltipB;
        }
        ooblets = oobs;
        list.renderDelegate += RenderOoblet;
        list.submitDelegate += SubmitOoblet;
        // Right click and the X button both go to the alternate submit callback.
        list.rightClickDelegate += AltSubmitOoblet;
        list.xButtonDelegate += AltSubmitOoblet;
        list.selectDelegate += SelectOoblet_Index;
    }

    internal void Refresh(List<OobletStats> oobs)
    {
        ooblets = oobs;
        // While inactive, only the data is replaced and no rows are filled.
        if (gameObject.activeSelf)
        {
            list.FillList(ooblets.Count);
        }
    }

    void SelectOoblet_Index(int index, Transform root)
    {
        hoverAction?.Invoke(ooblets[index]);
    }

    public void AltSubmitOoblet(int index, Transform root)
    {
        altSubmitAction?.Invoke(ooblets[index]);
    }

    public void SubmitOoblet(int index, Transform root)
    {
        submitAction?.Invoke(ooblets[index]);
    }

    public SimpleScroller2 scroller;
    public const float scrollMask_upperPadding = 50;
    public const float scrollMask_lowerPadding = 0;

    internal void SelectFirstOoblet()
    {
        if(ooblets == null || ooblets.Count == 0)
        {
            return;
        }
        // Passes a null root, which SelectOoblet_Index does not use.
        SelectOoblet_Index(0, null);
    }

    private void Update()
    {
        // Drawing pauses while the owning panel opens or closes. Rows are matched to ooblets by
        // index, so uiList.items needs an entry for each ooblet.
        if (panelIBelongTo.opening || panelIBelongTo.closing)
        {
            return;
        }
        if (gameObject.activeInHierarchy)
        {
            for (int i = 0; i < ooblets.Count; i++)
            {
                OobletStats oobletType = ooblets[i];
                if (oobletType == null)
                {
                    continue;
                }
                Transform hook = list.uiList.items[i].transform.Find("btn/mobletHook");
                DrawOoblet(hook, oobletType);
            }
        }
    }

    public void DrawOoblet(Transform hook, OobletStats oobletStats)
    {
        // Only rows for which IsOutsideBounds returns -1 are drawn; the check uses a padding of 50
        // at the top and 0 at the bottom of the scroll mask.
        if (scroller.IsOutsideBounds(hook as RectTransform, scrollMask_upperPadding, scrollMask_lowerPadding) != -1)
        {
            return;
        }
        UIOoblet ooble = oobletStats.UIOoblet(1);
        ooble.BeDrawn(hook);
    }
}
