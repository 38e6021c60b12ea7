// Stand-in for Rewired's controllers (keyboard, mouse, joysticks) and their connect/disconnect event data.
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

	public class Controller
	{
		public readonly ControllerType type;
		public readonly int id;
		public readonly string name;
		internal float lastTimeActive;

		public Controller(ControllerType type, int id, string name)
		{
			this.type = type;
			this.id = id;
			this.name = name;
		}

		// Unscaled time of the last frame in which an action fed by this controller was non-zero.
		public float GetLastTimeActive()
		{
			foreach (Player p in ReInput.players.AllPlayers)
			{
				if (p.IsFedBy(this))
				{
					lastTimeActive = Time.unscaledTime;
					break;
				}
			}
			return lastTimeActive;
		}
	}

	public class Joystick : Controller
	{
		public Joystick(int id, string name) : base(ControllerType.Joystick, id, name) { }
	}

	public class ControllerStatusChangedEventArgs
	{
		public string name { get; }
		public int controllerId { get; }
		public ControllerType controllerType { get; }
	}
}
