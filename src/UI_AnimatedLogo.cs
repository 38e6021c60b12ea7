/*
 * Plays the logo intro. At Start every letter and background is scaled to zero and the
 * experimental tag is shown or hidden from developer settings. Two coroutines then run side by
 * side, growing the letters with easetype and the backgrounds with easetype2. Each tween lasts
 * `time`, the next one starts `time2` later, and both use unscaled time. CloseIfInstanced closes
 * the panel only if it exists and is not already closing.
 */
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;
using TMPro;

public class UI_AnimatedLogo : UI_Panel, IRecordInstance
{
    public static UI_AnimatedLogo instance;

    public RectTransform logoGrp;
    public Transform o1, o2, b, l, e, t, s;
    public Transform[] bgs;
    /// <summary>
    /// Length of each grow tween in seconds.
    /// </summary>
    public float time;
    /// <summary>
    /// Real-time gap between the starts of successive tweens. If it is shorter than `time`, the
    /// tweens overlap. With 0.1, the last letter starts 0.6 s after the first.
    /// </summary>
    public float time2;

    public EaseType easetype, easetype2;

    public GameObject experimentalTag;

    public void RecordInstance()
    {
        instance = this;
    }

    public static void CloseIfInstanced()
    {
        if (instance == null) return;
        if (instance.closing) return;

        instance.BeginClose();
    }

    private void Start()
    {
        experimentalTag.SetActive(DeveloperSettings.Get().Experimental());
        // Hide Stuff
        o1.transform.localScale = Vector3.zero; 
        o2.transform.localScale = Vector3.zero; 
        b.transform.localScale = Vector3.zero;
        l.transform.localScale = Vector3.zero;
        e.transform.localScale = Vector3.zero; 
        t.transform.localScale = Vector3.zero; 
        s.transform.localScale = Vector3.zero;
        foreach (var bg in bgs) {
            bg.transform.localScale = Vector3.zero;
        }


        // Both coroutines start in the same frame, so backgrounds and letters grow at the same
        // time.
        StartCoroutine(AnimateBGs());
        StartCoroutine(Animate());
    }

    /// <summary>
    /// Moves the whole logo group, letters and backgrounds together.
    /// </summary>
    public void OffsetPosition(Vector2 anchoredPosition)
    {
        logoGrp.anchoredPosition = anchoredPosition;
    }

    IEnumerator Animate()
    {

        // Each tween ignores the time scale and the waits use real time, so the intro plays the
        // same with the game paused or slowed.
        o1.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);

        o2.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);

        b.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);

        l.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);

        e.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);

        t.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);

        s.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(time2);
    }

    IEnumerator AnimateBGs()
    {
        foreach(var bg in bgs)
        {
            bg.transform.ZKlocalScaleTo(Vector3.one, time).setEaseType(easetype2).setIsTimeScaleIndependent().start();
            yield return new WaitForSecondsRealtime(time2);
        }

    }
}
