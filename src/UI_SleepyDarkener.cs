/*
 * Darkening overlay whose opacity follows a value set by other code. SetValue turns that value
 * into a target alpha, and Update eases the panel's CanvasGroup toward it each frame. Get creates
 * the panel on demand, and CloseIfInstanced closes it only when it is open and not already
 * closing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Mathf;
using static UnityEngine.Random;

public class UI_SleepyDarkener : UI_Panel, IRecordInstance
{
    public static UI_SleepyDarkener instance;
    float alpha;

    public float lerpedAlpha;



    public void RecordInstance()
    {
        instance = this;
    }
    public void SetValue(float value)
    {
        // Higher values mean less darkening, and the overlay never exceeds 0.75 opacity. For
        // example, 0.1 gives 0.9, capped to 0.75, and 1 gives 0.
        alpha = 1 - value;

        if (alpha > 0.75f)
            alpha = 0.75f;

        
    }


    void Update()
    {
        // Each frame moves a deltaTime × 10 share of the remaining distance, about a sixth at 60
        // fps, so the fade eases in rather than jumping.
        lerpedAlpha = Mathf.Lerp(lerpedAlpha, alpha, Time.deltaTime * 10f);
        transform.Find("panel").GetComponent<CanvasGroup>().alpha = lerpedAlpha;
    }

    public static void CloseIfInstanced()
    {
        if (instance == null)
            return;

        if (instance.closing)
            return;

        instance.BeginClose();
    }
    public static UI_SleepyDarkener Get()
    {
        if (instance == null)
            return UIManager.I().GetPanel<UI_SleepyDarkener>();
        else
            return instance;
    }

}
