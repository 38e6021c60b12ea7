/*
 * Base behaviour for UI panels: opening, closing and interactability. LaunchAnimation sets up the
 * canvas, may request a paused time scale, plays the open tweens and selects a button. BaseUpdate,
 * called by subclasses, enables or disables child CanvasGroups from the modal stack and tutorial
 * state, and picks a button in controller mode. Closing starts with BeginClose or
 * BeginInstantClose: interaction is disabled, the time scale is restored unless another pauser
 * remains, UIManager is notified and close tweens run. A coroutine then detaches particles, calls
 * OnPanelIsDestroyed and destroys the object.
 */
using System;
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;

public class UI_Panel : MonoBehaviour {
    public GameObject defaultButton;
    [NonSerialized]
    public GameObject lastSelectedButton;
    public bool isModal;
    [NonSerialized]
    public bool tutorialIsGuiding;
    public bool blockedByModals;
    public bool lowPass;
    public bool usePersp;
    public bool blur;
    public bool brightenSwatchSat;
    public bool pausesGame;
    public bool autoSelectSomethingInControllerMode;
    /// <summary>
    /// An index into AudioLibrary's panelSounds, where -1 plays nothing.
    /// </summary>
    public int closingNoise = -1, openingNose = -1;
    public float modalAlpha = 0.9f;
    public ParticleSystem[] particleEffects;
    public UIPanelTween tweenTemplates;

    [NonSerialized]
    public bool opening;

    public virtual void LaunchAnimation(UIPanelTween tt = null)
    {
        PlayNoise(openingNose);

        Canvas c = GetComponent<Canvas>();
        c.renderMode = RenderMode.ScreenSpaceCamera;
        c.worldCamera = UIManager.I().UICam();

        // When the panel is pausing, dontChangeTimeScale is set before the 0 time scale is
        // requested; closing clears both together.
        if (pausesGame)
        {
            GameManager.I().dontChangeTimeScale = true;
            GameManager.I().SetDesiredTimeScale(0f);
        }

        TweenOpen(tt);

        if (defaultButton != null)
        {
            InputController.I().SelectThis(defaultButton);
        }
        else
        {
            UIManager.I().SelectAButton(transform);
        }
    }

    public void ClickableCancel() {
        InputController.I().Click_CancelBtn();
    }

    void TryToSelectSomething()
    {
        // No auto-selection happens once closing has begun, because the panel's groups are already
        // non-interactable.
        if (closing)
        {
            return;
        }
            
        if (lastSelectedButton != null)
        {
            // The remembered selection permanently replaces defaultButton, so later launches and
            // retries start from it.
            defaultButton = lastSelectedButton;
        }

        // A button is selected only if it exists, is an interactable Button, is active in the
        // hierarchy and UIManager allows it; otherwise UIManager chooses a button under this
        // panel.
        if (defaultButton != null 
            && defaultButton.GetComponent<UnityEngine.UI.Button>() != null
            && defaultButton.GetComponent<UnityEngine.UI.Button>().IsInteractable() &&
            defaultButton.activeInHierarchy
            && UIManager.I().CanAutoSelectThisBtn(defaultButton))
        {
            InputController.I().SelectThis(defaultButton);

        }
        else
        {
            UIManager.I().SelectAButton(transform);
        }
    }

    public void LogLastSelectedButton(GameObject btn)
    {
        lastSelectedButton = btn; 
    }

    public void BaseUpdate() {
        bool amIHighestModal = UIManager.I().highestModal == this;
        bool butNotTheHighestModal = UIManager.I().highestModal != null && UIManager.I().highestModal != this;

        // A modal is usable only while it is top of the stack. A panel blocked by modals is usable
        // only when no other panel is the highest modal, which includes the case of no modal at
        // all. Tutorial guidance turns all of this off.
        if (isModal && !tutorialIsGuiding) {
            SetCanvasGroupsInteractable(amIHighestModal);
        }

        if (blockedByModals && !tutorialIsGuiding && !closing) {
            SetCanvasGroupsInteractable(!butNotTheHighestModal);
        }

        if (tutorialIsGuiding) {
            SetCanvasGroupsInteractable(false);
        }

        // Mouse users are never given an automatic selection.
        if (InputController.I().UsingMouse())
        { 
            return;
        }

        if (autoSelectSomethingInControllerMode && 
            InputController.I().GetEventSystem().currentSelectedGameObject == null)
        {
            TryToSelectSomething();
        }
    }

    public void SetCanvasGroupsInteractable(bool toggle) { 
        // Only direct children are visited; CanvasGroups deeper down are untouched, unlike
        // AttemptInteractableToggle.
        for (int i = 0; i < transform.childCount; i++)
        {
            CanvasGroup cg = transform.GetChild(i).GetComponent<CanvasGroup>();
            if (cg == null)
            {
                continue;
            }

            cg.interactable = toggle; 

        }
    }

