/*
 * Holds a quest's authored definition: its subquests, type, dialogue, broadcast hooks, HUD
 * settings, rewards and tags, plus helpers that query the tags and the deposit settings of its
 * fetchNew subquests. ShortDescription fills the description in from a live QuestStatus.
 */
using System;
using UnityEngine;

public class QuestData : ReferenceableObject
{
    [TextArea(1, 14)]
    public string shortDescription;
    public bool useRuntimeSubquests;
    public SubQuest[] subQuests;
    public QuestType questType;

    public DialogueGroup dialogue_ifApplicable;
    public bool dailyFromNPC;

    public float header_broadcastOptions;
    public string broadcastMethod_onBegin;
    public string broadcastParameter_onBegin;
    public string broadcastMethod_onComplete;
    public string broadcastParameter_onComplete;
    public string broadcastMethod_onFulfil;
    public string broadcastMethod_onTick;

    public float header_alertAndHUDSettings;
    public bool beckonOnFulfil;
    public HUDType hudType;
    public SceneTag fancyHUD_ifApplicable;

    public Reward[] reward;

    public string rewardText_fromImporter;

    public Reward[] preQuestItemRecieve;

    public QuestTag[] questTags;
    public Clubhouse clubhouseIfClubhouseQuest;
    public bool autoComplete;

    public bool IsClubhouseQuest()
    {
        return (IsTagged(QuestTag.clubhouse));
    }

    public bool IsDailyChallenge()
    {
        return IsTagged(QuestTag.dailyChallenge);
    }

	bool IsTagged(QuestTag tag)
	{
		// A null tag array counts as empty, so an untagged quest answers false to every tag check.
		for (int i = 0; i < (questTags == null ? 0 : questTags.Length); i++)
		{
			if (questTags[i] == tag) { return true; }
		}
		return false;
	}


    public void OnComplete_QuestTagBehaviour()
    {
        // Only the dubblesSign tag has a completion effect: it turns on the matching SystemToggle
        // flag.
        for(int i = 0; i < (this.questTags == null ? 0 : this.questTags.Length); i++)
        {
            QuestTag q = questTags[i];
            if (q == QuestTag.dubblesSign)
            {
                SystemToggle.Get().dubblesSign = true;
            }
        }
    }

    public bool IsDepositQuest()
    {
        // Only the first fetchNew subquest with useDeposit decides; GetDepositID uses the same
        // test, so it returns that subquest's depositID, and "err" when IsDepositQuest would be
        // false.
        for (int i = 0; i < subQuests.Length; i++)
        {
            if (subQuests[i].type == SubQuest.SubQuestType.fetchNew)
            {
                if (subQuests[i].useDeposit)
                {
                    return true;
                }
            }
        }
        return false;
    }


    public string GetDepositID()
    {
        for (int i = 0; i < subQuests.Length; i++)
        {
            if (subQuests[i].type == SubQuest.SubQuestType.fetchNew)
            {
                if (subQuests[i].useDeposit)
                {
                    return subQuests[i].depositID;
                }
            }
        }
        return "err";
    }

    public string ShortDescription(QuestStatus qs)
    {
        // Every [useCurSubquest] token is replaced by the description of the status's current
        // subquest; text without the token is returned unchanged.
        return shortDescription.Replace("[useCurSubquest]", qs.DescriptionOfCurrentSubQuest());
    }

    public enum HUDType
    {
        none,
        fancy,
        normalHUD,
        gotsaplopHUD
    }

    public enum QuestTag
    {
        gotsaplop,
        clubhouse,
        dailyChallenge,
        dubblesSign
    }
}
