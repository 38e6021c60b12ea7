using System.Linq;
using UnityEngine;
using Xunit;

public class CraftingJobTests : GameTest
{
	// In the cafe the player steps up to the fabricuter and interacts: its panel lists the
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

		var oven = OpenFabricuter();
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

	// In the cafe: steps up to the fabricuter and interacts; its panel opens.
	internal static UI_Oven OpenFabricuter()
	{
		var station = Object.FindObjectOfType<StaticCraftingMachine>().transform.position;
		Player.instance.Teleport(station + Vector3.right * 1.5f, Quaternion.LookRotation(Vector3.left));
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.Return);
		return PlayerHands.WaitForPanel<UI_Oven>();
	}

	// Oven: at home the camper stove opens its cooking list; the cookie recipe takes the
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

	// Recipe assembly: four recipe pieces lie about town (resource discoveries); the
	// player picks each up into one stack (the fourth tells the player to assemble them), then in
	// the journal the pieces' menu assembles them into a recipe not yet known, which is learned.
	[Fact]
	public void AssembleARecipeFromPieces()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var recipe = ItemLibrary.Get().partialRecipes[0];
		Assert.False(recipe.IsUnlocked());
		for (int i = 0; i < 4; i++)
		{
			DayJobTests.StandBefore("recipePiece" + i);
			PlayerHands.PressKey(KeyCode.Return);
			// The first piece ever found is shown before it goes into the pockets.
			if (i == 0) PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
			Assert.True(GameHost.RunUntil(() => FarmingJobTests.Count("recipePiece") == i + 1 && UI_JunkGet_Simple.instance == null && GameManager.I().InNormalState(), 600), "piece " + i + "; " + PlayerHands.Why());
		}
		var cells = InventoryManager.PlayerInv().itms;
		var pieces = Enumerable.Range(0, cells.Count).Where(c => !cells[c].IsEmpty() && cells[c].template.name == "recipePiece").ToArray();
		Assert.Single(pieces);
		Assert.Equal(4, cells[pieces[0]].amt);
		Assert.Contains(UIManager.I().alertQueue, a => a.msg.Contains("You have collected"));
		InventoryJobTests.Choose(InventoryJobTests.OpenCellMenu(pieces[0]), "assemble");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
		Assert.True(GameHost.RunUntil(() => recipe.IsUnlocked(), 600), "the recipe was not learned; " + PlayerHands.Why());
		Assert.Equal(0, FarmingJobTests.Count("recipePiece"));
		PlayerHands.AssertNoErrors();
	}
}

public class ReconstitooterJobTests : GameTest
{
	// With its town project done and two trash in the pockets (from a save), the
	// reconstitooter in town seats the player and opens its panel: the pockets, no slurry and the
	// first bait; a cookie is refused; a trash goes into the queue and, as the machine runs, turns
	// into three slurry, which buy a bait; a second trash goes in and cancel leaves the machine
	// running while play goes on.
	[Fact]
	public void UseTheReconstitooter()
	{
		SaveLoadTests.PlayFromSave(data, save => CreatureJobTests.InPocketsInSave(save, "item-TrashItem", 2), TownProjects.TownProjectTag.reconstitooterNew);
		DayJobTests.StandBefore("reconstitooter");
		PlayerHands.PressKey(KeyCode.Return);
		var panel = PlayerHands.WaitForPanel<UI_NewReconstitooter>();
		Assert.Equal(GameManager.GameState.cutscene, GameManager.I().currentState);
		Assert.Equal("0", panel.slurryCount.text);
		Assert.Equal(1, panel.baitsLbh.uiList.items.Count(i => i.activeSelf));

		int cookie = InventoryManager.PlayerInv().itms.FindIndex(c => !c.IsEmpty() && c.template.name == "cookie");
		PlayerHands.Press(InventoryJobTests.Row(panel, "panel/inv/grid", cookie).GetComponent<UnityEngine.UI.Button>());
		Assert.Equal("Can't reconstitoot this!", PlayerHands.WaitForPanel<UI_ErrorTip>().textContainer.textComponent.text);

		int trash = InventoryManager.PlayerInv().itms.FindIndex(c => !c.IsEmpty() && c.template.name == "TrashItem");
		PlayerHands.Press(InventoryJobTests.Row(panel, "panel/inv/grid", trash).GetComponent<UnityEngine.UI.Button>());
		Assert.Equal(1, FarmingJobTests.Count("TrashItem"));
		Assert.True(panel.processingLbh.gameObject.activeInHierarchy, "the queue is hidden");
		Assert.Single(panel.processingLbh.uiList.items, i => i.activeSelf);
		var machine = RegionData.ReconstitooterData.Get(Object.FindObjectOfType<NewReconstitooter>().identifier);
		Assert.True(GameHost.RunUntil(() => machine.slurry == 3 && machine.processingItems.Count == 0, 60 * 40), "no slurry: " + machine.slurry + "; " + PlayerHands.Why());
		Assert.Equal("3", panel.slurryCount.text);
		Assert.False(panel.processingLbh.gameObject.activeInHierarchy, "the empty queue shows");

		int bait = FarmingJobTests.Count("bait_basicBait");
		PlayerHands.Press(InventoryJobTests.Row(panel, "panel/baits/list", 0).GetComponent<UnityEngine.UI.Button>());
		Assert.Equal(bait + 1, FarmingJobTests.Count("bait_basicBait"));
		Assert.Equal("0", panel.slurryCount.text);
		PlayerHands.Press(InventoryJobTests.Row(panel, "panel/inv/grid", trash).GetComponent<UnityEngine.UI.Button>());
		Assert.Equal(0, FarmingJobTests.Count("TrashItem"));
		PlayerHands.Run(0.5f);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_NewReconstitooter.instance == null && GameManager.I().InNormalState(), 300), "the machine did not let go; " + PlayerHands.Why());
		PlayerHands.WaitForPanel<UI_ReconstitooterHUD>();
		Assert.True(GameHost.RunUntil(() => machine.slurry == 1, 60 * 10), "the machine stopped; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}
}
