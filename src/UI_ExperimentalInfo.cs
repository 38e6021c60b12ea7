/*
 * Registers itself as the static instance and opens the app's persistent data folder through a
 * file URL.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class UI_ExperimentalInfo : UI_Panel, IRecordInstance
{
    public static UI_ExperimentalInfo instance;
    public void RecordInstance()
    {
        instance = this;
    }

    public void OpenFileLoc()
    {
        var p2 = Application.persistentDataPath;
        Application.OpenURL("file://" + p2);
    }
}
