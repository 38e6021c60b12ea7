/*
 * Summary panel that draws a preview ooblet for the herds logged in the newBadgetown_whitebox
 * region. Init builds one preview from each herd's first ooblet, removes duplicates with
 * ClearDuplicates and sizes the list to match. Update draws each preview into its row's hk child,
 * and the done button closes the panel and any generic modal before handing on to the day summary.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_OobletSummary : UI_Panel, IRecordInstance
{
    public static UI_OobletSummary instance;
    public ListBehaviourHandler lbh;
    public TMP_Text msg;
    public UIOoblet[] drawThese;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init()
    {
        drawThese = new UIOoblet[RegionLog.Get(SceneTag.newBadgetown_whitebox).herdLogs.Length];
        for(int i = 0; i < drawThese.Length; i++)
        {
            OobletStats o = RegionLog.Get(SceneTag.newBadgetown_whitebox).herdLogs[i].ooblets[0];
            // The preview comes from the species of the herd's first ooblet, indexed by that
            // ooblet's rarity.
            drawThese[i] = OobletLibrary.Get().GetOobletType(o.oobletType.species).GetVariationPreviewHelpers()[(int)o.rarity].UIOoblet(0, true);
        }
        drawThese = HelperMonkey.ClearDuplicates(drawThese);
        lbh.FillList(drawThese.Length);
    }

    public void Update()
    {
        // Rows match drawThese because Init filled the list to its length.
        for(int i = 0; i < lbh.uiList.items.Length; i++)
        {
            drawThese[i].BeDrawn(lbh.uiList.items[i].transform.Find("hk"));
        }
    }

    public void DoneBtn()
    {
        if (closing || opening) return;
        End();
    }

    void End()
    {
        BeginClose();
        UI_GenericModal.CloseIfInstanced();
        UI_DaySummary.ActionIfApplicable();
    }
}
