/*
 * Lists town projects as rows in a ListBehaviourHandler, optionally sorted by status. Status turns
 * each project's state into a code (0 active, 1 available, 2 locked, 3 hidden, 4 complete). That
 * code picks the row label and indexes all three color arrays, so each array needs at least five
 * entries. Submitting a row whose code is not 2 opens the task-initiate panel for it. Cancel
 * closes the panel only when it is the top modal and not opening or closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TownProjects;

public class UI_TinstleTasks_New : UI_Panel, IRecordInstance
{
    public static UI_TinstleTasks_New instance;
    public List<TownProjects.TownProjectTag> showThese;
    public Color[] bgColors;
    public Color[] tagColors;
    public Color[] textColors;
    public ListBehaviourHandler lbh;

    public bool sort;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init()
    {
        if (sort)
        {
            // The sort runs in place on this panel's list. Ascending order puts active projects
            // first and completed ones last.
            showThese.Sort(Compare);
        }

        lbh.renderDelegate += RenderTP;
        lbh.submitDelegate += SubmitTP;
        lbh.FillList(showThese.Count);
    }

    public static List<TownProjectTag> GetShowThese()
    {
        // Reads the list stored on the panel prefab rather than on an open instance.
        return UIManager.I().GetPanelPrefabByType(typeof(UI_TinstleTasks_New)).GetComponent<UI_TinstleTasks_New>().showThese;
    }

    private int Compare(TownProjectTag x, TownProjectTag y)
    {
        return Status(TownProjectState.Get(x)).CompareTo(Status(TownProjectState.Get(y)));
    }

    private void SubmitTP(int index, Transform root)
    {
        if (Status(TownProjectState.Get(showThese[index])) == 2) { return; }
        UIManager.I().GetPanel<UI_TinstleTaskInitiate>(index: 1).Init_NoCam(showThese[index]);
        UI_TinstleTaskInitiate.instance.NoButton();
        UI_TinstleTaskInitiate.instance.DisplayBeaconMessage();
    }

    private static int Status(TownProjectState tp)
    {
        switch (tp.Status)
        {
            case TownProjectStatus.available:
                return tp.EV().IsLocked() ? 2 : 1;
            case TownProjectStatus.hidden:
                return 3;
            case TownProjectStatus.done:
                return 4;

            case TownProjectStatus.active:
            case TownProjectStatus.activeSeen:
                return 0;
        }

        // Any status not listed falls back to 2, the locked code.
        return 2;
    }

    private void RenderTP(int index, Transform root)
    {
        RenderTP_S(showThese[index], root, bgColors, tagColors, textColors);
    }

    /// <summary>
    /// This overload is for callers outside the panel and takes the colors from the prefab.
    /// </summary>
    public static void RenderTP_S(TownProjectTag tag, Transform root)
    {
        UI_TinstleTasks_New ttnew = UIManager.I().GetPanelPrefabByType(typeof(UI_TinstleTasks_New)).GetComponent<UI_TinstleTasks_New>();
        RenderTP_S(tag, root, ttnew.bgColors, ttnew.tagColors, ttnew.textColors);
    }

    private static void RenderTP_S(TownProjectTag tag, Transform root, Color[] bgColors, Color[] tagColors, Color[] textColors)
    {
        string s = TownProject.Get(tag).projectDescription;
        ContainedText ct = root.Find("btn/bg/taskName_container").GetComponent<ContainedText>();

        int stat = Status(TownProjectState.Get(tag));

        // For example, an available project whose EV is locked gets code 2, the label "locked" and
        // the third color of each array.
        string stts = new string[] { "active", "available", "locked", "hidden", "complete" }[stat];

        ct.SetText(stat == 3 ? s : s);
        root.Find("btn/bg").GetComponent<Image>().color = bgColors[stat];
        root.Find("btn/bg/tag/bg").GetComponent<Image>().color = tagColors[stat];
        ct.textComponent.color = textColors[stat];
        root.Find("btn/bg/tag").GetComponent<ContainedText>().SetText(stts);
    }

    private void Update()
    {
        if (closing || opening) { return; }
        if (UIManager.I().highestModal != this) { return; }

        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }

}
