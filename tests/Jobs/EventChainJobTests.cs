using System.Linq;
using Xunit;

public class EventChainJobTests : GameTest
{
	// Job 37: beginning a new game creates the first day's event chains (CreateEventChains on the
	// scenario's chain list plus the forced Nullwhere trail; the Halloween chain only in its months,
	// though its flag is forced on): the town projects' chain runs, the Nullwhere trail runs from its
	// first step, its cast's schedules cleared, and its flag is on in the game's chain list that the
	// save keeps.
	[Fact]
	public void NewGameStartsTheNullwhereTrailChain()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var flags = GameManager.I().eventChains;
		Assert.True(flags[(int)EventChainType.newNullwhere]);
		Assert.True(flags[(int)EventChainType.halloweenEvent]);

		var chains = WorldManager.I().currentEventChains;
		Assert.Same(EventChain_TownProjects.instance, chains.OfType<EventChain_TownProjects>().Single());
		var trail = chains.OfType<EventChain_NullwhereTrail3>().Single();
		Assert.Same(trail, EventChain_NullwhereTrail3.instance);
		Assert.Equal(GameManager.HalloweenDate(), chains.OfType<EventChain_HalloweenEvent>().Any());
		Assert.Equal(EventChain_NullwhereTrail3.EventState.meetNilda, EventChain_NullwhereTrail3.GetES());
		Assert.Null(NPCStatus.Get(NPCName.nullwhere_nilda).currentSchedule);

		PlayerHands.AssertNoErrors();
	}
}
