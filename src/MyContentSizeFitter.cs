/*
 * Sizes a RectTransform either to match another rect plus padding or to enclose its last active
 * child that doesn't ignore layout, optionally clamped. Resize waits one frame through a coroutine
 * when the object is active, then runs again without waiting. Update re-matches the rect every
 * frame when matchThis is set. Update also runs a pending resize when refresh is ticked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class MyContentSizeFitter : MonoBehaviour
{
    public bool refresh;
    public float lowerPadding;
    public RectTransform matchThis;
    public Vector2 matchThis_padding;
    public bool clampSize;
    public Vector2 sizeToClampTo;
    public void Resize(bool waitOneFrame = true)
    {
        // Inactive objects can't run coroutines, so they resize immediately instead of waiting a
        // frame.
        if (waitOneFrame && gameObject.activeInHierarchy)
        {
            StartCoroutine(WaitOneFrame());
            return;
        }

        if (matchThis)
        {
            MatchRect();
            ClampSize(this.transform as RectTransform);
            return;
        }

        RectTransform lastActive = LastActiveChild();
        Vector2 sizeDelta = (this.transform as RectTransform).sizeDelta;
        if (lastActive != null)
        {
            // Height reaches the bottom of the last child, with y negative downward: a child at y
            // -300 with height 80 and padding 20 gives a height of 400.
            sizeDelta.y = (-lastActive.anchoredPosition.y) + lastActive.sizeDelta.y + lowerPadding;
        }
        else
        {
            // With no qualifying child the height collapses to 0 while the width is kept.
            sizeDelta.y = 0;
        }
        (this.transform as RectTransform).sizeDelta = sizeDelta;
        ClampSize(this.transform as RectTransform);
    }
    void ClampSize(RectTransform box)
    {
        if (!clampSize)
            return;

        box.sizeDelta = new Vector2(
            Mathf.Clamp(box.sizeDelta.x, 0, sizeToClampTo.x),
            Mathf.Clamp(box.sizeDelta.y, 0, sizeToClampTo.y)
            );
    }
    void MatchRect()
    {
        (this.transform as RectTransform).sizeDelta = new Vector2(matchThis.sizeDelta.x + matchThis_padding.x, matchThis.sizeDelta.y + matchThis_padding.y);
    }
    IEnumerator WaitOneFrame()
    {
        yield return null;
        Resize(false);
    }
    /// <summary>
    /// Returns the child with the highest sibling index that is activeSelf and not ignoring layout,
    /// or null if there is none.
    /// </summary>
    RectTransform LastActiveChild()
    {
        int count = this.transform.childCount;
        Transform lastActive = null;
        for (int i = 0; i < count; i++)
        {
            if (this.transform.GetChild(i).gameObject.activeSelf && !LayoutIgnore(this.transform.GetChild(i)))
                lastActive = this.transform.GetChild(i);
        }
        return lastActive as RectTransform;
    }
    bool LayoutIgnore(Transform t)
    {
        LayoutElement le = t.GetComponent<LayoutElement>();
        if (le == null)
            return false;

        return le.ignoreLayout;
    }

    public void Update()
    {
        if (refresh)
        {
            refresh = false;
            Resize();
        }
        if (matchThis)
        {
            MatchRect();
            ClampSize(this.transform as RectTransform);
        }
    }

    public static void RefitThese(MyContentSizeFitter[] fitters)
    {
        for (int i = 0; i < fitters.Length; i++)
        {
            fitters[i].Resize();
        }
    }
}
