/*
 * Highlight circle. Each frame it follows the RectTransform given to MatchThis, or rests at
 * matchPosition when there is none. OverrideSizeAndColour tints every child image, sets the pulse
 * offset, and sets the panel's alpha, 0.4 unless given.
 */
using UnityEngine;

public class UI_LookAtThis : UI_Panel, IRecordInstance
{
    public static UI_LookAtThis instance;
    public RectTransform circle;
    public RectTransform match;
    public bool matchTransform;
    public Vector3 matchPosition;
    public CanvasGroup canvasAlpha;
    public void RecordInstance()
    {
        instance = this;
    }

    public void MatchThis(RectTransform anchor)
    {
        match = anchor;
        matchTransform = true;
    }

    private void Update()
    {
        // If the matched object is destroyed, Unity's null check fails and the circle falls back
        // to matchPosition.
        if(match != null && matchTransform)
        {
            circle.transform.position = match.transform.position;
            // The world position is copied first, then the anchored z is reset to 0 so the circle
            // stays on the canvas plane.
            circle.anchoredPosition3D = new Vector3(circle.anchoredPosition3D.x, circle.anchoredPosition3D.y, 0); 
        }
        else
        {
            circle.anchoredPosition3D = matchPosition;
        }
    }

    public static void CloseIfOpen()
    {
        if (instance == null) return;
        if (instance.closing) return;
        instance.BeginClose();
    }

    public void OverrideSizeAndColour(Color color, float size, float alpha = .4f)
    {
        foreach (var img in GetComponentsInChildren<UnityEngine.UI.Image>()) {
            img.color = color;
        }
        GetComponentInChildren<SinScaleAnimate>().offset = size;
        canvasAlpha.alpha = alpha;
    }
}