    /// <summary>
    /// Each axis is capped on its own: sizeDelta (500, 300) with max (400, 400) becomes (400, 300).
    /// Sizes are never enlarged.
    /// </summary>
    public void RectMaxSize(Transform t, Vector2 maxSize) {
        RectTransform r = t as RectTransform;
        Vector2 size = r.sizeDelta;
        if(size.x > maxSize.x) {
            size.x = maxSize.x;
        }
        if(size.y > maxSize.y) {
            size.y = maxSize.y;
        }
        r.sizeDelta = size;
    }

    public bool UsingMouse() {
        return InputController.I().UsingMouse();
    }

    public void TweenOpen(UIPanelTween tt) {
        opening = true;
        UIPanelTween t = tt;
        // A null argument falls back to the inspector-assigned tweenTemplates.
        if (tt == null) {
            t = tweenTemplates;
        }

        for (int i = 0; i < t.tweens.Length; i++)
        {
            PerformTweenTemplateOpen(t.tweens[i]);
        }

        // opening stays true until the longest open tween ends, plus 0.05 s.
        StartCoroutine(OpenCoroutine(LongestTween(t.tweens)));
    }

    public void InstantClose() {
        StartCoroutine(CloseCoroutine(0f, true));
    }

    public void TweenClose(UIPanelTween tt) {
        for (int i = 0; i < tt.tweens.Length; i++) {
            PerformTweenTemplateClose(tt.tweens[i]);
        }
        StartCoroutine(CloseCoroutine(LongestTween(tt.tweens)));
    }

    /// <summary>
    /// Waits in real time, so the close finishes even while a pausing panel has requested time
    /// scale 0. With instant set there is no yield, so the whole body runs inside StartCoroutine.
    /// </summary>
    IEnumerator CloseCoroutine(float waitTime, bool instant = false) {
        if (!instant)
        {
            yield return new WaitForSecondsRealtime(waitTime + 0.1f);
        }

        foreach (var item in particleEffects)
        {
            // Unparenting keeps particle systems from being destroyed together with the panel's
            // GameObject.
            item.transform.parent = null;
            NewAutoDestroy.Particles(item, 0f);
        }

        OnPanelIsDestroyed();

        Destroy(gameObject);
    }

    IEnumerator OpenCoroutine(float waitTime) {
        yield return new WaitForSecondsRealtime(waitTime + 0.05f);
        opening = false;
    }

    /// <summary>
    /// This is the wait used by the open and close coroutines. For tweens of 0.1 s and 0.15 s it
    /// returns 0.15, and a modal panel raises that to 0.2.
    /// </summary>
    float LongestTween(UIPanelTween.Tween[] ofThese)
    {
        float expectedTweenTime = 0;
        for (int i = 0; i < ofThese.Length; i++)
        {
            if (ofThese[i].TotalTime() > expectedTweenTime)
            {
                expectedTweenTime = ofThese[i].TotalTime();
            }
        }

        if (isModal && expectedTweenTime < 0.2f)
        {
            return 0.2f;
        }
        else
        {
            return expectedTweenTime;
        }
    }

    /// <summary>
    /// Caches the "panel" child's group on first use; it is not used by the named overload below.
    /// </summary>
    CanvasGroup cg;

    public CanvasGroup GetCanvasGroup() {
        if (cg == null) {
            cg = transform.Find("panel").GetComponent<CanvasGroup>();
        }

        return cg;
    }

    public CanvasGroup GetCanvasGroup(string transformName)
    {
        return transform.Find(transformName).GetComponent<CanvasGroup>();
    }

    RectTransform GetGrpTransform(UIPanelTween.Tween template) { // assume panel if string is empty
        if(template.grpName == "") {
            return transform.Find("panel").transform as RectTransform;
        }
        else {
            return transform.Find(template.grpName).transform as RectTransform;
        }
    }

