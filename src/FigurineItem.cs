using UnityEngine;


public class FigurineItem : CollectableItem
{
    public OobletSpecies species;
    /// <summary>
    /// Prefer the rarity from the species variation.
    /// </summary>
    public OobletSpeciesData.SpeciesVariation.Rarity rar; // deprecated. instead, use species Variation rarity from the enum
}
