using UnityEngine;
using Xunit;

public class GotsaponJobTests : GameTest
{
	// A gotsapon token bought at the cafe goes into the gotsapon: its panel shows the
	// prizes and the player's one token; "get" spends the token and a prize comes out into the
	// pockets; then play goes on.
	[Fact]
	public void TokenBuysAPrize()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		ShopHands.WalkIntoCafe();
		ShopHands.Buy("GotsaponToken", 1);
		var token = FullItemLibrary.Get().GetItem("GotsaponToken");
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(token));

		var machine = Object.FindObjectOfType<Gotsapon>();
		Player.instance.Teleport(machine.transform.position - Vector3.forward * 1.4f, Quaternion.LookRotation(Vector3.forward));
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.Return);
		var panel = PlayerHands.WaitForPanel<UI_Gotsapon>();
		Assert.Equal(GameManager.GameState.cutscene, GameManager.I().currentState);
		Assert.Equal("1 tokens", panel.playerMoney.text);
		Assert.Equal("super rare\nSunbell Syrup\nwoah!", panel.cells[0].GetComponentInChildren<TMPro.TMP_Text>().text);

		int before = InventoryManager.PlayerInv().NumberOfThisItem(machine.possibleItems[0]) + InventoryManager.PlayerInv().NumberOfThisItem(machine.possibleItems[1]);
		PlayerHands.Press(panel, "panel/get");
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(token));

		var prize = PlayerHands.WaitForPanel<UI_JunkGet_Simple>();
		PlayerHands.Run(1f);
		PlayerHands.Press(prize, "panel/get");
		Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing(), 300), "the prize panel did not close; " + PlayerHands.Why());
		int after = InventoryManager.PlayerInv().NumberOfThisItem(machine.possibleItems[0]) + InventoryManager.PlayerInv().NumberOfThisItem(machine.possibleItems[1]);
		Assert.Equal(before + 1, after);
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 300), "play did not go on; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}
}
