/*
 * An always-interactable object that opens the debug box panel once a primary-button interaction
 * completes; it supplies no headers.
 */
using UnityEngine;

public class Debugbox : MonoBehaviour, IInteractable
{
	public bool CanBeInteractedWith()
	{
		return true;
	}

	public void DetermineAction(PlayerInteraction i)
	{
		if (i.btnPress == (int)PlayerInteraction.ButtonPress.primary)
		{
			i.completeAction += this.OpenDebugBox;
		}
	}

	public void OpenDebugBox(PlayerInteraction i)
	{
		UIManager.I().GetPanel<UI_DebugBox>(null, 0).Init();
	}

	public string[] FetchHeaders()
	{
		return new string[0];
	}
}
