/*
 * A quest board that can always be interacted with. While SystemToggle reports Plennys inactive,
 * the first button speaks a placeholder thought; otherwise it opens the board. While the
 * threePlennysOrders town project is available, the board opens an initiate panel whose action
 * begins that project, and no stand distance is required. Otherwise it opens the quest list.
 */
using UnityEngine;

public class Temp_QuestBoard : MonoBehaviour, IInteractable, IStandHelper
{
    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        // Minimum and maximum stand distance are both 1, used when the requirement is
        // specifyDistance.
        return new NumberLibrary.MinMax(1, 1);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        if(OpenTTInitiate())
        {
            return PlayerInteraction.StandRequirement.none;
        }

        return PlayerInteraction.StandRequirement.specifyDistance;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            // Handlers are added to completeAction, so they run when the interaction completes
            // rather than here.
            if (!SystemToggle.PlennysIsActive())
                i.completeAction += Inspectypoo;
            else
                i.completeAction += OpenQuestBoard;
        }

    }
    void Inspectypoo(PlayerInteraction i)
    {
        DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I don't think I can use this just yet...", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
    }
    bool OpenTTInitiate()
    {
        return TownProjectState.Get(TownProjects.TownProjectTag.threePlennysOrders, true).Status == TownProjects.TownProjectStatus.available;
    }

    void OpenQuestBoard(PlayerInteraction i = null)
    {
        if (OpenTTInitiate())
        {
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>(null, 0).Init(TownProjects.TownProjectTag.threePlennysOrders, this.transform, null);

            // Subscribes through the panel's static instance right after Init, so BeginTP runs
            // when that panel fires its action.
            UI_TinstleTaskInitiate.instance.action += BeginTP;
        }
        else
        {
            UIManager.I().GetPanel<UI_QuestBoardQuests>(null, 0).Init();
        }


    }
    public void BeginTP()
    {
        TownProjectState t = TownProjectState.Get(TownProjects.TownProjectTag.threePlennysOrders, true);
        t.Begin();
        // The project is begun before its cutscene starts.
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().gotsaplopCutscene);
        t.MarkAsSeen(false);
    }
}
