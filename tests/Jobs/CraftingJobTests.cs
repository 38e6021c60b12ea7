using UnityEngine;
using Xunit;

public class CraftingJobTests : GameTest
{
	// Job 14: in the cafe the player steps up to the fabricuter and interacts: its panel lists the
	// sunbell syrup recipe (known from day one); choosing it takes the sunbell and, once the machine
	// has run, the syrup is in the pockets; cancel closes the station and play goes on.
	[Fact]
	public void CraftAtFabricuter()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.cafe && GameManager.I().InNormalState(), 1200), "did not get into the cafe; " + PlayerHands.Why());

		var sunbell = FullItemLibrary.Get().GetItem("Sunbell");
		var syrup = FullItemLibrary.Get().GetItem("SunbellSyrup");
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));

		var station = Object.FindObjectOfType<StaticCraftingMachine>().transform.position;
		Player.instance.Teleport(station + Vector3.right * 1.5f, Quaternion.LookRotation(Vector3.left));
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.Return);
		var oven = PlayerHands.WaitForPanel<UI_Oven>();
		Assert.Equal(GameManager.GameState.cutscene, GameManager.I().currentState);
		Assert.Equal("Fabricuter", oven.ovenName.textComponent.text);

		PlayerHands.PressListItem(oven, "panel/list", 0);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));
		Assert.True(GameHost.RunUntil(() => InventoryManager.PlayerInv().NumberOfThisItem(syrup) == 1, 600), "nothing was crafted; " + PlayerHands.Why());

		PlayerHands.Run(0.5f);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_Oven.instance == null && GameManager.I().InNormalState(), 300), "the station did not close; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// Job 14 (oven): at home the camper stove opens its cooking list; the cookie recipe takes the
	// sunbell and the cookie comes out of the pot; cancel leaves the stove.
	[Fact]
	public void CookAtTheStove()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		DayJobTests.StepUpToFurniture("camperStove");
		PlayerHands.PressKey(KeyCode.Return);
		var oven = PlayerHands.WaitForPanel<UI_Oven>();
		Assert.Equal("Camper Stove", oven.ovenName.textComponent.text);

		int cookies = FarmingJobTests.Count("cookie");
		PlayerHands.PressListItem(oven, "panel/list", 0);
		Assert.Equal(0, FarmingJobTests.Count("Sunbell"));
		Assert.True(GameHost.RunUntil(() => FarmingJobTests.Count("cookie") == cookies + 1, 600), "nothing was cooked; " + PlayerHands.Why());
		PlayerHands.Run(0.5f);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_Oven.instance == null && GameManager.I().InNormalState(), 300), "the stove did not close; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}
}
