/*
 * Renders the main camera into an offscreen texture at a chosen size and writes it as a PNG under
 * the application's data path. A lazily found or created singleton provides access.
 */
using System;
using System.IO;
using UnityEngine;

public class RuntimeScreenshotTaker : MonoBehaviour
{
    public static RuntimeScreenshotTaker instance;

    /// <summary>
    /// Uses the cached instance, then searches the scene, and finally creates a new GameObject
    /// named after the type.
    /// </summary>
    public static RuntimeScreenshotTaker I()
    {
        if (!instance)
            instance = FindObjectOfType<RuntimeScreenshotTaker>();
        if (!instance)
        {
            instance = new GameObject().AddComponent<RuntimeScreenshotTaker>();
            instance.gameObject.name = instance.GetType().ToString();
        }
        return instance;
    }

    public void Take(int w, int h)
    {
        // The camera and the active render texture are both restored to null after the read, so
        // normal screen rendering resumes.
        RenderTexture renderTex = new RenderTexture(w, h, 24);
        Camera.main.targetTexture = renderTex;
        Texture2D shot = new Texture2D(w, h, TextureFormat.RGB24, false);
        Camera.main.Render();
        RenderTexture.active = renderTex;
        shot.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        byte[] bytes = shot.EncodeToPNG();
        // The file name carries the platform and the local timestamp, so successive shots do not
        // overwrite each other.
        string path = Application.dataPath + "/oobletsTestScreenshot_" + Application.platform.ToString() + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
        File.WriteAllBytes(path, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", path));
    }
}
