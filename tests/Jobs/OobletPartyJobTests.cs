using System.Linq;
using UnityEngine;
using Xunit;

// The club starter the new game gives is the party; in the journal's ooblets page the
// player chooses it, pets it, and sends it home.
public class OobletPartyJobTests : GameTest
{
	// The journal opens on the inventory; its ooblets tab turns to the ooblets page, where the first
	// follower is chosen.
	internal static UI_GrumboireNewOoblets ChooseFirstFollower()
	{
		PlayerHands.PressKey(KeyCode.Tab);
		PlayerHands.WaitForPanel<UI_Inventory>();
		PlayerHands.Press(UIManager.I().GetOpenPanel<UI_GrumboireModal>(), "panel/tabs/ooblets");
		var page = PlayerHands.WaitForPanel<UI_GrumboireNewOoblets>();
		PlayerHands.PressListItem(page, "panel/lists/content/follow/list", 0);
		PlayerHands.Run(0.5f);
		return page;
	}

	[Fact]
	public void StarterIsPettedAndSentHomeFromJournal()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var starter = OobletManager.I().playerOoblets[0].stats;
		Assert.Equal(OobletStats.Status.following, starter.status);
		Assert.Single(OobletManager.I().GetCurrentFollowBabies());

		var page = ChooseFirstFollower();
		Assert.True(page.oobletInfo.IsFocussed());
		Assert.Equal("lvl 1", page.oobletInfo.oobletLevel.text);

		// Pet: the journal closes for the petting cutscene, then opens again on the chosen ooblet.
		PlayerHands.Press(page, "panel/info/menu/pet");
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentState == GameManager.GameState.cutscene, 300), "no petting cutscene");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 1200), "the petting did not end");
		page = PlayerHands.WaitForPanel<UI_GrumboireNewOoblets>(1200);
		PlayerHands.Run(0.5f);
		Assert.True(page.oobletInfo.IsFocussed());

		// Send home: the starter stops following and is listed at home.
		PlayerHands.Press(page, "panel/info/menu/sendHome");
		PlayerHands.Run(0.5f);
		Assert.Equal(OobletStats.Status.atHome, starter.status);
		Assert.Empty(OobletManager.I().GetCurrentFollowBabies());
		Assert.Contains(starter, OobletManager.I().GetHomeBuddies_Stats());
		var homeList = page.transform.Find("panel/lists/content/home/list").GetComponent<UI_List>();
		Assert.Equal("at home", homeList.items[0].transform.Find("btn/status/n").GetComponent<TMPro.TMP_Text>().text);
		// The journal's tabs still take clicks over the page: the inventory tab turns to the inventory.
		PlayerHands.Press(UIManager.I().GetOpenPanel<UI_GrumboireModal>(), "panel/tabs/inventory");
		PlayerHands.WaitForPanel<UI_Inventory>();
		PlayerHands.AssertNoErrors();
	}

	// A won battle levels the starter up to 2, which teaches the next move of its set; in the
	// journal the moves button shows its cards, the learnt ones by name and the locked one as "?".
	[Fact]
	public void LevelUpTeachesAMoveShownInTheMovesViewer()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var starter = OobletManager.I().playerOoblets[0].stats;
		BattleHands.BeginBattle(BattleHands.ChallengeWildHerd());
		BattleHands.PlayBattle();
		BattleHands.TakeXP();
		BattleHands.TakeSeed();
		Assert.Equal(2, starter.level);
		Assert.Equal(2, starter.moveSet.AvailableMovesOnly().Count);

		PlayerHands.Press(ChooseFirstFollower(), "panel/info/menu/moves");
		var viewer = PlayerHands.WaitForPanel<UI_MovesViewer>();
		PlayerHands.Run(0.5f);
		string Name(int i, string state) => viewer.cardRenderers.uiList.items[i].transform.Find("nameOfCard_" + state + "/text").GetComponent<TMPro.TMP_Text>().text;
		Assert.Equal(3, viewer.cardRenderers.uiList.currentSize);
		Assert.Equal(new[] { "Shrumbo Shimmy", "Twirl", "?" }, new[] { Name(0, "unlocked"), Name(1, "unlocked"), Name(2, "locked") });
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UI_MovesViewer.instance == null, 300), "the moves viewer did not close");
		PlayerHands.AssertNoErrors();
	}

	// Sent home on the farm, the starter wanders there as a home buddy; talking to it asks
	// whether it joins the party, and "join!" makes it follow again and gives the game back.
	[Fact]
	public void HomeBuddyJoinsThePartyAgain()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var starter = OobletManager.I().playerOoblets[0].stats;
		FarmingJobTests.WalkToFarm();
		PlayerHands.Press(ChooseFirstFollower(), "panel/info/menu/sendHome");
		PlayerHands.Run(0.5f);
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && !UIManager.I().modalOpen, 300), "the journal did not close");
		var buddy = default(HomeBuddy);
		Assert.True(GameHost.RunUntil(() => (buddy = Object.FindObjectOfType<HomeBuddy>()) != null, 600), "no home buddy on the farm");
		PlayerHands.StepUpTo(buddy.transform);
		BattleHands.Face(buddy.transform);
		PlayerHands.PressKey(KeyCode.Return);
		var dialog = PlayerHands.WaitForPanel<UI_HomebuddyDialog>();
		Assert.Equal(GameManager.GameState.cutscene, GameManager.I().currentState);
		Assert.Equal("shrumbo", dialog.text[0].text);
		PlayerHands.Press(dialog, "panel/box/join");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_HomebuddyDialog.instance == null, 300), "the dialog did not close");
		Assert.Equal(OobletStats.Status.following, starter.status);
		Assert.Single(OobletManager.I().GetCurrentFollowBabies());
		PlayerHands.AssertNoErrors();
	}
}
