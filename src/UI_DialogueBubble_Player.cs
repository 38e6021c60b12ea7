/*
 * Keeps the last registered player speech bubble in a static field, so CloseIfInstanced can start
 * closing it unless it is already closing.
 */
using UnityEngine;

public class UI_DialogueBubble_Player : UI_NewDialogueBubble, IRecordInstance
{
    public static UI_DialogueBubble_Player instance;

    public void RecordInstance()
    {
        instance = this;
    }

    public static void CloseIfInstanced()
    {
        if (instance == null)
        { return; }

        if (instance.closing)
        { return; }

        instance.BeginClose();
    }
}
