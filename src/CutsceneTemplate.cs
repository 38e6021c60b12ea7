/*
 * Describes one cutscene: its dialogue group, a hooks object, actors with their starting hook
 * names, camera settings, named routines with string parameters, and flags for how it begins and
 * ends. chainedCutscene links to the next template. InvolvedNPCs lists the actors' NPCs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneTemplate : ScriptableObject
{
    public DialogueGroup dialogueGroup;
    public GameObject hooks;

    public string preDialogueRoutine = "";
    public string preDialogueRoutine2 = "";
    public CameraSetting camA;
    public CameraSetting camIfPlayerTalking;
    public Actor[] actors;
    public CameraSetting[] cameras;
    public string[] preDialogueRoutine_parameters;
    public string[] preDialogueRoutine2_parameters;

    public float header_beginning;
    public bool preWarmCam;
    public bool fo_beginning;
    public bool fi_beginning;
    public MusicTag music;
    public bool clearScene;
    public NPCName firstPersonToTalk;

    public float header_end;
    public bool fo_end;
    public bool fi_end;
    public bool resetEveryoneAtEnd;
    public bool transitionToNormalState;
    public CutsceneTemplate chainedCutscene;

    /// <summary>
    /// Keeps the actors' order and any duplicates. An empty actors array gives an empty list, and a
    /// null one throws.
    /// </summary>
    public List<NPCName> InvolvedNPCs()
    {
        List<NPCName> involved = new List<NPCName>();
        for(int i = 0; i < actors.Length; i++)
        {
            involved.Add(actors[i].npc);
        }

        return involved;
    }

    [System.Serializable]
    public class Actor
    {
        public NPCName npc;
        public string startAtHook;
    }
}
