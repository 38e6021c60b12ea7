using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world per process: tests that boot it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	[Fact]
	public void BootReachesMainMenu()
	{
		string data = Path.Combine(Path.GetTempPath(), "boot-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		try
		{
			GameHost.Boot();
			bool reached = GameHost.RunUntil(() => UIManager.instance != null && UIManager.I().GetOpenPanel<UI_NewMainMenu>() != null, 1200);
			Assert.True(reached, "main menu not open; last exception: " + Engine.LastException);
			Assert.Equal(0, Engine.ExceptionCount);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
			try { Directory.Delete(data, true); } catch (IOException) { }
		}
	}
}
