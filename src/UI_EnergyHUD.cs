/*
 * Refreshes the HUD every frame: the clock hand angle from the time of day, the day label, the
 * weather icon, the energy and stamina meters, and the two sleep alerts. Awake hard-sets the
 * meters and sets the icon once. The sleep-soon reminder pops up at most once until the sleep
 * window closes, tracked by a flag on WorldManager.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class UI_EnergyHUD : UI_Panel, IRecordInstance {

    public static UI_EnergyHUD instance;

    public TMP_Text day;
    public Transform clockHand;
    public Image weather;

    public EnergyMeter energyMeterrr;

    public Sprite rainyNight;
    public Sprite rainyDay;
    
    public Sprite sunnyNight;
    public Sprite sunnyDay;

    public Sprite stormyNight;
    public Sprite stormyDay; 

    public Sprite snowyDay;
    public Sprite snowyNight;

    public GameObject sleepSoonAlert;
    public GameObject sleepyAlert;
    public void RecordInstance() {
        instance = this;
    }

    public float timeOffset; 







    private void Update() {
        // Fraction of a 1440-tick day; when the game isn't running, the integer time of day is
        // used instead.
        float i = GameManager.I().ticksAsFloat / 1440;
        if( !GameManager.I().gameRunning) {
            i = GameManager.I().timeOfDayInTicks / 1f;
            i /= 1440;
        }
        // Inverted so the angle falls as time rises, then shifted by timeOffset: 360 ticks gives
        // 0.25, then 0.75, so 270 degrees when the offset is 0.
        i = 1 - i +this.timeOffset;



        clockHand.transform.localEulerAngles = new Vector3(0, 0, 360 * i);


        DayIs(GameManager.I().day);
        WeatherIcon();
        EnergyMeter();
        StaminaMeter();


        bool sleepy = SleeperBed.SleepWindow_Bad();
        // The drowsy alert shows only while SleepWindow_Bad holds and the time of day is at most
        // 60 ticks.
        if (sleepy && GameManager.I().timeOfDayInTicks > 60)
            sleepy = false;

        sleepyAlert.SetActive( sleepy );
        sleepSoonAlert.SetActive(SleeperBed.SleepSoon() );


        // alertedToday_sleepSoon makes the reminder fire once; it is cleared below whenever
        // NoSleepWindow is true, which rearms it.
        if ( SleeperBed.SleepSoon() && !WorldManager.I().alertedToday_sleepSoon) {
            WorldManager.I().alertedToday_sleepSoon = true;

            UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("Go to sleep soon so you won't be drowsy tomorrow",
                100,"",3,250,5);

        }

        if( SleeperBed.NoSleepWindow())
            WorldManager.I().alertedToday_sleepSoon = false;
    }

    public static void CloseInstance() {
        if (instance != null) {
            instance.BeginClose();
            
        }
    }

    public void StaminaMeter(bool hardSet = false) {
        energyMeterrr.StaminaMeter(hardSet);
    }

    public void EnergyMeter(bool hardSet = false) {
        energyMeterrr.Refresh(hardSet);
    }


    void WeatherIcon() {
        bool i = GameManager.I().IsNight();
        
        switch (GameManager.I().todayTag) {
            case GameManager.DayTag.rainy:
                weather.sprite = (i) ? rainyNight : rainyDay;
                return;
            case GameManager.DayTag.stormy:
                weather.sprite = (i) ? stormyNight : stormyDay;
                return;
            case GameManager.DayTag.snowy:
                weather.sprite = (i) ? snowyNight : snowyDay;
                return;

            // Any tag not listed uses the sunny icons.
            default:
                weather.sprite = (i) ? sunnyNight : sunnyDay;
                return;
        }
        
    }

    private void Awake() {
        WeatherIcon();
        StaminaMeter(true);
        EnergyMeter(true);
    }

    public void DayIs(int d) {
        day.text = HelperMonkey.DayToString(d);
    }
}
