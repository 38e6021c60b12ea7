using System;
using System.Collections.Generic;
using System.Linq;
using TileStuff;
using UnityEngine;
using Xunit;
using JobState = PlayerOoblet.OobletJobState;

// Rules of the tournament (its dancers and its week) and of the coop ooblets' jobs.
public class CreatureRulesTests : GameTest
{
	// Every townsperson's status, with only the given ones dancing in the barn.
	static void Dancers(params NPCName[] dancers)
	{
		WorldManager.I().npcStatuses = new NPCStatus[200];
		foreach (NPCName n in Enum.GetValues(typeof(NPCName)))
		{
			var s = ScriptableObject.CreateInstance<NPCStatus>();
			s.npc = n;
			s.canDanceBarn = dancers.Contains(n);
			WorldManager.I().npcStatuses[(int)n] = s;
		}
	}

	// Every species the random pick can land on has its own starter template, and its move set
	// unlocks one more move a level; each wild species has a friend of its biome to dance beside it.
	[Fact]
	public void EverySpeciesHasItsStarterAndAMoveSetThatGrowsWithLevels()
	{
		var lib = OobletLibrary.Get();
		for (var sp = OobletSpecies.shrumbo; sp <= Enum.GetValues(typeof(OobletSpecies)).Cast<OobletSpecies>().Max(); sp++)
		{
			var stats = lib.GetRandomStarterMobletStats(sp);
			Assert.Equal(sp, stats.oobletType.species);
			Assert.Equal(stats.oobletType.idealMoveSet.name, stats.moveSet.name.Replace("(Clone)", ""));
			for (int level = 1; level <= 3; level++)
				Assert.Equal(level, stats.oobletType.ClonedMovesetForLevel(level).AvailableMovesOnly().Count);
		}
		Assert.All(lib.AppropriateOoblets(), sp => Assert.NotEqual(OobletSpecies.none, BattlePlan.GetRandomFriendOf(sp)));
	}

	[Fact]
	public void TournamentDrawsThreeDifferentBarnDancersAndPlaysThemInOrder()
	{
		var barn = new[] { NPCName.meed, NPCName.dubble, NPCName.wilba, NPCName.tinstle };
		Dancers(barn);
		var t = Tournament.Get();
		Assert.Same(t, Tournament.Get());
		Assert.Equal(3, t.battleWhom.Distinct().Count());
		Assert.All(t.battleWhom, n => Assert.Contains(n, barn));
		Assert.Equal(6, t.ooblets.Length);
		Assert.Equal(0, t.NextBattle());

		// Results fill the first unplayed battle; a loss is remembered; after three none is left.
		Tournament.ReturnedFromBattle(BattlePlan.BattleType.tournament, true);
		Tournament.ReturnedFromBattle(BattlePlan.BattleType.npc, false);
		Tournament.ReturnedFromBattle(BattlePlan.BattleType.tournament, false);
		Assert.Equal(new[] { 1, 0, -1 }, t.state);
		Assert.True(t.lostABattle);
		Tournament.ReturnedFromBattle(BattlePlan.BattleType.tournament, true);
		Assert.Equal(-1, t.NextBattle());

		// Fewer than three dancers in the barn can't make a tournament.
		Dancers(NPCName.meed, NPCName.dubble);
		Assert.Throws<ArgumentOutOfRangeException>(() => new Tournament().Init());
	}

	[Fact]
	public void TournamentWeekHoldsSevenDaysAndMovesOnADayAtATime()
	{
		Dancers(NPCName.meed, NPCName.dubble, NPCName.wilba);
		var week = Tournament.GetSchedule();
		var prizes = WorldManager.I().tournamentPrizes;
		Assert.Equal(7, week.Length);
		Assert.Equal(7, prizes.Length);
		Assert.All(prizes, p => Assert.Contains(p, OobletLibrary.Get().AppropriateOoblets().Select(s => OobletLibrary.Get().GetOobletType(s).seed)));
		Assert.Same(prizes[0], Tournament.GrandPrize(0));
		var today = Tournament.Get();

		Tournament.NewDay();
		Assert.Equal(week.Skip(1), Tournament.GetSchedule().Take(6));
		Assert.Equal(7, Tournament.GetSchedule().Length);
		Assert.Equal(prizes.Skip(1), WorldManager.I().tournamentPrizes.Take(6));
		Assert.NotSame(today, Tournament.Get());
	}

