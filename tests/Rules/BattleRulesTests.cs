/*
 * Checks the dance battle's rules by calling game types directly, without booting the game: how
 * enemy levels are matched to the player's team and capped by scene, the points target for each
 * participant count, how team effects and a multi-turn multiplier change a move's power, and which
 * move the enemy AI picks. Level and Move build moves in place from action and value pairs. The
 * multi-turn effect is a private static field that is written by reflection, and it stays set for
 * any later call in the same test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Do = BattleMove_New.BattleMoveDo;

// Rules of the dance battle: enemy level matching, the points target, move power and the enemy's pick.
public class BattleRulesTests : GameTest
{
	/// <summary>
	/// GetField finds the field by name and returns null if no such field exists. The null target
	/// given to SetValue later works because the field is static.
	/// </summary>
	static readonly FieldInfo MultiTurnEffect = typeof(BattleMove_New).GetField("currentMultiTurnMoveBeingApplied", BindingFlags.Static | BindingFlags.NonPublic);

	/// <summary>
	/// The actions keep the order of the pairs. Calling Level() with no pairs gives an empty
	/// actions array, which the pep test uses.
	/// </summary>
	static BattleMove_New.BattleMoveLevel Level(params (Do, int)[] actions) =>
		new BattleMove_New.BattleMoveLevel { actions = actions.Select(a => new BattleMove_New.BattleMoveAction { moveAction = a.Item1, value = a.Item2 }).ToArray() };

	/// <summary>
	/// The move has no second level unless one is given. The final argument is passed through as
	/// given; the upgraded move in the pep test passes 1.
	/// </summary>
	static MoveInBattle Move(BattleMove_New.BattleMoveLevel lvl1, BattleMove_New.BattleMoveLevel lvl2 = null, int level = 0)
	{
		var m = ScriptableObject.CreateInstance<BattleMove_New>();
		m.lvl1 = lvl1;
		m.lvl2 = lvl2;
		return new MoveInBattle(1, m, null, level);
	}

	[Fact]
	public void EnemyLevelsMatchThePlayerTotalWithinTenPercentThenCapByScene()
	{
		Assert.Equal(new[] { 2 }, BattleData.LevelMatchEnemyOoblets(new[] { 2 }, 1));
		// 4 + 6 needs an enemy at exactly 10 (11 is 10 % over), which the cap of 5 cuts down.
		Assert.Equal(new[] { 5 }, BattleData.LevelMatchEnemyOoblets(new[] { 4, 6 }, 1));
		// The split is random, so it is sampled twenty times. A team total of 4 shared by two
		// enemies may come out as (1,3), (2,2) or (3,1), but never with a 0 or a 4.
		for (int i = 0; i < 20; i++)
		{
			var pair = BattleData.LevelMatchEnemyOoblets(new[] { 2, 2 }, 2);
			Assert.Equal(4, pair.Sum());
			Assert.All(pair, l => Assert.InRange(l, 1, 3));
		}
		// No roll can match an empty team, or a total too small to give every enemy level 1: all get 3.
		Assert.Equal(new[] { 3, 3 }, BattleData.LevelMatchEnemyOoblets(new int[0], 2));
		Assert.Equal(new[] { 3, 3 }, BattleData.LevelMatchEnemyOoblets(new[] { 1 }, 2));

		// The cap is read from GameManager's current scene. Mamoonia cuts the matched 10 down to
		// 3, and newBadgetown_whitebox cuts a matched 4 down to 3.
		GameManager.I().currentScene = SceneTag.mamoonia;
		Assert.Equal(new[] { 3 }, BattleData.LevelMatchEnemyOoblets(new[] { 4, 6 }, 1));
		GameManager.I().currentScene = SceneTag.newBadgetown_whitebox;
		Assert.Equal(new[] { 3 }, BattleData.LevelMatchEnemyOoblets(new[] { 4 }, 1));
	}

	[Fact]
	public void PointsTargetGrowsByFivePerParticipantFromTwentyAndFallsBackToForty()
	{
		// Each count is written into the shared handler and then read back. For counts 1 to 5 the
		// target is 20 + 5 × (n − 1), so 3 gives 30. A count of 0 gives 40, the same as 5.
		var bh = BattleHandler.I();
		var targets = new int[6];
		for (int n = 0; n < targets.Length; n++)
		{
			bh.participantsNumber = n;
			targets[n] = bh.PointsTarget();
		}
		Assert.Equal(new[] { 40, 20, 25, 30, 35, 40 }, targets);
	}

	[Fact]
	public void PointMovesScaleWithTheTeamHypeFlooredAtZeroAndByAMultiTurnMultiplier()
	{
		// Two hype effects add 2 to earning and stealing, so 3 becomes 5, and one fluster takes 1
		// away, so 3 becomes 2. A hype action itself is not scaled. For losePoints the effects
		// work the other way: 1 − 2 is floored to 0 under hype, and 1 + 1 gives 2 under fluster.
		var hyped = new BattleTeam { teamEffects = new List<BattleEffect> { new BattleEffect { type = Do.hype }, new BattleEffect { type = Do.hype } } };
		var flustered = new BattleTeam { teamEffects = new List<BattleEffect> { new BattleEffect { type = Do.fluster } } };

		Assert.Equal(3, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPoints, null, 3));
		Assert.Equal(3, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.hype, hyped, 3));
		Assert.Equal(3, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPoints, new BattleTeam(), 3));
		Assert.Equal(5, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPoints, hyped, 3));
		Assert.Equal(5, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.stealPoints, hyped, 3));
		Assert.Equal(5, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPointsPerParticipant, hyped, 3));
		Assert.Equal(2, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPoints, flustered, 3));
		Assert.Equal(0, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.losePoints, hyped, 1));
		Assert.Equal(2, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.losePoints, flustered, 1));

		// With a multiplier of 1.5, the hyped 3 becomes (3 + 2) × 1.5 = 7.5, which is expected as
		// 8. A null team and a hype action are left unscaled. The field is not cleared afterwards.
		MultiTurnEffect.SetValue(null, new BattleEffect { multiplier = 1.5f });
		Assert.Equal(8, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPoints, hyped, 3));
		Assert.Equal(3, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.earnPoints, null, 3));
		Assert.Equal(4, BattleMove_New.BattleMoveAction.GetMoveActionPower(Do.hype, hyped, 4));
	}

	[Fact]
	public void EnemyPicksTheFirstMoveWithTheMostLevelOnePep()
	{
		// Pep is the sum of a level's earnPoints values, and hype values are not counted. Small
		// scores 2, best scores 3 + 1 = 4, tie scores 4, and upgraded scores 1. Best wins over tie
		// only because it comes first, and the reversed list below picks tie.
		var small = Move(Level((Do.earnPoints, 2), (Do.hype, 9)));
		var best = Move(Level((Do.earnPoints, 3), (Do.earnPoints, 1)));
		var tie = Move(Level((Do.earnPoints, 4)));
		// Pep is read from the move's first level whatever level the move is at.
		var upgraded = Move(Level((Do.earnPoints, 1)), Level((Do.earnPoints, 9)), 1);
		Assert.Same(best, BattleEnemyAI.GetMostPowerfulPep(new List<MoveInBattle> { small, best, tie, upgraded }));
		Assert.Same(tie, BattleEnemyAI.GetMostPowerfulPep(new List<MoveInBattle> { tie, best }));

		// A move with no earnPoints, a move with an empty level, and an empty list all give null.
		var noPoints = Move(Level((Do.hype, 5), (Do.losePoints, 3)));
		Assert.Null(BattleEnemyAI.GetMostPowerfulPep(new List<MoveInBattle> { noPoints, Move(Level()) }));
		Assert.Null(BattleEnemyAI.GetMostPowerfulPep(new List<MoveInBattle>()));
	}
}
