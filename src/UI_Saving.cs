/*
 * Short save or delete toast. Go and Go_Delete show a working label, call every handler subscribed
 * to action after 0.5 s, then show a done message and close, taking about 1.2 s in all. Callers
 * subscribe to action before starting. Go_Generic only sets the text; it starts no routine and
 * doesn't close the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Saving : UI_Panel, IRecordInstance
{
    public static UI_Saving instance;

    public delegate void DoThis();
    public event DoThis action;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Go()
    {
        GetComponentInChildren<TMPro.TMP_Text>().text = "Saving...";
        StartCoroutine(Go_Routine("Game saved!"));
    }

    public void Go_Generic(string msg)
    {
        GetComponentInChildren<TMPro.TMP_Text>().text = msg;
    }

    public void Go_Delete()
    {
        GetComponentInChildren<TMPro.TMP_Text>().text = "Deleting...";
        StartCoroutine(Go_Routine("Save deleted!"));
    }

    IEnumerator Go_Routine(string msg)
    {
        // Real-time waits keep the sequence running while the game is paused with a time scale of
        // zero.
        yield return new WaitForSecondsRealtime(0.5f);
        action();
        // Handlers are cleared after one call so the next save doesn't run them again.
        action = null;
        yield return new WaitForSecondsRealtime(0.35f);
        GetComponentInChildren<TMPro.TMP_Text>().text = msg;
        yield return new WaitForSecondsRealtime(0.35f);
        BeginClose();
    }

    public static bool ClosingOrClosed()
    {
        if (instance == null)
        {
            return true;
        }
        if (instance.closing)
        {
            return true;
        }
        return false;
    }
}
