/*
 * Defines an equippable accessory item: its slot type, visual prefab, per-species placement
 * overrides (possibly borrowed from another accessory) and a list of modifiers. Battle and stat
 * code query it through aggregator methods that loop over every entry of accessoryModifiers and
 * hand each one to a same-named overload that switches on the modifier type. Depending on the
 * method, the results are summed (block, ego, gleamy chance), OR-ed (immunities) or appended to a
 * caller's list (extra move actions). The add, remove, battle-start and turn-start hooks follow
 * the same loop-and-delegate pattern.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OobletAccessory : CollectableItem
{
    /// <summary>
    /// Placement entry for one species wearing this accessory; CheckForTransformOverride matches on
    /// species alone, so only the first entry for a species is ever returned by it.
    /// </summary>
    [Serializable]
    public class IndividualOobletTransformOverride
    {
        public OobletSpecies species;
        public string prefabName;
        public NumberLibrary.TransformData transform;

        public int swapRootMesh = 0;
        public bool overrideTransform = false;
        public bool unPermittedOnThisOoblet = false;
    }
    [Serializable]
    public class AccessoryModifier
    {
        public AccessoryModifierType type;
        /// <summary>
        /// Its meaning depends on type: the block amount for blockDamage, the ego added for AddEgo,
        /// the extra gleamy chance for increaseGleamyChance and the stun-chance value for
        /// everyMoveStunChance.
        /// </summary>
        public int number;   
    }

    public enum AccessoryType
    {
        hat, glasses, neck, wand
    }

    /// <summary>
    /// Unity serializes enum fields as their integer values, so these explicit numbers keep saved
    /// assets mapped to the same modifier.
    /// </summary>
    public enum AccessoryModifierType
    {
        none = 0,
        increaseGleamyChance = 1,
        EgoReplenish = 2,
        startWithHype = 3,
        startWithLingeringDoubt = 4,
        everyMoveStunChance = 5,
        immuneToLingeringDoubt = 6,
        AddEgo = 7,
        blockDamage = 8,
        immuneToFluster = 9,
        immuneToStun = 10,
        flusterOpponentsAtStartOfBattle = 11,
        EgoReplenishEntireTeam = 12,
        everyMoveStealEgo = 13
    }

    public AccessoryType type;
    public bool usesPrefab;
    public GameObject prefab;
    public Vector3 wandLook;
    public IndividualOobletTransformOverride[] overrides;
    public OobletAccessory borrowOverridesFromOtherAccessory;
    public string accessoryModifierDescription;
    public AccessoryModifier[] accessoryModifiers;
    /// <summary>
    /// Borrowing reads the other accessory's overrides field directly, not its GetOverrides, so
    /// borrowing goes only one level deep: a borrowed-from accessory's own borrow link is ignored.
    /// </summary>
    IndividualOobletTransformOverride[] GetOverrides()
    {
        if(borrowOverridesFromOtherAccessory != null)
        {
            return borrowOverridesFromOtherAccessory.overrides;
        }
        return overrides;
    }

    /// <summary>
    /// Returns the first override whose species matches the wearer's species, or null when there is
    /// no list or no match.
    /// </summary>
    public IndividualOobletTransformOverride CheckForTransformOverride(OobletStats s)
    {
        var o = GetOverrides();
        OobletSpecies species = s.oobletType.species;
        if(o == null){
            return null;
        }
        for(int i=0; i< o.Length;i++){
            if(o[i].species == species){
                return o[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike GetMaxHPModifier, GetAdditionalChanceOfGleamy and OnAdd, this loop and its siblings
    /// require accessoryModifiers to be non-null.
    /// </summary>
    public void OnTurnBegan(OobletStats onWhom, BattleOoblet onWhom_battleBoy)
    {
        for (int i = 0; i < accessoryModifiers.Length; i++)
        {
           OnTurnBegan(onWhom, accessoryModifiers[i], onWhom_battleBoy); 
        }
    }

    public void OnBattleBegan(OobletStats onWhom, BattleOoblet onWhom_battleBoy)
    {
        for (int i = 0; i < accessoryModifiers.Length; i++)
        {
           OnBattleBegan(onWhom, accessoryModifiers[i], onWhom_battleBoy); 
        }
    }

    public void OnTurnBegan(OobletStats onWhom, AccessoryModifier mod, BattleOoblet onWhom_battleBoy)
    {

    }

    public void OnBattleBegan(OobletStats onWhom, AccessoryModifier mod, BattleOoblet onWhom_battleBoy)
    {
        var playerTeam = onWhom_battleBoy.team == 0;

        if(!playerTeam){
            BattleHandler.I().playerTeam.LivingMembers(false, false);
        }
        else{
            BattleHandler.I().enemyTeam.LivingMembers(false, false);
        }

        switch(mod.type){
            case AccessoryModifierType.startWithHype:
            break;
            case AccessoryModifierType.startWithLingeringDoubt:
            break;
            case AccessoryModifierType.flusterOpponentsAtStartOfBattle:
            break;
            default:
            break;
        }
    }

    public void Tick(OobletStats onWhom)
    {
        //for now, accessorry modifiers don't update each turn!!
        switch(type)
        {
            default:
                break;
        }
    }

    /// <summary>
    /// True as soon as any one modifier grants immunity to the action; only immuneToFluster (for
    /// fluster) and immuneToStun (for stun) ever do.
    /// </summary>
    public bool HasImmunityTo(BattleMove_New.BattleMoveDo action)
    {
        for (int j = 0; j < accessoryModifiers.Length; j++)
        {
            var x = accessoryModifiers[j];
            if(HasImmunityTo(action, x))
            {
                //ooo immunity!
                return true;
            }
        }
        return false;
    }

    public bool HasImmunityTo(BattleMove_New.BattleMoveDo action, AccessoryModifier mod)
    {
        switch(mod.type)
        {
            case AccessoryModifierType.immuneToFluster:
                if(action == BattleMove_New.BattleMoveDo.fluster)
                {
                    return true;
                }
                break;

            case AccessoryModifierType.immuneToStun:
                if(action == BattleMove_New.BattleMoveDo.stun)
                {
                    return true;
                }
                break;

            default:
                //do nothing
                break;
        }

        return false;
    }

    /// <summary>
    /// Appends to the caller's list and never clears it. For example, an accessory with one
    /// everyMoveStunChance modifier of number 20 adds a single chanceToStun action with value 20,
    /// but only when unfriendlyMove is true.
    /// </summary>
    public void GetAdditionalMoveAction(List<BattleMove_New.BattleMoveAction> addto, bool unfriendlyMove)
    {
        for (int j = 0; j < accessoryModifiers.Length; j++)
        {
            var x = accessoryModifiers[j];
            GetAdditionalMoveAction(addto, x, unfriendlyMove);
        }
    }

    void GetAdditionalMoveAction(List<BattleMove_New.BattleMoveAction> addto, AccessoryModifier mod, bool unFriendlyMove)
    {
        switch(mod.type)
        {
            case AccessoryModifierType.everyMoveStunChance:
                if(unFriendlyMove)
                {
                    var ii = new BattleMove_New.BattleMoveAction();
                    ii.moveAction = BattleMove_New.BattleMoveDo.chanceToStun;
                    ii.value = mod.number;

                    addto.Add(ii);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sums the numbers of all blockDamage modifiers; other types add 0. For example, two
    /// blockDamage modifiers of 2 and 3 give a block of 5.
    /// </summary>
    public int GetBlock()
    {
        int block = 0;

        for (int j = 0; j < accessoryModifiers.Length; j++)
        {
            var x = accessoryModifiers[j];
            block += GetBlock(x);
        }

        return block;
    }

    public int GetBlock(AccessoryModifier mod)
    {
        var got = 0;

        switch(mod.type){
            case AccessoryModifierType.blockDamage:
                got = mod.number;
                break;
        }

        return got;
    }

    /// <summary>
    /// Despite the method name, this sums the numbers of the AddEgo modifiers. A null modifier
    /// array yields 0.
    /// </summary>
    public int GetMaxHPModifier()
    {
        var tkmNumber = 0;

        if (accessoryModifiers != null)
        {
            for (int j = 0; j < accessoryModifiers.Length; j++)
            {
                var x = accessoryModifiers[j];
                tkmNumber += GetMaxHPModifier(x);
            }
        }

        return tkmNumber;
    }

    /// <summary>
    /// Each increaseGleamyChance number is an int that is widened to float and added; a null array
    /// yields 0.
    /// </summary>
    public float GetAdditionalChanceOfGleamy()
    {
        float b = 0f;

        if (accessoryModifiers != null)
        {
            for (int j = 0; j < accessoryModifiers.Length; j++)
            {
                var x = accessoryModifiers[j];
                b += GetAdditionalChanceOfGleamy(x);
            }
        }

        return b;
    }


    public float GetAdditionalChanceOfGleamy(AccessoryModifier mod)
    {
        switch (mod.type)
        {
            case AccessoryModifierType.increaseGleamyChance:
                return mod.number;
            default:
                return 0f;
        }
    }

    public int GetMaxHPModifier(AccessoryModifier mod)
    {
        switch(mod.type){
            case AccessoryModifierType.AddEgo:
                return mod.number;
            default:
                return 0;
        }
    }

    public void OnRemove(OobletStats fromWhom){
        for (int i = 0; i < accessoryModifiers.Length; i++)
        {
           OnRemove(fromWhom, accessoryModifiers[i]); 
        }
    }

    public void OnRemove(OobletStats fromWhom, AccessoryModifier mod){

    }

    /// <summary>
    /// The null check allows an accessory with no modifier array to be added without error.
    /// </summary>
    public void OnAdd(OobletStats toWhom)
    {
        if(accessoryModifiers == null){
            return; 
        }

        for (int i = 0; i < accessoryModifiers.Length; i++)
        {
           OnAdd(toWhom, accessoryModifiers[i]); 
        }
    }

    public void OnAdd(OobletStats toWhom, AccessoryModifier mod){

    }

    public string AccessoryPropertyDescription()
    {
        return "";
    }

    public override string GetDescription(bool appendDetails = true)
    {
        return AccessoryPropertyDescription();
    }
}
