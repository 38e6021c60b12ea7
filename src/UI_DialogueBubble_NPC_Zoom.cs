/*
 * Static handle for the zoomed NPC bubble, closable from anywhere; FollowMouth is overridden to do
 * nothing, so this bubble stays where it is placed.
 */
using UnityEngine;

public class UI_DialogueBubble_NPC_Zoom : UI_NewDialogueBubble, IRecordInstance
{
    public static UI_DialogueBubble_NPC_Zoom instance;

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

    public override void FollowMouth()
    {
        return;
    }
}
