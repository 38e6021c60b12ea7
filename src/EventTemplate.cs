/*
 * Asset holding per-event NPC setup: schedule overrides, dialogue groups assigned to NPCs, spare
 * schedules and dialogues, prefabs and items. Applying an override looks up the schedule block for
 * the current time of day, moves the NPC into that block's scene and makes the schedule its
 * current one.
 */
using System;
using UnityEngine;







public class EventTemplate : ScriptableObject
{
    [Serializable]
    public class NPCScheduleOverride
    {
        public NPCSchedule schedule;
        public NPCName whom;
    }

    public NPCScheduleOverride[] npcSchedules;

    [Serializable]
    public class AssignableDialogue : SaveableClass
    {
        public DialogueGroup dg;
        public NPCName whose;

        public int savedIndex { get ; set ; }
        public bool isSaved { get ; set ; }

        public void Save()
        {
            var x = new OobSave.EventTemplateAssignableDialogue_Save();
            x.Save(this);
        }
    }

    public AssignableDialogue[] dialogueGroups2;


    public NPCSchedule[] nonDefaultSchedules;
    public DialogueGroup[] nonDefaultDialogues;

    public GameObject[] prefabs;
    public InventoryCell[] items;

    public void OverrideNPCLocations()
    {
        for (int i=0;i< npcSchedules.Length; i++)
        {
            NPCScheduleOverride n = npcSchedules[i];

            // Entries without a schedule are skipped, so NPCs in them keep their existing
            // location.
            if (n.schedule == null)
                continue;

            OverrideNPCLocation(n.whom, n.schedule);
        }
    }


    /// <summary>
    /// The NPC is placed by the current tick's block, not the schedule's first block.
    /// </summary>
    public static void OverrideNPCLocation(NPCName whom, NPCSchedule sched)
    {
        var nps = NPCStatus.Get(whom);

        var nextBlock = sched.GetCurrentBlock(GameManager.I().timeOfDayInTicks);
        var loc = nextBlock.scene;

        DialogueHandler.I().SetNPCScene(whom,loc);
        nps.currentSchedule = sched;
    }

    /// <summary>
    /// Index must be within nonDefaultSchedules, or the lookup throws.
    /// </summary>
    public void OverrideNonDefault(int index, NPCName whom)
    {
        OverrideNPCLocation(whom, nonDefaultSchedules[index]);
    }
}
