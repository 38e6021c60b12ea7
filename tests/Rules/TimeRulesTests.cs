/*
 * Tests the clock, weather, sleep and energy rules. OobletsTime is checked as plain arithmetic on
 * a 1440-tick day. Other tests set fields on the GameManager or InventoryManager singletons and
 * then read the derived flags, sizes or multipliers. The non-public RandomDaySchedule is called
 * through reflection, with the history list reset before each draw so that repeated draws see the
 * same past.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using DayTag = GameManager.DayTag;

// Rules of the clock, weather, sleep and energy, as the code's own comments state them.
public class TimeRulesTests : GameTest
{
	[Fact]
	public void OffsetNormalisesAcrossDaysAndAbsoluteTicksOrderTimes()
	{
		// A day is 1440 ticks. 30 − 100 = −70 borrows a day, giving day 4 at 1440 − 70 = 1370.
		var t = new OobletsTime(5, 30);
		t.OffsetBy(-100);
		Assert.Equal((4, 1370), (t.day, t.time));
		// Subtracting two days plus 1370 from (4, 1370) lands exactly on (2, 0).
		t.OffsetBy(-1440 * 2 - 1370);
		Assert.Equal((2, 0), (t.day, t.time));
		// Adding three days plus 1439 reaches (5, 1439), the last tick of that day; one more tick
		// rolls over to (6, 0).
		t.OffsetBy(1440 * 3 + 1439);
		Assert.Equal((5, 1439), (t.day, t.time));
		t.OffsetBy(1);
		Assert.Equal((6, 0), (t.day, t.time));

		// AsTicks is day × 1440 + time: 2 × 1440 + 30 = 2910.
		Assert.Equal(2910, new OobletsTime(2, 30).AsTicks());
		var late = new OobletsTime(1, 1439);
		var early = new OobletsTime(2, 0);
		// Ordering uses absolute ticks, so the last tick of day 1 comes before the first of day 2.
		// Equal times are neither before nor after each other.
		Assert.True(late.IsBefore(early));
		Assert.True(early.IsAfter(late));
		Assert.False(early.IsBefore(new OobletsTime(2, 0)));
		Assert.False(early.IsAfter(new OobletsTime(2, 0)));
	}

	[Fact]
	public void FastForwardStopsAtTheTargetTimeRollingIntoTheNextDay()
	{
		var t = new OobletsTime(3, 600);
		// A target equal to the current time leaves it unchanged. A target earlier in the day (360
		// < 600) moves on to the next day.
		t.FastForwardUntilTime(600);
		Assert.Equal((3, 600), (t.day, t.time));
		t.FastForwardUntilTime(1000);
		Assert.Equal((3, 1000), (t.day, t.time));
		t.FastForwardUntilTime(360);
		Assert.Equal((4, 360), (t.day, t.time));
	}

	[Fact]
	public void NightAndSleepWindowsFollowTheirTickBounds()
	{
		var gm = GameManager.I();
		// Sets the tick, then returns [IsNight, bad window, good window, no-sleep window].
		bool[] Check(int tick)
		{
			gm.timeOfDayInTicks = tick;
			return new[] { gm.IsNight(), SleeperBed.SleepWindow_Bad(), SleeperBed.SleepWindow_Good(), SleeperBed.NoSleepWindow() };
		}
		// Night is from 21:00 up to 6:00; the bad window ends at 6:00, the good one starts after 20:00.
		Assert.Equal(new[] { true, true, false, false }, Check(0));
		Assert.Equal(new[] { true, true, false, false }, Check(359));
		// The flags switch at 360, 1201 and 1260. At every tick checked, exactly one of the three
		// sleep flags is true.
		Assert.Equal(new[] { false, false, false, true }, Check(360));
		Assert.Equal(new[] { false, false, false, true }, Check(1200));
		Assert.Equal(new[] { false, false, true, false }, Check(1201));
		Assert.Equal(new[] { false, false, true, false }, Check(1259));
		Assert.Equal(new[] { true, false, true, false }, Check(1260));
		Assert.Equal(new[] { true, false, true, false }, Check(1439));
	}

	[Fact]
	public void TenMinuteLoopKeepsTheClockInsideItsWindow()
	{
		var gm = GameManager.I();
		// With the loop starting at 600, the allowed window runs from 600 to 610.
		gm.specialFeature_tenMinuteLoopFrom = 600;
		void At(int tick, float f) { gm.timeOfDayInTicks = tick; gm.ticksAsFloat = f; gm.TenMinuteLoop(); }

		// Inside the window both the integer tick and the float are left as they are.
		At(610, 610.5f);
		Assert.Equal((610, 610.5f), (gm.timeOfDayInTicks, gm.ticksAsFloat));
		At(611, 611.2f);
		// Past 610, and below 600 as well, both the tick and the float are reset to 600.
		Assert.Equal((600, 600f), (gm.timeOfDayInTicks, gm.ticksAsFloat));
		At(599, 599.9f);
		Assert.Equal((600, 600f), (gm.timeOfDayInTicks, gm.ticksAsFloat));
		At(600, 600.3f);
		Assert.Equal((600, 600.3f), (gm.timeOfDayInTicks, gm.ticksAsFloat));
	}

	/// <summary>
	/// RandomDaySchedule is non-public, so it is reached through reflection.
	/// </summary>
	static readonly MethodInfo RandomDay = typeof(GameManager).GetMethod("RandomDaySchedule", BindingFlags.Instance | BindingFlags.NonPublic);

	/// <summary>
	/// Each call appends its result to historicalDays, so the history is rebuilt before every draw
	/// to keep all n draws on the same past.
	/// </summary>
	static List<DayTag> Draws(GameManager gm, int day, DayTag prior, DayTag[] history, int n)
	{
		gm.day = day;
		var result = new List<DayTag>();
		for (int i = 0; i < n; i++)
		{
			gm.historicalDays = new List<DayTag>(history);
			result.Add((DayTag)RandomDay.Invoke(gm, new object[] { prior }));
		}
		return result;
	}

	[Fact]
	public void RandomDayScheduleForcesAndChainsSnowAndKeepsWetDaysApart()
	{
		var gm = GameManager.I();
		var none = new DayTag[0];

		// The decided day is appended to the history; unknown is not.
		gm.day = 2;
		// Starting from a null history shows that the method creates the list itself.
		gm.historicalDays = null;
		RandomDay.Invoke(gm, new object[] { DayTag.unknown });
		RandomDay.Invoke(gm, new object[] { DayTag.rainy });
		Assert.Equal(new[] { DayTag.rainy }, gm.historicalDays);

		// From day 10 snow is forced while none has been recorded, whatever the day before was.
		Assert.All(Draws(gm, 10, DayTag.rainy, none, 20), d => Assert.Equal(DayTag.snowy, d));
		// A logged snowOccured action counts as recorded snow, which lifts the forcing. Among 200
		// draws at least one must then be something other than snowy.
		Stats.Statistics.I().loggedActions.Add(new Stats.LoggedAction(Stats.ActionType.snowOccured) { number = 1 });
		Assert.Contains(Draws(gm, 10, DayTag.sunny, none, 200), d => d != DayTag.snowy);

		// One snowy day always extends to a second (the prior day counts as history), but not before day 5.
		Assert.All(Draws(gm, 5, DayTag.snowy, new[] { DayTag.sunny }, 20), d => Assert.Equal(DayTag.snowy, d));
		// On day 4 a snowy prior day does not chain, and no snow is drawn at all.
		Assert.All(Draws(gm, 4, DayTag.snowy, none, 300), d => Assert.NotEqual(DayTag.snowy, d));

		// After a wet day the next is never wet; up to day 4 (no snow) only sunny remains.
		Assert.All(Draws(gm, 3, DayTag.stormy, none, 100), d => Assert.Equal(DayTag.sunny, d));

		// Otherwise the base weights are 81 sunny, 13 rainy, 6 stormy out of 100.
		var draws = Draws(gm, 3, DayTag.sunny, none, 5000);
		// The bands allow ±0.03 around 0.81 and 0.13, and ±0.02 around 0.06, over 5000 draws.
		Assert.InRange(draws.Count(d => d == DayTag.sunny) / 5000f, 0.78f, 0.84f);
		Assert.InRange(draws.Count(d => d == DayTag.rainy) / 5000f, 0.10f, 0.16f);
		Assert.InRange(draws.Count(d => d == DayTag.stormy) / 5000f, 0.04f, 0.08f);
		Assert.DoesNotContain(DayTag.snowy, draws);
	}

	[Fact]
	public void DayScheduleFindsTheFirstChunkHoldingTheTimeAndMapsItsFades()
	{
		var s = ScriptableObject.CreateInstance<DaySchedule>();
		s.chunks = new[]
		{
			new DaySchedule.DayChunk { start = 0, end = 359 },
			new DaySchedule.DayChunk { start = 600, end = 900, fadeInEnd = 30, fadeOutBegin = -60 },
			new DaySchedule.DayChunk { start = 800, end = 1200 },
		};
		// GetCurrent returns the index of the first chunk whose inclusive start–end range holds
		// the time, or −1. Chunks 1 and 2 overlap from 800 to 900, and chunk 1 wins there; 901
		// falls to chunk 2.
		Assert.Equal(0, s.GetCurrent(0));
		Assert.Equal(0, s.GetCurrent(359));
		Assert.Equal(-1, s.GetCurrent(360));
		Assert.Equal(1, s.GetCurrent(600));
		Assert.Equal(1, s.GetCurrent(850));
		Assert.Equal(2, s.GetCurrent(901));
		Assert.Equal(2, s.GetCurrent(1200));
		Assert.Equal(-1, s.GetCurrent(1201));

		var c = s.chunks[1];
		// fadeInEnd is counted from start, so fading in lasts while the time is below 600 + 30 =
		// 630. Fifteen ticks in, the fade value reads 0.75.
		Assert.True(c.FadingIn(629));
		Assert.False(c.FadingIn(630));
		Assert.Equal(0.75f, c.FadeInValue(615), 4);
		// fadeOutBegin is counted from end: 900 − 60 = 840. Fading out starts strictly after 840.
		Assert.False(c.FadingOut(840));
		Assert.True(c.FadingOut(841));
	}

	[Fact]
	public void EnergySizeHalvesPerFullDayAwakeUpToThreeTimesRoundingUp()
	{
		var inv = InventoryManager.I();
		inv.playerCharacterProperties = new NumberLibrary.PlayerCharacterProperties { energy = 60 };
		// Sets the ticks awake and reads the energy size. Passing false ignores time awake.
		int At(int awake, bool sleepiness = true) { inv.timeSinceSlept = awake; return NumberLibrary.PlayerEnergySize(sleepiness); }

		// Size halves for each full 1440 ticks awake: 100, 50, 25, then 12.5 rounded up to 13. It
		// stops after the third halving, so 100000 ticks still gives 13.
		Assert.Equal(100, At(0));
		Assert.Equal(100, At(1439));
		Assert.Equal(50, At(1440));
		Assert.Equal(25, At(2880));
		Assert.Equal(13, At(4320));
		Assert.Equal(13, At(100000));
		Assert.Equal(100, At(4320, false));

		// Outside the sleep windows a bed is offered only at half energy or less.
		GameManager.I().timeOfDayInTicks = 720;
		var bed = new GameObject("bed").AddComponent<SleeperBed>();
		inv.timeSinceSlept = 0;
		inv.currentPlayerEnergy = 50;
		Assert.True(bed.SleepIsAppropriate());
		inv.currentPlayerEnergy = 51;
		Assert.False(bed.SleepIsAppropriate());
		GameManager.I().timeOfDayInTicks = 1300;
		// At 1300, inside the good window, the bed is offered at 51 energy too.
		Assert.True(bed.SleepIsAppropriate());
	}

	[Fact]
	public void SlottedEffectsReplaceTheirKindAndRunSpeedClearsGroggy()
	{
		var inv = InventoryManager.I();
		// With no slot for an effect, its multiplier is 1.
		Assert.Equal(1f, inv.GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.incRunSpeed));

		inv.SlotEffect(HarvestedItem.ItemConsumeEffect.groggy, 100, -20);
		// The first SlotEffect creates one slot per value of the effect enum, indexed by that
		// value.
		Assert.Equal(System.Enum.GetNames(typeof(HarvestedItem.ItemConsumeEffect)).Length, inv.playerEffectSlots.Length);
		// The multiplier is 1 + value / 100: −20 gives 0.8, 25 gives 1.25 and 15 gives 1.15.
		Assert.Equal(0.8f, inv.GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.groggy), 4);

		inv.SlotEffect(HarvestedItem.ItemConsumeEffect.decEnergyDrain, 60, 10);
		// A second effect of the same kind replaces both duration and value; they are not added
		// together.
		inv.SlotEffect(HarvestedItem.ItemConsumeEffect.decEnergyDrain, 30, 25);
		var slot = inv.playerEffectSlots[(int)HarvestedItem.ItemConsumeEffect.decEnergyDrain];
		Assert.Equal((30, 25f), (slot.duration, slot.value));
		Assert.Equal(1.25f, inv.GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.decEnergyDrain), 4);
		Assert.NotNull(inv.playerEffectSlots[(int)HarvestedItem.ItemConsumeEffect.groggy]);

		// Slotting run speed empties the groggy slot and leaves other slots alone.
		inv.SlotEffect(HarvestedItem.ItemConsumeEffect.incRunSpeed, 50, 15);
		Assert.Null(inv.playerEffectSlots[(int)HarvestedItem.ItemConsumeEffect.groggy]);
		Assert.Equal(1f, inv.GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.groggy));
		Assert.Equal(1.15f, inv.GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.incRunSpeed), 4);
		Assert.NotNull(inv.playerEffectSlots[(int)HarvestedItem.ItemConsumeEffect.decEnergyDrain]);
	}
}
