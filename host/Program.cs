// The start: boots the game on the engine stand-in and runs frames until the game quits or the budget runs out.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		int budget = args.Length > 0 && int.TryParse(args[0], out int n) ? n : 600;
		GameHost.Boot();
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene loaded: " + scene.name + " (" + mode + ")");
		int ran = GameHost.RunFrames(budget);
		var panels = UnityEngine.Object.FindObjectsOfType<UI_Panel>().Select(p => p.GetType().Name).Distinct();
		Console.WriteLine("[host] frames run: " + ran + (Engine.QuitRequested ? " (quit requested)" : ""));
		Console.WriteLine("[host] open panels: " + string.Join(", ", panels));
		Console.WriteLine("[host] exceptions: " + Engine.ExceptionCount);
		Console.WriteLine("[host] logged errors: " + Engine.ErrorCount);
		return Engine.ExceptionCount == 0 && Engine.ErrorCount == 0 ? 0 : 1;
	}
}
