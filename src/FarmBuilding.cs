/*
 * Defines a farm building by its base prefab and an array of upgrades. Each upgrade gives a
 * replacement prefab, a cost, and a name and description.
 */
using UnityEngine;

public class FarmBuilding : ScriptableObject
{
    public GameObject basePrefab;
    public FarmBuildingUpgrade[] upgrades;

    [System.Serializable]
    public class FarmBuildingUpgrade
    {
        public string upgradeName;
        public string upgradeDescription;
        public GameObject replacementPrefab;
        public int cost;
        
    }

}
