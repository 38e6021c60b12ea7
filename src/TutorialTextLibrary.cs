/*
 * Holds the tutorial text entries as asset fields and tracks which one is on screen.
 * TutorialTextObject.ShowIfNotShowing stores itself in the static current field, and End closes
 * that entry and clears the field, so only the most recently shown entry gets ended.
 */
using UnityEngine;

public class TutorialTextLibrary : ScriptableObject
{
    public TutorialTextObject openGrumboire;
    public TutorialTextObject goToFollowBabies;
    public TutorialTextObject selectOoblet;
    public TutorialTextObject goodJob;
    public TutorialTextObject selectTreabie;
    public TutorialTextObject splainBattlePlan_new;
    public TutorialTextObject splainBattle_A;
    public TutorialTextObject splainBattle_A1;
    public TutorialTextObject splainBattle_A2;
    public TutorialTextObject splainBattle_B;
    public TutorialTextObject splainBattle_C;
    public TutorialTextObject splainBattle_D;
    public TutorialTextObject treabieFeedy;
    public TutorialTextObject hotbarSelect;
    public TutorialTextObject farmMode;
    public TutorialTextObject farmMode_water;
    public TutorialTextObject tillTheLand;
    public TutorialTextObject plantTheSeeds;
    public TutorialTextObject splainEnergy;
    public TutorialTextObject splainEnergy2;
    public TutorialTextObject splainEnergy3;
    public TutorialTextObject splainFishing;
    public TutorialTextObject splainFishing2;
    public TutorialTextObject splainWishies;
    public TutorialTextObject splainWishies2;
    public TutorialTextObject splainWishies3;
    public TutorialTextObject splainFurnitureInv;
    public TutorialTextObject splainFurnitureDecorMode;
    public TutorialTextObject splainRehome;
    public TutorialTextObject halloweenPail;

    /// <summary>
    /// Static, so it is shared by every library instance; it stays null until an entry is shown,
    /// and End sets it back to null.
    /// </summary>
    public static TutorialTextObject current;
    public Sprite wishiesUI;

    public static TutorialTextLibrary Get()
    {
        // The library instance is the one held by the data library.
        return DataLibrary.Get().tutorialTextLibrary;
    }

    public void End()
    {
        // Calling End with nothing recorded does nothing.
        if (current == null) return;
        current.End();
        current = null;
    }
}
