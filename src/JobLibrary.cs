/*
 * Holds tuning data for farm jobs: action durations, energy costs, watering can properties per
 * upgrade level, and display names for method strings. The shared instance is reached through
 * DataLibrary. Static helpers read the current watering can level from InventoryManager.
 * GetEnergyString turns an energy cost into coloured text based on the player's current energy.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "OC/JobLibrary")]
public class JobLibrary : ScriptableObject
{
    public float waterDuration;
    public float waterDuration2;
    public float plantDuration = 0.4f;
    public float plantDuration2 = 0.4f;
    public float hoeDuration = 0.45f;
    public float hoeDuration2 = 2f;
    public int   wateringCanProperty;
    public float energyCost_battle;
    public float energyCost_hoe;
    public float energyCost_harvest;
    public float energyCost_pet;
    public float energyCost_water;
    public float energyCost_plant;
    public float energyCost_shakeTree;
    public float energyCost_snapBranch;
    public float energyCost_harvest_farm = 1;

    public bool weedingRequiresHold;

    [System.Serializable] public class WateringCanProperties
    {
        public float actionDelay;
        public float endActionDelay;
        public float animationSpeed;
        public float particleAmount;
        public float particleDuration;
        public float particleDelay;
    }

    /// <summary>
    /// Indexed by watering can level, so it needs one entry per level the inventory can reach.
    /// </summary>
    public WateringCanProperties[] wateringCanProperties;

    [System.Serializable] public class MethodPrettyString
    {
        public string methodName;
        public string prettyName;
    }

    public MethodPrettyString[] methodPrettyStrings;

    public string MethodStringToPrettyString (string methodString)
    {
        // A linear search that returns the first matching pretty name. Unknown names come back
        // unchanged.
        for (int i = 0; i < methodPrettyStrings.Length; i++)
        {
            if (methodPrettyStrings [i].methodName == methodString) {
                return methodPrettyStrings [i].prettyName;
            }
        }
        return methodString;
    }

    public static WateringCanProperties WCP ()
    {
        return WCP (InventoryManager.I().wateringCanLevel);
    }
    public static WateringCanProperties WCP (int wateringCanLevel)
    {
        // A level outside the array bounds throws an index exception.
        return Get().wateringCanProperties [wateringCanLevel];
    }

    public static JobLibrary Get ()
    {
        return DataLibrary.Get().jobLibrary;
    }
        
    public string energyCostString;
    public Color hasEnergyColor;
    public Color doesntHasEnergyColor;

    public string GetEnergyString (float energyCost)
    {
        // Costs of zero or less produce an empty string.
        string s = "";
        if (energyCost > 0) {
            bool hasEnough = InventoryManager.I().currentPlayerEnergy >= energyCost;
            // In the template, "CULLER" becomes the hex colour and every "!" becomes the rounded
            // cost. A cost of 2.6 with enough energy shows "3" in hasEnergyColor. The template and
            // colours are read from the shared library instance, not from this one.
            s += Get().energyCostString.Replace ("CULLER", RainbowText.ColorToHex (hasEnough ? Get().hasEnergyColor : Get ().doesntHasEnergyColor)).Replace ("!", Mathf.RoundToInt (energyCost).ToString ());
        }
        return s;
    }
}
