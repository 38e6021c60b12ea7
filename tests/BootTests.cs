using UnityEngine;
using Xunit;

// The engine stand-in is one static world per process: tests that boot it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests : GameTest
{
	[Fact]
	public void BootReachesMainMenu()
	{
		GameHost.Boot();
		bool reached = GameHost.RunUntil(() => UIManager.instance != null && UIManager.I().GetOpenPanel<UI_NewMainMenu>() != null, 1200);
		Assert.True(reached, "main menu not open; " + PlayerHands.Why());
		// The menu's launch tween (a ZestKit fade of its panel) starts from alpha 0 and runs to its end on the frames.
		var menu = UIManager.I().GetOpenPanel<UI_NewMainMenu>();
		Assert.True(menu.GetCanvasGroup().alpha < 1f);
		Assert.True(GameHost.RunUntil(() => !menu.opening, 120));
		Assert.Equal(1f, menu.GetCanvasGroup().alpha);
		PlayerHands.AssertNoErrors();
	}
}
