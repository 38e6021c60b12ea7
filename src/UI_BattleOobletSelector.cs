/*
 * Drives the player's battle command panel. Each frame Update calls Prompts, which notices when
 * the battle handler's state changes and then re-evaluates which of the back, skip, confirm and
 * flee prompts are available. It fades each prompt in or out only when its availability flips, and
 * rewrites the instruction message. Keyboard, controller and mouse shortcuts for the same actions
 * are polled every frame. The static instance lets battle code hide, show or close the panel, and
 * forward effect, action-point and round updates to the two team info widgets: index 0 for the
 * player and any other index for the opponent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;
using static BattleHandler;

public class UI_BattleOobletSelector : UI_Panel, IRecordInstance {
    public void RecordInstance() {
        instance = this;
    }
    public static UI_BattleOobletSelector instance;
    #region msg
    public string[] upperConfirmPrompts;
    public string[] btnConfirmPrompts;

    public string[] targetDesc;
    public RectTransform actionPointsGrp;
    public TMP_Text actionPointsText;
    public Image actionPointsBG;
    public ContainedText msg_text;

    /// <summary>
    /// Last battle state seen by Prompts; StateChanged runs only when this differs from the
    /// handler's current state.
    /// </summary>
    BattleHandler.BattleState lastKnownState;
    #endregion
    #region top left infos
    public UI_BattleTeamInfo playerTeam_info;
    public UI_BattleTeamInfo opponentTeam_info;
    #endregion
    #region buttons
    public CanvasGroup confirmCG;
    public CanvasGroup backCG;
    public CanvasGroup skipCG;
    public CanvasGroup fleeCG;
    public CanvasGroup confirmPromptCG;

    public ContainedText roundsRemainingMsg;
    public ContainedText battleMode;

    /// <summary>
    /// Last availability shown for each prompt, so ShowPrompt starts only when availability changes
    /// rather than on every state change.
    /// </summary>
    bool confirmState = false;
    bool backState = false;
    bool skipState = false;
    bool fleeState = false;
    bool confirmPromptState = false;
    Button skipBtn;
    #endregion
    public void Awake() {
        // Clears the input controller's selection so nothing stays highlighted from before the
        // panel opened.
        InputController.I().SelectThis(null);

        skipBtn = skipCG.GetComponentInChildren<Button>();
        // The battle mode line is active only in tournament battles, where the playstyle title is
        // inserted into it in colour.
        battleMode.gameObject.SetActive(BattleHandler.I().BD().plan.battleType == BattlePlan.BattleType.tournament);
        if (BattleHandler.I().BD().plan.battleType == BattlePlan.BattleType.tournament) {
            var a = BattleLibrary.Get().playStyleTitles[(int)BattleHandler.I().BD().plan.playStyle];
            var text = "battle mode: <color=#FF6565>[playstyle]</color>";
            text = text.Replace("[playstyle]", a);
            battleMode.SetText(text);
        }
    }
    public static void PleaseHide() {
        if (instance == null) {
            return;
        }
        instance.GetComponent<Canvas>().enabled = false;
    }

    public static void PleaseShow() {
        if (instance == null) {
            return;
        }
        instance.GetComponent<Canvas>().enabled = true;
    }

    void Start() {
        // Starting from false and fading flee out means the flee prompt begins hidden and
        // inactive; StateChanged fades it in later when CanFlee becomes true.
        fleeState = false;
        StartCoroutine(ShowPrompt(fleeCG, fleeState));
        playerTeam_info.Init(0);
        opponentTeam_info.Init(1);
    }
    public static void CloseIfOpen() {
        if (instance == null) {
            return;
        }
        // A panel that is already closing is left alone, so BeginClose is not run twice.
        if (instance.closing) {
            return;
        }
        instance.BeginClose();
    }

    private bool ShouldSkip() {
        // True when skipping is allowed but the player's team has no move left to perform;
        // StateChanged feeds this into the skip button's shimmer.
        return CanSkip() && !BattleHandler.I().playerTeam.HasMoveToPerform();
    }

    bool CanSkip() {
        // Skipping is blocked while tutorial text is on screen and is otherwise allowed only while
        // the player is choosing a move or confirming a target.
        if (Tutorializing()) {
            return false;
        }
        return BattleHandler.I().battleState_new == BattleHandler.BattleState.playerChooseMove
            || BattleHandler.I().battleState_new == BattleHandler.BattleState.playerConfirmTarget;
    }

    bool CanConfirm() {
        return false;
    }

    bool Tutorializing() {
        // True while the tutorial text panel is neither closed nor closing.
        if (UI_TutorializedText.ClosedOrClosing()) {
            return false;
        } else {
            return true;
        }
    }

    bool CanFlee() {
        if (Tutorializing()) {
            return false;
        }
        // Flee is refused in aggressive wild battles and otherwise follows the same states as
        // skipping.
        if (BattleHandler.I().BD().plan.battleType == BattlePlan.BattleType.aggressiveWild) {
            return false;
        }
        return CanSkip();
    }

    bool CanBack() {
        switch (BattleHandler.I().battleState_new) {
            case BattleHandler.BattleState.playerConfirmTarget:
            case BattleHandler.BattleState.playerConfirmMove:
            case BattleHandler.BattleState.playerChooseTarget:
                return true;
        }
        return false;
    }

    public void BackButton() {
        if (CanBack()) {
            BattleHandler.I().BackState();
        }
    }

    public void SkipButton() {
        // A call on the same frame that Space went down is ignored.
        if (Input.GetKeyDown(KeyCode.Space)) {
            return;
        }

        if (CanSkip()) {
            BattleHandler.I().SkipMove(0);
        }
    }

    public void FleeButton() {
        if (CanFlee()) {
            BattleHandler.I().TransitionState(BattleHandler.BattleState.playerAttemptingToFlee);
        }
    }

    public const string text_performQ = "perform dance move [movename]?";
    public const string text_pick = "pick a dance move to perform!";

    void Inputs() {
        if (InputController.I().AltBtnB()) {
            SkipButton();
        }
        if (InputController.I().AltBtnA()) {
            FleeButton();
        }
        // Back is taken by right-click only when the mouse is the active input, or by the cancel
        // button; returning after BackState stops a second back on the same frame.
        if (CanBack()) {
            if (InputController.I().UsingMouse() && InputController.I().RightClickDown()) {
                BattleHandler.I().BackState();
                return;
            }
            if (InputController.I().CancelBtn()) {
                BattleHandler.I().BackState();
                return;
            }
        }
    }

    public void Msg ()
{
        string text = "";
        var state = BattleHandler.I().battleState_new;
        // Both confirm states ask whether to perform the move, choosing a move shows the pick
        // prompt, and every other state leaves the text empty.
        if (state == BattleHandler.BattleState.playerConfirmTarget) {
            text = text_performQ;
        }
        if (state == BattleHandler.BattleState.playerConfirmMove) {
            text = text_performQ;
        }
        if (state == BattleHandler.BattleState.playerChooseMove) {
            text = text_pick;
        }

        // The move name is substituted only when a move is chosen; if the placeholder is absent,
        // as in the pick prompt, Replace changes nothing.
        if (BattleHandler.I().chosenMove_new != null) {
            text = text.Replace("[movename]", BattleHandler.I().chosenMove_new.move.RichTextMoveName());
        }

        // An empty message hides the text object instead of showing a blank box.
        if (text == "") {
            msg_text.gameObject.SetActive(false);
            return;
        } else {
            msg_text.gameObject.SetActive(true);
        }

        msg_text.SetText(text);
    }

    public void StateChanged() {
        Msg();
        bool skip = CanSkip();
        bool confirm = CanConfirm();
        bool back = CanBack();
        bool flee = CanFlee();
        var shouldSkip = ShouldSkip();
        // Each prompt fades only when its availability differs from the stored state, and the
        // stored state is updated right after, so repeated state changes with the same result
        // start no extra tweens.
        if (back != backState) {
            StartCoroutine(ShowPrompt(backCG, back));
            backState = back;
        }
        if (skip != skipState) {
            StartCoroutine(ShowPrompt(skipCG, skip));
            skipState = skip;
            // if theres nothing we can do, select the skip btn
            bool selectSkipBtn = skip && !BattleTeam.Get(0).HasMoveToPerformInHand();
            // Focus moves to skip only on the change that makes skip available, not on every
            // frame, so the player can still move focus away afterwards.
            if (selectSkipBtn) {
                InputController.I().SelectThis(skipBtn.gameObject);
            }
        }
        if (confirm != confirmState) {
            StartCoroutine(ShowPrompt(confirmCG, confirm));
            confirmState = confirm;
        }
        if (flee != fleeState) {
            StartCoroutine(ShowPrompt(fleeCG, flee));
            fleeState = flee;
        }
        // The shimmer is searched for among inactive children too, and receives the ShouldSkip
        // result on each state change.
        var shim = GetComponentInChildren<ButtonShimmer>(true);
        if (shim != null) {
            shim.go = shouldSkip;
        }

        // In the confirm-target state, the confirm button's label is taken from btnConfirmPrompts,
        // indexed by the state's enum value.
        if (lastKnownState == BattleHandler.BattleState.playerConfirmTarget) {
            var usage = BattleHandler.I().chosenMove_new.GetUsage();
            var text = targetDesc[(int)usage];
            text = btnConfirmPrompts[(int)lastKnownState];
            UI_Panel.SetText("text", confirmCG.transform, text);
        }
    }

    public void Prompts() {
        if (lastKnownState != BattleHandler.I().battleState_new) {
            lastKnownState = BattleHandler.I().battleState_new;
            StateChanged();
        }
        // Shortcut inputs are polled every frame, after any state change has updated the prompts.
        Inputs();
    }

    IEnumerator ShowPrompt(CanvasGroup cg, bool on) {
        // Interactable changes at once, so a prompt that is fading out can't be clicked; the
        // object is activated before it fades in and is deactivated only after the 0.2 s fade-out
        // finishes.
        cg.interactable = on;
        if (on) {
            cg.gameObject.SetActive(true);
        }
        var tween = cg.ZKalphaTo(on ? 1f : 0f, 0.2f);
        tween.start();
        while (tween.isRunning()) {
            yield return null;
        }

        if (!on) {
            cg.gameObject.SetActive(false);
        }
    }

    private void Update() {
        // Once closing begins, prompts and input are no longer processed.
        if (closing) {
            return;
        }

        Prompts();
    }

    public void RefreshEffects(int t) {
        var info = t == 0 ? playerTeam_info : opponentTeam_info;
        info.RefreshEffects();
    }

    public void ActionPointsDepleted(int t = 0) {
        var info = t == 0 ? playerTeam_info : opponentTeam_info;
        info.ActionPointsDepleted();
    }

    public void ActionPointsAdded(int t) {
        var info = t == 0 ? playerTeam_info : opponentTeam_info;
        info.ActionPointsAdded();
    }

    public void RoundsRemaining(int v) {
        // For example, v = 3 hides the message, v = 2 shows the countdown with 2, and v = 1 or
        // less shows the final-round text, which has no [n], so the Replace changes nothing.
        var vis = v <= 2;
        var vis2 = v <= 1;
        roundsRemainingMsg.gameObject.SetActive(vis);

        if (!vis) {
            return;
        }
        var basetext = "This dance battle will end in <color=yellow><size=150%><voffset=-5>[n]</size></voffset></color> rounds";
        if (vis2) {
            basetext = "This is the <color=yellow><size=150%><voffset=-5>final</size></voffset></color> round!";
        }
        var text = basetext.Replace("[n]", v.ToString());
        roundsRemainingMsg.SetText(text);
    }
}
