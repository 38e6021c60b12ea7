/*
 * Refresh runs the shared subquest completion check, and completion refreshes linked town
 * projects.
 */
using UnityEngine;

public class TP_EventHandler_WildlandsLvl10 : TP_EventHandler
{
    public override void OnDone()
    {
        WorldManager.I().RefreshLinkedTownProjects();
    }

    public override void Refresh()
    {
        TP_EventHandler.BeDoneIfSubquestsComplete(this);
    }
}
