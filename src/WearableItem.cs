using UnityEngine;

/// <summary>
/// Wearable item whose clothing settings sit in wearableProperties.
/// </summary>
public class WearableItem : CollectableItem
{
    public WearableProperties wearableProperties;

}
