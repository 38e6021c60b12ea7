/*
 * Keeps the last registered NPC speech bubble in a static field, so it can be closed from anywhere
 * unless it is already closing.
 */
using UnityEngine;

public class UI_DialogueBubble_NPC : UI_NewDialogueBubble, IRecordInstance
{
    public static UI_DialogueBubble_NPC instance;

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
