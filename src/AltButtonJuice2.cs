/*
 * Adds animated selection feedback to a UI Button. When the button is selected by mouse hover or
 * by the event system, it scales up with a bounce, rocks back and forth, can recolour its image
 * and plays a sound, and it reverses all of this on deselection. Start registers pointer and
 * submit handlers on an EventTrigger. Each frame, Update recomputes isSelected in CheckIfSelected,
 * and IsSelected then acts only on changes, tracked by the big flag. Repeat buttons fire
 * repeatAction on a timer while the mouse is held, or while selected with confirm held. HUD
 * buttons follow hover alone and never keep event system focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Prime31.ZestKit;

public class AltButtonJuice2 : MonoBehaviour
{

    public delegate void buttonDelegate();

    public Transform backing;

    private bool isSelected = false;
    /// <summary>
    /// Set by the pointer enter and exit handlers; for HUD buttons it alone decides selection.
    /// </summary>
    [NonSerialized]
    public bool mouseIsOver = false;
    /// <summary>
    /// True once the selected animation has started, so IsSelected reacts only to changes and does
    /// not restart tweens every frame.
    /// </summary>
    private bool big = false;
    public float selectedSize = 1.2f;
    public float unSelectedSize = 1;
    public float backing_unSelectedSize = 1;
    public float backing_selectedSize = 1.7f;
    public float rotateAmt = 4;
    private ITween<Vector3> rotateTween;
    private bool disabled = false;
    /// <summary>
    /// Found among the parents in Start; it is told about each selection so the panel can log the
    /// last selected button.
    /// </summary>
    private UI_Panel panelIBelongTo;


    public bool doChangeColor = false;
    public Color normalColor;
    public Color selectedColor;
    public bool canBeAutoSelected = true;
    public Color backingColor = new Color(0.204f, 0.149f, 0.345f);
    /// <summary>
    /// When set, the button gives up event system focus whenever input is not coming from the
    /// mouse.
    /// </summary>
    public bool mouseOnly = false;

    /// <summary>
    /// HUD buttons select on hover alone, never hold event system focus and register no submit or
    /// press handlers.
    /// </summary>
    public bool HudButton = false;

    public bool playSoundOnSelect = true;
    public bool playSoundOnPress = true;

    [NonSerialized]
    public int mouseEntered_frame = -100;
    [NonSerialized]
    public int mouseExited_frame = -100;

    public bool repeatButton;
    
    public void Disable()
    {
        // The flag is only reported by IsDisabled; selection and clicks here check the Button's
        // interactable state instead.
        disabled = true;
        GraphicsLibrary.GreyOut(this.gameObject, true, true, false);
    }

    public void UnDisable()
    {
        disabled = false;
        GraphicsLibrary.GreyOut(this.gameObject, false, true, false);
    }

    public bool IsDisabled()
    {
        return disabled;
    }

    //repeating button
    private float lastRepeat = -100f;
    private int repeats = 0;
    public event buttonDelegate repeatAction;
    private UnityEngine.UI.Image cachedImage;
    private bool mouseIsDown = false;

    private void RepeatAction()
    {
        repeats++;
        if (repeatAction != null)
        {
            repeatAction();
        }
    }

    public void SetRepeatAction(buttonDelegate repeatAction)
    {
        repeatButton = true;
        // Clearing first makes the new action replace any earlier subscribers rather than add to
        // them.
        this.repeatAction = null;
        this.repeatAction += repeatAction;
    }

    private float RepeatRate()
    {

        // Holding from t = 0 fires at 0, 0.125, 0.25, 0.375 and 0.5 s, then about every 0.0625 s,
        // subject to frame timing.
        if (repeats < 5)
        {
            return 0.125f;
        }
        else
        {
            return 0.0625f;
        }
    }
    //repeating button

    void Update()
    {
        if (repeatButton)
        {
            if (mouseIsDown || (isSelected && InputController.I().ConfirmBtnHold()))
            {
                // Unscaled time keeps repeats going while the game is paused or time-scaled.
                if (Time.unscaledTime > lastRepeat + RepeatRate())
                {
                    lastRepeat = Time.unscaledTime;
                    RepeatAction();
                }
            }
            else
            {
                // Releasing resets the counter and timestamp, so the next hold fires at once and
                // starts at the slow rate again.
                repeats = 0;
                lastRepeat = -100f;
            }
        }
        CheckIfSelected();
        // IsSelected must run after CheckIfSelected so the animation reacts to this frame's state.
        IsSelected();
        if (backing != null)
        {
            // The backing copies the button's rotation so it rocks along with it.
            backing.transform.rotation = transform.rotation;

            // The backing is shown only while the button is interactable and active in the
            // hierarchy.
            if (backing.gameObject.activeSelf && !AmSelectable())
            {
                backing.gameObject.SetActive(false);
            }
            if (!backing.gameObject.activeSelf && AmSelectable())
            {
                backing.gameObject.SetActive(true);
            }
        }
    }

    void OnDisable()
    {
        if (backing != null)
        {
            backing.gameObject.SetActive(false);
        }
    }

    private void IsSelected()
    {
        if (isSelected && !big)
        {
            BecomeSelected();
        }
        if (!isSelected && big)
        {
            BecomeUnSelected();
        }
    }

    private void BecomeUnSelected()
    {
        // Tweens ignore time scale so the feedback still plays while the game is paused.
        transform.ZKlocalScaleTo(Vector3.one * unSelectedSize, 0.3f).setEaseType(EaseType.QuadOut).setIsTimeScaleIndependent().start();
        if (backing != null)
        {
            backing.ZKlocalScaleTo(Vector3.one * backing_unSelectedSize, 0.3f).setEaseType(EaseType.QuadOut).setIsTimeScaleIndependent().start();
        }
        big = false;
        StopRotate();
        if (doChangeColor)
        {
            GetImage().color = normalColor;
        }
    }

    private void BecomeSelected()
    {
        if (playSoundOnSelect)
        {
            AudioManager.I().Play2D(AudioLibrary.Get().buttonSelect);
        }
        transform.ZKlocalScaleTo(Vector3.one * selectedSize, 0.3f).setEaseType(EaseType.BackOut).setIsTimeScaleIndependent().start();
        if (backing != null)
        {
            backing.ZKlocalScaleTo(Vector3.one * backing_selectedSize, 0.3f).setEaseType(EaseType.BackOut).setIsTimeScaleIndependent().start();
        }
        big = true;
        StartRotate();
        if (doChangeColor)
        {
            GetImage().color = selectedColor;
        }
    }

    private Image GetImage()
    {
        if (cachedImage == null)
        {
            cachedImage = GetComponent<Image>();
        }
        return cachedImage;
    }

    private float RotateAmt()
    {
        // Under the controller scheme the wobble is a quarter as wide; for example, 4 degrees
        // becomes 1.
        if (MetaManager.I().ControlScheme() != DeveloperSettings.ControlScheme.controller)
        {
            return rotateAmt;
        }
        
        return rotateAmt * 0.25f;
        
    }

    private void StartRotate()
    {
        // The angle is snapped to one extreme before the ping-pong tween heads to the other, so
        // the swing is symmetric about zero; 1000 loops keep it going until StopRotate.
        transform.localEulerAngles = new Vector3(0, 0, -RotateAmt());
        rotateTween = transform.ZKlocalEulersTo(new Vector3(0, 0, RotateAmt()), 0.7f).setLoops(LoopType.PingPong, 1000, 0);
        rotateTween.setEaseType(EaseType.SineInOut);
        rotateTween.setIsTimeScaleIndependent();
        rotateTween.start();
    }

    public void StopRotate()
    {
        if (rotateTween != null)
        {
            rotateTween.stop();
            // After stopping, the button eases back to upright instead of freezing at an angle.
            transform.ZKlocalEulersTo(Vector3.zero, 0.3f).setIsTimeScaleIndependent().start();
        }
    }

    private bool AmSelectable()
    {
        if (!Btn().IsInteractable())
        {
            return false;
        }
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        return true;
    }

    private void CheckIfSelected()
    {

        if (HudButton)
        {
            // HUD buttons release event system focus and take their selection from hover alone.
            DontSelectMe();
            isSelected = mouseIsOver;
            return;
        }
        
        if (mouseOnly && !InputController.I().UsingMouse())
        {
           
            DontSelectMe();
        }

        bool shouldBeSelected_byMouse = InputController.I().UsingMouse() && mouseIsOver;
        bool shouldBeSelected_byController = InputController.I().GetEventSystem().currentSelectedGameObject == gameObject;

        // Hover counts only if the event system also has this object selected, which MouseIsOver
        // requests when the mouse is in use.
        if (shouldBeSelected_byMouse && InputController.I().GetEventSystem().currentSelectedGameObject != this.gameObject)
        {
            shouldBeSelected_byMouse = false;
        }

        // A focused button that is not interactable or not active clears focus entirely, so
        // nothing stays selected.
        if (shouldBeSelected_byController && !AmSelectable())
        {
            InputController.I().SelectThis(null);
            isSelected = false;
            return;
        }
        

        if ((shouldBeSelected_byController || shouldBeSelected_byMouse) && Btn().interactable)
        {
            if (panelIBelongTo != null)
            {
                panelIBelongTo.LogLastSelectedButton(gameObject);
            }
            isSelected = true;
            return;
        }
        isSelected = false;
    }

    private void DontSelectMe()
    {
        if (InputController.I().GetEventSystem().currentSelectedGameObject == gameObject)
        {

            isSelected = false;
            InputController.I().SelectThis(null);
            return;
        }
    }

    private void MouseIsOver(BaseEventData eventData)
    {
        
        mouseEntered_frame = Time.frameCount;

        if (HudButton)
        {
            mouseIsOver = true;
            return;
        }
        
        if (InputController.I().UsingMouse())
        {
            // With mouse input, hovering moves event system focus here, which CheckIfSelected then
            // reads.
            InputController.I().SelectThis(this.gameObject);
        }
        mouseIsOver = true;
    }

    void PointerDown(BaseEventData eventData)
    {
        mouseIsDown = true;
    }

    void PointerUp(BaseEventData eventData)
    {
        mouseIsDown = false;
    }

    private void MouseIsNotOver(BaseEventData eventData)
    {
        
        mouseExited_frame = Time.frameCount;
        
        if (HudButton)
        {
            mouseIsOver = false;
            return;
        }

        // Focus is cleared on exit only if this button still holds it, so another button's focus
        // is left alone.
        if (InputController.I().UsingMouse() && InputController.I().GetEventSystem().currentSelectedGameObject == this.gameObject)
        {
            InputController.I().SelectThis(null);
        }
        mouseIsOver = false;
    }

    void Start()
    {
        if (doChangeColor)
        {
            GetImage().color = normalColor;
        }

        panelIBelongTo = GetComponentInParent<UI_Panel>();

        AddUIEvent(MouseIsOver, EventTriggerType.PointerEnter, gameObject);
        AddUIEvent(MouseIsNotOver, EventTriggerType.PointerExit, gameObject);

        if (!HudButton)
        {
            // Submit plays the press sound through Click, while pointer down plays it directly.
            AddUIEvent(Click, EventTriggerType.Submit, gameObject);
            AddUIEvent(PressSound, EventTriggerType.PointerDown, gameObject);
            if (repeatButton)
            {
                // Only Update's repeat logic reads mouseIsDown, so these handlers are added just
                // for repeat buttons; repeatButton must be set before Start for mouse holds to
                // repeat.
                AddUIEvent(PointerDown, EventTriggerType.PointerDown, gameObject);
                AddUIEvent(PointerUp, EventTriggerType.PointerUp, gameObject);
            }
        }

        if (backing != null)
        {
            backing.gameObject.GetComponentInChildren<Image>().color = backingColor;
        }
    }

    float originalWidth;
    float originalBackingWidth;

    /// <summary>
    /// Widths are captured once, on the first resize, so later resizes scale from the original size
    /// and not the current one.
    /// </summary>
    void CollectOriginalDimensions()
    {
        originalWidth = (transform as RectTransform).sizeDelta.x;
        originalBackingWidth = backing.gameObject.GetComponentInChildren<Image>().rectTransform.sizeDelta.x;
        collectedOriginalDimensions = true;
    }

    public void ResizeButtonToDefault()
    {
        if (!collectedOriginalDimensions)
        {
            CollectOriginalDimensions();
        }

        RectTransform imageRect = backing.gameObject.GetComponentInChildren<Image>().rectTransform;

        imageRect.sizeDelta = new Vector2(originalBackingWidth, imageRect.sizeDelta.y);

        (transform as RectTransform).sizeDelta = new Vector2(originalWidth, (transform as RectTransform).sizeDelta.y);
    }

    public void ResizeBacking(float offset)
    {
        Vector2 vect = (backing as RectTransform).sizeDelta;
        // The backing width becomes the button width plus the offset; its height is kept.
        vect.x = (transform as RectTransform).sizeDelta.x + offset;
        (backing as RectTransform).sizeDelta = vect;
    }

    public void ResizeButton()
    {
        if (!collectedOriginalDimensions)
        {
            CollectOriginalDimensions();
        }


        // The button ends up text length times the multiplier wide. For example, 10 characters
        // with multiplier 20 on a 100-wide button give mod 2, so the width is 200 and the backing
        // width is doubled.
        float mod = (base.gameObject.GetComponentInChildren<Text>().text.Length * DataLibrary.Get().textLengthButtonWidthMultiplier) / originalWidth;

        RectTransform imageRect = backing.gameObject.GetComponentInChildren<Image>().rectTransform;

        Vector2 rtVect = (transform as RectTransform).sizeDelta;
        rtVect.x = originalWidth * mod;
        (transform as RectTransform).sizeDelta = rtVect;

        rtVect = imageRect.sizeDelta;
        rtVect.x = originalBackingWidth * mod;
        imageRect.sizeDelta = rtVect;
    }

    bool collectedOriginalDimensions = false;

    void Click(BaseEventData eventData)
    {
        // The submit sound plays only for an interactable button that is currently selected.
        if (!Btn().IsInteractable())
        {
            return;
        }
        if (!isSelected)
        {
            return;
        }

        PressSound(null);
    }

    void PressSound(BaseEventData eventData = null)
    {
        if (playSoundOnPress)
        {
            AudioManager.I().Play2D(AudioLibrary.Get().button);
        }
    }

    public static void AddUIEvent(System.Action<BaseEventData> callback, EventTriggerType et, GameObject to)
    {
        EventTrigger.Entry newEvent = new EventTrigger.Entry();
        newEvent.eventID = et;
        newEvent.callback = new EventTrigger.TriggerEvent();
        newEvent.callback.AddListener(new UnityEngine.Events.UnityAction<BaseEventData>(callback));

        // Entries are appended to the object's EventTrigger, which is created if absent;
        // registering the same callback twice makes it fire twice.
        GetEventTrigger(to).triggers.Add(newEvent);
    }

    private Button btn;

    private Button Btn()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }

        return btn;
    }

    public static EventTrigger GetEventTrigger(GameObject onElement)
    {
        EventTrigger trigger = onElement.GetComponent<EventTrigger>();

        if (trigger == null)
        {
            trigger = onElement.AddComponent<EventTrigger>();
        }
        return trigger;
    }
}
