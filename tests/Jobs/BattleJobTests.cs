using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 24-26: a wild herd in the first game scene is challenged, the dance battle is played out
// from the hand of cards, the club starter earns XP and levels up, and the herd leaves its seed.
public class BattleJobTests : GameTest
{
	static CollectableItem Item(string path) => Resources.Load<CollectableItem>(path);

	// Job 25: herd challenge -> planner -> BattleHandler.BeginBattle -> cards chosen and performed
	// until the points target is reached -> results, and the game goes back to the scene.
	[Fact]
	public void DanceBattleAgainstWildHerdIsWon()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var food = Item("Items/Materials/Sunbell");
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(food));

		var planner = BattleHands.ChallengeWildHerd();
		Assert.Contains("Shrumbo", planner.challengeText.text);
		Assert.Contains("challenges you to a dance battle!", planner.challengeText.text);

		var battle = BattleHands.BeginBattle(planner);
		Assert.True(BattleHandler.currentlyInBattle);
		Assert.Equal(GameManager.GameState.battle, GameManager.I().currentState);
		Assert.Equal(BattleHandler.BattleState.playerChooseMove, battle.battleState_new);
		Assert.Equal(2, battle.playerTeam.hand.Count); // the starter's signature move and the player's groove
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(food)); // the herd's favourite food went to the challenge
		Assert.Equal("20", UI_BattleOobletSelector.instance.playerTeam_info.targetPoints.text);

		BattleHands.PlayBattle();
		Assert.True(OobletManager.I().playerWonLastBattle);
		Assert.True(battle.playerTeam.teamPoints >= battle.PointsTarget());
		Assert.True(battle.enemyTeam.teamPoints < battle.PointsTarget());

		BattleHands.TakeXP();
		BattleHands.TakeSeed();
		Assert.Null(BattleHands.Herd().GetChallenger()); // the beaten herd has left
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.winBattle));
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.wildOobletDefeated));
		PlayerHands.AssertNoErrors();
	}

	// Job 24: herd -> challenge -> battle won -> the primary wild ooblet leaves its seed, which goes
	// into the player's inventory.
	[Fact]
	public void BeatenWildOobletGivesItsSeed()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var wild = BattleHands.Herd().ooblets[0];
		var battle = BattleHands.BeginBattle(BattleHands.ChallengeWildHerd());
		BattleHands.PlayBattle();
		BattleHands.TakeXP();
		BattleHands.TakeSeed();

		SeedItem seed = wild.GetSeed_PostBattle();
		Assert.Equal(OobletSpecies.shrumbo, seed.associatedOoblet);
		Assert.Equal(wild.rarity, seed.oobletRarity);
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(seed));
		PlayerHands.AssertNoErrors();
	}

	// Job 26: the won battle's XP (enemy level x 40, shared by the team) fills the starter's meter
	// past its next level: level 1 -> 2 with the rest carried over, shown on the level-up card.
	[Fact]
	public void WonBattleLevelsUpTheStarter()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var starter = OobletManager.I().playerOoblets[0].stats;
		Assert.Equal(1, starter.level);
		Assert.Equal(0, starter.XP);

		var battle = BattleHands.BeginBattle(BattleHands.ChallengeWildHerd());
		BattleHands.PlayBattle();
		var mine = battle.BD().GetPlayerOoblets()[0];
		int enemyLevel = battle.BD().GetEnemyOoblets()[0].oob.level;
		Assert.Equal(enemyLevel * 40, mine.XPEarned());

		var card = BattleHands.TakeXP();
		int toLevel2 = starter.oobletType.GetLevelInfo(2).xpRequiredToUnlock;
		Assert.Equal(2, starter.level);
		Assert.Equal(mine.XPEarned() - toLevel2, starter.XP);
		Assert.Equal("lvl 2", card.creatureLevel.text);
		BattleHands.TakeSeed();
		PlayerHands.AssertNoErrors();
	}
}
