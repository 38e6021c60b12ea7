/*
 * Runs a Halloween event that gives each NPC one special dialogue per day while the player wears a
 * pail item in a badgetown scene. The per-NPC "already talked today" flags live on QuestManager as
 * a bool array. NewDay_Instance clears the array, DialogueEnded_Instance marks the speaker, and
 * OverrideDialogue_Instance reads it. Buying the pail starts a coroutine that waits for a calm
 * moment, shows tutorial text, and returns to normal state when that text reports it is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventChain_HalloweenEvent : WorldEventChain
{
	public static EventChain_HalloweenEvent instance;

	/// <summary>
	/// Filled by HalloweenPail() on first successful lookup. It is static, so every instance shares
	/// it.
	/// </summary>
	private static WearableItem halloweenPail;

	public override void InitializeEventChain(bool firstTime)
	{
		instance = this;
	}

	public override void NewDay_Instance(int day, GameManager.DayTag dayTag)
	{
		QuestManager.I().halloweenDialogues = null;
	}

	public override void DialogueEnded_Instance(NPCName withWhom)
	{
		// Sized to one slot per NPCName value so the cast index on the next line fits.
		QuestManager.I().halloweenDialogues = HelperMonkey.ResizeArray<bool>(QuestManager.I().halloweenDialogues, Enum.GetNames(typeof(NPCName)).Length);
		QuestManager.I().halloweenDialogues[(int)withWhom] = true;
	}

	internal static bool Running()
	{
		// Needs both InitializeEventChain to have set instance and the town hall project to be
		// done.
		return instance != null && TownProjectState.Get(TownProjects.TownProjectTag.openTownHall, true).IsDone();
	}

	public override void OnPurchaseItem(CollectableItem item)
	{
		if (item == HalloweenPail())
		{
			StartCoroutine(ShowUI());
		}
	}

	private IEnumerator ShowUI()
	{
		// Polls once per frame until the game is in normal state with no modal open.
		while (!(GameManager.I().InNormalState() && !UIManager.I().modalOpen))
		{
			yield return null;
		}
		GameManager.I().TransitionState(GameManager.GameState.nonGame, 0f);
		TTL().halloweenPail.ShowIfNotShowing();
		// DoneSplaining runs when the tutorial text finishes. It ends the text and restores normal
		// state.
		UI_TutorializedText.instance.doneAction += DoneSplaining;
		yield break;
	}

	private void DoneSplaining()
	{
		TutorialTextLibrary.Get().End();
		GameManager.I().TransitionState(GameManager.GameState.normal, 0f);
	}

	public override DialogueGroup OverrideDialogue_Instance(NPCName whom)
	{
		bool flag = this.BagEnabled();
		bool flag2 = this.BadgetownScene();
		// True when this NPC has already had the Halloween dialogue today.
		bool flag3 = HelperMonkey.SafeFetch<bool>((int)whom, QuestManager.I().halloweenDialogues);
		if (!flag || !flag2 || flag3 || !EventChain_HalloweenEvent.Running())
		{
			return null;
		}
		// Named NPCs map to indices 0 to 16 in this order, and every other NPC gets 17.
		// nonDefaultDialogues therefore needs at least 18 entries.
		switch (whom)
		{
		case NPCName.arah:
			return this.ET().nonDefaultDialogues[0];
		case NPCName.bazil:
			return this.ET().nonDefaultDialogues[1];
		case NPCName.churles:
			return this.ET().nonDefaultDialogues[2];
		case NPCName.dubble:
			return this.ET().nonDefaultDialogues[3];
		case NPCName.gimble:
			return this.ET().nonDefaultDialogues[4];
		case NPCName.meed:
			return this.ET().nonDefaultDialogues[5];
		case NPCName.melda:
			return this.ET().nonDefaultDialogues[6];
		case NPCName.millew:
			return this.ET().nonDefaultDialogues[7];
		case NPCName.outgrid:
			return this.ET().nonDefaultDialogues[8];
		case NPCName.padrig:
			return this.ET().nonDefaultDialogues[9];
		case NPCName.polt:
			return this.ET().nonDefaultDialogues[10];
		case NPCName.rugnolia:
			return this.ET().nonDefaultDialogues[11];
		case NPCName.sprin:
			return this.ET().nonDefaultDialogues[12];
		case NPCName.taffy:
			return this.ET().nonDefaultDialogues[13];
		case NPCName.tinstle:
			return this.ET().nonDefaultDialogues[14];
		case NPCName.videon:
			return this.ET().nonDefaultDialogues[15];
		case NPCName.zuffle:
			return this.ET().nonDefaultDialogues[16];
		default:
			return this.ET().nonDefaultDialogues[17];
		}
	}

	private bool BagEnabled()
	{
		return InventoryManager.I().wornItems != null && InventoryManager.I().wornItems.Contains(EventChain_HalloweenEvent.HalloweenPail());
	}

	public static WearableItem HalloweenPail()
	{
		// The lookup is retried on later calls while the cache is still null, for example if the
		// item is not a WearableItem.
		if (halloweenPail == null)
		{
			halloweenPail = (FullItemLibrary.Get().GetItemByUUID("884fb3805956d8940a243f29e1769171") as WearableItem);
		}
		return halloweenPail;
	}

	private bool BadgetownScene()
	{
		for (int i = 0; i < SceneDataLibrary.Get().badgetownScenes.Length; i++)
		{
			if (SceneDataLibrary.Get().badgetownScenes[i] == GameManager.I().WhatSceneAreWeIn())
			{
				return true;
			}
		}
		return false;
	}

	private EventTemplate ET()
	{
		return EventLibrary.Get().halloweenEvent;
	}
}
