/*
 * Quest log panel that shows daily challenges and legacy quests. OpenIfApplicable opens it only
 * when at least one of the two has something to show. While open, Update blocks interaction during
 * open or close animations and closes the panel on cancel.
 */
using TMPro;
using UnityEngine;

public class UI_QuestPanel : UI_Panel, IRecordInstance
{
    public static UI_QuestPanel instance;
    public GameObject questsTitle;
    public QuestSection qs;
    public UI_DailyChallengesSection dc;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init()
    {
        dc.Refresh();
        qs.Refresh();
        // The quests title is hidden when there are no legacy quests, leaving only the challenges.
        questsTitle.SetActive(qs.HasQuests());
    }

    public void Update()
    {
        if (closing || opening)
        {
            this.GetCanvasGroup().interactable = false;
            return;
        }
        else
        {
            this.GetCanvasGroup().interactable = true;
            if (InputController.I().CancelBtn())
            {
                this.BeginClose();
            }
        }
    }

    public static void OpenIfApplicable()
    {
        if (Applicable())
        {
            UIManager.I().GetPanel<UI_QuestPanel>().Init();
        }
    }

    public static bool Applicable()
    {
        bool legacyQuestsShow = false;
        // A null quest list counts as zero quests.
        int questsCount = QuestSection.GetQuests(QuestSection.ShowType.justHUD)?.Count ?? 0;
        if(questsCount != 0)
        {
            legacyQuestsShow = true;
        }
        bool dailyChallengesShow = false;
        if (QuestManager.I().HasDailyChallenges())
        {
            dailyChallengesShow = true;
        }
        return (dailyChallengesShow || legacyQuestsShow);
    }
}
