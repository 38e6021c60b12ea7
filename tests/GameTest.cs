using System;
using System.IO;

// A test's own world: a fresh data folder (saves, settings) and a reset engine and game statics.
public abstract class GameTest : IDisposable
{
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		GameHost.Reset();
	}

	public virtual void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
