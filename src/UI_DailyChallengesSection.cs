/*
 * Renders the daily challenges as one list row each, with an icon, a zowies reward, a progress
 * meter and a description. Hover tooltips are wired only when the section is not inside a modal.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_DailyChallengesSection : MonoBehaviour
{
	public ListBehaviourHandler lbh;
	bool init;

	public bool inModal;
	
	public const uint zowiesColor = 0xFF5533;
	
	public void Refresh() {
		// Delegates are attached only once; a null challenge array yields an empty list.
		if (!init) { Init();}
		lbh.FillList(QuestManager.I().dailyChallenges == null ? 0 : QuestManager.I().dailyChallenges.Length);
	}

	void Init() {
		lbh.renderDelegate += RenderDaily;
		if (!inModal) {
			lbh.mouseEnterDelegate += ShowTT;
			lbh.mouseExitDelegate += HideTT;
		}
		init = true;
	}
	
	/// <summary>
	/// The tooltip is moved down out of view instead of being deactivated.
	/// </summary>
	void HideTT(int index, Transform root) {
		(root.Find("tooltip") as RectTransform).anchoredPosition = new Vector2(0,-200);
	}

	void ShowTT(int index, Transform root) {
		(root.Find("tooltip") as RectTransform).anchoredPosition = new Vector2(0,98.6f);
		Desc(root, QuestManager.I().dailyChallenges[index]);
	}

	public void RenderDaily(int index, Transform root) {
		var icon = root.Find("bg/icon").gameObject;
		var iconNpc = root.Find("bg/icon_npc").gameObject;
		var daily = QuestManager.I().dailyChallenges[index];
		bool complete = daily.totallyComplete;
		Sprite sprite = daily.template.Icon(daily.quest.SubQuests()[0]);
		icon.GetComponent<Image>().sprite = sprite;
		iconNpc.GetComponent<Image>().sprite = sprite;
		// A sprite whose name contains "portrait_" is shown in the NPC icon slot instead.
		bool isNpcSpirit = sprite != null && sprite.name.Contains("portrait_");
		icon.SetActive(!isNpcSpirit);
		iconNpc.SetActive(isNpcSpirit);
		root.Find("bg/zowiesBg/text").GetComponent<TMP_Text>().text = daily.Zowies().ToString();
		root.Find("bg/zowiesBg").gameObject.SetActive(!complete);
		root.Find("bg/zowiesBgComplete").gameObject.SetActive(complete);;
		
		// A completed challenge shows a full 1/1 meter and the completed zowies badge.
		root.GetComponentInChildren<UI_LinearMeter>().SetValues(complete ? 1 : daily.NumberDone(), complete ? 1 : daily.NumberTarget());
		Desc(root, daily);
	}

	void Desc(Transform root, QuestManager.DailyChallenge d) {
		string colHex = "FFB908";
		string desc = d.template.Description(d);
		// First wraps the [n] placeholder in colored markup, then replaces it with "done /
		// target", so "Catch [n]" at 2 of 5 reads "Catch 2 / 5" inside the markup.
		desc = desc.Replace("[n]", "<size=150%><voffset=-2><color=#"+colHex+">"+"[n]"+"</color><voffset=0></size>");
		string num = d.NumberDone().ToString() + " / " + d.NumberTarget().ToString();
		desc = desc.Replace("[n]",num );
		root.GetComponentInChildren<ContainedText>(true).SetText(desc);
	}
}
