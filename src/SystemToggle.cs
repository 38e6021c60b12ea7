using OobSave;
using UnityEngine;
using TMPro;
using TownProjects;

/// <summary>
/// Saved set of flags that switch game subsystems on or off. The static checks below read town
/// project progress instead of stored flags.
/// </summary>
[System.Serializable]
public class SystemToggle : SaveableClass
{
    //what subsytems are enabled/disabled?
    public static SystemToggle Get()
    {
        return GameManager.I().systemToggle;
    }

    public bool energyDeplete;
    public bool staminaDeplete;
    public bool weedsRocksAndJunk;  //are rocks/weeds enabled?
    public bool wildGrowth;         //enables all spawning of junk
    public bool sleep;              //is the ability to sleep enabled?
    public bool sleepForDuration;   //is the ability to sleep enabled fora certain amount of time?
    public bool energyHUD;          //is the energy/time HUD showing?
    public bool pickupStuff;        //is the ability to pick things up enabled?
    public bool grumboire;          //is the journal enabled?
    public bool deleteItems;        //the 'delete item' questmanager action is enabled etc.
    public bool wildOobletsChallenge;   //Is the wild oobletworld challenge currently active?
    public bool danceBarn;
    public bool collectGarbage;
    public bool till;
    public bool removeWeeds;
    public bool dubblesSign;

    //Functions
    internal static bool RehomingEnabled()
    {
        return true;
    }

    public static bool CanDecorate()
    {
        return TownProjectState.Get(TownProjectTag.houseFixUp0, true).IsDone();
    }

    public static bool Friendship()
    {
        return TownProjectState.Get(TownProjectTag.printyPress, true).IsDone();
    }

    public static bool HankerbotIsRunning()
    {
        return TownProjects.TownProject.Get(TownProjectTag.hankerbot).IsDone();
    }

    public static int HowManyClubhousesAreOpen()
    {
        int result = 0;
        if (TownProjects.TownProject.Get(TownProjectTag.frunbuns).IsDone()) result++;
        if (TownProjects.TownProject.Get(TownProjectTag.mimpins).IsDone()) result++;
        if (TownProjects.TownProject.Get(TownProjectTag.mossprouts).IsDone()) result++;
        if (TownProjects.TownProject.Get(TownProjectTag.peaksnubs).IsDone()) result++;
        return result;
    }

    /// <summary>
    /// Active for any status other than the default value and locked.
    /// </summary>
    public static bool PlennysIsActive()
    {
        var status = TownProjectState.Get(TownProjectTag.threePlennysOrders, true).Status;
        return status != default(TownProjectStatus) && status != TownProjectStatus.locked;
    }

    #region saving

    //implementation
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }

    //Save method
    public void Save()
    {
        new SystemToggle_Save().Save(this);
    }

    #endregion

    internal bool TinstleTasks()
    {        
        // Compares the status to done directly, rather than calling IsDone as the other checks do.
        return TownProjectState.Get(TownProjectTag.openTownHall, true).Status == TownProjectStatus.done;
    }
}
