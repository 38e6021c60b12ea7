/*
 * A yes/no dialog that keeps its single open copy in the static instance. Init sets the message
 * and vertical offset and clears the yes subscribers. Yes runs the action event, and No runs
 * cancelAction if anything subscribed; both then close the panel. The cancel input is routed
 * through No, so disabling the cancel button also blocks cancelling by keyboard or pad.
 */
using UnityEngine;
using TMPro;

public class UI_ConfirmationDialog : UI_Panel, IRecordInstance {
    public void RecordInstance() {
        instance = this;
    }
    public static UI_ConfirmationDialog instance;
    public TMP_Text text;
    public ContainedText text2;
    public RectTransform box;
    public event DoThis action;
    public event DoThis cancelAction;
    /// <summary>
    /// Counts a missing instance as closed, so callers can test it without a null check.
    /// </summary>
    public static bool ClosedOrClosing() {
        if (instance == null) { return true; }
        if (instance.closing) { return true; }
        return false;
    }
    /// <summary>
    /// Clears the yes subscribers left from an earlier use, so callers subscribe to action after
    /// calling Init. The message goes to the TMP_Text if one is assigned and otherwise to text2.
    /// </summary>
    public void Init(string t, float yPos = 0) {
        Debug.Log("whered this come from");
        action = null;
        if (text == null) {
            text2.SetText(t);
        } else {
            text.text = t;
        }
        box.anchoredPosition = new Vector2(0, yPos);
        
    }
    public void Yes() {
        action();
        BeginClose();
    }
    public void No() {
        // A disabled cancel button makes both its click and the cancel input do nothing.
        if (NoBtn().IsDisabled()) { return; }
        if (cancelAction != null) {
            cancelAction();
        }
        BeginClose();
    }

    public void DisableCancelBtn() {
        NoBtn().Disable();
    }

    /// <summary>
    /// Finds the cancel button by its child name "nuh" and returns null when no child has that
    /// name.
    /// </summary>
    AltButtonJuice2 NoBtn() {
        foreach (AltButtonJuice2 j in GetComponentsInChildren<AltButtonJuice2>()) {
            if (j.gameObject.name == "nuh") {
                return j;
            }
        }
        return null;
    }

    /// <summary>
    /// Sends the cancel input through No so the disabled check and cancelAction still apply, and
    /// ignores it while the panel is closing.
    /// </summary>
    public void Update() {
        if (closing) { return; }
        if (InputController.I().CancelBtn()) {
            No();
        }
    }

    public delegate void DoThis();
}
