/*
 * Runs the tournament sign-up spot as a chain of coroutines and panel callbacks. Interacting moves
 * the camera to the sign-up sheet and, after two seconds, opens the ledger. Go fades to black,
 * builds a battle plan with its preview, fades back and asks for confirmation, which opens the
 * battle planner. Cancelling either the confirmation or the planner fades out, cancels the plan
 * and restores the camera. The static instance, set in Awake, lets other code call BattleEnded,
 * which plays a result dialogue and then removes that NPC, and RewardRoutine, which hands out
 * stage rewards.
 */
using System.Collections;
using UnityEngine;


public class TournamentInteractor : MonoBehaviour, IInteractable
{
    public static TournamentInteractor instance;


    BattlePlan battlePlan;
    private void Awake() {
        instance = this;
    }

    public string[] FetchHeaders() {
        return new string[0];
    }

    public bool CanBeInteractedWith() {
        return true;
    }

    public void DetermineAction(PlayerInteraction i) {
        if (i.btnPress == 0) {
            i.completeAction += AskLaunch;
        }      
    }

    
    private void AskLaunch(PlayerInteraction i = null) {
        StartCoroutine(Init_Routine());
    }

    IEnumerator Init_Routine() {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        CameraLerp.InstantSwitch(transform, "lookAtSignupSheet");

        yield return new WaitForSeconds(2);

        UIManager.I().GetPanel<UI_TournamentLedger>().Init();
        UI_TournamentLedger.instance.goAction += Launch;
        // Cancelling the ledger only restores the normal state and the default camera.
        UI_TournamentLedger.instance.cancelAction += NormalView;

    }

    void NormalView() {
        GameManager.I().TransitionState(GameManager.GameState.normal);
        CameraLerp.InstantDefault();
    }

    void Launch() {
        StartCoroutine(LaunchRoutine());
    }

    IEnumerator FadeOut() {
        yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack());
    }

    IEnumerator FadeIn(float delay) {
        // A zero delay skips the wait and fades back immediately.
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        
        yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack());
    }

    IEnumerator LaunchRoutine() {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);


        // The plan is built while the screen is black, so the preview scene and the camera switch
        // are hidden.
        yield return StartCoroutine(FadeOut());

        CreateBattlePlan();

        yield return StartCoroutine(FadeIn(1));

        UIManager.I().GetPanel<UI_ConfirmationDialog>().Init(battlePlan.GetMsg(), -300);
        UI_ConfirmationDialog.instance.action += LaunchBattlePlanner;
        UI_ConfirmationDialog.instance.cancelAction += CancelTournamentBattle;
    }

    void LaunchBattlePlanner() {
        UIManager.I().GetPanel<UI_BattlePlanner>().Init(battlePlan);
        UI_BattlePlanner.instance.cancelAction += CancelTournamentBattle;
    }

    void CancelTournamentBattle() {
        StartCoroutine(CancelTournamentBattleRoutine());
    }

    IEnumerator CancelTournamentBattleRoutine() {
        yield return StartCoroutine(FadeOut());

        battlePlan.Cancel_Version2();
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.InstantSnapToState();

        yield return StartCoroutine(FadeIn(0));

        GameManager.I().TransitionState(GameManager.GameState.normal);
    }



    void CreateBattlePlan() {
        int currentPos = Tournament.Get().NextBattle();

        // -1 means no battle is left, and battlePlan is then left as it was.
        if (currentPos == -1) {
            return;
        }
        battlePlan = new BattlePlan();
        // currentPos must be 0 to 2. The lookup turns it into a one-based number; for example, 1
        // becomes 2.
        battlePlan.CreateBattlePlan_Tournament(Tournament.Get().battleWhom[currentPos], new[] { 1, 2, 3 }[currentPos], currentPos, Tournament.Get());

        battlePlan.CreatePreviewScene(GameObject.Find("oobletSpotThing").transform);

        CameraLerp.InstantSwitch(GameObject.Find("oobletSpotThing").transform, "cutsceneZommedInCam2");
    }



    public void BattleEnded(NPCName whom, bool won, int stage) {
     

        StartCoroutine(BattleEnded_Routine(whom, won, stage));

    }


    IEnumerator BattleEnded_Routine(NPCName whom, bool won, int stage) {
        WorldEventChain.ManuallyHookNPC("tournamentSpot", whom);

        string[] dlogues = StaticNPCData.Get(whom).PostTournamentDialogues(stage, won);
        
        // One post-tournament line is picked at random and substituted for the placeholder in the
        // shared post-tournament dialogue.
        DialogueHandler.I().AddStringReplacer("[replaceMeTournament]", dlogues[Random.Range(0, dlogues.Length)]);

        DialogueHandler.I().JustSpeak(whom, NPCLibrary.Get().postTournament_npc);

        // Waits for the dialogue to finish, which shows up as the game leaving the dialogue state.
        while (GameManager.I().currentState == GameManager.GameState.dialogue) {
            yield return null;
        }

        yield return StartCoroutine(FadeOut());

        // A failure while removing the NPC is logged, so the fade back and the return to the
        // normal state still run.
        try {
            if (NPCController.Get(whom) != null) {
                Destroy(NPCController.Get(whom).gameObject);
            }
        }
        catch (System.Exception ex) {
            DebugGUI.OobletsException("couldn't destroy npc", ex);
        }

        yield return StartCoroutine(FadeIn(1.5f));
        GameManager.I().TransitionState(GameManager.GameState.normal);


    }

    public IEnumerator RewardRoutine(int stage) {
        Reward[] rwds = null;
        // Stage 0 gives 20 zowie, stage 1 gives 50, and stage 2 gives 100 plus the grand prize. A
        // stage outside 0 to 2 throws on the array lookup.
        if (stage != 2) {       
            rwds = new Reward[] {
                new Reward() {
                    rewardType = Reward.RewardType.item,
                    item = ItemLibrary.Get().zowie,
                    quantity =  new[] {20, 50 }[stage],
                }
        };
        }
        else {
            rwds = new Reward[] {
                new Reward() {
                    rewardType = Reward.RewardType.item,
                    item = ItemLibrary.Get().zowie,
                    quantity = 100,
                },
                new Reward() {
                    rewardType = Reward.RewardType.item,
                    quantity = 1,
                    item = Tournament.GrandPrize(0),
                }
        };
        }

        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(rwds, NPCName.nobody, false);
        // Returns only once the reward panel reports closed or closing, so callers can yield on
        // it.
        while(!UI_JunkGet_Simple.ClosedOrClosing()) {
            yield return null;
        }
    }
}
