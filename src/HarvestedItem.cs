/*
 * Harvested items carry the crop they belong to and the effects of eating them, such as energy,
 * ooblet ego and optional extra effects. They build a description that reports energy and
 * run-speed boosts for items tagged edible by the player. They also map a shrine effect to text
 * and set the quantity found in the wild.
 */
using UnityEngine;


public class HarvestedItem : CollectableItem
{
    public WorldItemManager.CropTag associatedCrop2; // what sort of crop is this item? used in cafeProcessor to discern crops for recipe compat.
    public ItemConsumeEffect additionalConsumeEffect;
    public int additionalConsumeValue;
    public int additionalConsumeDuration; // in ticks
    public int PlayerEnergyInc {
        get {
            return playerEnergyInc;
        }
    }
    public int playerEnergyInc;
    public int oobletEgoInc;
    public TreabieShrineEffect treabieShrineEffect;
    public Material[] overrideMaterials;

    public string TreabieDesc ()
    {
        // The enum's ordinal indexes the text library array, so treabieShrineDesc must list
        // entries in TreabieShrineEffect order.
        return TextLibrary.Get().treabieShrineDesc [(int)treabieShrineEffect];
    }

    public override string GetDescription (bool appendDetails=true)
    {
        // The base text is always requested with details. appendDetails only controls the energy
        // lines added here.
        string s = base.GetDescription(true);
        if (appendDetails && IsTaggedAs (ItemTag.playerEat) ) {
            string playerEnergyInc = PlayerEnergyInc.ToString();
            // For an edible item with 5 energy, this adds " Contains <color=#27A9CF>5</color>
            // energy". The run-speed clause that may follow adds no closing period.
            s += " Contains <color=#27A9CF>[energy]</color> energy".Replace ("[energy]", playerEnergyInc);
            if (additionalConsumeEffect == ItemConsumeEffect.incRunSpeed) {
                s += " and increases run speed by <color=#27A9CF>[num]%</color>".Replace ("[num]", additionalConsumeValue.ToString());
            }
            else {
                s += ".";
            }
        }
        return s;
    }
    public bool HasEffectOnOobletOtherThanEgoInc ()
    {
        return false;
    }
    [System.Serializable] public class PlayerEffect : SaveableClass
    {
        public float value;
        public int duration; // -1 for unlimited
        /// <summary>
        /// Defaults to false, so a new effect reports IsNull as true until this flag is set.
        /// </summary>
        public bool isNotNull;
        public bool IsNull ()
        {
            return !isNotNull;
        }

        #region
        public int savedIndex { get; set; }
        public bool isSaved { get; set; }

        public void Save ()
        {
            // Saving is handed to the OobSave counterpart type for this class.
            new OobSave.HarvestedItemPlayerEffect_Save().Save (this);
        }
        #endregion
    }
  
    public enum ItemConsumeEffect
    {
        none, unused1, unused2, incRunSpeed, incSprintDuration, decEnergyDrain, unused000, unused3, unused4, unuuuused, unused888, groggy
    }
    public enum TreabieShrineEffect
    {
        normal, mamoonia, portforward, elswair, nullwhere, uncommon, gleamy
    }
    public override int WildQuantity() {
        // One specific referenceUUID yields 3 in the wild. Every other item yields 1.
        return referenceUUID == "49ca7983b84fc7b46a1b1c044699932f" ? 3 : 1;
    }
}
