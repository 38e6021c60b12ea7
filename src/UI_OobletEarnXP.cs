/*
 * Plays the XP gain for one ooblet: a camera zoom, a kapow message, then a meter that fills one
 * level at a time until all earned XP is applied. EarnXP raises the static earnRoutineInProgress
 * flag and starts the coroutine. The coroutine clears the flag itself only when no level was
 * gained. Otherwise it closes and opens UI_OobletLevelUp with the original level, and that panel's
 * Done clears the flag when no new move is unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Prime31.ZestKit;

public class UI_OobletEarnXP : UI_Panel, IRecordInstance
{
    public static UI_OobletEarnXP instance;

    public UI_LinearMeter meter;
    public float fillRate;

    public TMP_Text[] xpText;

    public RectTransform xpGroup;

    public float duration1 = 1, duration2 = 1;


    public float yPosition1 = 54, yPosition2 = -109;

    public EaseType ease1, ease2;

    OobletStats ooblet;

    public float wait2;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Raised by EarnXP and cleared either at the end of EarnXPRoutine or by UI_OobletLevelUp.Done.
    /// </summary>
    public static bool earnRoutineInProgress;
    public void EarnXP(OobletStats o, int xpEarned)
    {
        earnRoutineInProgress = true;

        ooblet = o;

        StartCoroutine(EarnXPRoutine(ooblet, xpEarned));
    }


    IEnumerator EarnXPRoutine(OobletStats ooblet, int xpEarned)
    {
        CameraLerp.instance.ChangeTarget(ooblet.oobletInWorld.transform, false);
        CameraLerp.instance.SwitchState("earnXP_Zoom");
        CameraLerp.instance.InstantSnapToState();

        xpText[0].text = ooblet.XP.ToString();
        xpText[1].text = ooblet.XP.ToString();

        yield return StartCoroutine(ShowMessage(xpEarned));

        ooblet.OC().PlayPetting();

        xpGroup.ZKanchoredPositionTo(new Vector2(0, yPosition1), duration1).setEaseType(ease1).start();

        int totalXPToSpend = xpEarned;

        int originalLevel = ooblet.level;

        // XP is split at each level boundary. For example, with XP 80, cap 100 and 50 earned, the
        // first pass spends 20 and fills to 100. The next pass reads the cap for ooblet.level
        // again and spends the remaining 30.
        while (totalXPToSpend > 0)
        {
            int cap = ooblet.oobletType.XPTargetForNextMobletLevel(ooblet.level);

            meter.HardSet(ooblet.XP, cap);

            // ClampInt returns the smaller of the two values, so a pass never spends more than
            // remains or more than the current level needs.
            int toSpendNow = ClampInt(cap - ooblet.XP, totalXPToSpend);

            yield return StartCoroutine(MeterFill(ooblet.XP, toSpendNow, cap));

            ooblet.ApplyXPEarned(toSpendNow);
            totalXPToSpend -= toSpendNow;
        }

        yield return new WaitForSeconds(1.5f);

        // Comparing against the level saved before the loop decides which panel takes over from
        // here.
        if (ooblet.level > originalLevel)
        {
            yield return new WaitForSeconds(1f);

            BeginClose();

            UIManager.I().GetPanel<UI_OobletLevelUp>().Init(ooblet, originalLevel);
        }
        else
        {
            BeginClose();

            earnRoutineInProgress = false;
        }
    }

    int ClampInt(int amt, int cap)
    {
        if (amt > cap)
            return cap;
        else
            return amt;
    }

    IEnumerator ShowMessage(int xpEarned)
    {
        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(
            ooblet.nickName + " earned " + xpEarned.ToString() + "xp!",
            BattleLibrary.Get().moveNameKapow,
            BattleLibrary.Get().moveNameDeets
            );

        yield return new WaitForSeconds(wait2);
    }

    IEnumerator MeterFill(int startXP, int spend, int cap)
    {
        // The meter climbs at fillRate XP per second and stops exactly at fillTo. For example,
        // with fillRate 40, spending 20 XP takes about half a second.
        int fillTo = startXP + spend;

        float fill = startXP;

        AudioManager.I().PlaySequence(AudioLibrary.Get().XPFill);

        while (fill < fillTo)
        {
            fill += Time.deltaTime * fillRate;

            if(fill > fillTo)
            {
                fill = fillTo;
            }

            meter.HardSet(fill, cap);

            // Both text fields show the rounded running value while the meter fills.
            xpText[0].text = Mathf.RoundToInt(fill).ToString();
            xpText[1].text = xpText[0].text;

            yield return null;
        }

        yield return new WaitForSeconds(.5f);
    }
}
