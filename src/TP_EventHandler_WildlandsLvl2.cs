/*
 * Refresh runs the shared subquest completion check, becoming active plays the deposit-ooblets
 * cutscene, and completion refreshes linked town projects.
 */
using UnityEngine;

public class TP_EventHandler_WildlandsLvl2 : TP_EventHandler
{
    public override void OnDone()
    {
        WorldManager.I().RefreshLinkedTownProjects();
    }
    public override void OnBecomeActive()
    {
        base.OnBecomeActive();
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().depositOobletsCutscene);
    }
    public override void Refresh()
    {
        TP_EventHandler.BeDoneIfSubquestsComplete(this);
    }
}
