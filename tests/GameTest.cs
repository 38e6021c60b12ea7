using System;
using System.IO;

// A test's own world: a fresh data folder (saves, settings), a reset engine and game statics, and a fixed seed so it repeats.
public abstract class GameTest : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		GameHost.Reset();
		UnityEngine.Random.InitState(0);
	}

	public virtual void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
