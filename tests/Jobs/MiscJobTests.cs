using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class MiscJobTests : GameTest
{
	static bool DebugMenuShown() => (bool)typeof(DebugGUI).GetField("debugMenuEnabled", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(DebugGUI.instance);

	// The back-quote key toggles the developer overlay (the build counts as authorised; its
	// developer pages stay shut without the developer token file), and the debug box in town opens
	// its command list.
	[Fact]
	public void DeveloperToolsToggleAndDebugBox()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		Assert.NotNull(DebugGUI.instance);
		Assert.False(DebugMenuShown());
		PlayerHands.PressKey(KeyCode.BackQuote);
		Assert.True(DebugMenuShown());
		Assert.False(DebugGUI.iAmADev);
		PlayerHands.PressKey(KeyCode.BackQuote);
		Assert.False(DebugMenuShown());

		PlayerHands.WalkTo(Object.FindObjectOfType<Debugbox>().transform.position);
		PlayerHands.PressKey(KeyCode.Return);
		var box = PlayerHands.WaitForPanel<UI_DebugBox>();
		Assert.Equal(1, box.lbh.uiList.items.Length);
		Assert.Equal("randomOoblet", box.lbh.uiList.items[0].transform.Find("btn/text").GetComponent<TMP_Text>().text);
		Assert.NotNull(UIManager.I().GetOpenPanel<UI_GenericModal>());

		PlayerHands.Tap("cancel");
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_DebugBox>());
		PlayerHands.AssertNoErrors();
	}
	// Walks to the pond's fishing spot, interacts, picks the first bait and casts; returns the panel
	// once the catch shows.
	static UI_Fishing CatchAFish()
	{
		PlayerHands.WalkTo(Object.FindObjectOfType<FishingSpot>().transform.position);
		PlayerHands.PressKey(KeyCode.Return);
		var fishing = PlayerHands.WaitForPanel<UI_Fishing>();
		Assert.Equal(UI_Fishing.State.chooseBait, fishing.state);

		PlayerHands.PressListItem(fishing, "panel/baits/list", 0);
		Assert.Equal(UI_Fishing.State.readyToFish, fishing.state);
		PlayerHands.Run(1f);
		PlayerHands.Press(fishing, "panel/fishBtnGrp/fish");
		bool caught = GameHost.RunUntil(() => fishing.state == UI_Fishing.State.showingCatch, 1200);
		Assert.True(caught, "no catch; state " + fishing.state + "; " + PlayerHands.Why());
		return fishing;
	}

	// Walk to the pond's fishing spot, interact, choose the bait the player starts with, cast:
	// a minnow lands in the pockets, the bait is used up and the catch is logged.
	[Fact]
	public void FishingWithBait()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var bait = ItemLibrary.Get().baits[0];
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(bait));

		var fishing = CatchAFish();
		var minnow = RandomizationHelperLibrary.Get().lowQualityBait.items[0] as CollectableItem;
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(minnow));
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(bait));
		Assert.Equal("Minnow", fishing.itemName[0].text);
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.fish));

		// Out of bait: cancel leaves the spot.
		PlayerHands.Run(1f);
		PlayerHands.Tap("cancel");
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_Fishing>());
		PlayerHands.AssertNoErrors();
	}

	// The journal opens on the page last read (the pockets at first); from the pockets the player
	// pages (right/left arrow) the short way round to the badges, a row for each badge in the list.
	// Returns the badge's row there.
	static Transform BadgeRowInJournal(Badges.BadgeTag tag)
	{
		PlayerHands.PressKey(KeyCode.Tab);
		PlayerHands.WaitForPanel<UI_GrumboireModal>();
		PlayerHands.Run(0.3f);
		if (UIManager.I().GetOpenPanel<UI_GrumboireBadges>() == null)
			TurnToBadges();
		var page = PlayerHands.WaitForPanel<UI_GrumboireBadges>();
		var rows = page.badgesLbh.uiList.items;
		var list = Badges.BadgeLibrary.Get().Badges();
		Assert.Equal(list.Length, rows.Length);
		return rows[System.Array.IndexOf(list, tag)].transform;
	}

	// The journal closes by its key; the courier comes once the player is free: a letter first (done
	// skips the typing, then closes it), then the badge itself, taken.
	static void TakeBadgeFromCourier(Badges.BadgeTag tag)
	{
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_GrumboireModal>() == null, 300), "the journal stayed open");
		var letter = PlayerHands.WaitForPanel<UI_MailMessage>(2400);
		Assert.NotNull(DeliveryOoblet.instance);
		GameHost.RunUntil(() => { if (UI_MailMessage.instance != null && !letter.closing) PlayerHands.Press(letter, "panel/done"); return UI_MailMessage.instance == null; }, 600);
		Assert.True(UI_MailMessage.instance == null, "letter still open: closing " + letter.closing + " canClose " + letter.canClose + " state " + GameManager.I().currentState + "; " + PlayerHands.Why());
		var get = PlayerHands.WaitForPanel<UI_JunkGet_Simple>();
		Assert.True(Badges.BadgeManager.I().BadgeIsGot(tag));
		Assert.Equal(Badges.BadgeObject.Get(tag).badgeName, get.itemName_text.textComponent.text);
		PlayerHands.Press(get, "panel/get");
		bool back = GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing() && GameManager.I().InNormalState(), 600);
		Assert.True(back, "the badge hand-over did not finish; " + PlayerHands.Why());
		PlayerHands.Run(1f);
	}

	static void TurnToBadges()
	{
		PlayerHands.WaitForPanel<UI_Inventory>();
		var pages = UILibrary.Get().grumboirePages;
		int n = pages.Length;
		int steps = ((System.Array.IndexOf(pages, UILibrary.GrumboirePage.badges) - System.Array.IndexOf(pages, UILibrary.GrumboirePage.inventory)) % n + n) % n;
		bool right = steps <= n - steps;
		for (int i = 0; i < (right ? steps : n - steps); i++)
		{
			PlayerHands.PressKey(right ? KeyCode.RightArrow : KeyCode.LeftArrow);
			PlayerHands.Run(0.3f);
		}
	}

	// Catching a fish logs the statistic, which earns the angler badge: the alert comes
	// and the journal's badge page shows it achieved (meter gone, awaiting delivery); then the
	// courier ooblet walks up with a letter and the badge, and the page shows the badge got.
	[Fact]
	public void CatchingAFishEarnsABadge()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var angler = Badges.BadgeTag.collectingII;
		Assert.False(Badges.BadgeManager.I().BadgeIsAchieved(angler));

		CatchAFish();
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.fish));
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction_SinceSleep(Stats.ActionType.fish));
		Assert.True(Badges.BadgeManager.I().BadgeIsAchieved(angler));
		Assert.False(Badges.BadgeManager.I().BadgeIsGot(angler));
		Assert.Contains(UIManager.I().alertQueue, a => a.msg.Contains("new badge"));
		PlayerHands.Run(1f);
		PlayerHands.Tap("cancel");
		PlayerHands.Run(0.5f);

		var row = BadgeRowInJournal(angler);
		Assert.False(row.Find("meter").gameObject.activeSelf);
		Assert.True(row.Find("slot").gameObject.activeSelf);
		Assert.False(row.Find("badge").gameObject.activeSelf);
		TakeBadgeFromCourier(angler);
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.earnedAnyBadge));

		row = BadgeRowInJournal(angler);
		Assert.True(row.Find("badge").gameObject.activeSelf);
		Assert.False(row.Find("slot").gameObject.activeSelf);
		PlayerHands.AssertNoErrors();
	}

	// A second badge: from a save in which one badge was handed over before, the house
	// upgrade bought at the furniture shop earns the home improver's badge; the courier brings it
	// with the next letter, and the badge page shows it got while the angler's still has its meter.
	[Fact]
	public void UpgradingTheHouseEarnsASecondBadge()
	{
		SaveLoadTests.PlayFromSave(data, save =>
		{
			save["listOfInventoryManager"][1]["money"] = 1200;
			save["listOfBadgesBadgeManager"][1]["badgeGreetingsUsed"] = 1;
		});
		var home = Badges.BadgeTag.homeImprover;
		CreatureJobTests.GoThrough("door_furnitureShop", SceneTag.furnitureShop);
		Assert.False(Badges.BadgeManager.I().BadgeIsAchieved(home));

		ShopHands.Buy("houseUpgrade1", 1);
		Assert.Contains(UIManager.I().alertQueue, a => a.msg.Contains("new badge"));
		Assert.True(Badges.BadgeManager.I().BadgeIsAchieved(home));
		PlayerHands.Run(1f);
		var row = BadgeRowInJournal(home);
		Assert.True(row.Find("slot").gameObject.activeSelf);
		TakeBadgeFromCourier(home);
		Assert.Equal(2, Badges.BadgeManager.I().badgeGreetingsUsed);

		row = BadgeRowInJournal(home);
		Assert.True(row.Find("badge").gameObject.activeSelf);
		var angler = row.parent.GetChild(System.Array.IndexOf(Badges.BadgeLibrary.Get().Badges(), Badges.BadgeTag.collectingII));
		Assert.True(angler.Find("meter").gameObject.activeSelf);
		Assert.False(angler.Find("badge").gameObject.activeSelf);
		PlayerHands.AssertNoErrors();
	}

	// Walk to the rock face, interact to take up the pickaxe, swing (click) until pieces
	// drop, and walk over them: nurnies in the pockets, energy spent, the swing logged; cancel
	// leaves mining.
	[Fact]
	public void MiningGivesResources()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var nurny = RandomizationHelperLibrary.Get().resources_nurnyMine.items[0] as CollectableItem;
		int had = InventoryManager.PlayerInv().NumberOfThisItem(nurny);
		float energy = InventoryManager.I().currentPlayerEnergy;

		var rock = Object.FindObjectOfType<Pickaxe_Interactor>();
		PlayerHands.WalkTo(rock.transform.position);
		PlayerHands.PressKey(KeyCode.Return);
		PlayerHands.WaitForPanel<UI_MiningUI>();
		Assert.Equal(GameManager.GameState.cutscene_noFrame, GameManager.I().currentState);
		Assert.NotNull(UI_EnergyHUD.instance);
		PlayerHands.Run(1.2f);

		PlayerHands.PressKey(KeyCode.Mouse0);
		bool swung = GameHost.RunUntil(() => Stats.Statistics.I().GetCountOfAction(Stats.ActionType.mine) == 1, 300);
		Assert.True(swung, "no swing landed; " + PlayerHands.Why());
		Assert.Equal(energy - Pickaxe.energyCost, InventoryManager.I().currentPlayerEnergy);

		PlayerHands.Tap("cancel");
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_MiningUI>());
		Assert.True(GameManager.I().InNormalState());

		// The pieces lie where they dropped; walking up to one pulls it to the hand. The first nurny
		// ever found is shown on the item-get panel and goes into the pockets when taken.
		var piece = Object.FindObjectOfType<NewPhysicsPickup>();
		Assert.Same(nurny, piece.item);
		PlayerHands.WalkTo(piece.transform.position, 0.3f, until: () => UIManager.I().GetOpenPanel<UI_JunkGet_Simple>() != null);
		var get = PlayerHands.WaitForPanel<UI_JunkGet_Simple>();
		PlayerHands.Press(get, "panel/get");
		bool got = GameHost.RunUntil(() => InventoryManager.PlayerInv().NumberOfThisItem(nurny) > had, 600);
		Assert.True(got, "no nurny picked up; " + PlayerHands.Why());
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.forageableCollected));
		PlayerHands.AssertNoErrors();
	}
}
