/*
 * Shows or hides its own GameObject once, at Awake, according to a single condition picked in the
 * Inspector, querying SystemToggle, DeveloperSettings, the Halloween event chain or player
 * statistics. The result is not re-evaluated later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConditionalToggler : MonoBehaviour
{
	private void Awake()
	{
		// The none value falls to default and leaves the active state as it was.
		switch (this.condition)
		{
		case ConditionalToggler.Condition.dubblesSign:
			base.gameObject.SetActive(SystemToggle.Get().dubblesSign);
			return;
		case ConditionalToggler.Condition.grumboireUnlocked:
			base.gameObject.SetActive(SystemToggle.Get().grumboire);
			return;
		case ConditionalToggler.Condition.rehomingEnabled:
			base.gameObject.SetActive(SystemToggle.RehomingEnabled());
			return;
		case ConditionalToggler.Condition.debugBuild:
			base.gameObject.SetActive(DeveloperSettings.DebugBuild());
			return;
		case ConditionalToggler.Condition.halloweenEventRunning:
			base.gameObject.SetActive(EventChain_HalloweenEvent.Running());
			return;
		case ConditionalToggler.Condition.halloweenPailNotPurchased:
			// Inverted: the object stays active only while the player has never owned the
			// Halloween pail.
			base.gameObject.SetActive(!Stats.Statistics.I().PlayerHasOwnedThis(EventChain_HalloweenEvent.HalloweenPail()));
			return;
		default:
			return;
		}
	}

	public ConditionalToggler.Condition condition;

	public enum Condition
	{
		none,
		dubblesSign,
		grumboireUnlocked,
		rehomingEnabled,
		debugBuild,
		halloweenEventRunning,
		halloweenPailNotPurchased
	}
}
