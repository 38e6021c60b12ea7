/*
 * Keeps a RectTransform's anchored y between minPos plus its height and maxPos every frame. maxPos
 * is applied last, so it wins when the two bounds cross.
 */
using UnityEngine;

public class ClampPositionOnScreen : MonoBehaviour
{
    public float minPos, maxPos;

    RectTransform rt;

    private void Awake()
    {
        rt = this.transform as RectTransform;
    }

    private void Update()
    {
        if (rt == null) { return; }
        float f = rt.anchoredPosition.y;
        if (f < minPos + rt.sizeDelta.y)
        {
            f = minPos + rt.sizeDelta.y;
        }

        if (f > maxPos)
        {
            f = maxPos;
        }
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, f);
    }
}
