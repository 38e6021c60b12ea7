// Stand-in for Rewired.Player: actions hold the value a host or test sets; reads follow Rewired's per-frame view.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		// One change of an action's value. A change made during frame F is seen from frame F + 1 on,
		// so GetButtonDown/GetButtonUp are true in exactly one frame (the one after the change).
		class ActionState
		{
			public float before;    // value seen in frames <= frame - 1
			public float atFrame;   // value seen in frame `frame`
			public float value;     // value seen from frame + 1 on (only in frame + 1 for a tap)
			public int frame;
			public bool tap;
			public Controller source;

			public float ValueIn(int f)
			{
				if (f < frame) return before;
				if (f == frame) return atFrame;
				if (tap && f > frame + 1) return 0f;
				return value;
			}
		}

		public readonly int id;
		public readonly ControllerHelper controllers;
		readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();

		public Player(int id)
		{
			this.id = id;
			controllers = new ControllerHelper(this);
			controllers.AddController(ReInput.controllers.Keyboard, false);
			controllers.AddController(ReInput.controllers.Mouse, false);
		}

		// Host/test API: set an axis action's value (-1..1); it stays until set again.
		public void SetAxis(string action, float value, Controller from = null)
		{
			Set(action, value, false, from);
		}

		// Host/test API: press a button for exactly the next frame, then release it.
		public void TapButton(string action, Controller from = null)
		{
			Set(action, 1f, true, from);
		}

		void Set(string action, float value, bool tap, Controller from)
		{
			int f = Time.frameCount;
			actions.TryGetValue(action, out ActionState old);
			ActionState s = new ActionState
			{
				before = old == null ? 0f : old.ValueIn(f - 1),
				atFrame = old == null ? 0f : old.ValueIn(f),
				value = value,
				frame = f,
				tap = tap,
				source = from ?? ReInput.controllers.Keyboard,
			};
			actions[action] = s;
			if (value != 0f)
				controllers.SetLastActive(s.source);
		}

		float Value(string action, int f)
		{
			return actions.TryGetValue(action, out ActionState s) ? s.ValueIn(f) : 0f;
		}

		internal bool IsFedBy(Controller c)
		{
			int f = Time.frameCount;
			foreach (ActionState s in actions.Values)
				if (s.source == c && s.ValueIn(f) != 0f)
					return true;
			return false;
		}

		public float GetAxis(string actionName) => Value(actionName, Time.frameCount);

		public float GetAxisRaw(string actionName) => Value(actionName, Time.frameCount);

		public bool GetButton(string actionName) => Value(actionName, Time.frameCount) > 0f;

		public bool GetButtonDown(string actionName)
		{
			int f = Time.frameCount;
			return Value(actionName, f) > 0f && Value(actionName, f - 1) <= 0f;
		}

		public bool GetAnyButton()
		{
			int f = Time.frameCount;
			foreach (ActionState s in actions.Values)
				if (s.ValueIn(f) > 0f)
					return true;
			return false;
		}

		public bool GetAnyNegativeButton()
		{
			int f = Time.frameCount;
			foreach (ActionState s in actions.Values)
				if (s.ValueIn(f) < 0f)
					return true;
			return false;
		}

		public class ControllerHelper
		{
			readonly Player player;
			readonly List<Controller> assigned = new List<Controller>();
			readonly List<Action<Player, Controller>> lastActiveChanged = new List<Action<Player, Controller>>();
			Controller lastActive;

			internal ControllerHelper(Player player)
			{
				this.player = player;
			}

			public IList<Joystick> Joysticks => assigned.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c);
			public int joystickCount => Joysticks.Count;

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller == null)
					return;
				if (removeFromOtherPlayers)
					foreach (Player p in ReInput.players.AllPlayers)
						if (p != player)
							p.controllers.RemoveController(controller);
				if (!assigned.Contains(controller))
					assigned.Add(controller);
			}

			public void AddController<T>(int controllerId, bool removeFromOtherPlayers) where T : Controller
			{
				Controller c = null;
				if (typeof(T) == typeof(Joystick))
					c = ReInput.controllers.GetJoystick(controllerId);
				AddController(c, removeFromOtherPlayers);
			}

			public void RemoveController(Controller controller)
			{
				assigned.Remove(controller);
			}

			public void ClearAllControllers()
			{
				assigned.Clear();
			}

			// The controller that last gave this player a non-zero input, or null if none has yet.
			public Controller GetLastActiveController() => lastActive;

			public void AddLastActiveControllerChangedDelegate(Action<Player, Controller> callback)
			{
				lastActiveChanged.Add(callback);
			}

			public void ClearLastActiveControllerChangedDelegates()
			{
				lastActiveChanged.Clear();
			}

			internal void SetLastActive(Controller c)
			{
				if (c == lastActive)
					return;
				lastActive = c;
				foreach (Action<Player, Controller> cb in lastActiveChanged.ToArray())
					cb(player, c);
			}
		}
	}
}
