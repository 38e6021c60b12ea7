/*
 * Lists quests from QuestManager, either all of them or only those for one of two HUD types, as
 * chosen by showType. Refresh fetches the list, hides the section when a HUD-filtered list is
 * empty, and wires the ListBehaviourHandler callbacks. It then fills at most MaxNum() rows and
 * forces a layout rebuild and resize. Each row is drawn by Static_RenderQuest, which is static and
 * needs only a Transform with the expected children ("bg/text", "bg", "portrait_bg/portrait") and
 * a QuestStatus. In modal mode, selecting a row moves a details panel level with it, listing the
 * items of a fetchNew subquest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestSection : MonoBehaviour
{
    public enum ShowType { all, justHUD, justGotsaplop };
    public ShowType showType = ShowType.all;
    public ListBehaviourHandler lbh;
    List<QuestStatus> quests;
    /// <summary>
    /// -1 means MaxNum() supplies the default: 3 rows for ShowType.all and 5 for either HUD mode.
    /// </summary>
    public int maxNum = -1;
    public GameObject seeMore;
    public bool modal;
    public MyContentSizeFitter fitter;
    public RectTransform detailsIfApplicable;

    // Use this for initialization
    public void Init()
    {
        Refresh();
    }

    public static List<QuestStatus> GetQuests(ShowType showType)
    {
        if (showType == ShowType.all)
        {
            return QuestManager.I().quests;
        }
        else
        {
            return QuestManager.I().GetHUDQuests(showType == ShowType.justHUD ? QuestData.HUDType.normalHUD : QuestData.HUDType.gotsaplopHUD);
        }
    }

    public bool HasQuests()
    {
        return GetQuests(showType).Count > 0;
    }

    public void Refresh()
    {
        // isListed is true for the two HUD-filtered modes, and only those modes hide the section
        // when no quests exist; ShowType.all stays active even with an empty list.
        bool isListed = showType != ShowType.all;

        quests = GetQuests(showType);
        if (quests == null || quests.Count == 0)
        {
            if (isListed)
            {
                gameObject.SetActive(false);
                return;
            }
        }
        gameObject.SetActive(true);
        // The see-more object is turned off only in ShowType.all when every quest fits; Refresh
        // never turns it back on. With the default limit of 3, three quests hide it, while four
        // leave it as it was.
        if (!isListed && (quests == null || quests.Count <= MaxNum()))
        {
            if (seeMore != null)
            {
                seeMore.SetActive(false);
            }
        }
        // Clearing first stops repeated Refresh calls from attaching the same callbacks again.
        lbh.ResetDelegates();
        lbh.renderDelegate += RenderQuest;
        lbh.submitDelegate += ChooseQuest;
        if (modal)
        {
            lbh.selectDelegate += SelectQuest;
            lbh.deselectDelegate += DeselectQuest;
        }
        // The row count is clamped to the limit, e.g. 7 quests with a limit of 5 give 5 rows. Row
        // i draws quests[i], so the rows show the first quests in list order.
        lbh.FillList(Mathf.Clamp(quests.Count, 0, MaxNum()));

        LayoutRebuilder.ForceRebuildLayoutImmediate(lbh.transform as RectTransform);
        if (fitter)
        {
            fitter.Resize(true);
        }
    }

    void DeselectQuest(int index, Transform root)
    {
        if (detailsIfApplicable == null)
        {
            return;
        }
        detailsIfApplicable.gameObject.SetActive(false);
    }

    void SelectQuest(int index, Transform root)
    {
        if (detailsIfApplicable == null)
        {
            return;
        }
        // The old anchored X is restored after copying the row's position, so the panel only moves
        // vertically to line up with the selected row.
        Vector2 old = detailsIfApplicable.anchoredPosition;
        bool hasDetails = GetTooltippableSubQuest(quests[index]) != null;

        detailsIfApplicable.gameObject.SetActive(hasDetails);
        detailsIfApplicable.position = root.position;
        detailsIfApplicable.anchoredPosition = new Vector2(old.x, detailsIfApplicable.anchoredPosition.y);
        if (hasDetails)
            Static_RenderTooltip(detailsIfApplicable, quests[index]);
    }

    int MaxNum()
    {
        if (maxNum == -1)
        {
            return showType == ShowType.all ? 3 : 5;
        }
        return maxNum;
    }

    public static void Static_RenderQuest_NotRunning(Transform root, QuestStatus questToShow)
    {
        // The first subquest is described with a null status, which suits a quest that has not
        // started yet.
        string desc = questToShow.SubQuests()[0].SubQuestDescription(null, false);
        root.Find("bg/text").GetComponent<ContainedText>().SetText(desc);

        root.GetComponent<MyContentSizeFitter>().Resize(false);
    }

    public static void Static_RenderQuest(Transform root, QuestStatus quest, bool showNPCHead = true)
    {
        quest.SetDesc();

        string txt = "";
        if (quest.questData.questType == QuestType.gotsaplopOrder)
        {
            txt = quest.QuestDescription();
        }
        else
        {
            // When every subquest is complete (index -1), the last subquest is described instead.
            // With no subquests, the result is "err", and the existing text is left in place.
            int index = quest.IndexOfFirstIncompleteSubQuest();
            if (index == -1 && quest.SubQuests() != null)
            {
                index = quest.SubQuests().Length - 1;
            }
            SubQuest first = index == -1 ? null : quest.SubQuests()[index];
            txt = first == null ? "err" : first.SubQuestDescription(quest.subquestStatuses[index], false);
        }

        if (txt != "err")
        {
            root.Find("bg/text").GetComponent<ContainedText>().SetText(txt);
        }
        root.GetComponent<MyContentSizeFitter>().Resize(false);
        ColorQuest(root.Find("bg"), quest);

        NPCName npc = quest.npc;
        // The portrait is filled only when the quest has an NPC and the caller asks for it;
        // otherwise the whole portrait background is hidden. RenderQuest passes false, so list
        // rows never show a head.
        if (npc != NPCName.nobody && showNPCHead)
        {
            root.Find("portrait_bg/portrait").GetComponent<Image>().sprite = StaticNPCData.Get(npc).portrait;
            root.Find("portrait_bg/portrait").GetComponent<Image>().SetNativeSize();
        }
        else
        {
            root.Find("portrait_bg").gameObject.SetActive(false);
        }
    }

    static SubQuest GetTooltippableSubQuest(QuestStatus quest)
    {
        SubQuest first = quest.FirstIncompleteSubQuest();
        // Only a fetchNew subquest has a tooltip; any other type returns null, which SelectQuest
        // uses to keep the details panel hidden.
        return first.type == SubQuest.SubQuestType.fetchNew ? first : null;
    }
    static void Static_RenderTooltip(Transform details, QuestStatus quest)
    {
        UI_List list = details.GetComponentInChildren<UI_List>();
        SubQuest first = GetTooltippableSubQuest(quest);
        if (first == null)
        {
            return;
        }

        ItemLibrary.ItemAndAmount[] items = first.itemGroup.items;
        // A null item array counts as zero items, and the list is still resized to that count
        // before returning.
        int count = items == null ? 0 : items.Length;
        list.ResizeTo(count);
        if (count == 0)
        {
            return;
        }
        for(int i=0; i<count; i++)
        {
        list.items[i].transform.Find("itemIcon").GetComponent<Image>().sprite = items[i].itm.sprite;
        list.items[i].transform.Find("itemName").GetComponent<TMP_Text>().text = items[i].itm.DisplayName(false);

        }
    }

    /// <summary>
    /// renders a quest within a list item UI
    /// </summary>
    /// <param name="index">index within list</param>
    /// <param name="root">parent of quest UI display</param>
    public void RenderQuest(int index, Transform root)
    {
        Static_RenderQuest(root, quests[index], false);
    }

    public static void ColorQuest(Transform btn, QuestStatus quest)
    {
        // The colour index wraps with modulo, e.g. color 7 with 5 entries picks entry 2, and that
        // entry's B value is applied.
        btn.GetComponent<Image>().color = QuestLibrary.Get().questColours[quest.color % QuestLibrary.Get().questColours.Length].B;
    }

    public void ChooseQuest(int index, Transform root)
    {
    }
}
