/*
 * A modal message box that keeps its open copy in the static instance. ShowText resets the
 * on-close options, sizes the box to fit the text, starts the scrolling text and can play the
 * error sound. It returns the dialog so callers can chain calls. The cancel input calls End only
 * while this panel is UIManager's highest modal. End can reset the camera or return the game to
 * normal state, depending on the flags, then runs the action event and closes.
 */
using UnityEngine;
using TMPro;

public class UI_InfoDialog : UI_Panel, IRecordInstance {
    public void RecordInstance() {
        instance = this;
    }
    public static UI_InfoDialog instance;
    [HideInInspector]
    public bool onClose_defaultCameraState;
    [HideInInspector]
    public bool onClose_normalGameMode;
    bool _simple;
    public NewScrollingText scrollingText;
    public WobbleDriver wd;
    public float heightPadding = 100;
    public event DoThis action;
    float width;

    /// <summary>
    /// Clears both on-close flags on every call, so callers set them after ShowText. The text area
    /// is 100 narrower than the box, e.g. 700 gives 600. width must be set before CalculateHeight,
    /// which reads it.
    /// </summary>
    public UI_InfoDialog ShowText(string str, bool playErrorSound = true, float boxWidth = 700) {
        width = boxWidth;
        onClose_normalGameMode = false;
        onClose_defaultCameraState = false;
        CalculateHeight(str, boxWidth - 100);
        scrollingText.BeginWrite(str);
        if (playErrorSound) {
            AudioLibrary.Get().errorSound.Play();
        }
        return this;
    }
    public void Reposition(float y) {
        ((RectTransform)base.transform.Find("panel/box")).anchoredPosition = new Vector2(0, y);
    }

    /// <summary>
    /// Narrows the text rect first so wrapping matches the box, then forces a mesh update so the
    /// preferred height reflects the new text. For example, a preferred height of 240 with the
    /// default padding of 100 gives a box of width × 340.
    /// </summary>
    public void CalculateHeight(string text, float textWidth) {
        Vector2 adjuster = ((RectTransform)scrollingText.transform).sizeDelta;
        adjuster.x = textWidth;
        ((RectTransform)scrollingText.transform).sizeDelta = adjuster;
        
        
        TMP_Text thingy = scrollingText.GetComponent<TMP_Text>();
        
        thingy.text = text;
        thingy.ForceMeshUpdate();
        float h = thingy.GetPreferredValues().y;
        Vector2 theWholeThing = new Vector2 (width, h + heightPadding);
        GetComponentInChildren<WobbleDriver>().OverrideDims(theWholeThing);
    }

    // Update is called once per frame
    public void Update() {
        if (closing) {
            return;
        }
        // Stops a dialog lying under another modal from reacting to the same cancel input.
        if(UIManager.I().highestModal != this) {
            return;
        }
        if (InputController.I().CancelBtn()) {
            End();
        }
    }

    public void ShowModal() {
        ((RectTransform)transform.Find("modal")).gameObject.SetActive(true);
    }

    public static bool ClosingOrClosed() {
        if (instance == null) { return true; }
        return instance.closing;
    }

    public void End() {
        // Moves the camera target to the player in its default state and snaps it there, with zoom
        // calls on either side of the snap.
        if (onClose_defaultCameraState) {
            CameraLerp.instance.ChangeTargetToPlayer();
            CameraLerp.instance.DefaultState();
            CameraLerp.instance.Zoom(1f);
            CameraLerp.instance.InstantSnapToState();
            CameraLerp.instance.Zoom(-1f);
        }
        if (onClose_normalGameMode) {
            GameManager.I().TransitionState(GameManager.GameState.normal);
        }
        // The action runs before BeginClose, so it sees the dialog still in its closing state.
        if (action != null) {
            action();
        }
        BeginClose();
    }

    public delegate void DoThis();
}
