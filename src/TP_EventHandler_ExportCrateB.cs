/*
 * Second export crate project: opening the crate UI while it is active plays the first cutscene,
 * marks the project seen and logs a quest event instead of the base handling. Loading the farm
 * while it is active spawns the crate deposit, and completion plays the second cutscene.
 */
using UnityEngine;

public class TP_EventHandler_ExportCrateB : TP_EventHandler
{
    public override void OpenedIngredientUI(DepositTest dp)
    {
        if (this.Status() == TownProjects.TownProjectStatus.active)
        {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().exportCrateB_cutscene1);
            state.MarkAsSeen();
            QuestManager.I().LogCustomQuestEvent("tp_exportCrateB");
            return;
        }


        base.OpenedIngredientUI(dp);
    }

    public override void OnDone()
    {
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().exportCrateB_cutscene2);
    }

    public override void SceneLoaded(SceneTag scene)
    {
        if (scene == SceneTag.playerFarm && state.IsActive())
            UnityEngine.Object.Instantiate(UnlockLibrary.Get().exportCrate).GetComponent<DepositTest>().Init(this.state);
    }
}
