/*
 * Shows the build version string, with an experimental marker when that setting is on, and only in
 * certain scenes.
 */
using System;
using UnityEngine;

public class UI_Version : UI_Panel, IRecordInstance
{
    public static UI_Version instance;

    public TMPro.TMP_Text vText;
    public ContainedText vTextContainer;

    public void RecordInstance()
    {
        instance = this;
    }

    public static void Refresh()
    {
        if (instance != null)
        {
            instance.Refreshh();
        }
    }

    private void Refreshh()
    {
        string vStr = DeveloperSettings.Get().VersionString(false);
        if (DeveloperSettings.Get().Experimental())
        {
            vStr += " <size=75%><color=yellow>(experimental)</color></size>";
        }
        vTextContainer.SetText(vStr);
    }

    public void Go(string sceneName)
    {
        bool testingShow = false;
        string sceneNameL = sceneName.ToLower();
        // Scene names are compared case-insensitively. The version is shown for these three scenes
        // or whenever the experimental setting is on; otherwise its parent is hidden and the text
        // is not refreshed.
        if (sceneNameL == "newmainmenu" || sceneNameL == "force" || sceneNameL == "game_preverify")
        {
            testingShow = true;
        }
        if (DeveloperSettings.Get().Experimental())
        {
            testingShow = true;
        }
        vText.transform.parent.gameObject.SetActive(testingShow);
        if (!testingShow)
        {
            return;
        }
        Refreshh();
    }
}
