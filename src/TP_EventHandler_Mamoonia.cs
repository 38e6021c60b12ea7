/*
 * On completion, refreshes linked town projects through the world manager.
 */
using UnityEngine;

public class TP_EventHandler_Mamoonia : TP_EventHandler
{
	public override void OnDone()
	{
		WorldManager.I().RefreshLinkedTownProjects();
	}
}
