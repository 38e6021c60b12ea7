/*
 * Chooses sticker rewards and records which ones have been handed out, using Statistics string
 * actions keyed by HelperUUID. GetStickerReward(NPCName) stores the NPC in a static field, and the
 * array overload then builds a priority list. It puts the NPC's own ungiven rewards first, then
 * the pool's ungiven non-evergreen rewards in pool order, then the pool's evergreen rewards in
 * shuffled order. It returns the first entry, or null if the list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static ItemLibrary;

public class StickerRewardLibrary : ScriptableObject
{
    public enum StickerRewardCondition { evergreen, onceOnly, npcOnly }

    [Serializable]
    public class StickerReward
    {
        public ItemAndAmountGroup items;
        public StickerRewardCondition rewardCondition;

        public bool AlreadyGiven()
        {
            return Stats.Statistics.I().StringActionOccured(this.HelperUUID());
        }

        /// <summary>
        /// Joins "reward_" and each item's referenceUUID with underscores, so items a and b give
        /// "reward_a_b". Two rewards with the same item list share one key and count as given
        /// together.
        /// </summary>
        public string HelperUUID()
        {
            var result = "reward_";
            for (int i = 0; i < items.items.Length; i++)
            {
                result += items.items[i].itm.referenceUUID + (i == items.items.Length - 1 ? "" : "_");
            }
            return result;
        }

        public void IsBeingGiven_LogPlease()
        {
            Stats.Statistics.I().LogStringAction(HelperUUID());
        }
    }

    public StickerReward[] stickerRewards_pool0;
    /// <summary>
    /// Set by the NPC overload and read by the array overload; calling the array overload directly
    /// reuses whichever NPC was stored last.
    /// </summary>
    private static NPCName filterNPC;

    public static StickerRewardLibrary Get()
    {
        return NPCLibrary.Get().stickerRewardLibrary;
    }

    public StickerReward GetStickerReward(NPCName npc)
    {
        filterNPC = npc;

        return GetStickerReward(stickerRewards_pool0);
    }

    public StickerReward GetStickerReward(StickerReward[] rewards)
    {
        StickerReward[] npcFilter = null;
        if (filterNPC != NPCName.nobody)
        {
            npcFilter = StaticNPCData.Get(filterNPC).stickerRewards;
        }

        //Get all evergreen rewards first, add them at the bottom of the list
        var list = new List<StickerReward>();
        //and add the rewards that havent been given yet 
        
        //filter NPC thing
        for (int i = 0; i < (npcFilter == null ? 0 : npcFilter.Length); i++)
        {            
            if (npcFilter[i].AlreadyGiven() == false)
            {
                list.Add(npcFilter[i]);
            }
        }
        
        var randomOrderNonEvergreens = new List<StickerReward>(); 
        for (int i = 0; i < rewards.Length; i++)
        {
            // Evergreen rewards skip the AlreadyGiven check, so they can be handed out any number
            // of times.
            if (rewards[i].rewardCondition == StickerRewardCondition.evergreen)
            {
                randomOrderNonEvergreens.Add(rewards[i]);
            }
            else
            if (rewards[i].AlreadyGiven() == false)
            {
                list.Add(rewards[i]);
            }
                        
        }

        // The shuffle means that once every other reward is used up, each call can return a
        // different evergreen reward.
        HelperMonkey.RandomizeList(randomOrderNonEvergreens);
        for (int i = 0; i < randomOrderNonEvergreens.Count; i++)
        {
            list.Add(randomOrderNonEvergreens[i]);
        }


        if (list.Count == 0) return null;
        return list[0];
    }
}
