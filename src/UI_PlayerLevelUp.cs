/*
 * Fanfare panel with two modes. The level-up mode lists tinstle tasks newly opened by the levels
 * just reached. The generic mode shows a caller-supplied title and message. Closing through
 * DoneBtn runs a follow-up for the mode, either closing the generic modal or opening the ooblet
 * summary, and then calls onClose if one is set.
 */
using System.Collections.Generic;
using TMPro;
using TownProjects;
using UnityEngine;

public class UI_PlayerLevelUp : UI_Panel, IRecordInstance
{
    public static UI_PlayerLevelUp instance;
    public TMP_Text[] fanfareText;
    public ListBehaviourHandler lbh;
    public TMP_Text msg;
    List<TownProjectTag> tps;


    public Mode mode;   

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init_PlayerLevelUp(List<int> levelUpsHappened)
    {
        mode = Mode.playerLevelUp;
        for (int i = 0; i < fanfareText.Length; ++i)
        {
            fanfareText[i].text = "you leveled up!";
        }

        List<TownProjectTag> spot = UI_TinstleTasks_New.GetShowThese();
        tps = new List<TownProjectTag>();
        foreach (TownProjectTag tag in spot)
        {
            TownProject project = TownProject.Get(tag);
            // A task is listed only when it isn't locked, has a nonzero level requirement, has
            // unlock requirements, and its level is one of those just gained. For example, with
            // levelUpsHappened {4, 5}, a task needing level 5 is listed and one needing level 6 is
            // not.
            if (!TownProjectState.Get(tag, true).EV().IsLocked() && project.playerLevelRequirement != 0 && project.unlockRequirements_v2.Length != 0)
            {
                if (levelUpsHappened.Contains(project.playerLevelRequirement))
                {
                    tps.Add(tag);
                }
            }
        }

        msg.text = (tps.Count == 0) ? "Great job!" : "There are new tinstle tasks:";

        // One row is drawn by RenderTP for each matching task. With an empty list the message
        // reads "Great job!" instead.
        lbh.renderDelegate += RenderTP;
        lbh.FillList(tps.Count);
    }

    public void Init_Generic(string t, string m)
    {
        mode = Mode.generic;

        for (int i = 0; i < fanfareText.Length; ++i)
        {
            fanfareText[i].text = t;
        }

        msg.text = m;
    }

    void RenderTP(int index, Transform root)
    {
        UI_TinstleTasks_New.RenderTP_S(tps[index], root);
    }

    public void DoneBtn()
    {
        // Presses during the open or close animation are ignored, so End can't run twice for one
        // showing.
        if (closing || opening)
        {
            return;
        }
        End();
    }

    public delegate void OnClose();
    public OnClose onClose;

    void End()
    {
        BeginClose();
        switch (mode)
        {
            case Mode.generic:
                UI_GenericModal.CloseIfInstanced();
                break;
            case Mode.playerLevelUp:
                UIManager.I().GetPanel<UI_OobletSummary>().Init();
                break;
        }
        if (onClose != null)
        {
            onClose();
        }
    }

    public enum Mode
    {
        generic,
        playerLevelUp
    }
}
