/*
 * Runs the end-of-day summary. Awake builds one row per entry of actionsToCheck and counts the
 * actions logged since sleep for each row. A coroutine then walks the rows from last to first: it
 * scrolls the list toward each row, grants XP from that row's count and pops the row in with a
 * scale tween. Update smooths the list position and the XP meter every frame. Once `finished` is
 * set, confirm runs DoneBtn, which ends the day and opens either the ooblet summary or the
 * level-up panel with the levels gained. The `count` array, `desiredAP`, `finished` and the static
 * levelUpsHappened tie these steps together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using Stats;
using Prime31.ZestKit;

public class UI_DaySummary : UI_Panel, IRecordInstance
{
	/// <summary>
	/// Set by RecordInstance.
	/// </summary>
	public static UI_DaySummary instance;
	public ListBehaviourHandler list;

	/// <summary>
	/// Parallel arrays indexed by row: specifyActions, actionTexts2, colors and xpPerStat each need
	/// at least actionsToCheck.Length entries, or RenderStat and GetXP index past their ends.
	/// </summary>
	public ActionType[] actionsToCheck;
	public bool[] specifyActions;
	public string[] actionTexts2;
	public Color[] colors;

	/// <summary>
	/// GetXP multiplies this by the row's count and rounds, e.g. 0.4 × 6 = 2.4 gives 2 XP.
	/// </summary>
	public float[] xpPerStat;

	public EaseType ease;
	public TMP_Text xpText_total;

	/// <summary>
	/// Target anchored position for the list; Update lerps toward it until the animation finishes.
	/// </summary>
	private Vector2 desiredAP;
	public const float scrollSpeed = 10f;

	public void RecordInstance()
	{
		instance = this;
	}

	/// <summary>
	/// Invokes the static event once and then clears it, so the same subscribers never run twice.
	/// </summary>
	internal static void ActionIfApplicable()
	{
		if (action != null)
		{
			action();
			action = null;
		}
	}

	// State
	private int[] count;

	/// <summary>
	/// Overwritten by every specified row in RenderStat; RenderSpecific reads it while that row's
	/// nested list is being filled.
	/// </summary>
	private List<LoggedAction> specificActions;

	public float offset;

	/// <summary>
	/// levelUpsHappened is static and DoneBtn nulls it, so it is recreated here. `count` is sized
	/// before FillList because RenderStat writes to it for each row.
	/// </summary>
	public void Awake()
    {
		levelUpsHappened = new List<int>();

        count = new int[actionsToCheck.Length];

        UIManager.I().GetPanel<UI_GenericModal>(null, 2);
		// Subscribed before FillList so that each row is rendered through RenderStat.
		list.renderDelegate += RenderStat;
		list.FillList(actionsToCheck.Length);

		MyContentSizeFitter.RefitThese(GetComponentsInChildren<MyContentSizeFitter>());

		StartCoroutine(AnimateAllStats());
	}

	/// <summary>
	/// Set by the cancel button; each remaining stat then skips the tween wait and its pause.
	/// </summary>
	private bool cancelAnimation;

	/// <summary>
	/// Waits two frames, then reads the row positions.
	/// </summary>
	private IEnumerator AnimateAllStats()
    {
		yield return null;
		yield return null;

		// `copy` keeps the original order so that each row from `reverse` can be mapped back to
		// its stat index.
		List<GameObject> copy = HelperMonkey.ArrayToList(list.uiList.items);

		List<GameObject> reverse = HelperMonkey.ArrayToList(list.uiList.items);

		reverse.Reverse();

		for (int i = 0; i < reverse.Count; i++)
		{
			int overallIndexBecauseGridLayout = copy.IndexOf(reverse[i]);
			RectTransform statRT = reverse[i].transform as RectTransform;
			// pass 1, move everything down
			float y = statRT.anchoredPosition.y;

			RectTransform statCont = statRT.parent as RectTransform;

			// Negates the row's y, e.g. a row at anchored y -300 gives a target y of 300, which
			// scrolls the container by that row's offset.
			Vector2 nextPosition = new Vector2(statCont.anchoredPosition.x, -y);

			// first one no need for scroll
			if(i == 0)
            {
				// but let's count down right away!
				statCont.anchoredPosition = nextPosition;
            }

			desiredAP = nextPosition;

			// XP is added before the row animates, and levelText is read after IncreaseXP, so a
			// level-up shows straight away.
			int addXP = GetXP(overallIndexBecauseGridLayout);



			// pass 2, animate stat
			IncreaseXP(addXP);
			statRT.Find("stat/xp").GetComponent<TMP_Text>().text = (addXP == 0 ? "" : $"+ {addXP.ToString()} xp");
			levelText.text = InventoryManager.I().PlayerLevel.ToString();

			// Waits for each row's animation, so rows appear one at a time.
			yield return StartCoroutine(AnimateStat(statRT, addXP > 0));
		}

		// Unlocks DoneBtn and hands scrolling over to `scroller` in Update.
		finished = true;
    }

	private int GetXP(int statIndex)
    {
		int count = this.count[statIndex];
		return Mathf.RoundToInt(xpPerStat[statIndex] * count);

    }

    /// <summary>
    /// Scales the row from the zero scale set in RenderStat up to one, independent of time scale.
    /// The loop ends when the tween stops or cancel is pressed. On cancel it waits one frame
    /// instead of `wait`. meter.sound stays on only while earned XP is being shown.
    /// </summary>
    private IEnumerator AnimateStat(RectTransform toAnimate, bool didEarn)
    {	
		meter.sound = didEarn;

		var t = toAnimate.ZKlocalScaleTo(Vector3.one, time).setEaseType(ease).setIsTimeScaleIndependent();
		t.start();

		while(t.isRunning() && !cancelAnimation)
        {
            yield return null;
        }

		if (didEarn)
		{
			AudioManager.I().PlaySequence(AudioLibrary.Get().playerXP);
		}

		if (cancelAnimation)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSecondsRealtime(wait);
		}

		meter.sound = false;
    }

	public float wait = 0.4f;
	public float time = 0.2f;

	/// <summary>
	/// Hides the row (scale zero) until AnimateStat reveals it. Specified rows sum the `number` of
	/// each matching logged entry and fill a nested detail list. Other rows ask Statistics for a
	/// count. The -1 is always overwritten by one of the two branches.
	/// </summary>
	public void RenderStat(int index, Transform root)
	{
		root.localScale = Vector3.zero;
		bool specifyAction = specifyActions[index];
		ActionType actionTag = actionsToCheck[index];
		count[index] = -1;

		// default to fully squished!
		(root as RectTransform).sizeDelta = new Vector2(1920f, 52);

		// details scroll if applicable
		root.Find("stat_details").gameObject.SetActive(specifyAction);

		if (specifyAction)
		{
			specificActions = FindAllActionsOfType(actionTag);
			count[index] = TotalCount(specificActions);
			if (count[index] == 0)
            {
                (root as RectTransform).sizeDelta = new Vector2(1920f, 52);
                root.Find("stat_details").gameObject.SetActive(false);
			}
            else
            {
				ListBehaviourHandler lbh = root.GetComponentInChildren<ListBehaviourHandler>();
				lbh.renderDelegate += RenderSpecific;
				lbh.FillList(specificActions.Count);
				// The row grows to the nested list's height plus 20, e.g. a list 140 tall gives a
				// row height of 160.
				float scrollTall = (lbh.transform as RectTransform).sizeDelta.y;

				(root as RectTransform).sizeDelta = new Vector2(1920f, scrollTall + 20f);
			}
        }
        else
        {
			count[index] = Stats.Statistics.I().GetCountOfAction_SinceSleep(actionTag, -1);
		}

		// Wraps the count in a colour tag and inserts it at "[n]", e.g. "Crafted [n]" with 3
		// becomes "Crafted <color=#332B4B>3</color>".
		string hex = "<color=#332B4B>[n]</color>";
		string countText = hex.Replace("[n]", count[index].ToString());

		string statText = actionTexts2[index].Replace("[n]", countText);

		// set text
		ContainedText txtCont = root.GetComponentInChildren<ContainedText>();
		txtCont.SetText(statText);
		// A zero count uses a fixed colour instead of the row's colour.
		txtCont.container.GetComponent<Image>().color = count[index] == 0 ? HelperMonkey.HexToColor(0x474D8E) : colors[index];
	}

	/// <summary>
	/// Chooses the sprite by action type, casting `details` to the matching enum. The prefix
	/// defaults to "x" (e.g. "x3"), is "+" for friendship (e.g. "+5"), and "na" hides the number.
	/// Any other type leaves the sprite null.
	/// </summary>
	private void RenderSpecific(int index, Transform root)
	{
		LoggedAction action = specificActions[index];
		Sprite sprite = null;
		string numberText = "x";

		// craftItem, sellItem, forageableCollected, harvestCrop
		if (action.actionType == ActionType.craftItem_specific || action.actionType == ActionType.sellItem_specific || action.actionType == ActionType.forageableCollected_specific ||
			action.actionType == ActionType.harvestCrop_specific)
		{
			sprite = action.item.Sprite;
		}
		// plantedSeed
		if (action.actionType == ActionType.plantedSeed_specific)
		{
			sprite = FullItemLibrary.Get().GetSeedItem((WorldItemManager.CropTag)action.details).Sprite;
		}
		// npcFriendshipTicked
		if (action.actionType == ActionType.friendshipPointsEarned_specific)
		{
			numberText = "+";
			sprite = StaticNPCData.Get((NPCName)action.details).portrait;
		}
		// completeBadge
		if (action.actionType == ActionType.earnedBadge)
		{
			numberText = "na";
			sprite = Badges.BadgeObject.Get((Badges.BadgeTag)action.details).graphic;
		}
		root.Find("sprite").GetComponent<Image>().sprite = sprite;
		root.Find("num").GetComponent<TMP_Text>().text = (numberText == "na" ? "" : $"{numberText}{action.number.ToString()}");
	}

	/// <summary>
	/// Sums the `number` fields rather than counting entries, so two entries of 2 and 3 give 5; an
	/// empty list gives 0.
	/// </summary>
	private int TotalCount(List<LoggedAction> list)
    {
		int count = 0;
		for (int i = 0; i < list.Count; i++)
			count += list[i].number;
		return count;
    }

    /// <summary>
    /// Linear scan that keeps the logged order.
    /// </summary>
    private List<LoggedAction> FindAllActionsOfType(ActionType action)
    {
		List<LoggedAction> found = new List<LoggedAction>();

		for (int i = 0; i < Stats.Statistics.I().loggedActionsSinceSleep.Count; i++)
			if (Stats.Statistics.I().loggedActionsSinceSleep[i].actionType == action)
				found.Add(Stats.Statistics.I().loggedActionsSinceSleep[i]);

		return found;
    }

    bool finished;
    /// <summary>
    /// RenderXP runs every frame, even while the panel is opening or closing. The Lerp uses
    /// unscaled time, so it works while the game is paused. Confirm is forwarded to DoneBtn, which
    /// ignores it until `finished`.
    /// </summary>
    void Update()
    {
		RenderXP();

		if (!finished)
        {
			RectTransform rt = list.transform as RectTransform;
			rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, desiredAP, Time.unscaledDeltaTime * scrollSpeed);
		}
        else
        {
			scroller.enabled = true;
        }

		if (closing) return;
		if (opening) return;

		if(InputController.I().CancelBtn())
        {
			// anim cancel
			cancelAnimation = true;
        }

		if(InputController.I().ConfirmButton(false))
        {
			DoneBtn();
        }
    }

	/// <summary>
	/// Uses the player level as an index into xpCaps; a result of zero or less is replaced by the
	/// last cap in the table.
	/// </summary>
	public static int GetCurrentCap()
    {
		int importedCap = HelperMonkey.SafeFetch(InventoryManager.I().PlayerLevel, NumberLibrary.Get().xpCaps);

		if(importedCap <= 0)
        {
			int[] stairCase = NumberLibrary.Get().xpCaps;
			importedCap = stairCase[stairCase.Length - 1];
		}

		return importedCap;
    }

	public SimpleScroller2 scroller;
	/// <summary>
	/// Filled by IncreaseXP, handed to the level-up panel in DoneBtn, then nulled.
	/// </summary>
	static List<int> levelUpsHappened;

	/// <summary>
	/// The cap is read before adding. When the total reaches the cap, the cap is subtracted once
	/// and the excess carries over: cap 100, XP 90, add 30 gives 120, which becomes 20 at the next
	/// level.
	/// </summary>
	private void IncreaseXP(int by)
    {
		int cap = GetCurrentCap();

		InventoryManager.I().playerXP += by;

		if (InventoryManager.I().playerXP >= cap)
		{
			// rollover bonus
			InventoryManager.I().playerXP -= cap;
			// player level up!
			InventoryManager.I().PlayerLevel += 1;
            levelUpsHappened.Add(InventoryManager.I().PlayerLevel);
			HelperMonkey.I().PopThis(xpText_total.transform.parent, true, 1f);
		}
	}

	public TMP_Text levelText;
	public UI_LinearMeter meter;

    private float totalXP_lerped;
    private void RenderXP()
    {
		// Snaps down after a rollover so the meter restarts from the new, lower value instead of
		// lerping backward; e.g. 95 shown and 20 actual jumps to 20.
		if (InventoryManager.I().playerXP < totalXP_lerped) totalXP_lerped = InventoryManager.I().playerXP;

		totalXP_lerped = Mathf.Lerp(totalXP_lerped, InventoryManager.I().playerXP, Time.unscaledDeltaTime * 4f);

		meter.HardSet(totalXP_lerped, GetCurrentCap());
		xpText_total.text = $"{Mathf.RoundToInt(totalXP_lerped).ToString()}/{GetCurrentCap().ToString()} xp";
    }

    /// <summary>
    /// Ignored until the animation has finished. If no levels were gained it opens the ooblet
    /// summary; otherwise it passes the list to the level-up panel and drops the static reference,
    /// which Awake recreates next time.
    /// </summary>
    public void DoneBtn()
    {
        if (closing) return;
        if (opening) return;
        if (!finished) return;
		EndDayStuff();
		BeginClose();

		if (levelUpsHappened.Count == 0)
        {
            UIManager.I().GetPanel<UI_OobletSummary>().Init();
        }
        else
        {
            UIManager.I().GetPanel<UI_PlayerLevelUp>().Init_PlayerLevelUp(levelUpsHappened);
			levelUpsHappened = null;
        }
    }

    private void EndDayStuff()
    {
		// Clears the logged actions so the next summary starts empty.
		Stats.Statistics.I().loggedActionsSinceSleep = new List<LoggedAction>();
		QuestManager.I().BeginDailyChallenges();
		RegionLog.Get(SceneTag.newBadgetown_whitebox).MysteryCanGroups_GrowTime_DayEnd(SceneInfo.Get(SceneTag.newBadgetown_whitebox));

		// 3-in-100 chance of a gleamy day; on snowy days it is blocked while snowOccured has been
		// counted fewer than 2 times.
		bool becomeGleam = HelperMonkey.PercentBasedChance(3f, 100f);

		if(GameManager.I().todayTag == GameManager.DayTag.snowy && Stats.Statistics.I().GetCountOfAction(ActionType.snowOccured) < 2)
		{
			becomeGleam = false;
		}

		if(becomeGleam)
        {
			GameManager.I().SetTodayTag(GameManager.DayTag.gleamy);
        }

		// this should happen always, regardless of daychance
		RegionLog.ResetHerds_STATIC(becomeGleam);
	}

	public delegate void DoThis();
	/// <summary>
	/// Fired and cleared by ActionIfApplicable.
	/// </summary>
	public static event DoThis action;
}