    public void PerformTweenTemplateOpen(UIPanelTween.Tween template) {
        RectTransform grpTransform = GetGrpTransform(template);

        // Each open tween moves the group away by value and then tweens back to where it started.
        // For translateY with value 50 and y 0, the group jumps to -50 and eases back to 0.
        if (template.type == UIPanelTween.Tween.TweenType.translateY)
        {
            Vector2 targetPos = grpTransform.anchoredPosition;
            grpTransform.anchoredPosition -= template.value * Vector2.up;
            grpTransform.ZKanchoredPositionTo(targetPos, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.rotateZ) {
            Vector3 targetRot = grpTransform.localEulerAngles;
            grpTransform.localEulerAngles -= new Vector3(0f, 0f, template.value);
            grpTransform.ZKlocalEulersTo(targetRot, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.translateX)
        {
            Vector2 targetPos = grpTransform.anchoredPosition;
            grpTransform.anchoredPosition -= template.value * Vector2.right;
            grpTransform.ZKanchoredPositionTo(targetPos, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.scale)
        {
            Vector3 targetScale = grpTransform.localScale;
            grpTransform.localScale -= Vector3.one * template.value;
            grpTransform.ZKlocalScaleTo(targetScale, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.alpha)
        {
            CanvasGroup cg = GetCanvasGroup(template.grpName);
            float target = cg.alpha;
            // With alpha 1 and value 1, the group starts at 0 and fades up to 1.
            cg.alpha = cg.alpha - template.value;
            cg.ZKalphaTo(target, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.modalFade)
        {
            CanvasGroup cg = GetModal();
            if (cg != null)
            {
                // The modal backdrop always starts from 0 and fades to modalAlpha, 0.9 by default.
                cg.alpha = 0;
                cg.ZKalphaTo(modalAlpha, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
            }
        }
    }

    public CanvasGroup GetModal() {
        Transform t = transform.Find("modal");
        // Panels without a "modal" child have no backdrop; callers must handle null.
        if (!t)
        {//no modal for this guy
            return null;
        }

        return t.gameObject.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Close tweens mirror the open ones: they move from the current state by -value, the same
    /// offset the open tween started from.
    /// </summary>
    public void PerformTweenTemplateClose(UIPanelTween.Tween template) {
        RectTransform grpTransform = GetGrpTransform(template);

        if (template.type == UIPanelTween.Tween.TweenType.translateY){
            Vector2 targetPos = grpTransform.anchoredPosition - Vector2.up * template.value;
            grpTransform.ZKanchoredPositionTo(targetPos, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if(template.type == UIPanelTween.Tween.TweenType.rotateZ) {
            Vector3 targetRot = grpTransform.localEulerAngles - new Vector3(0f,0f, template.value);
            grpTransform.ZKlocalEulersTo(targetRot, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.translateX)
        {
            Vector2 targetPos = grpTransform.anchoredPosition - Vector2.right * template.value;
            grpTransform.ZKanchoredPositionTo(targetPos, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }


        if (template.type == UIPanelTween.Tween.TweenType.scale){
            Vector3 targetScale = grpTransform.localScale - Vector3.one * template.value;
            grpTransform.ZKlocalScaleTo(targetScale, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.alpha)
        {
            CanvasGroup cg = GetCanvasGroup(template.grpName);
            float target = cg.alpha - template.value;
            cg.ZKalphaTo(target, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
        }

        if (template.type == UIPanelTween.Tween.TweenType.modalFade)
        {
            CanvasGroup cg = GetModal();
            if (cg != null)
            {
                cg.ZKalphaTo(0f, template.time).setIsTimeScaleIndependent().setDelay(template.delay).setEaseType(template.easing).start();
            }
        }
    }

    public void AttemptInteractableToggle(bool toggle) {
        // Unlike SetCanvasGroupsInteractable, this reaches CanvasGroups at any depth, including
        // the panel's own.
        CanvasGroup[] groups = GetComponentsInChildren<CanvasGroup>();
        foreach (var item in groups)
        {
            item.interactable = toggle;
        }
    }

    /// <summary>
    /// Skips the closing flag, sounds, tweens and both virtual hooks, and destroys the object at
    /// once.
    /// </summary>
    public void CloseImmediate() {
        AttemptInteractableToggle(false);

        if (!UIManager.I().OtherPausersExist(this))
        {
            GameManager.I().SetDesiredTimeScale(1f);
            GameManager.I().dontChangeTimeScale = false;
        }

        UIManager.I().PanelClosed(this);
        Destroy(this.gameObject);
    }

    public void BeginClose() {
        BeginClose(null);
    }

    public bool closing;

    public bool interactionsBlocked;

    public void BlockInteractions()
    {
        AttemptInteractableToggle(false);
        interactionsBlocked = true;
    }

    public void UnblockInteractions()
    {
        AttemptInteractableToggle(true);
        interactionsBlocked = false;
    }

    public void BeginClose(UIPanelTween tt=null) {
        // The closing guard makes repeated close requests harmless; interaction is disabled before
        // any tween starts.
        if (closing)
        {
            return;
        }

        PlayNoise(closingNoise);

        AttemptInteractableToggle(false);

        closing = true;

        // Time is restored only when no other pausing panel is open, so closing one of two pausers
        // keeps the game paused.
        if (!UIManager.I().OtherPausersExist(this))
        {
            GameManager.I().SetDesiredTimeScale(1f);
            GameManager.I().dontChangeTimeScale = false;
        }

        UIManager.I().PanelClosed(this);
        TweenClose(tt == null ? tweenTemplates : tt);

        OnPanelIsClosing();
    }

    public void BeginInstantClose()
    {
        if (closing)
        {
            return;
        }

        PlayNoise(closingNoise);

        AttemptInteractableToggle(false);

        closing = true;

        if (!UIManager.I().OtherPausersExist(this))
        {
            GameManager.I().SetDesiredTimeScale(1f);
            GameManager.I().dontChangeTimeScale = false;
        }

        UIManager.I().PanelClosed(this);
        // InstantClose completes synchronously, so here OnPanelIsDestroyed runs before
        // OnPanelIsClosing. Destroy is deferred, so the object still exists for the hook.
        InstantClose(); 
        OnPanelIsClosing();
    }

    public virtual void OnPanelIsClosing()
    {

    }

    public virtual void OnPanelIsDestroyed()
    {
        
    }

    void PlayNoise(int i)
    {
        if(i == -1)
        {
            return; 
        }

        AudioLibrary.Get().panelSounds[i].PlayRandom();         
    }

    public static void SetText(string n, Transform root, string txt) {
        HelperMonkey.SetText(n, root, txt);
    }
}
