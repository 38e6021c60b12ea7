/*
 * Shows a smoothed frame time and frame rate, plus the screen resolution, as two stacked GUI
 * labels.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    private float unscaledDeltaTime;
    public GUIStyle style;
    public float fontsize = 1f;
    public float height;

    void Update()
    {
        // Moves 10% of the way toward each new frame time, which is an exponential average that
        // steadies the readout.
        unscaledDeltaTime += (Time.unscaledDeltaTime - unscaledDeltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width;
        int h = Screen.height;

        Rect rect = new Rect(0, 0, w, h * height / 100);

        float msec = unscaledDeltaTime * 1000.0f;
        float fps = 1.0f / unscaledDeltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);

        rect.y += rect.height;
        text = Screen.height.ToString() + "x" + Screen.width.ToString();
        GUI.Label(rect, text, style);

        // Font size is a fraction of screen height: 0.03 at 1080 px gives (int)32.4 = 32. The new
        // size applies from the next OnGUI.
        style.fontSize = (int)(h * fontsize);

    }
}
