/*
 * Singleton panel that shows a tutorial sprite at native size; CloseIfInstanced closes it only
 * when an instance was recorded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TutorialImage : UI_Panel, IRecordInstance
{
    public static UI_TutorialImage instance;

    public Image img;

    public void RecordInstance()
    {
        instance = this;
    }

    public void DisplayImage(Sprite image)
    {
        img.sprite = image;
        img.SetNativeSize();
    }

    public static void CloseIfInstanced()
    {
        if (instance != null)
        {
            instance.BeginClose();
        }
    }
}