	[Fact]
	public void PracticeSpotsTakeBarnDancersOutsideTheTournamentForAShift()
	{
		var barn = new[] { NPCName.meed, NPCName.dubble, NPCName.wilba, NPCName.tinstle, NPCName.churles };
		Dancers(barn);
		GameManager.I().systemToggle = new SystemToggle();
		GameManager.I().timeOfDayInTicks = 600;
		DanceBarnPracticeMatch.HourlyTick();
		Assert.Null(WorldManager.I().danceBarnPracticeMatches); // the barn isn't open yet
		GameManager.I().systemToggle.danceBarn = true;
		DanceBarnPracticeMatch.HourlyTick();

		var spots = WorldManager.I().danceBarnPracticeMatches;
		var hooks = SceneDataLibrary.Get().danceBarnMatch_hooks;
		Assert.Equal(hooks.Length, spots.Length);
		var practising = spots.Select(m => m.npc).ToArray();
		Assert.Equal(barn.Except(Tournament.Get().battleWhom).OrderBy(n => n), practising.OrderBy(n => n));
		for (int i = 0; i < spots.Length; i++)
		{
			Assert.Same(hooks[i], NPCStatus.Get(practising[i]).currentSchedule);
			Assert.InRange(spots[i].untilTime - 600, 6 * 60, 9 * 60);
		}

		// Once the shifts are over the dancers are let go and the spots taken again; a shift past
		// midnight ends the next day.
		GameManager.I().timeOfDayInTicks = 1200;
		DanceBarnPracticeMatch.HourlyTick();
		Assert.Equal(practising, spots.Select(m => m.npc));
		Assert.All(spots, m => Assert.Equal(GameManager.I().day + 1, m.untilDay));
	}

	// A coop on the farm at the origin whose jobs reach the tile east of it, and an ooblet put in it.
	static (OobletStats, TileData) CoopWorker(params OobletJobType[] jobs)
	{
		var item = ScriptableObject.CreateInstance<PlaceableItem>();
		item.possibleJobs = jobs;
		item.areaOfEffect = new[] { Vector3.right };
		var tile = new TileData { scene = SceneTag.playerFarm, position = Vector3.right };
		TileManager.I().tiles = new List<TileData> { tile };
		var ooblet = ScriptableObject.CreateInstance<OobletStats>();
		ooblet.status = OobletStats.Status.oobcoop_new;
		ooblet.cached_coop = new TileObject_Furniture { item = item, scene = SceneTag.playerFarm };
		return (ooblet, tile);
	}

	static void Minutes(int m) => GameManager.I().timeOfDayInTicks += m;

	[Fact]
	public void CoopJobGoesFromChoiceToTheTileAndBackWithGameMinutes()
	{
		GameManager.I().timeOfDayInTicks = 600;
		var (ooblet, tile) = CoopWorker(OobletJobType.weed);
		var states = new List<JobState>();
		void Tick() { OobletJobHandler.TickWork(ooblet); states.Add(ooblet.job == null ? JobState.cancel : ooblet.job.jobState); }

		// No weedy tile: the ooblet wanders to the free tile, which holds its job.
		Tick();
		Assert.Equal(OobletJobType.wander, ooblet.job.jobType);
		Assert.Same(ooblet.job, tile.oobletJobOnThisTile);
		Tick(); Tick();
		Minutes(6); Tick();
		Tick(); Tick();
		Minutes(5); Tick();
		Assert.Equal(new[] { JobState.chosen, JobState.moving, JobState.moving, JobState.at, JobState.doing, JobState.doing, JobState.done }, states);
		Tick();
		Assert.Null(ooblet.job);
		Assert.Null(tile.oobletJobOnThisTile);

		// An ooblet not in a coop takes no job; one whose coop is gone goes home.
		ooblet.status = OobletStats.Status.following;
		OobletJobHandler.TickWork(ooblet);
		Assert.Null(ooblet.job);
		ooblet.status = OobletStats.Status.oobcoop_new;
		ooblet.cached_coop = null;
		OobletJobHandler.TickWork(ooblet);
		Assert.Equal(OobletStats.Status.atHome, ooblet.status);
	}
}
