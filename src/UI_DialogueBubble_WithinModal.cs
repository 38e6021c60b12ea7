/*
 * Speech bubble that can be pinned to a custom transform: each FollowMouth call projects that
 * transform into canvas space, adds a fixed offset and eases the bubble toward the result.
 */
using UnityEngine;

public class UI_DialogueBubble_WithinModal : UI_NewDialogueBubble, IRecordInstance
{
    public static UI_DialogueBubble_WithinModal instance; public void RecordInstance() { instance = this; }

    public Transform customHk;
    public Vector2 offset;

    public static Vector2 screenP;

    public static void CloseIfInstanced()
    {
        if (instance == null)
        { return; }

        if (instance.closing)
        { return; }

        instance.BeginClose();
    }

    /// <summary>
    /// Does nothing when customHk is unset. The easing uses unscaled time, so the bubble keeps
    /// moving while game time is paused.
    /// </summary>
    public override void FollowMouth()
    {
        if (customHk == null)
            return;

        Vector2 my = UIManager.I().ScreenPosition_Cam(customHk.position, false, canvas, UIManager.I().UICam());
        my = my + offset;
        bubbleRoot.anchoredPosition = SnapLerp(bubbleRoot.anchoredPosition, my, Time.unscaledDeltaTime * 2);
    }
}
