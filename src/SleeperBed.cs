/*
 * Lets the player use a bed. DetermineAction chooses a dialog or a sleep path from system toggles,
 * the time of day and energy. Each sleep path picks the energy to wake with and the tick to sleep
 * until. DoSleepRoutine puts the player on a hook, plays the sleep animation, stores the energy in
 * UI_Sleep.resultingEnergy and calls GameManager.BeginSleepTil. WakeUp reverses this later. Static
 * flags carry the current bed, poor sleep and the day-summary request across that hand-off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SleeperBed : MonoBehaviour, IInteractable
{
    /// <summary>
    /// Animation spots for one side of the bed. The player is placed on sleepHook to fall asleep,
    /// on wakeupHook to wake and on finalPositionHook afterwards. sleepIdleIndex picks the idle
    /// from playerIdles that plays while asleep.
    /// </summary>
    [System.Serializable]
    public class SleepHook
    {
        public Transform sleepHook;
        public Transform wakeupHook;
        public Transform finalPositionHook;
        public string wakeupAnimation = "wakeup";
        public string goSleepAnimation = "goSleep";
        public int sleepIdleIndex = 14;
    }
    
    public static SleeperBed currentBed;
    
    public static bool sleptPoorly;
    
    public SleepHook[] hooks;
    /// <summary>
    /// These hold the window hours, but the checks below use their own equal literals, multiplied
    /// by 60, to compare with timeOfDayInTicks.
    /// </summary>
    public const int sleepWindow_bad = 6;
    public const int sleepWindow_good = 20;
    public const int sleepWindow_soon = 23;
    public float wait =0f;
    Transform lastKnownPlayerHook;
    public static bool doDaySummary;
    public float animationLength = 2f;


    /// <summary>
    /// Only button 0 acts, and its checks run in order. Sleep disabled shows a refusal.
    /// sleepForDuration disabled sleeps straight to tick 480. Not sleepy shows a refusal. Otherwise
    /// the good window offers a full night, the bad window a poor night, and any other time a nap.
    /// </summary>
    public void DetermineAction(PlayerInteraction i)
    {
        switch (i.btnPress)
        {
            case 0:
                if (!SystemToggle.Get().sleep)
                {
                    i.completeAction += NoSleepDialog;
                    break;
                }
                if (!SystemToggle.Get().sleepForDuration)
                {
                    i.completeAction += SleepTilEight;
                    break;
                }
                if (NotEvenSleepy())
                {
                    i.completeAction += NotSleepyDialog;
                    break;
                }
                if (SleepWindow_Good())
                {
                    i.completeAction += ConfirmSleepWell;
                }
                else if (SleepWindow_Bad())
                {
                    i.completeAction += ConfirmSleepPoorly;
                }
                else
                {
                    i.completeAction += ConfirmTakeNap;
                }



                break;
            default:
                break;
        }
    }

    /// <summary>
    /// True before tick 360 (6 * 60).
    /// </summary>
    public static bool SleepWindow_Bad()
    {
        int window = 6;
        if (GameManager.I().timeOfDayInTicks < (window * 60))
        {
            return true;
        }
        return false;
    }

    public static bool SleepSoon()
    {
        int window = 23;
        if (GameManager.I().timeOfDayInTicks > (window * 60))
        {
            return true;
        }
        return false;
    }

    public static bool NoSleepWindow()
    {
        return !SleepWindow_Bad() && !SleepWindow_Good();
    }

    /// <summary>
    /// True after tick 1200 (20 * 60). For example, tick 1250 is good, tick 300 is bad and tick 700
    /// is neither.
    /// </summary>
    public static bool SleepWindow_Good()
    {
        int window = 20;
        if (GameManager.I().timeOfDayInTicks > (window * 60))
        {
            return true;
        }
        return false;
    }

    public bool NotEvenSleepy()
    {
        return !SleepIsAppropriate();
    }

    /// <summary>
    /// Outside both windows, sleep is allowed only at half energy or less: 40 of 100 gives 0.4 and
    /// passes, while 60 of 100 does not.
    /// </summary>
    public bool SleepIsAppropriate()
    {
        //if it's nighttime or deep in the night we can sleep whenever
        if (SleepWindow_Good() || SleepWindow_Bad())
        {
            return true;
        }

        float currentEnergyPercentage = (InventoryManager.I().currentPlayerEnergy * 1.0f) / (NumberLibrary.PlayerEnergySize(true) * 1.0f);
        
        return (currentEnergyPercentage <= 0.5f);
    }

    public string[] FetchHeaders()
    {
        return new string[] { };
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }
    public void NoSleepDialog(PlayerInteraction i)
    {
        OpenWarningDialog("You can’t sleep at a time like this!");
    }

    public void NotSleepyDialog(PlayerInteraction i)
    {
        OpenWarningDialog("You're not even sleepy!");
    }

    public void OpenWarningDialog(string txt)
    {
        UI_InfoDialog infoDialog = UIManager.I().GetPanel<UI_InfoDialog>();
        infoDialog.ShowText(txt);
    }   

    #region sleep til etc

    public void SleepTilEight(PlayerInteraction i)
    {
        currentBed = this;
        StartCoroutine(SleepTilEight_Routine());
    }
    public void ConfirmSleepWell(PlayerInteraction i)
    {
        UI_ConfirmationDialog c = UIManager.I().GetPanel<UI_ConfirmationDialog>();
        c.Init("Sleep until morning?");
        // BeginSleepWell is attached to the dialog's action, so the sleep starts from the dialog
        // and not from here.
        UI_ConfirmationDialog.instance.action += BeginSleepWell;
    }

    public void BeginSleepWell()
    {
        doDaySummary = true;
        sleptPoorly = false;
        currentBed = this;
        // A good night sleeps until tick 360 and wakes with the full energy cap.
        StartCoroutine(SleepTilMorning_Routine(6, 1f));
    }
    public void ConfirmSleepPoorly(PlayerInteraction i)
    {
        UI_ConfirmationDialog c = UIManager.I().GetPanel<UI_ConfirmationDialog>();
        c.Init("Sleep until morning?");
        UI_ConfirmationDialog.instance.action += BeginSleepPoorly;
    }

    public void BeginSleepPoorly()
    {
        doDaySummary = true;
        sleptPoorly = true;
        currentBed = this;
        // A poor night sleeps until tick 600 and wakes with three quarters of the cap, floored.
        // WakeUp_Routine then adds grogginess.
        StartCoroutine(SleepTilMorning_Routine(10, .75f));
    }
    public void ConfirmTakeNap(PlayerInteraction i)
    {
        UI_ConfirmationDialog c = UIManager.I().GetPanel<UI_ConfirmationDialog>();
        c.Init("Take a nap?");
        UI_ConfirmationDialog.instance.action += BeginTakeNap;
    }

    void BeginTakeNap()
    {
        currentBed = this;
        StartCoroutine(NapRoutine());
    }
  

    /// <summary>
    /// Wakes with whatever UI_Sleep.resultingEnergy already holds.
    /// </summary>
    public void SleepTilTime(int time)
    {
        currentBed = this;
        StartCoroutine(DoSleepRoutine(time, UI_Sleep.resultingEnergy));
    }

    
    

    #endregion

    public void WakeUp()
    {
        StartCoroutine(WakeUp_Routine());
    }
    /// <summary>
    /// Keeps only hooks whose final position has a nav mesh path to the first SceneEntrance found,
    /// and picks the one nearest the player. With no hooks, it builds one from the bed's transform.
    /// With no reachable hook, it takes the first. Both of these cases are reported through
    /// DebugGUI.
    /// </summary>
    SleepHook FindBestHook()
    {
        Vector3 target = FindObjectOfType<SceneEntrance>().transform.position;
        SleepHook bestHook = null;
        float bestDist = 9999f;
        for (int i = 0; i < hooks.Length; i++)
        {
            if (!UnityEngine.AI.NavMesh.CalculatePath(hooks[i].finalPositionHook.position, target, UnityEngine.AI.NavMesh.AllAreas, new UnityEngine.AI.NavMeshPath()))
            {
                continue;
            }
            float d = Vector3.Distance(hooks[i].finalPositionHook.position, Player.instance.transform.position);
            if (d < bestDist)
            {
                bestDist = d;
                bestHook = hooks[i];
            }
        }
        if (hooks.Length == 0)
        {
            DebugGUI.OobletsException(string.Format("Sleep hooks not configured for prefab: {0}", name), new System.Exception(), true);
            bestHook = new SleepHook() { finalPositionHook = transform, wakeupHook = transform };
        }
        else if (bestHook == null)
        {
            DebugGUI.OobletsException(string.Format("Failed to find valid path to bed: {0}", name), new System.Exception(), true);
            bestHook = hooks[0];
        }

        return bestHook;
    }

    IEnumerator WakeUp_Routine()
    {
        StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(.65f, 2f, FadeInFadeOut.fademode.both));
        currentBed = null;
        SleepHook best = FindBestHook();

        yield return new WaitForSeconds(wait);
        HookPlayer(best.wakeupHook);
        Player.instance.PA().PlayClip(best.wakeupAnimation); //plays wake up
        yield return new WaitForSeconds(.5f);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);
        yield return null;
        // Waits for the wake-up gesture to end before moving the player to the final hook and
        // returning control.
        while (Player.instance.performingWholeBodyGesture)
        {
            yield return null;
        }
        HookPlayer(best.finalPositionHook);//player hook final, cut to 3rd
        Player.instance.ResumePlayerControl();
        GameManager.I().TransitionState(GameManager.GameState.normal, 0f);

        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.InstantSnapToState();
        Player.instance.GetComponentInChildren<ToolJoint>().ShowTool();
        WorldEventChain.WokeUp();
        if (sleptPoorly)
        {
            // Poor sleep applies the groggy effect with the values 720 and -25 and shows a dialog.
            // The flag is then reset for the next night.
            InventoryManager.I().SlotEffect(HarvestedItem.ItemConsumeEffect.groggy, 720, -25f);
            OpenWarningDialog("You overslept, so you'll be a bit groggier today!");
        }
        sleptPoorly = false;
        PlayerAnimator.sleepinessAllowed = true;
    }

    /// <summary>
    /// Looks for the hook as a direct child first, then under animationHooks.
    /// </summary>
    void HookPlayer(string hkName)
    {
        Transform hk = transform.Find(hkName);
        if (hk == null)
        {
            hk = transform.Find("animationHooks/" + hkName);
        }
        HookPlayer(hk);
    }



    void HookPlayer(Transform hk)
    {
        Player.instance.transform.position = hk.position;
        Player.instance.transform.rotation = hk.rotation;
    }

    IEnumerator SleepTilEight_Routine()
    {
        yield return StartCoroutine(DoSleepRoutine(480, NumberLibrary.PlayerCharacterProperties.EnergyCap()));
    }
    IEnumerator SleepTilMorning_Routine(int hour, float energyFactor)
    {
        // With a cap of 100 and a factor of 0.75, the wake energy is FloorToInt(75) = 75.
        int res = Mathf.FloorToInt(NumberLibrary.PlayerCharacterProperties.EnergyCap() * energyFactor);
        yield return StartCoroutine(DoSleepRoutine(hour * 60, res));
    }

    IEnumerator NapRoutine()
    {
        // A nap lasts 120 ticks and wraps past 1440, so starting at 1400 gives 80. Energy rises by
        // 15% of the cap but stops at the cap: with a cap of 100 and 90 current, 105 is clamped to
        // 100.
        int untilTime = GameManager.I().timeOfDayInTicks + 120;
        if (untilTime > 1440)
        {
            untilTime -= 1440;
        }
        float currentEnergy = NumberLibrary.PlayerCharacterProperties.EnergyCap() * 0.15f;
        currentEnergy += InventoryManager.I().currentPlayerEnergy;
        if (currentEnergy >= NumberLibrary.PlayerCharacterProperties.EnergyCap())
        {
            currentEnergy = NumberLibrary.PlayerCharacterProperties.EnergyCap();
        }
        int res = Mathf.FloorToInt(currentEnergy);

        yield return StartCoroutine(DoSleepRoutine(untilTime, res));
    }


    /// <summary>
    /// Switches to the cutscene state, hides the tool, places the player on the chosen sleep hook
    /// and plays the sleep animation for animationLength seconds. The wake energy is not passed to
    /// BeginSleepTil; it is left in UI_Sleep.resultingEnergy.
    /// </summary>
    IEnumerator DoSleepRoutine(int until, int resultingEnergy)
    {
        PlayerAnimator.sleepinessAllowed = false;
        AudioManager.I().PlaySequence(AudioLibrary.Get().yawn);
        Player.instance.GetComponentInChildren<ToolJoint>().HideTool();
        NewVerticalLerper lerper = Player.instance.GetComponentInChildren<NewVerticalLerper>();
        if (lerper != null)
        {
            lerper.enabled = false;
        }
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);
        lastKnownPlayerHook = new GameObject().transform;
        lastKnownPlayerHook.position = Player.instance.transform.position;

        Player.instance.DisableForBeingMovedInCode(false);

        SleepHook best = FindBestHook();
        HookPlayer(best.sleepHook);

        CameraLerp.InstantSwitch(transform, "cutsceneZommedInCam5");
        Player.instance.PA().PlayClip(best.goSleepAnimation);//plays go sleep
        yield return new WaitForSeconds(.5f);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[best.sleepIdleIndex]);
        // The two waits add up to animationLength: 0.5 + 1.5 for the default of 2 seconds.
        yield return new WaitForSeconds(animationLength-.5f);
        UI_Sleep.resultingEnergy = resultingEnergy;
        GameManager.I().BeginSleepTil(until);

    }
}
