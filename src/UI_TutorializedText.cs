/*
 * Tutorial text box that steps through an array of messages. Show fetches the panel using the
 * tutorial's type as the second GetPanel argument, displays its texts and records it as current.
 * Each display waits for the scrolling text to finish before writing msgs[index]. In non-passive
 * tutorials, a confirm on completed text advances index and redisplays. Past the last message,
 * index resets and either the doneAction handlers run once or the panel closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class UI_TutorializedText : UI_Panel, IRecordInstance{

    public static UI_TutorializedText instance;
    public NewScrollingText scrollingText;
    public RectTransform container;

    string[] messages;

    /// <summary>
    /// index is kept between calls and reset only once it runs past the messages. Show does not
    /// reset it.
    /// </summary>
    public int index;

    TutorialTextObject.SpecialBehaviour currentBe;

    [System.NonSerialized]
    public TutorialTextObject tutorialText_Current;

    public delegate void DoThis();
    public event DoThis doneAction;
    /// <summary>
    /// Holds the doneAction handlers only while they run, and is cleared right after.
    /// </summary>
    public event DoThis doneActionCopy;

    public enum TutorializedTextType
    {
        passive,
        activeModal,
        activeNonModal
    }

    public void RecordInstance()
    {
        instance = this;
    }

    public void DisplayText(string[] msgs, TutorialTextObject t = null)
    {
        // Special Behaviour
        if (t != null)
        {
            SetSpecial(t.specialBehaviour);
        }

        StartCoroutine(DisplayTextRoutine(msgs, t));
    }

    IEnumerator DisplayTextRoutine(string[] msgs, TutorialTextObject t = null)
    {
        // A new message never interrupts one that is still scrolling.
        while(scrollingText.Scrolling())
        {
            yield return null;
        }
        if (HelperMonkey.OutOfRange(index, msgs.Length))
        {
            index = 0;
            if (doneAction != null)
            {
                // doneAction is cleared before the handlers run, so each subscription fires only
                // once. A handler may also subscribe again or call Show without that being wiped.
                // The panel stays open in this branch.
                doneActionCopy = doneAction;
                doneAction = null;
                doneActionCopy();
                doneActionCopy = null;
                yield break;
            }
            // With no handlers left, the panel closes and the special behaviour goes back to none.
            BeginClose();
            SetSpecial(TutorialTextObject.SpecialBehaviour.none);
            yield break;
        }
        this.messages = msgs;
        GetComponent<Canvas>().planeDistance = 54;
        if (t != null)
        {
            container.anchoredPosition = t.position;
            container.sizeDelta = t.size;
        }
        // DialogueHelper.CtrlModeSpecificReplacements is applied to each message just before it is
        // written.
        string message = msgs[index];
        message = DialogueHelper.CtrlModeSpecificReplacements(message);
        scrollingText.BeginWrite(message);
    }

    void Update()
    {
        if (closing)
        {
            return;
        }
        HideInappropriatePanels();
        // The pointer is refreshed every frame from the current tutorial's arrow position and
        // rotation.
        if(CurrentTut() != null && CurrentTut().usesArrow)
        {
            UIManager.I().GetPanel<UI_TutorialPointer>().PointAt(CurrentTut().arrowPos_l, CurrentTut().arrowRot_l);
        }


        // Passive tutorials never advance on input. They stay until End or another Show replaces
        // them.
        if (CurrentTut().type == TutorializedTextType.passive)
        {
            return;
        }

        if (InputController.I().ConfirmButton() && scrollingText.IsComplete())
        {
            index++;
            // No tutorial object is passed, so the box position, size and special behaviour from
            // the first call are kept.
            DisplayText(messages);
        }
    }

    void HideInappropriatePanels()
    {
        // Runs every frame. showBeats hides the ooblet buttons, showCards hides both battle
        // panels, none shows both, and any other value changes nothing.
        switch(currentBe)
        {
            case TutorialTextObject.SpecialBehaviour.showBeats:
                UI_BattleOobletButtons.PleaseHide();
                UI_BattleOobletSelector.PleaseShow();
                break;
            case TutorialTextObject.SpecialBehaviour.showCards:
                UI_BattleOobletButtons.PleaseHide();
                UI_BattleOobletSelector.PleaseHide();
                break;
            case TutorialTextObject.SpecialBehaviour.none:
                UI_BattleOobletButtons.PleaseShow();
                UI_BattleOobletSelector.PleaseShow();
                break;
            default:
                break;
        }
    }

    void SetSpecial(TutorialTextObject.SpecialBehaviour be)
    {
        currentBe = be;
    }

    public static bool ClosedOrClosing()
    {
        if(instance == null)
        {
            return true;
        }

        if(instance.closing)
        {
            return true;
        }

        return false;
    }

    public static void Show(TutorialTextObject t)
    {
        string[] msgs = t.texts;
        UIManager.I().GetPanel<UI_TutorializedText>(null, (int)t.type).DisplayText(msgs, t);
        // instance is read after GetPanel, so this relies on the fetched panel having recorded
        // itself.
        instance.tutorialText_Current = t;
    }

    public static void ShowIfNotShowing(TutorialTextObject t)
    {
        // The comparison is by reference, so passing the tutorial that is already current does
        // nothing.
        if(CurrentTut() == null || CurrentTut() != t)
        {
            Show(t);
        }
    }

    public static void End()
    {
        if(ClosedOrClosing())
        {
            return;
        }
        // The current tutorial and special behaviour are cleared before closing, so CurrentTut
        // returns null at once.
        instance.tutorialText_Current = null;
        instance.SetSpecial(TutorialTextObject.SpecialBehaviour.none);
        instance.BeginClose();
    }

    public static TutorialTextObject CurrentTut()
    {
        if(instance == null)
        {
            return null;
        }
        return instance.tutorialText_Current;
    }
}
