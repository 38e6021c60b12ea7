/*
 * Store asset, reached through BadgeLibrary, listing sparkle rewards as wishies.
 */
using Badges;
using UnityEngine;

public class WishiesStore : ScriptableObject
{
    public Badges.BadgeLibrary.FlatReward_Sparkles[] wishies;


    //parameter for data import function, simple text edit + import.
    public ImportHelper[] import;
    /// <summary>
    /// Each row holds plain values that can be filled from edited text.
    /// </summary>
    [System.Serializable]
    public class ImportHelper
    {
        public string ID;
        public int Cost;
        public int Level;
        public string Type;
        public string Dependent;
        public string Notes;
        public bool done;
    }

    public static WishiesStore Get()
    {
        return BadgeLibrary.Get().wishiesStore;
    }
}
