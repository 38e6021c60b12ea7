using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// A general set of rules for a particular type of daily challenge. The idea is that you could have a larger set of these than there are displayed at any one time, and additional ones could become unlockable in the future.
/// </summary>
public class DailyChallengeTemplate : ReferenceableObject
{
    /// <summary>
    /// Only the default branch of Icon uses this; the specific actions take their icon from the
    /// quest.
    /// </summary>
    public Sprite icon; //used when the action doesn't supply its own icon; if left blank, the fallback sprite is used
    public Stats.ActionType action;
    public DailyChallengeCondition condition;
    /// <summary>
    /// numberOfTimes and difficulty are kept side by side for tuning each challenge.
    /// </summary>
    public int[] numberOfTimes;
    public List<int> difficulty;

    [Header("description")]
    public string description;
    public string notes;

    [Header("todo:")]
    public todot todo2;
    public enum todot
    {
        notDone, doLater, done, maybeDone
    }

    /// <summary>
    /// Starts at 1; it weights how often this template is picked.
    /// </summary>
    public int likelyhoodFudge = 1;

    public Sprite Icon(SubQuest quest)
    {
        switch (action)
        {
            case Stats.ActionType.craftItem_specific:
                // Each specific case assumes the quest carries the matching item, crop or NPC set.
                return quest.item.sprite;
            case Stats.ActionType.plantedSeed_specific:
                return FullItemLibrary.Get().GetCropItem(quest.cropTag).sprite;
            case Stats.ActionType.talkedToNPC_specific:
                return StaticNPCData.Get(quest.npcTag).portrait;
            default: if (icon != null) { return icon; }
                return GraphicsLibrary.Get().fallbackSprite;
        }
    }

    public string Description(QuestManager.DailyChallenge d)
    {
        // Only the first subquest shapes the text; a quest with none throws here.
        SubQuest sq = d.quest.SubQuests()[0];
        switch (sq.statActionIfApplicable)
        {
            case Stats.ActionType.craftItem_specific:
                // Placeholders in brackets are filled per action; unmatched placeholders stay as
                // typed.
                return description.Replace("[item]", sq.item.DisplayName());
            case Stats.ActionType.plantedSeed_specific:
                return description.Replace("[crop]", FullItemLibrary.Get().GetCropItem(sq.cropTag).DisplayName());
            case Stats.ActionType.talkedToNPC_specific:
                return description.Replace("[npc]", StaticNPCData.Get(sq.npcTag).visualName);
            default: return description;
        }
    }

    /// <summary>
    /// If these are true, the challenge will show up. If not, the challenge won't be chosen at the start of the day.
    /// </summary>
    internal bool ConditionsMet()
    {
        switch(condition)
        {
            case DailyChallengeCondition.hankerbotActivated:
                return SystemToggle.HankerbotIsRunning();

            case DailyChallengeCondition.anNPCHasBeenMet:
                // Passing true matches the call in CustomizeSubquest_AnyBefriendableNPC, so that
                // pick has at least one NPC.
                return NPCLibrary.Get().GetBefriendableNPCs(true).Count >=1;

            case DailyChallengeCondition.houseIsUpgradeable:
                // Only houses of size 1 or less count as upgradeable.
                return SystemToggle.CanDecorate() && WorldItemManager.I().playerHouse.buildingSize <= 1;

            case DailyChallengeCondition.friendshipSystemActive:
                return SystemToggle.Friendship();

            case DailyChallengeCondition.aClubhouseIsOpen:
                return SystemToggle.HowManyClubhousesAreOpen() >= 1;

            case DailyChallengeCondition.plennysIsActive:
                return SystemToggle.PlennysIsActive();

            // Unset or unknown conditions always allow the challenge.
            case DailyChallengeCondition.none: default: return true;
        }
    }

    public enum DailyChallengeCondition 
    { 
        none, hankerbotActivated, anNPCHasBeenMet, houseIsUpgradeable, friendshipSystemActive, aClubhouseIsOpen, plennysIsActive
    }

    #region subquest acquirer stuff
    public static void CustomizeSubquest_AnyBefriendableNPC(SubQuest sq)
    {
        var friends = NPCLibrary.Get().GetBefriendableNPCs(true);
        // The int Random.Range excludes the max, so any index is valid; an empty list throws.
        sq.npcTag = friends[Random.Range(0, friends.Count)];
    }

    public static void CustomizeSubquest_AnyCraftableItem(SubQuest sq)
    {
        // Draws only from hotplate recipes; an empty group throws on indexing.
        var library = ItemLibrary.Get().GetRecipeGroup(Items.RecipeGroup.hotplate, true);
        var recipe = library[Random.Range(0,library.Length)];
        sq.item = recipe.outItem.itm;
    }

    public static void CustomizeSubquest_AnyPlantableSeed(SubQuest sq)
    {
        // A fixed list, so crops added later are not picked unless added here.
        var crops = new WorldItemManager.CropTag[]
        {
            WorldItemManager.CropTag.sweetiebeetie,
            WorldItemManager.CropTag.caroot,
            WorldItemManager.CropTag.muz,
            WorldItemManager.CropTag.clothplant,
            WorldItemManager.CropTag.pompadoot,
            WorldItemManager.CropTag.flooti,
            WorldItemManager.CropTag.lopauliflower,
            WorldItemManager.CropTag.springbean,
            WorldItemManager.CropTag.zinooka,
        };
        sq.cropTag = crops[Random.Range(0,crops.Length)];
    }
    #endregion
}
