/*
 * Runs the in-game HUD. It shows a quest and daily-challenge section that slides on or off screen,
 * a column of active effect pills with their remaining time, and a gummies balance that appears
 * only in shop scenes. Start hides the balance until a coroutine finds the current scene, then
 * places the quest section. Update rebuilds the pills every frame and reads the quest inputs.
 */
using System.Collections;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;

public class UI_GameHUD : UI_Panel, IRecordInstance {
	public static UI_GameHUD instance;

	public GameObject[] pills;
	public GameObject pillsGrp;
	public string[] effectDescriptions;

	public RenderUIMesh gummiesIcon;
	public TMP_Text playerMoney;
	public GameObject moneyGrp;

	public QuestSection hudQuests;
	public UI_DailyChallengesSection dailies;

	public float timeOffset;
	/// <summary>
	/// Static, so the player's hide or show choice carries over to every later HUD instance. It
	/// starts as shown.
	/// </summary>
	private static bool questsShown_preference = true;
	public Transform hudQuests_offScreen;
	public Transform hudQuests_onScreen;
	public CanvasGroup hudQuests_tt;
	public CanvasGroup tt_2;

	public void RecordInstance() {
		instance = this;
	}

	void Start() {
		if (SystemToggle.Get().energyHUD)
			UIManager.I().GetPanel<UI_EnergyHUD>();

		if ((bool)QuestManager.I().GetFancyHUDQuest())
			UIManager.I().GetPanel<UI_QuestHUD>();

		moneyGrp.SetActive(false);
		StartCoroutine(ActivateMoneyGrp());

		RefreshQuestHUD();

		Tooltips();

		// Snaps the quest section into place with no animation, using the same rule that the
		// toggle uses.
		UIManager.I().SlideSection_Instant(
			hudQuests.transform.parent,
			CanShowQuests() ? hudQuests_onScreen : hudQuests_offScreen,
			CanShowQuests()
		);
	}

	void Tooltips() {
		hudQuests_tt.gameObject.SetActive(UI_QuestPanel.Applicable());
		tt_2.gameObject.SetActive(UI_QuestPanel.Applicable() && CanShowQuests());
		// The label names the action the toggle would do next: "hide" while quests are visible,
		// "show" otherwise.
		hudQuests_tt.GetComponentInChildren<TMP_Text>(true).text = CanShowQuests() ? "hide" : "show";
	}

	bool CanShowQuests() {
		return UI_QuestPanel.Applicable() && questsShown_preference;
	}

	/// <summary>
	/// Static entry point for other code. It does nothing when no HUD has registered itself.
	/// </summary>
	public static void TryToRefreshQuestHUD() {
		if (instance == null)
			return;

		instance.RefreshQuestHUD();
	}

	public void RefreshQuestHUD() {
		hudQuests.Refresh();
		dailies.Refresh();
	}

	private IEnumerator ActivateMoneyGrp() {
		var s = SceneInfo.Current();

		// Scene info may not exist yet during the first frames, so this polls once per frame until
		// it does.
		while (s == null) {
			yield return null;
			s = SceneInfo.Current();
		}

		if (s.isShop) {
			moneyGrp.SetActive(true);
			gummiesIcon.Render(
				GraphicsLibrary.Get().gummiesMesh,
				GraphicsLibrary.Get().justForGummies
			);
			playerMoney.text = "x gummies".Replace("x", InventoryManager.I().money.ToString());
		} else {
			moneyGrp.SetActive(false);
		}
	}

	void Update() {
		ShowEffectTimes();
		InputStuff();
	}

	void InputStuff() {
		// Input is ignored while the panel is closing or the game is outside its normal state.
		if (closing)
			return;
		if (!GameManager.I().InNormalState())
			return;

		if (InputController.I().QuestToggle()) {
			questsShown_preference = !questsShown_preference;
			QuestShown_Toggled();
		}

		if (InputController.I().OpenQuestPanel()) {
			UI_QuestPanel.OpenIfApplicable();
		}
	}

	public void QuestShown_Toggled() {
		// The preference has already been flipped, so the section slides from off screen to on
		// screen when quests can now show, and the other way otherwise.
		if (CanShowQuests()) {
			UIManager.I()
				.SlideSection(
					hudQuests.transform.parent,
					hudQuests_offScreen,
					hudQuests_onScreen,
					CanShowQuests()
				);
		} else {
			UIManager.I()
				.SlideSection(
					hudQuests.transform.parent,
					hudQuests_onScreen,
					hudQuests_offScreen,
					CanShowQuests()
				);
		}

		Tooltips();

		TryToRefreshQuestHUD();
	}

	public float heightPerPill;
	public float padding;

	public override void OnPanelIsClosing() {
		UI_EnergyHUD.CloseInstance();

		foreach (var render in GetComponentsInChildren<RenderUIMesh>()) {
			render.End(0.05f);
		}
	}

	/// <summary>
	/// Sizes the pill group before Update first runs.
	/// </summary>
	private void Awake() {
		EffectsChanged();
	}

	/// <summary>
	/// Runs every frame: EffectsChanged resizes the group, then the text of each active slot's pill
	/// is rebuilt.
	/// </summary>
	public void ShowEffectTimes() {
		EffectsChanged();

		var sl = InventoryManager.I().playerEffectSlots;
		if (sl == null || sl.Length == 0)
			return;

		for (int i = 0; i < pills.Length; i++) {
			bool active = sl[i] != null && !sl[i].IsNull();

			if (pills[i] != null)
				pills[i].SetActive(active);
			if (!active)
				continue;
			int timeRemaining = InventoryManager.I().playerEffectSlots[i].duration;
			// Duration is read as minutes, and the first five characters of the TimeSpan text keep
			// hours and minutes. For example, 75 gives 01:15:00 and then 01:15.
			System.TimeSpan t = new System.TimeSpan(0, timeRemaining, 0);
			string answer = t.ToString();
			answer = answer.Substring(0, 5);

			float value = sl[i].value;

			// Fills the slot's template. For example, "[n] speed for [time]" with value 1.5 and
			// duration 75 gives "1.5 speed for 01:15".
			pills[i].GetComponentInChildren<TMP_Text>().text = effectDescriptions[i]
				.Replace("[n]", value.ToString())
				.Replace("[time]", answer);
		}
	}

	public void EffectsChanged() {
		int acrivePills = 0;
		if (InventoryManager.I().playerEffectSlots != null
			&& InventoryManager.I().playerEffectSlots.Length != 0)
			for (int i = 0; i < InventoryManager.I().playerEffectSlots.Length; i++) {
				// Slots without a pill object are skipped and are not counted.
				if (pills[i] == null)
					continue;
				var l = InventoryManager.I().playerEffectSlots[i];

				bool a = l != null && !l.IsNull();

				if (a)
					acrivePills++;

				pills[i].SetActive(a);
			}

		// Height grows with the number of active pills: with heightPerPill 40, padding 10 and
		// three active pills it is 130. The group is hidden when none are active.
		pillsGrp.GetComponent<RectTransform>().sizeDelta = new Vector2(
			189,
			heightPerPill * acrivePills + padding
		);
		pillsGrp.SetActive(acrivePills > 0);
	}

	/// <summary>
	/// Closes the registered HUD if there is one. Unity's bool conversion also treats a destroyed
	/// instance as absent.
	/// </summary>
	public static void CloseLatest() {
		if (!instance)
			return;
		instance.BeginClose();
	}
}
