/*
 * Fades the screen to and from black with one persistent overlay, by fading a canvas alpha,
 * shrinking a circle, or both. The fade coroutines tween tweenHelper's alpha purely as a 0–1
 * driver and copy it into tweenValue each frame. Every Update, Calculate maps tweenValue onto the
 * real canvas alpha and the circle size. alreadyFading makes fades run one after another, and
 * completeDelegate fires once when a fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class FadeInFadeOut : MonoBehaviour {

    public delegate void CompleteDelegate();
    public static FadeInFadeOut instance;
    public bool alreadyFading;
    public CanvasGroup tweenHelper;
    public float tweenValue;
    public Color colour;
    public Image[] recolour;
    public CanvasGroup canvasGroup;
    public float circleWidth;
    public RectTransform circle;
    public const float maxVal = 4000;
    public fademode mode;
    public enum fademode { both, alpha, circle};

    public event CompleteDelegate completeDelegate;

    /// <summary>
    /// Returns true once tweenValue reaches 0.99, and false while no overlay exists yet.
    /// </summary>
    public static bool TotallyBlack()
    {
        if (instance == null)
            return false;
        if (instance.tweenValue >= .99f)
            return true;
        return false;
    }

    public static bool TotallyNotBlack()
    {
        if (instance == null)
            return false;
        if (instance.tweenValue <= .01f)
            return true;
        return false;
    }
    public static FadeInFadeOut I()
    {
        // Lazily creates the overlay from the UILibrary prefab, and Awake keeps it alive across
        // scene loads.
        if(instance == null)
            instance = GameObject.Instantiate(UILibrary.Get().fadeInFadeOut).GetComponent<FadeInFadeOut>();
        return instance;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        var c = GetComponent<Canvas>();
        c.renderMode = RenderMode.ScreenSpaceCamera;
        c.worldCamera = UIManager.I().UICam();
    }

    public CanvasGroup CanvasGroup()
    {
        if (canvasGroup == null)
            canvasGroup = GetComponentInChildren<CanvasGroup>();
        return canvasGroup;
    }

        public IEnumerator BeginFadeToBlack(float time = 0.5f, float delay = 0, fademode fadeMode = fademode.both)
    {

        // A fade started during another waits for that one to finish instead of competing with it
        // for tweenValue.
        while(alreadyFading)
            yield return null;

        mode = fadeMode;
        alreadyFading = true;
        if (delay > 0)
            yield return new WaitForSecondsRealtime(delay);
        SetValue(0);
        var tween = tweenHelper.ZKalphaTo(1, time).setIsTimeScaleIndependent().setEaseType(EaseType.Linear);
        tween.start();
        while(tween.isRunning())
        {
            tweenValue = tweenHelper.alpha;
            yield return null;
        }
        // Snaps to exactly 1 so that TotallyBlack holds once the tween ends.
        SetValue(1);
        if(completeDelegate != null)
        {
            completeDelegate();
            completeDelegate = null;
        }
        alreadyFading = false;

    }

    private void Update()
    {
        Calculate();
        foreach (Image im in recolour)
            im.color = colour;
    }

    public void ForceToValue(float val)
    {
        tweenHelper.alpha = val;
        tweenValue = val;
        Calculate();
    }

    public void Calculate()
    {

        if (mode == fademode.alpha || mode == fademode.both)
            CanvasGroup().alpha = tweenValue;
        else
            CanvasGroup().alpha = 0;

        // The circle shrinks as the value rises: at 0.25 the width is lerp(4000, 0, 0.25) = 3000,
        // and at 1 it closes to 0. A mode that excludes a channel pins that channel to its clear
        // value.
        if (mode == fademode.circle || mode == fademode.both)
            circleWidth = Mathf.Lerp(maxVal, 0, tweenValue);
        else
            circleWidth = maxVal;

        circle.sizeDelta = new Vector2(circleWidth, circleWidth);

    }

    public IEnumerator BeginFadeToNotBlack(float time = 0.5f, float delay = 0, fademode fadeMode = fademode.both)
    {

        while (alreadyFading)
            yield return null;

        mode = fadeMode;
        alreadyFading = true;
        SetValue(1);
        yield return new WaitForSecondsRealtime(delay);
        var tween = tweenHelper.ZKalphaTo(0, time).setIsTimeScaleIndependent().setEaseType(EaseType.Linear);
        tween.start();
        while (tween.isRunning())
        {
            tweenValue = tweenHelper.alpha;
            yield return null;
        }
        SetValue(0);

        // Cleared before the callback runs, so the callback can start another fade without waiting
        // on this one.
        alreadyFading = false;
        try
        {
            if (completeDelegate != null)
            {
                // The delegate is copied and cleared first, so any delegate the callback registers
                // survives for the next fade. A callback that throws is logged rather than
                // propagated.
                CompleteDelegate d = completeDelegate;
                completeDelegate = null;
                d();
            }
        }
        catch(System.Exception e)
        {
            DebugGUI.OobletsException("couldn't trigger complete delegate in FadeInFadeOut _ FadeToNotBlack", e);
        }
    }

    /// <summary>
    /// Writes the canvas alpha directly, whatever the mode. The next Calculate reapplies the mode.
    /// </summary>
    void SetValue(float a)
    {
        tweenValue = a;
        CanvasGroup().alpha = a;
    }

}
