/*
 * Lists the town projects of the current bundle and draws each one as a row. Init reads the
 * current bundle index from WorldManager, fills the rewards text and the project array, and drives
 * ListBehaviourHandler. The list's render callback goes through the instance RenderTownProject
 * into the static one. The static renderer combines TownProjectState and TownProject for a tag:
 * RenderQuestDescription writes the to-do text, then the title, description, checkbox and reward
 * text are set and the row is resized.
 */
using TownProjects;
using UnityEngine;

public class UI_TinstlesTasks : MonoBehaviour
{
    public ListBehaviourHandler lbh;
    public TMPro.TMP_Text bundleTitle;
    public TownProject[] townProjects;
    public GameObject main;
    public TMPro.TMP_Text nextBundleRewards;
    public TMPro.TMP_Text noProjects;

    public void Init()
    {
        // A bundle index of -1 means no bundle is active, so the list stays empty and only the
        // placeholder text shows.
        if (WorldManager.I().currentTownProjectBundle == -1)
        {
            main.SetActive(false);
            noProjects.text = "There's nothing to see here yet";
            return;
        }
        // The rewards text comes from the bundle after the current one (index + 1), while the
        // listed projects come from the current bundle.
        nextBundleRewards.text = UnlockLibrary.Get().townProjectBundles_v2[WorldManager.I().currentTownProjectBundle + 1].description2;
        townProjects = UnlockLibrary.Get().townProjectBundles_v2[WorldManager.I().currentTownProjectBundle].GetProjects();
        // The instance overload adapts the list's (index, root) callback to the static tag-based
        // renderer, and it is attached before FillList draws the rows.
        lbh.renderDelegate += RenderTownProject;
        lbh.FillList(townProjects.Length);
        int upcount = 0;
        for (int i = 0; i < townProjects.Length; i++)
        {
            if (townProjects[i].IsDone())
            {
                upcount++;
            }
        }
    }

    public static void SetTitle(Transform titleTr, string desc)
    {
        ContainedText ct = titleTr.GetComponent<ContainedText>();
        TMPro.TMP_Text tmp = titleTr.GetComponent<TMPro.TMP_Text>();
        if (ct != null)
        {
            ct.SetText(desc);
        }
        if (tmp != null)
        {
            tmp.text = desc;
        }
    }

    public static void RenderTownProject(TownProjectTag tag,Transform root, int additionalHeight = 100)
    {
        ContainedText task = root.Find("bg/todo_container").GetComponent<ContainedText>();
        TownProjectState tpState = TownProjectState.Get(tag);
        TownProject tp = TownProject.Get(tag);
        RenderQuestDescription(tpState, task);
        bool done = tp.IsDone();
        SetTitle(root.Find("bg/title"), tp.projectDescription);
        UI_Panel.SetText("desc", root, tp.description);
        Transform checkbox = root.Find("bg/checkbox/check");
        if (checkbox != null)
        {
            checkbox.gameObject.SetActive(done);
        }
        string rtext = tp.description;
        // The [u] marker in the description becomes a colored "Unlocks:" label in the reward slot.
        rtext = rtext.Replace("[u]", "<color=#5AC6CA>Unlocks: </color>");
        UI_Panel.SetText("reward", root, rtext);
        // Row height is additionalHeight plus the to-do container's height. For example, a
        // 180-high container with the default 100 gives a 280-high row.
        Vector2 sizeDelta = ((RectTransform)root).sizeDelta;
        sizeDelta.y = additionalHeight + task.container.sizeDelta.y;
        
        ((RectTransform)root).sizeDelta = sizeDelta;
    }

    public static void RenderQuestDescription(TownProjectState townProject, ContainedText questDescCT)
    {
        // A quest in play shows its current sub-quest with a bullet. Without one, the project's
        // quest template supplies its first sub-quest, with no bullet.
        bool questInPlay = true;
        QuestStatus qs = townProject.GetAssociatedQuest();
        if (qs == null)
        {
            questInPlay = false;
            qs = TownProject.Get(townProject.id).questTemplate;
        }

        string taskRT = QuestToDo(qs, questInPlay);
        questDescCT.SetText(taskRT);
    }

    public void RenderTownProject(int index, Transform root)
    {
        RenderTownProject(townProjects[index].townProjectTag, root);
    }

    private static string QuestToDo(QuestStatus qs, bool currentlyRunning)
    {
        if (qs == null)
        {
            return "";
        }
        if (currentlyRunning)
        {
            return "• " + qs.DescriptionOfCurrentSubQuest();
        }
        else
        {
            return qs.DescriptionOfFirstSubQuest();
        }
    }
}
