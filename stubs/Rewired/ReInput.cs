// Stand-in for Rewired's ReInput: the players, the connected controllers and the input clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly ControllerHelper controllers = new ControllerHelper();
		public static readonly TimeHelper time = new TimeHelper();

		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		// Forgets all players, their input and every joystick (for tests that start over).
		public static void Reset()
		{
			players.players.Clear();
			controllers.joysticks.Clear();
		}

		public class PlayerHelper
		{
			internal readonly SortedDictionary<int, Player> players = new SortedDictionary<int, Player>();

			// Players are made on first request; each starts with the keyboard and mouse.
			public Player GetPlayer(int playerId)
			{
				if (!players.TryGetValue(playerId, out Player p))
				{
					p = new Player(playerId);
					players[playerId] = p;
				}
				return p;
			}

			public IList<Player> AllPlayers => new List<Player>(players.Values);
		}

		public class ControllerHelper
		{
			internal readonly List<Joystick> joysticks = new List<Joystick>();

			public readonly Controller Keyboard = new Controller(ControllerType.Keyboard, 0, "Keyboard");
			public readonly Controller Mouse = new Controller(ControllerType.Mouse, 0, "Mouse");

			public IList<Joystick> Joysticks => joysticks.AsReadOnly();

			public Joystick GetJoystick(int id) => joysticks.Find(j => j.id == id);
		}

		public class TimeHelper
		{
			public float unscaledTime => Time.unscaledTime;
			public float unscaledDeltaTime => Time.unscaledDeltaTime;
		}
	}
}
