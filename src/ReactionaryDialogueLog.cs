/*
 * Records which follower species and worn items NPC dialogue has already reacted to, and which
 * reaction types were used today, so reactions are not repeated. One log lives on WorldManager,
 * and Get creates it on first access. Each DoCommentOn method tests a condition; on success it
 * records the reaction type, plus the species or item where there is one, then returns true. So a
 * true result also marks that comment as used. AlreadyCommented lets callers skip reaction types
 * already used today.
 */
using OobSave;
using System.Collections.Generic;
using System.Data.SqlTypes;
using UnityEngine;
using static Stats.Statistics;
using static WorldManager;

[System.Serializable]
public class ReactionaryDialogueLog : SaveableClass
{
    /// <summary>
    /// Species already reacted to; DoCommentOnThis creates the list when it is null.
    /// </summary>
    public List<OobletSpecies> commentedOn_oobletSpecies;
    public List<CollectableItem> commentedOn_items;

    /// <summary>
    /// Reaction types used today; AlreadyCommented creates the list when it is null.
    /// </summary>
    public List<DialogueCollection.ReactionType> reactionsToday;

    public static ReactionaryDialogueLog Get()
    {
        if (WorldManager.I().reactionaryDialogueLog == null)
        {
            WorldManager.I().reactionaryDialogueLog = new ReactionaryDialogueLog();
        }

        return WorldManager.I().reactionaryDialogueLog;
    }

    /// <summary>
    /// True when this species has not been reacted to yet; it also makes sure the list exists
    /// before the caller adds to it.
    /// </summary>
    public bool DoCommentOnThis(OobletSpecies species)
    {
        if(commentedOn_oobletSpecies == null)
        {
            commentedOn_oobletSpecies = new List<OobletSpecies>();
        }

        return !commentedOn_oobletSpecies.Contains(species);
    }

    public bool DoCommentOnNewOoblet()
    {

        // Reacts to the first following ooblet whose species is new, so each call records at most
        // one species.
        List<OobletStats> folls = OobletManager.I().GetCurrentFollowBabies_Stats();

        for(int i = 0;i < folls.Count;i++)
        {
            if (DoCommentOnThis(folls[i].oobletType.species))
            {
                commentedOn_oobletSpecies.Add(folls[i].oobletType.species);
                reactionsToday.Add(DialogueCollection.ReactionType.followbaby);
                return true;
            }
        }

        return false;
    }


    public bool DoCommentOnThis(CollectableItem item)
    {
        // A null item never gets a comment, which covers empty hat, shoe and backpack slots.
        if(item == null)
        {
            return false;
        }

        if(commentedOn_items == null)
        {
            commentedOn_items = new List<CollectableItem>();
        }

        return !commentedOn_items.Contains(item);
    }

    public bool DoCommentOnNewHat()
    {

        WearableItem hat = InventoryManager.I().GetWornItemInSlot(WearableType.hat);

        if (DoCommentOnThis(hat))
        {
            commentedOn_items.Add(hat);
            reactionsToday.Add(DialogueCollection.ReactionType.hat);
            return true;
        }

        return false;
    }

    public bool DoCommentOnNewShirt()
    {

        WearableItem shirt = InventoryManager.I().GetWornItemInSlot(WearableType.top);

        // Tops without wearable properties cannot be told apart from outfits, so they get no
        // comment.
        if (shirt == null)
        {
            return false;
        }

        if(shirt.wearableProperties == null)
        {
            return false;
        }

        if (shirt.wearableProperties.hideLowerBody)
        {
            //this is an outfit, stopit
            return false;
        }

        if (DoCommentOnThis(shirt))
        {
            commentedOn_items.Add(shirt);
            reactionsToday.Add(DialogueCollection.ReactionType.shirt);
            return true;
        }

        return false;
    }
    public bool DoCommentOnNewShoes()
    {

        WearableItem shoes = InventoryManager.I().GetWornItemInSlot(WearableType.boots);

        if (DoCommentOnThis(shoes))
        {
            commentedOn_items.Add(shoes);
            reactionsToday.Add(DialogueCollection.ReactionType.shoes);
            return true;
        }

        return false;
    }

    public bool DoCommentOnRain()
    {
        // Rain and tiredness are not remembered per item; they are only added to today's reaction
        // types.
        if (GameManager.I().IsRaining())
        {
            reactionsToday.Add(DialogueCollection.ReactionType.raining);
            return true;
        }
        return false;
    }
    public bool DoCommentOnTired()
    {
        // Energy below 20 counts as tired.
        if (InventoryManager.I().currentPlayerEnergy < 20f)
        {
            reactionsToday.Add(DialogueCollection.ReactionType.tired);
            return true;
        }
        return false;
    }
    public bool AlreadyCommented(DialogueCollection.ReactionType conditional)
    {
        if(reactionsToday == null)
        {
            reactionsToday = new List<DialogueCollection.ReactionType>();
        }

        return reactionsToday.Contains(conditional);
    }
    public bool DoCommentOnLowEgo()
    {
        return false;
    }
    
    /// <summary>
    /// Mirror of DoCommentOnNewShirt: only tops that hide the lower body count here. Shirts and
    /// outfits share the items list, so an item already reacted to in one role is never reacted to
    /// again.
    /// </summary>
    public bool DoCommentOnNewOutfit()
    {

        WearableItem shirt = InventoryManager.I().GetWornItemInSlot(WearableType.top);

        if (shirt == null)
        {
            return false;
        }

        if (shirt.wearableProperties == null)
        {
            return false;
        }

        if (!shirt.wearableProperties.hideLowerBody)
        {
            return false;
        }

        if (DoCommentOnThis(shirt))
        {
            commentedOn_items.Add(shirt);
            reactionsToday.Add(DialogueCollection.ReactionType.outfit);
            return true;
        }

        return false;
    }
    public bool DoCommentOnNewBackpack()
    {

        // The backpack goes through the same null check and shared items list as the other
        // wearables.
        WearableItem shirt = InventoryManager.I().GetWornItemInSlot(WearableType.backpack);

        if (DoCommentOnThis(shirt))
        {
            commentedOn_items.Add(shirt);
            reactionsToday.Add(DialogueCollection.ReactionType.backpack);
            return true;
        }

        return false;
    }


    public int savedIndex
    {
        get;set;
    }
    public bool isSaved { get; set; }

    public void Save()
    {
        new ReactionaryDialogueLog_Save().Save(this);
    }
}
