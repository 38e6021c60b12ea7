/*
 * Holds a move set as an asset: moves that can be unlocked, an upgrade counter, and save hooks for
 * the set and for each move in it. AvailableMovesOnly filters by unlock state. The upgrade methods
 * read their cost from OobletLibrary's moveUpgradeCosts table. ClonedMoveset_Simple makes a copy
 * and sets its unlock flags from a level.
 */
using Glumberland.Services;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu]
public class BattleMoveSet : ScriptableObject, SaveableClass
{
    public SetMove[] moves;
    public string notes;
    public int numberOfUpgradesDone;

    public List<SetMove> AvailableMovesOnly()
    {
        List<SetMove> live = new List<SetMove>();
        for(int i = 0; i < moves.Length; i++)
        {
            if (moves[i].hasBeenUnlocked)
            {
                live.Add(moves[i]);
            }
        }
        return live;
    }

    public ItemLibrary.ItemAndAmountGroup RequirementsForNextLevel()
    {
        // When the upgrade count falls outside the cost table, the last cost is reused. With three
        // costs and numberOfUpgradesDone at 5, for example, entry 2 is returned.
        if (HelperMonkey.OutOfRange(numberOfUpgradesDone, OobletLibrary.Get().moveUpgradeCosts.Length))
            return OobletLibrary.Get().moveUpgradeCosts[OobletLibrary.Get().moveUpgradeCosts.Length - 1];


        return OobletLibrary.Get().moveUpgradeCosts[numberOfUpgradesDone];
    }

    public bool CanUpgrade()
    {
        return RequirementsForNextLevel().PlayerHas(null);
    }
    

    #region moveset code
    [System.Serializable]
    public class SetMove : SaveableClass
    {
        public BattleMove_New moveObj;
        public bool hasBeenUnlocked;
        public int currentLevel;


        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.BattleMoveSetSetMove_Save().Save(this);
        }
    }

    /// <summary>
    /// A level of -1 unlocks every move. Any other level unlocks the first `level` moves in array
    /// order: level 2 with four moves unlocks indexes 0 and 1 and locks 2 and 3.
    /// </summary>
    public static BattleMoveSet ClonedMoveset_Simple(BattleMoveSet src, int level = -1)
    {
        BattleMoveSet clone = Instantiate<BattleMoveSet>(src);

        for (int i = 0; i < clone.moves.Length; i++)
        {
            clone.moves[i].hasBeenUnlocked = level == -1 ? true : i < level;
        }

        return clone;
    }
    #endregion
    #region savey
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new OobSave.BattleMoveSet_Save().Save(this);
    }
    #endregion

}
