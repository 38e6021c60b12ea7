using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryRulesTests;

// Rules of the scenarios' event chains and of a town project's deposit.
public class EventChainRulesTests : GameTest
{
	static bool[] Chains(StartingScenario s) => s.GetEventChains();

	// Each scenario the developer settings name flags the chains its name implies (and Mamoonia's,
	// which waits for the balloon's landing there); a first-time load
	// (Load with the forced trail) makes exactly the flagged chains, the halloween one only in season.
	[Fact]
	public void ScenariosLoadTheChainsTheirNamesImply()
	{
		var dev = DeveloperSettings.Get();
		bool On(StartingScenario s, EventChainType t) => HelperMonkey.SafeFetch((int)t, Chains(s));
		foreach (var s in new[] { dev.normalStart, dev.quickStart, dev.quickIntro })
		{
			Assert.True(On(s, EventChainType.normal) && On(s, EventChainType.townProjects) && On(s, EventChainType.mamoonia), s.name);
			Assert.False(On(s, EventChainType.nullwhere) || On(s, EventChainType.newNullwhere), s.name);
		}
		Assert.True(On(dev.quickIntro, EventChainType.newIntroA) && On(dev.normalStart, EventChainType.newIntroA));
		Assert.False(On(dev.quickStart, EventChainType.newIntroA));
		Assert.Equal(StartingScenario.GameInitType.quickstart_normal, dev.quickStart.gameInitType);

		// The copy handed out is the scenario's own: a change to it leaves the asset as it was.
		Chains(dev.quickStart)[0] = false;
		Assert.True(On(dev.quickStart, EventChainType.normal));

		MetaManager.I().currentScenario = dev.quickStart;
		GameManager.I().eventChains = Chains(dev.quickStart);
		EventChainHelper.Load(true, true, false);
		var made = WorldManager.I().currentEventChains.Select(c => c.GetType()).ToList();
		Assert.Equal(new[] { typeof(EventChain_Default), typeof(EventChain_TownProjects), typeof(EventChain_Mamoonia), typeof(EventChain_NullwhereTrail3) }, made);
		Assert.Same(WorldManager.I().currentEventChains[1], EventChain_TownProjects.instance);
	}

	// Deposit all moves only what each requirement still owes from the player's stacks into the
	// requirement's slot; the project can be finished only once every requirement is in.
	[Fact]
	public void DepositTakesWhatIsOwedAndCompletesOnlyWhenFull()
	{
		CollectableItem cookie = Item("cookie"), bell = Item("bell");
		InventoryManager.PlayerInv().itms = Box(Cell(cookie, 5), Cell(bell, 1)).itms;
		var deposit = new GameObject("crate").AddComponent<DepositTest>();
		deposit.depositRequirements = new ItemLibrary.ItemAndAmountGroup { items = new[] {
			new ItemLibrary.ItemAndAmount { itm = cookie, amount = 2 }, new ItemLibrary.ItemAndAmount { itm = bell, amount = 3 } } };
		deposit.depositedItems = Box(Cell(cookie, 1), new InventoryCell());

		deposit.PullAllFromPlayerInventory();
		Assert.Equal(2, deposit.depositedItems.itms[0].amt);
		Assert.Equal(4, InventoryManager.PlayerInv().NumberOfThisItem(cookie));
		Assert.Equal((bell, 1), (deposit.depositedItems.itms[1].template, deposit.depositedItems.itms[1].amt));
		Assert.False(deposit.RequirementsHaveBeenDeposited());

		InventoryManager.PlayerInv().itms[1] = Cell(bell, 5);
		deposit.PullAllFromPlayerInventory();
		Assert.Equal(3, deposit.depositedItems.itms[1].amt);
		Assert.Equal(3, InventoryManager.PlayerInv().NumberOfThisItem(bell));
		Assert.True(deposit.RequirementsHaveBeenDeposited());
	}

	// A tutorial hint with arrows shows the pointer panel (one arrow a position) while it is current;
	// a hint a character says shows the bubble within a modal at that character's portrait; both close.
	[Fact]
	public void TutorialHintsShowTheirArrowsAndTheirSpeakersBubble()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var arrows = new TutorialTextObject { texts = new[] { "This is your hotbar." }, usesArrow = true, npcSayingIt = NPCName.nobody,
			arrowPos_l = new[] { Vector2.zero, Vector2.one * 100f }, arrowRot_l = new[] { 0, 180 } };
		var said = new TutorialTextObject { texts = new[] { "Welcome to town!" }, npcSayingIt = NPCName.tinstle };
		IEnumerator Hints() { yield return null; arrows.ShowIfNotShowing(); yield return new WaitForSeconds(1f); arrows.End(); said.ShowIfNotShowing(); }
		WorldManager.I().StartCoroutine(Hints());

		var pointer = PlayerHands.WaitForPanel<UI_TutorialPointer>();
		PlayerHands.Run(0.5f);
		Assert.Equal(2, pointer.pointersList.items.Length);
		Assert.Equal(1f, pointer.GetCanvasGroup().alpha);
		var bubble = PlayerHands.WaitForPanel<UI_DialogueBubble_WithinModal>();
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
		Assert.Equal("Welcome to town!", bubble.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		Assert.Same(UINPC.Gat(NPCName.tinstle).mouth, bubble.customHk);
		Assert.Equal(0f, pointer.GetCanvasGroup().alpha);
		said.End();
		Assert.True(GameHost.RunUntil(() => UI_DialogueBubble_WithinModal.instance == null, 600));
		PlayerHands.AssertNoErrors();
	}
}
