/*
 * Describes one quest reward, such as an item, money, a recipe or an unlock, with a quantity, and
 * provides copying, conversion from items, display text and sprite drawing.
 */
using System;
using UnityEngine;

[Serializable]
public class Reward : SaveableClass
{
    public CustomUnlock customUnlockType;
    public RewardType rewardType;
    public int quantity;
    public OobletsItem item;
    public string customUnlockDescription_nonLocalized;
    public string customUnlockDescription2_nonLocalized;

    public Reward Clone()
    {
        // The JSON round trip copies the serialized fields into a new object; savedIndex and
        // isSaved are properties rather than fields, so the clone starts with their default
        // values.
        string selfAsString = JsonUtility.ToJson(this);
        Reward clone = JsonUtility.FromJson<Reward>(selfAsString);

        return clone;
    }

    public static Reward[] Convert(OobletsItem[] itms)
    {
        // Each item becomes its own item reward of quantity 1; an empty array gives an empty
        // array.
        Reward[] toReturn = new Reward[itms.Length];
        for (int i = 0; i < toReturn.Length; i++)
        {
            toReturn[i] = new Reward();
            toReturn[i].rewardType = RewardType.item;
            toReturn[i].quantity = 1;
            toReturn[i].item = itms[i];
        }
        return toReturn;
    }

    public string Description_Item()
    {
		string descriptor = ("[n] [itemName]");
        OobletsItem oi = this.item;
        string name = oi.DisplayName((this.quantity > 1));
        // E.g. quantity 3 gives "3 " followed by the item's plural display name; quantity 1 asks
        // for the singular.
        return (descriptor.Replace("[n]", this.quantity.ToString()).Replace("[itemName]", name));
    }

    #region saving
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new OobSave.Reward_Save().Save(this);
    }
    #endregion

    public enum CustomUnlock
    {
        notApplicable,
        questboardLevel2,
        plennysLevel2,
        reconstitooterLvl2,
        reconstitooterLvl3,
        wildOobletsUnlockA,
        wildOobletsUnlockB,
        moreSeedsI,
        moreHairI,
        moreClothingI,
        moreHairII,
        moreHairIII,
        moreClothingII,
        moreClothingIII,
        moreDecorI,
        moreDecorII,
        moreDecorIII,
        moreFurnitureI,
        moreFurnitureII,
        moreFurnitureIII,
        biggerFarm,
        biggerhotbar,

        fasterRun,
        fasterRun2,
        moreEnergy,

        wildOobletsUnlockC,
        wildOobletsUnlockD,
        wildOobletsUnlockE,

        plennysLevel3,
        plennysLevel4
    }

    public enum RewardType
    {
        item,
        money,
        sticker,
        moneyAsPercentOfSomething,
        customUnlock,
        badge,
        recipe,
        nullReward
    }

    internal string DisplayName()
    {
        RewardType rewardType = this.rewardType;

        if (rewardType == RewardType.recipe)
        {
			// Recipe rewards keep their CraftingRecipe in the item field, so it is cast back
			// through object to read the recipe's own name.
			return ((CraftingRecipe)(object)this.item).DisplayName(false);
        }

        if (item != null)
        {
            return item.DisplayName(false);
        }

        // A non-recipe reward with no item, such as plain money, has no name here.
        return null;
    }

    public void DrawSprite(UnityEngine.UI.Image img)
    {
       RewardType rewardType = this.rewardType;

        // A recipe reward shows the sprite of the item the recipe produces, not a sprite of its
        // own.
        if (rewardType == RewardType.recipe)
        {
			((CraftingRecipe)(object)this.item).outItem.itm.DrawSprite(img);
			return;
        }

        if (item == null)
        {
        	// Clearing the sprite keeps an item-less reward from showing a previous image.
        	img.sprite = null;
        }
        else
        {
	        item.DrawSprite(img);
	    }
    }
}
