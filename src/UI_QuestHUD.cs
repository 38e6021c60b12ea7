/*
 * Heads-up list of the current HUD quest's sub-quests, with one row per sub-quest drawn by
 * QuestHUD_Requirement. The panel closes itself once the game HUD is missing or closing.
 * TryRefreshQUestHUD opens it when such a quest exists and refreshes it if it is open.
 */
using UnityEngine;

public class UI_QuestHUD : UI_Panel , IRecordInstance {
	public static UI_QuestHUD instance;
	public ListBehaviourHandler questRequirements;

	private QuestStatus quest;
	
	public void RecordInstance() {
		instance = this;
	}

	void Start() {
		Refresh();

		QuestHUD_Requirement.aRequirementIsShown = false;
	}

	void Update() {
		if (closing) {
			return;
		}
		if (UI_GameHUD.instance == null || UI_GameHUD.instance.closing) {
			BeginClose();
		}
	}

	public void Refresh() {
		QuestHUD_Requirement.aRequirementIsShown = false;
		quest = QuestManager.I().GetFancyHUDQuest();
		// The list is reset before renderDelegate is added again, which Refresh does on every
		// call. With no quest, the list is filled with zero rows.
		questRequirements.Reset();
		questRequirements.renderDelegate += RenderRequirement;

		questRequirements.FillList(quest == null ? 0 : quest.SubQuests().Length);
		
	}

	private void RenderRequirement(int index, Transform root) {
		root.GetComponent<QuestHUD_Requirement>().Init(quest, index);
	}

	/// <summary>
	/// The panel is requested only when a HUD quest exists. Without one, an already open instance
	/// still refreshes to an empty list.
	/// </summary>
	public static void TryRefreshQUestHUD() {
		if (QuestManager.I().GetFancyHUDQuest() != null) {
			UIManager.I().GetPanel<UI_QuestHUD>();
		}
		if (instance == null) {
			return;
		}
		instance.Refresh();
	}
	
}
