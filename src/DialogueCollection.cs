/*
 * Holds one NPC's dialogue data and picks what that NPC says: ordered story nodes, fallback lines,
 * and one-off reactions. GetTodaysDailyo returns the first node in authored order that is not yet
 * in the progress list and resolves to a story. If none does, it returns a random evergreen node.
 * GetReactionalDailyo tries reaction types in random order and returns the first one that has
 * authored dialogue, has not been commented on yet, and whose condition ReactionaryDialogueLog
 * accepts.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueCollection : ScriptableObject
{

    public NPCName npc;
    public string[] npcStoryNodes_asUUIDs;
    public StaticNPCData.NPCStory[] npcStory;
    public TextAsset npcStoryText;

    public DialogueGroup[] fallbackDialogues;

    public ReactionaryDialogue[] reactions;
    public TextAsset npcReactionsText;
    public static DialogueCollection Get(NPCName npc)
    {
        return StaticNPCData.Get(npc).dialogueCollection;
    }

    public ReactionType GetReactionalDailyo()
    {
        List<ReactionType> types = new List<ReactionType>();
        // Types are built by casting 0..count-1, which relies on ReactionType values running
        // consecutively from zero. none is left out.
        for (int i = 0; i < System.Enum.GetNames(typeof(ReactionType)).Length; i++)
        {
            ReactionType t = (ReactionType) i;
            if (t == ReactionType.none) {continue;}
            types.Add(t);
        }

        // Because of the shuffle, which reaction is chosen varies between calls when several
        // qualify.
        types.RandomizeList();
        
        // An exception while checking reactions is logged and treated as no reaction, so the
        // method returns none.
        try
        {
            for (int i = 0; i < types.Count; i++)
            {
                if (WillDoReaction(types[i])) {return types[i];}
            }
        }
        catch (System.Exception e)
        {
            DebugGUI.OobletsException($"DialogueCollection | GetReactionalDailyo | Failed to find reaction", e);
        }



        return ReactionType.none;
    }

    public bool WillDoReaction(ReactionType type)
    {
        // A type is ruled out before its condition is checked if it has no authored line or was
        // already commented on.
        if (GetReaction(type) == null) {return false;}
        if (ReactionaryDialogueLog.Get().AlreadyCommented(type)) {return false;}



        switch (type)
        {
            // newHair, newClothes and exterior are always refused, even when a line exists for
            // them.
            case ReactionType.newHair:
                return false;
            case ReactionType.newClothes:
                return false;
            case ReactionType.raining:
                return ReactionaryDialogueLog.Get().DoCommentOnRain();
            case ReactionType.followbaby:
                return ReactionaryDialogueLog.Get().DoCommentOnNewOoblet();
            case ReactionType.hat:
                return ReactionaryDialogueLog.Get().DoCommentOnNewHat();
            case ReactionType.shirt:
                return ReactionaryDialogueLog.Get().DoCommentOnNewShirt();
            case ReactionType.shoes:
                return ReactionaryDialogueLog.Get().DoCommentOnNewShoes();
            case ReactionType.lowego:
                return ReactionaryDialogueLog.Get().DoCommentOnLowEgo();
            case ReactionType.outfit:
                return ReactionaryDialogueLog.Get().DoCommentOnNewOutfit();
            case ReactionType.backpack:
                return ReactionaryDialogueLog.Get().DoCommentOnNewBackpack();
            case ReactionType.exterior:
                return false;
            case ReactionType.tired:
                return ReactionaryDialogueLog.Get().DoCommentOnTired();
            default:
                return false;
        }
    }
    public ReactionaryDialogue GetReaction(ReactionType condition)
    {
        // Returns the first reaction with a matching condition, so any later duplicates are never
        // used. Returns null when reactions is unset or nothing matches.
        if (reactions == null) {return null;}
        for (int i = 0; i < reactions.Length; i++)
        {
            if (reactions[i].condition == condition) {return reactions[i];}
        }
        return null;
    }
    public DialogueGroup GetFallbackDialogue()
    {
        if (fallbackDialogues == null || fallbackDialogues.Length == 0) {return null;}

        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked.
        return fallbackDialogues[Random.Range(0, fallbackDialogues.Length)];
    }
    public StaticNPCData.NPCStory RandomEvergreen()
    {
        // Visits the node UUIDs in shuffled order and returns the first that resolves to an
        // evergreen story. Returns null if none does.
        string[] safety = npcStoryNodes_asUUIDs.RandomizeBuiltinArray(true);
        for (int j = 0; j < safety.Length; j++)
        {
            StaticNPCData.NPCStory story = GetDailyoNode(safety[j]);
            if (story != null && story.evergreen) {return story;}
        }

        return null;
    }

    public StaticNPCData.NPCStory GetDailyoNode(string uuid)
    {
        int i = GetDailyoNodeIndex(uuid);
        if (i != -1) {return npcStory[i];}
        return null;
    }
    /// <summary>
    /// Linear search comparing each story's UUID() with the given uuid. Returns -1 when nothing
    /// matches.
    /// </summary>
    public int GetDailyoNodeIndex(string uuid)
    {
        for (int i = 0; i < npcStory.Length; i++)
        {
            if (npcStory[i].UUID() == uuid) {return i;}
        }
        return -1;
    }

    public StaticNPCData.NPCStory GetTodaysDailyo(List<string> storyProgress)
    {
        
        // UUIDs already in storyProgress are skipped. UUIDs with no matching story are also passed
        // over rather than stopping the search.
        for (int i = 0; i < npcStoryNodes_asUUIDs.Length; i++)
        {
            if (storyProgress.Contains(npcStoryNodes_asUUIDs[i])) {continue;}
            
            string uuid = npcStoryNodes_asUUIDs[i];
            
            StaticNPCData.NPCStory d = GetDailyoNode(uuid);
            if (d != null) {return d;}
        }

        return RandomEvergreen();
    }

    [System.Serializable]
    public class ReactionaryDialogue
    {
        public ReactionType condition;
        public string dialogue;
    }
    public enum ReactionType
    {
        none,
        newHair,
        newClothes,
        raining,
        followbaby,
        hat,
        shirt,
        shoes,
        lowego,
        outfit,
        backpack,
        exterior,
        tired
    }
}
