/*
 * Runs the fishing panel. It lists the baits the player holds, lets one be chosen, then casts: a
 * random catch is picked from a table chosen by bait name and scene, and one bait is consumed. The
 * catch waits in outputItem until a later ShowCatchState call moves the panel to showingCatch,
 * which adds it to the inventory and shows the results. SwitchState slides the button groups for
 * each state, and Refresh rebuilds baitCollection, which the list callbacks RenderBait and
 * SelectBait index into.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System.Linq;

public class UI_Fishing : UI_Panel, IRecordInstance
{
	public static UI_Fishing instance;

	public ListBehaviourHandler baitslbh;
	public Transform fishBtnGrp;
	public Transform baitsGrp;
	public Transform offHk;
	public Transform onHk;

	public Transform okGrp;
	public Transform resultsGrp;
	public Transform resultsOn;
	public Transform resultsOff;
	public Transform doneGrp;

	public State state;

	public ContainedText chosenBaitT;
	public TMP_Text[] itemName;
	/// <summary>
	/// Static, so it is shared by every panel instance; Awake clears it through NoBait.
	/// </summary>
	public static CollectableItem chosenBait;
	public CollectableItem outputItem;

	public Color selected;
	public Color notSelected;

	/// <summary>
	/// Baits with a count above zero, in library order; GetBait rebuilds it on every refresh, so
	/// list indices only hold until the next rebuild.
	/// </summary>
	List<CollectableItem> baitCollection;



	public void RecordInstance()
	{
		instance = this;
	}

	public void Awake()
	{
		// Disabled for the panel's life and restored in OnPanelIsDestroyed.
		PlayerAnimator.sleepinessAllowed = false;

		NoBait();

		// Registered before Refresh, which fills the list and so renders each row through
		// RenderBait.
		baitslbh.renderDelegate += new ListBehaviourHandler.ItemDelegate(RenderBait);
		baitslbh.submitDelegate += new ListBehaviourHandler.ItemDelegate(SelectBait);

		UIManager.I().SlideSection_Instant(fishBtnGrp, offHk, false);
		UIManager.I().SlideSection_Instant(okGrp, offHk, false);
		UIManager.I().SlideSection_Instant(resultsGrp, resultsOff, false);

		Refresh();
	}

	private void NoBait()
	{
		chosenBaitT.SetText("choose a bait:");
		chosenBait = null;
	}

	private void SelectBait(int index, Transform root)
	{
		chosenBait = baitCollection[index];
		SwitchState(State.readyToFish);
		chosenBaitT.SetText("chosen bait: " + chosenBait.DisplayName());
	}

	public void ChooseBaitMode()
	{
		this.SwitchState(State.chooseBait);
	}

	public void SwitchState(State newState)
	{
		// Re-entering the current state only redraws the bait list.
		if (state == newState)
		{
			Refresh();
			return;
		}

		state = newState;

		// Moving to any state but showingCatch hides the results and done groups.
		if (state != State.showingCatch)
		{
			UIManager.I().SlideSection(doneGrp, doneGrp, offHk, false, 1);
			UIManager.I().SlideSection(resultsGrp, resultsGrp, resultsOff, false, 1);
		}

		switch (state)
		{
			case State.readyToFish:
				CameraLerp.instance.SwitchState(GraphicsLibrary.Get().FishingCams()[0]);
				UIManager.I().SlideSection(okGrp, okGrp, offHk, false, 1);
				UIManager.I().SlideSection(fishBtnGrp, fishBtnGrp, onHk, true, 1);
				break;
			case State.fishing:
				UIManager.I().SlideSection(okGrp, okGrp, offHk, false, 1);
				UIManager.I().SlideSection(fishBtnGrp, fishBtnGrp, offHk, false, 1);
				break;
			case State.showingCatch:
				// Read before GetItem adds the catch. When no bait is left, the done group
				// replaces the OK button and the bait list is hidden at once.
				bool hasItems = !PlayerHasNoBait();

				// GetItem reads outputItem, which BeginFish set on the last cast.
				GetItem();
				for (int i = 0; i < itemName.Length; i++)
				{
					itemName[i].text = outputItem.DisplayName();
				}

				UIManager.I().SlideSection(resultsGrp, resultsGrp, resultsOn, true, 1);

				if (hasItems)
				{
					UIManager.I().SlideSection(okGrp, okGrp, onHk, true, 1);
				}
				else
				{
					UIManager.I().SlideSection(doneGrp, doneGrp, onHk, true, 1);
					UIManager.I().SlideSection_Instant(baitsGrp, offHk, false);
					UIManager.I().SlideSection_Instant(okGrp, offHk, false);
				}

				break;
			case State.chooseBait:
				CameraLerp.instance.SwitchState(GraphicsLibrary.Get().FishingCams()[0]);
				UIManager.I().SlideSection(okGrp, okGrp, offHk, false, 1);
				break;
		}
		this.Refresh();
	}

	private bool PlayerHasNoBait()
	{
		GetBait();

		if (baitCollection == null || baitCollection.Count == 0)
		{
			return true;
		}
		return false;
	}

	private void GetItem()
	{
		// A bundle grants its bundleOf item one at a time: a bundleSize of 3 makes three grants
		// and three statistics entries.
		if (outputItem.IsTaggedAs(ItemTag.bundle))
		{
			BundleItem b = (outputItem as BundleItem);
			for (int i = 0; i < b.bundleSize; i++)
			{
				InventoryManager.PlayerInventoryGetItem(b.bundleOf, false, 0, 1);
				Stats.Statistics.I().LogForageable_CurRegion(1, b.bundleOf);
			}
		}
		else
		{
			InventoryManager.PlayerInventoryGetItem(outputItem, false, 0, 1);
			Stats.Statistics.I().LogForageable_CurRegion(1, outputItem);
		}
	}

	public void OKBtn()
	{
		// Pressed after a catch: if the chosen bait is used up it returns to bait choice,
		// otherwise it casts again with the same bait.
		if (InventoryManager.PlayerInv().NumberOfThisItem(chosenBait) <= 0)
		{
			this.NoBait();
			this.SwitchState(State.chooseBait);
		}
		else
		{
			BeginFish();
		}
	}

	private void DetermineItem(ItemLibrary.RandomizationHelper r)
	{
		outputItem = r.GetRandom() as CollectableItem;

		// A proxy is replaced by the item its GetItem returns.
		if (outputItem as ProxyItem != null)
		{
			outputItem = (outputItem as ProxyItem).GetItem();
		}
	}

	public void BeginFish()
	{
		// True only in the newBadgetown_whitebox scene, which uses the plain tables; elsewhere the
		// _wildlands variants are used, except for ooblet bait, which has one table.
		bool onSteam = GameManager.I().WhatSceneAreWeIn() == SceneTag.newBadgetown_whitebox;

		// A bait name not listed below leaves outputItem as it was after the previous cast.
		switch (chosenBait.name)
		{
			case "bait_basicBait":
				if (!onSteam)
				{
					DetermineItem(RandomizationHelperLibrary.Get().lowQualityBait_wildlands);
				}
				else
				{
					DetermineItem(RandomizationHelperLibrary.Get().lowQualityBait);
				}
				break;
			case "bait_highQualityBait":
				if (!onSteam)
				{
					DetermineItem(RandomizationHelperLibrary.Get().highQualityBait_wildlands);
				}
				else
				{
					DetermineItem(RandomizationHelperLibrary.Get().highQualityBait);
				}
				break;
			case "bait_oobletBait":
				DetermineItem(RandomizationHelperLibrary.Get().oobletBait);
				break;
			case "bait_superBait":
				if (!onSteam)
				{
					DetermineItem(RandomizationHelperLibrary.Get().superBait_wildlands);
				}
				else
				{
					DetermineItem(RandomizationHelperLibrary.Get().superBait);
				}
				break;
		}

		this.SwitchState(State.fishing);

		// One bait is consumed per cast, after the catch has already been decided.
		InventoryManager.PlayerInv().GetCellContainingItem(chosenBait).ConsumeOne();

		Player.instance.PA().PlayClip("FishingCast", 1.0f);
	}

	private void RenderBait(int index, Transform root)
	{
		// Highlight compares by reference with the static chosenBait; rows are greyed and made
		// non-interactable outside chooseBait and readyToFish.
		bool highlight = chosenBait == baitCollection[index];
		bool valid = state == State.chooseBait || state == State.readyToFish;
		GraphicsLibrary.GreyOut(root.gameObject, !valid, true);

		Button b = root.GetComponentInChildren<Button>();
		b.interactable = valid;

		CollectableItem itm = baitCollection[index];

		root.Find("btn/icon").GetComponent<Image>().sprite = itm.Sprite;
		root.Find("btn").GetComponent<Image>().color = highlight ? selected : notSelected;
		root.Find("btn/amt_bg/amt").GetComponent<TMP_Text>().text = InventoryManager.PlayerInv().NumberOfThisItem(itm).ToString();
	}

	/// <summary>
	/// Does nothing when no panel has recorded itself.
	/// </summary>
	public static void ShowCatchState()
	{
		if (instance != null)
		{
			instance.SwitchState(State.showingCatch);
		}
	}

	public static bool InShowState()
	{
		if (instance == null)
		{
			return false;
		}

		return instance.state == State.showingCatch;
	}

	private void GetBait()
	{
		baitCollection = new List<CollectableItem>();

		// Filters the library's bait list by inventory count, keeping library order.
		foreach (CollectableItem item in ItemLibrary.Get().baits)
		{
			if (InventoryManager.PlayerInv().NumberOfThisItem(item) > 0)
			{
				baitCollection.Add(item);
			}
		}
	}

	public void Refresh()
	{
		GetBait();
		baitslbh.FillList(baitCollection.Count);
	}

	public override void OnPanelIsDestroyed()
	{
		PlayerAnimator.sleepinessAllowed = true;
	}

	public static bool IsBait(CollectableItem itm)
	{
		// Builds a new list from the library array on every call and tests membership by equality.
		return HelperMonkey.ArrayToList(ItemLibrary.Get().baits).Contains(itm);
	}

	public static void CloseIfInstanced()
	{
		if (instance == null)
			return;
		// Skips a panel that is already closing, so BeginClose isn't started twice.
		if (!instance.closing)
			instance.BeginClose();
	}

	internal static bool ClosedOrClosing()
	{
		return instance == null || instance.closing;
	}





	public enum State
	{
		chooseBait, readyToFish, fishing, showingCatch, closed
	}
}
