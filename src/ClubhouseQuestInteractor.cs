/*
 * Opens a clubhouse's quest board when the player interacts with this object. A primary press
 * queues LookAtClubhouseQuests, which fetches the clubhouse's active quest, puts the game in the
 * cutscene state and moves the camera here, then initialises UI_ClubhouseQuest one second later.
 * Return restores the normal state and the default camera. RefreshWorld spawns a deposit box when
 * the active quest is a deposit quest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClubhouseQuestInteractor : MonoBehaviour, IInteractable, IStandHelper
{
    public Clubhouse clubhouse;
    public CameraSetting cs;
    
    void Awake()
    {
        RefreshWorld();
    }

    public void DetermineAction(PlayerInteraction i)
    {
        // Other buttons add nothing to completeAction, so this object ignores them.
        if (i.btnPress == (int)PlayerInteraction.ButtonPress.primary)
            i.completeAction += LookAtClubhouseQuests;
    }

    private void LookAtClubhouseQuests(PlayerInteraction i)
    {
        QuestStatus qu = WorldManager.I().GetClubhouseQuest(clubhouse);
        StartCoroutine(OpenUI(qu)); 
    }

    private IEnumerator OpenUI(QuestStatus qu)
    {

        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);
        CameraLerp.instance.ChangeTarget(transform);
        CameraLerp.instance.SwitchState(cs);

        yield return new WaitForSeconds(1f);
        UIManager.I().GetPanel<UI_ClubhouseQuest>().Init(qu, clubhouse);
    }
    public void Return()
    {
        GameManager.I().GoToNormalState();
        CameraLerp.InstantDefault();
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public string[] FetchHeaders()
    {
        return new string[] { };
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        return new NumberLibrary.MinMax(0, 3);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.range;
    }

    public void RefreshWorld(bool newQuest = false)
    {
        QuestStatus qu = WorldManager.I().GetClubhouseQuest(clubhouse);

        // With no active quest for this clubhouse nothing is spawned.
        if (qu == null)
            return;
        
        if (qu.questData.IsDepositQuest())
        {
            
            // The prefab is picked by the Clubhouse enum's integer value, so depositBoxes must
            // follow the enum's order. Each call instantiates a new box.
            GameObject depositBox = Instantiate(QuestLibrary.Get().depositBoxes[(int)clubhouse]);
            depositBox.GetComponent<DepositTest>().Init_JustQuest(qu, ("[clubhouse] toodoozie").Replace("[clubhouse]", clubhouse.ToString()));
            // UI_ClubhouseQuest.AcceptQuest passes true, which plays PoofInit on the new box;
            // Awake passes false.
            if (newQuest)
                depositBox.GetComponent<DepositTest>().PoofInit();
        }
    }
}
