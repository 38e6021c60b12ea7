using System.Linq;
using TileStuff;
using UnityEngine;
using Xunit;

// In one play: a wild herd in the first game scene is challenged, the dance battle is
// played out from the hand of cards, the club starter earns XP and levels up, the beaten herd leaves
// its seed, and the seed planted on the farm grows into a bulb whose harvest
// (WorldItemManager.HarvestCreature -> UI_OobletGet) brings a new ooblet into the player's ooblets.
public class CatchingJobTests : GameTest
{
	[Fact]
	public void WildHerdIsBeatenTheStarterLevelsUpAndTheSeedGrowsIntoANewOoblet()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var food = Resources.Load<CollectableItem>("Items/Materials/Sunbell");
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(food));
		var starter = OobletManager.I().playerOoblets[0].stats;
		Assert.Equal((1, 0), (starter.level, starter.XP));
		var wild = BattleHands.Herd().ooblets[0];

		// Herd challenge -> planner -> BattleHandler.BeginBattle -> cards chosen and performed
		// until the points target is reached -> results.
		var planner = BattleHands.ChallengeWildHerd();
		Assert.Equal("<color=#FFB908>Shrumbo</color> challenges you to a dance battle!", planner.challengeText.text);
		var battle = BattleHands.BeginBattle(planner);
		Assert.True(BattleHandler.currentlyInBattle);
		Assert.Equal(GameManager.GameState.battle, GameManager.I().currentState);
		Assert.Equal(BattleHandler.BattleState.playerChooseMove, battle.battleState_new);
		Assert.Equal(2, battle.playerTeam.hand.Count); // the starter's signature move and the player's groove
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(food)); // the herd's favourite food went to the challenge
		Assert.Equal("20", UI_BattleOobletSelector.instance.playerTeam_info.targetPoints.text);
		BattleHands.PlayBattle();
		Assert.True(OobletManager.I().playerWonLastBattle);
		Assert.True(battle.playerTeam.teamPoints >= battle.PointsTarget() && battle.enemyTeam.teamPoints < battle.PointsTarget());

		// The XP (enemy level x 40, shared by the team) takes the starter from level 1 to 2
		// with the rest carried over, shown on the level-up card.
		var mine = battle.BD().GetPlayerOoblets()[0];
		Assert.Equal(battle.BD().GetEnemyOoblets()[0].oob.level * 40, mine.XPEarned());
		var card = BattleHands.TakeXP();
		Assert.Equal((2, mine.XPEarned() - starter.oobletType.GetLevelInfo(2).xpRequiredToUnlock), (starter.level, starter.XP));
		Assert.Equal("lvl 2", card.creatureLevel.text);

		// The primary wild ooblet leaves its seed and the herd leaves.
		BattleHands.TakeSeed();
		SeedItem seed = wild.GetSeed_PostBattle();
		Assert.Equal((OobletSpecies.shrumbo, wild.rarity), (seed.associatedOoblet, seed.oobletRarity));
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(seed));
		Assert.Null(BattleHands.Herd().GetChallenger());
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.winBattle));
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.wildOobletDefeated));

		int owned = OobletManager.I().playerOoblets.Count;
		var farm = PlantSeed("shrumboSeed", OobletSpecies.shrumbo);
		HarvestBulb(farm, "Shrumbo");
		Assert.False(farm.cropPlanted);
		Assert.Equal(owned + 1, OobletManager.I().playerOoblets.Count);
		Assert.Equal(OobletSpecies.shrumbo, OobletManager.I().playerOoblets.Last().stats.oobletType.species);
		PlayerHands.AssertNoErrors();
	}

	// The challenger can be petted instead (the pet key): the petting plays, the challenger stays
	// paused a moment after it, and once the player has gone the herd wanders again, none of it left paused.
	[Fact]
	public void APettedChallengerWandersOnWithItsHerd()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var herder = BattleHands.MeetChallenger();
		BattleHands.Pet();
		Assert.Equal(SimpleHerder.State.paused, herder.currentState);
		Player.instance.Teleport(herder.transform.position + new Vector3(0, 0, -20), Quaternion.identity);
		PlayerHands.Run(4f);
		Assert.DoesNotContain(BattleHands.Herd().GetAllHerders(), h => h.currentState == SimpleHerder.State.paused);
		PlayerHands.AssertNoErrors();
	}

	// Another species: the clomper seed of the intro's first dance (in the pockets from
	// the save) is planted on the farm; the game is saved and loaded back with the bulb in the
	// ground, which grows and is harvested into a clomper.
	[Fact]
	public void AClomperSeedGrowsIntoAClomper()
	{
		SaveLoadTests.PlayFromSave(data, save => CreatureJobTests.InPocketsInSave(save, "item-clomperSeed"));
		int owned = OobletManager.I().playerOoblets.Count;
		PlantSeed("clomperSeed", OobletSpecies.clomper);
		Vector3 spot = Player.instance.transform.position;
		Quaternion facing = Player.instance.transform.rotation;
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.PressListItem(SaveLoadTests.OpenLoadGame(SaveLoadTests.QuitToMainMenu()), "panel/saves", 0);
		DayJobTests.ArriveIn(SceneTag.playerFarm);
		Player.instance.Teleport(spot, facing);
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		var farm = TileManager.I().FindTile(SceneTag.playerFarm, FarmingCursor.I().cursor).FarmData();
		Assert.True(farm.cropPlanted);
		Assert.Equal(OobletSpecies.clomper, farm.crop.associatedOoblet);
		HarvestBulb(farm, "Clomper");
		Assert.Equal(owned + 1, OobletManager.I().playerOoblets.Count);
		Assert.Equal(OobletSpecies.clomper, OobletManager.I().playerOoblets.Last().stats.oobletType.species);
		PlayerHands.AssertNoErrors();
	}

	// Beats the wild herd and plants its seed.
	internal static TileObject_Farm PlantWildSeed()
	{
		BattleHands.BeginBattle(BattleHands.ChallengeWildHerd());
		BattleHands.PlayBattle();
		BattleHands.TakeXP();
		BattleHands.TakeSeed();
		return PlantSeed("shrumboSeed", OobletSpecies.shrumbo);
	}

	// Takes the seed to the farm and plants it in a watered, hoed tile.
	static TileObject_Farm PlantSeed(string seedName, OobletSpecies species)
	{
		Assert.Equal(1, FarmingJobTests.Count(seedName));

		// From the herd's meadow straight onto the path out of town, which takes the player to the farm.
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
		FarmingJobTests.WalkToFarm();
		FarmingJobTests.Select("WateringCan");
		FarmingJobTests.Interact();
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		TileData tile = TileManager.I().FindTile(SceneTag.playerFarm, FarmingCursor.I().cursor);
		FarmingJobTests.Select("hoe");
		FarmingJobTests.Interact();
		FarmingJobTests.Select(seedName);
		FarmingJobTests.Interact();
		var farm = tile.FarmData();
		Assert.Equal(WorldItemManager.CropTag.oobletBulb, farm.crop.cropTag);
		Assert.Equal(species, farm.crop.associatedOoblet);
		Assert.Equal(0, FarmingJobTests.Count(seedName));
		return farm;
	}

	// Waters the planted bulb, waits for it to grow and harvests it: the reveal card's "gimme!".
	internal static void HarvestBulb(TileObject_Farm farm, string name = "Shrumbo")
	{
		FarmingJobTests.Select("WateringCan");
		FarmingJobTests.Interact();
		Assert.True(GameHost.RunUntil(() => farm.CropIsGrown(), 60 * 120), "the bulb did not grow: " + farm.cropGrowthProgress);

		// Harvest the grown bulb: the ooblet pops out and the reveal card waits for "gimme!".
		PlayerHands.PressKey(KeyCode.Return);
		var card = PlayerHands.WaitForPanel<UI_OobletGet>(1200);
		Assert.True(GameHost.RunUntil(() => card.gimmeButton.gameObject.activeInHierarchy, 600), "the card has no button");
		Assert.Equal("it's " + name + "!", card.itemName.textComponent.text);
		PlayerHands.Press(card.gimmeButton);
		Assert.True(GameHost.RunUntil(() => UI_OobletGet.instance == null && GameManager.I().InNormalState(), 600), "the card did not close; " + PlayerHands.Why());
	}
}
