/*
 * Shows a floating info box for one badge, with its progress text, a progress meter and a list of
 * its rewards. Each frame the box follows the selected badge's transform, and the panel closes
 * once the badges panel closes. The static RenderReward fills one reward row according to its type
 * and can be used without an instance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class UI_BadgeInfo : UI_Panel, IRecordInstance
{
  public static UI_BadgeInfo instance;
	public GameObject infoBox;
	Transform selectedBadgeRoot;
	public ContainedText infoBox_desc;
	public UI_LinearMeter progressMeter;
	
	public MyContentSizeFitter[] fitters;
	public void RecordInstance() {instance = this;}

	Badges.BadgeObject currentBadge;
	
	public GameObject zeroPercent;

	public ListBehaviourHandler rewardsList;

	public void Render(Badges.BadgeTag tag, Transform root) {
		infoBox.SetActive(true);
		selectedBadgeRoot = root;

		currentBadge = Badges.BadgeObject.Get(tag);

		Badges.BadgeManager.I().BadgeIsAchieved(tag);
		Badges.BadgeManager.I().BadgeIsGot(tag);
		infoBox_desc.SetText(currentBadge.ProgressString(true));
		RenderRewards(currentBadge.Reward);
		// zeroPercent shows when the achieved value is below 1, which means zero or negative
		// progress.
		int achieved = currentBadge.ValAchieved();
		zeroPercent.SetActive(achieved < 1);
		progressMeter.HardSet(achieved, currentBadge.Target());
		RenderRewards(currentBadge.Reward);
		MyContentSizeFitter.RefitThese(fitters);
	}
	
	public void RenderRewards(Reward[] reward) {
		// The list calls back RenderReward(int, Transform), which indexes currentBadge.Reward, so
		// the array passed in must be that badge's rewards.
		rewardsList.Reset();
		rewardsList.renderDelegate += RenderReward;
		rewardsList.FillList(reward.Length);
	}

	void Update() {
		if (UI_GrumboireBadges.ClosedOrClosing()) {
			BeginClose();
		}
		// While a badge root is set, the box tracks it; once it is null, the box is hidden.
		if (selectedBadgeRoot != null) {
			infoBox.transform.position = selectedBadgeRoot.transform.position;
			return;
		}
		infoBox.SetActive(false);
	}
	public void RenderReward(int index, Transform root) {
		RenderReward(currentBadge.Reward[index],root);
	}
	public static void RenderReward(Reward reward, Transform root) {
		RectTransform _root = root as RectTransform;
		TMP_Text txt = root.Find("reward_simple").GetComponent<TMP_Text>();
		Image im = root.Find("icon").GetComponent<Image>();
		ContainedText con = root.Find("reward_sentence").GetComponent<ContainedText>();
		// This tint is the default, and recipes switch to a second tint while blueprints switch to
		// a third.
		Color col = HelperMonkey.HexToColor(0x5AEAAD);
		
		switch (reward.rewardType) {
			case Reward.RewardType.money:
				txt.text = reward.quantity.ToString();
				im.sprite = UILibrary.Get().gummiesSprite;
				break;
			case Reward.RewardType.item:
				txt.text = reward.item.DisplayName() + " x " + reward.quantity.ToString();
				im.sprite = reward.item.Sprite;
				break;
			case Reward.RewardType.customUnlock:
				// Custom unlocks hide the short text and icon, show the sentence instead, and
				// resize the row to fit the sentence container.
				con.gameObject.SetActive(true);
				txt.gameObject.SetActive(false);
				im.gameObject.SetActive(false);
				con.SetText(reward.customUnlockDescription_nonLocalized);
				_root.sizeDelta = con.container.sizeDelta;
				break;
			case Reward.RewardType.recipe:
				col = HelperMonkey.HexToColor(0xFFCD2B);
				CraftingRecipe reci = reward.item as CraftingRecipe;
				if (reci != null) { // should be!!
					im.sprite = reci.isBlueprint ? UILibrary.Get().blueprintsSprite : UILibrary.Get().recipesSprite;
					txt.text = reci.outItem.VisualName();
					if (reci.isBlueprint) {
						col = HelperMonkey.HexToColor(0x8FD5FF);
					}
				} else {
					txt.text = "err";
				}
				break;
			default:
				txt.text = "err";
				break;
		}
		root.GetComponent<Image>().color = col;
	}
}
