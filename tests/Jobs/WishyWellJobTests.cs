using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class WishyWellJobTests : GameTest
{
	// At the wishy well the player sees the wishes zowies can buy and their own zowies; a
	// new player has none, so choosing the wish is refused and nothing is granted; cancel leaves.
	[Fact]
	public void WishesNeedZowies()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var well = Object.FindObjectOfType<WishyWellInteractor>().transform.position;
		Player.instance.Teleport(well - Vector3.forward * 1.5f, Quaternion.LookRotation(Vector3.forward));
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.Return);
		var wishes = PlayerHands.WaitForPanel<UI_SparkleSpend>();

		Assert.Equal("0 " + ItemLibrary.Get().zowie.DisplayName(), wishes.zowiesText.text);
		var rows = wishes.rewardlbh.uiList.items;
		Assert.Single(rows);
		Assert.Equal("Cupcake", rows[0].transform.Find("btn/itemName1").GetComponent<TMP_Text>().text);
		Assert.Equal("5 " + ItemLibrary.Get().zowie.DisplayName(), rows[0].transform.Find("btn/cost").GetComponentInChildren<TMP_Text>().text);

		var cupcake = FullItemLibrary.Get().GetItem("Cupcake");
		PlayerHands.PressListItem(wishes, "panel/scroll/list", 0);
		var tip = PlayerHands.WaitForPanel<UI_ErrorTip>();
		Assert.Equal("You don't have enough " + ItemLibrary.Get().zowie.DisplayName() + "!", tip.textContainer.textComponent.text);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(cupcake));
		Assert.Null(UIManager.I().GetOpenPanel<UI_ConfirmationDialog>());

		PlayerHands.Run(0.5f);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_SparkleSpend.instance == null, 300), "the well did not close; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// The day's challenge to visit a building (one of the three set each morning) earns
	// zowies, which go to the well's balance, not the pockets; at the well the cupcake wish is bought
	// with them. It was the last wish on offer, so the list is left empty and play goes on.
	[Fact]
	public void ZowiesBuyAWish()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		DayJobTests.GoToBed();
		DayJobTests.ThroughSummaries();
		DayJobTests.ReadDailyChallengeNotes();
		var daily = QuestManager.I().dailyChallenges.Single(d => d.template.referenceUUID == "daily-badgetownBuildingEntered");
		DayJobTests.WalkToTown();
		DailyChallengeJobTests.VisitBuildings(daily.template.numberOfTimes[daily.template.difficulty.IndexOf(daily.difficulty)]);
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(60 * 40), "panel/get");
		Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing() && GameManager.I().InNormalState(), 600), PlayerHands.Why());
		int zowies = daily.Zowies();
		Assert.Equal(zowies, InventoryManager.I().sparklePoints.amt);
		Assert.Equal(0, InventoryManager.PlayerInv().HowManyOfThis(ItemLibrary.Get().zowie as CollectableItem));

		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		DayJobTests.StandBefore("wishyWell");
		PlayerHands.PressKey(KeyCode.Return);
		var wishes = PlayerHands.WaitForPanel<UI_SparkleSpend>();
		Assert.Equal(zowies + " " + ItemLibrary.Get().zowie.DisplayName(), wishes.zowiesText.text);
		PlayerHands.PressListItem(wishes, "panel/scroll/list", 0);
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
		PlayerHands.Run(1f);
		Assert.Equal(3, InventoryManager.PlayerInv().NumberOfThisItem(FullItemLibrary.Get().GetItem("Cupcake")));
		Assert.Equal(zowies - 5, InventoryManager.I().sparklePoints.amt);
		Assert.Equal(zowies - 5 + " " + ItemLibrary.Get().zowie.DisplayName(), wishes.zowiesText.text);
		Assert.Empty(wishes.rewardlbh.uiList.items);
		PlayerHands.AssertNoErrors();
	}
}
