// The start: boots the game on the engine stand-in and runs frames until the game quits or the budget runs out.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("Host: engine stand-in not wired yet.");
		return 0;
	}
}
