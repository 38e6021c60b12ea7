/*
 * Fills one quest card from the QuestStatus in questToRender: the text fields, one list row per
 * subquest requirement, and a reward section that appears only when the quest has a reward.
 * ListBehaviourHandler creates the rows and calls RenderRequirement or RenderRewardItem with each
 * row's index and Transform. Each callback looks up children named "desc" and "sprite" under that
 * Transform. Start renders by itself only when questToRender is already assigned; otherwise
 * RenderQuest must be called after setting it. Once both lists are filled, the size fitters are
 * refitted and the card gets a small random tilt.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestRenderer : MonoBehaviour
{
    /// <summary>
    /// Each RenderQuest call gives this transform a random roll about Z of between -5 and 5
    /// degrees.
    /// </summary>
    public Transform rotateMe;

    public QuestStatus questToRender;
    public ContainedText questDescription;
    public ContainedText questName;

    public ListBehaviourHandler requirements_lbh;
    public ListBehaviourHandler rewards_lbh;
    public GameObject[] rewardSection;

    public MyContentSizeFitter[] sizeFitters;

    void Start()
    {
        if (questToRender == null)
        {
            return;
        }
        RenderQuest();
    }

    public void RenderQuest()
    {
        questName.SetText(questToRender.QuestDescription());
        questDescription.SetText(questToRender.QuestDescription());

        // The delegate is attached before FillList, so every requirement row FillList creates
        // reaches RenderRequirement with its index into SubQuests().
        requirements_lbh.renderDelegate += RenderRequirement;
        requirements_lbh.FillList(questToRender.SubQuests().Length);

        RenderReward();

        MyContentSizeFitter.RefitThese(sizeFitters);


        rotateMe.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-5f, 5f));
    }
    public void RenderReward()
    {
        bool hasReward = questToRender.HasReward();
        // Every object in rewardSection follows hasReward, so a quest without a reward hides the
        // whole section.
        foreach (GameObject g in rewardSection)
        {
            g.SetActive(hasReward);
        }
        if (hasReward)
        {
            rewards_lbh.renderDelegate += RenderRewardItem;
            rewards_lbh.FillList(questToRender.GetReward().Length);
        }
    }

    private void RenderRewardItem(int index, Transform root)
    {
        Reward r = questToRender.GetReward()[index];
        Image img = root.Find("sprite").GetComponent<Image>();
        TMP_Text text = root.Find("desc").GetComponent<TMP_Text>();
        switch (r.rewardType)
        {
            case Reward.RewardType.item:
                img.sprite = r.item.Sprite;
                text.text = r.Description_Item();
                break;
            case Reward.RewardType.money:
                img.sprite = UILibrary.Get().gummiesSprite;
                text.text = r.quantity.ToString() + " gummies";
                break;
            case Reward.RewardType.sticker:
                img.sprite = UILibrary.Get().stickiesSprite;
                text.text = r.quantity.ToString() + " stickies";
                break;
        }
    }

    public void RenderRequirement(int index, Transform root)
    {
        CollectableItem item =
            questToRender.SubQuests()[index].item;

        TMP_Text textObj = root.Find("desc").GetComponent<TMP_Text>();
        // Rows with an item keep a 40-unit left margin for the icon; rows without one get no
        // margin, because their sprite is hidden below.
        textObj.margin = new Vector4(item == null ? 0 : 40, 0, 0, 0);
        textObj.text = questToRender.SubQuests()[index].SubQuestDescription(questToRender.subquestStatuses[index], false);

        if (item != null)
            root.Find("sprite").GetComponent<Image>().sprite = item.Sprite;
        root.Find("sprite").gameObject.SetActive(item != null);

    }
}
