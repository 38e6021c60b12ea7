/*
 * Sleep panel where the player picks how many hours to sleep in a bed. Refresh recomputes the
 * energy gain, the wake time and both meters each time the hour count changes. Choosing Sleep only
 * sets a flag and closes the panel. The bed is told to sleep until the wake time when the panel is
 * destroyed, and only if that flag was set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Sleep : UI_Panel, IRecordInstance
{
    public static UI_Sleep instance;

    int hours;
    int wakeTime;

    public AltButtonJuice2 incButton;
    public AltButtonJuice2 decButton;

    SleeperBed bed;

    /// <summary>
    /// Static so other code can read the energy the current choice would give.
    /// </summary>
    public static int resultingEnergy;


    bool doSleep;
    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(SleeperBed src)
    {
        bed = src;
        hours = 1;



        Refresh();
    }
    void Refresh()
    {
        // Each hour adds 25 energy. For example, with 40 energy and 2 hours, amt is 50 and
        // resultingEnergy is 90; if PlayerEnergySize returns 100, the meter shows 90%.
        float amt = 25f * (hours * 1f);

        resultingEnergy = Mathf.FloorToInt(InventoryManager.I().currentPlayerEnergy + amt);
        float fillPerc = resultingEnergy * 1f / (NumberLibrary.PlayerEnergySize(true) * 1f);
        fillPerc *= 100f;

        UI_Panel.SetText("totalEnergy", transform, "+" + Mathf.FloorToInt(amt).ToString() + " energy");
        UI_Panel.SetText("duration", transform, hours.ToString() + (hours == 1 ? " Hour" :" Hours"));



        // The day is treated as 1440 ticks with 60 per hour. For example, at 1400 ticks, 2 hours
        // gives 1520, which wraps to 80.
        wakeTime = GameManager.I().timeOfDayInTicks + hours * 60;
        if (wakeTime > 1440)
            wakeTime -= 1440;
        
        UI_Panel.SetText("wakeTime", transform, "(wake at " + HelperMonkey.ConvertTicksToReadableTime(wakeTime, true) + ")");




        transform.Find("panel/toMeter").GetComponent<UI_LinearMeter>().SetValues(resultingEnergy, NumberLibrary.PlayerEnergySize(true));

        transform.Find("panel/fromMeter").GetComponent<UI_LinearMeter>().SetValues(InventoryManager.I().currentPlayerEnergy, NumberLibrary.PlayerEnergySize(true));


        string fillPercStr = fillPerc <= 100 ? Mathf.FloorToInt(fillPerc).ToString() + "%" : ">100%"; 
        UI_Panel.SetText("%fill", transform, fillPercStr);





        if (hours <= 1)
            decButton.Disable();
        else
            decButton.UnDisable();

        // Hours can keep rising until the projected fill passes 120%; fills above 100% display as
        // ">100%".
        if (fillPerc > 120)
            incButton.Disable();
        else
            incButton.UnDisable();

    }

    void Update()
    {
        if (InputController.I().CancelBtn())
            BeginClose();
    }
    public void IncButton()
    {
        if (incButton.IsDisabled())
            return;

        hours += 1;
        Refresh();
    }
    public void DecButton()
    {
        if (decButton.IsDisabled())
            return;

        hours -= 1;
        Refresh();
    }
    public void Sleep()
    {
        doSleep = true;

        BeginClose();
    }

    /// <summary>
    /// Cancel also closes the panel, but doSleep stays false, so the bed is never told to sleep.
    /// </summary>
    public override void OnPanelIsDestroyed()
    {
        if (doSleep)
        {
            bed.SleepTilTime(wakeTime);
        }
    }
}
