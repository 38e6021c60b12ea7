/*
 * Drives an export crate town project. Opening the crate UI while the project is available shows
 * the task-initiate panel and hooks BeginTP to its action. Beginning plays the first cutscene,
 * marks the project seen and logs a quest event. While the project is active, loading the player
 * farm spawns a crate deposit bound to this state, and completion plays the second cutscene.
 */
using UnityEngine;

public class TP_EventHandler_ExportCrateA : TP_EventHandler
{
    public override void OpenedIngredientUI(DepositTest dp)
    {
        switch (this.Status())
        {

            case TownProjects.TownProjectStatus.hidden:
                return;
            case TownProjects.TownProjectStatus.available:
             
                UIManager.I().GetPanel<UI_TinstleTaskInitiate>(null, 0).Init(this.state.id, dp.transform, null);
                UI_TinstleTaskInitiate.instance.action += BeginTP;
                return;
            case TownProjects.TownProjectStatus.done:
                return;
        }

        // Only statuses other than hidden, available and done reach the base handler.
        base.OpenedIngredientUI(dp);
    }

    void BeginTP ()
    {
        state.Begin();
    }

    public override void OnBecomeActive()
    {
        base.OnBecomeActive();
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().exportCrateA_cutscene1);
        state.MarkAsSeen();
        QuestManager.I().LogCustomQuestEvent("tp_exportCrateA");
    }

    public override void OnDone()
    {
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().exportCrateA_cutscene2);
    }

    public override void SceneLoaded(SceneTag scene)
    {
        if (scene == SceneTag.playerFarm && state.IsActive())
            UnityEngine.Object.Instantiate(UnlockLibrary.Get().exportCrate).GetComponent<DepositTest>().Init(this.state);
    }
}
