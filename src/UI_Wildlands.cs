/*
 * Runs the wildlands panel: the current challenge with its countdown, the level meter with the
 * next level's reward, and the list of ooblets deposited there. Refresh and DrawChallenge read
 * WildlandsChallenge.Get(false), level and points come from WorldManager, and targets come from
 * WildlandsSystemLibrary. Completing a challenge through DoneBtn animates the meter in MeterInc.
 * When a level-up is flagged, RenderReward opens the level-up panel, and closing that panel
 * triggers GiveReward. Closing through CloseUI also restores the default camera and normal game
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Wildlands : UI_Panel, IRecordInstance
{
    public static UI_Wildlands instance;
    public ContainedText challengeHeader;
    public ContainedText challengeDetails;
    public TMPro.TMP_Text curLevel;
    public TMPro.TMP_Text nextLevel;
    public TMPro.TMP_Text points;
    private WildlandsChallenge c;
    public UI_LinearMeter pointsMeter;
    public AltButtonJuice2 doneChallengeBtn;

    public GameObject challengeContainer;
    public GameObject noChallengeContainer;
    public GameObject ready;
    public GameObject checkbox;

    public float speeeed;
    public ContainedText rewardName1;
    public TMPro.TMP_Text rewardName2;
    public Image rewardSprite;
    public OobletListRenderer oobletList;

    public const bool discreteRewardsInsteadOfPointsTowardsLevels = true;
    public GameObject rewardSection;
    private bool earning;

    public GameObject meterSection;
    public GameObject endsSoon;
    public GameObject beginsSoon;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init()
    {
        Refresh();
        // The meter is hard-set to stored progress and hidden when no further level exists. The
        // deposited list is created if null before it is handed to the list renderer.
        RenderMeter(WorldManager.I().wildlandsPoints, WildlandsSystemLibrary.Get().PointsTarget(WorldManager.I().wildlandsLevel), WorldManager.I().wildlandsLevel, true, true);
        if (OobletManager.I().depositedOobletsInWildlands == null)
        {
            OobletManager.I().depositedOobletsInWildlands = new List<OobletStats>();
        }
        oobletList.Init(OobletManager.I().depositedOobletsInWildlands, "", "retrieve");
        oobletList.SetAltSubmitAction(RetrieveOoblet);
        oobletList.Refresh(OobletManager.I().depositedOobletsInWildlands);
        oobletList.transform.parent.GetComponent<MyContentSizeFitter>().Resize(true);
    }

    private void RetrieveOoblet(OobletStats obj)
    {
        // The ooblet is spawned at the player before it tries to join the entourage. If joining
        // fails, the spawned object is destroyed, its world link is cleared and the panel stays
        // open.
        GameObject oob = obj.oobletType.SpawnOoblet(obj, Player.instance.transform.position, Quaternion.identity);
        bool added = UI_HomebuddyDialog.JoinEntourage(obj);
        if (added == false)
        {
            obj.oobletInWorld = null;
            Destroy(oob);
            return;
        }
        CloseUI();
    }

    private void OnGUI()
    {
        // This button is editor-only. It clears the current challenge, requests a new one with
        // Get(true) and closes the panel.
        if (Application.isEditor && GUILayout.Button("make"))
        {
            CameraLerp.InstantDefault();
            GameManager.I().GoToNormalState();
            QuestManager.I().wildlandsChallenge = null;
            c = WildlandsChallenge.Get(true);
            base.BeginClose();
        }
    }
    public void Button_AddAnOoblet()
    {
        OobletDepositInteractor de = UnityEngine.Object.FindObjectOfType<OobletDepositInteractor>();
        if (de != null)
        {
            de.StartCoroutine(de.ChooseOobletRoutine_UI());
        }
    }

    /// <summary>
    /// Animates the meter from the stored level and points, adding speeeed points per unscaled
    /// second until byAmt is used up. Whenever the current target is reached, it wraps the points
    /// to zero and advances the level. Afterwards the meter is redrawn from stored values, and a
    /// pending level-up opens the level-up panel; the earning flag blocks cancel until then.
    /// </summary>
    private IEnumerator MeterInc(int byAmt)
    {
        
        earning = true;
        int level = WorldManager.I().wildlandsLevel;
        float curPoints = WorldManager.I().wildlandsPoints;
        float remainingPoints = byAmt;
        this.pointsMeter.sound = true;
        while (remainingPoints >= 0)
        {
            int adjustedTargetAmount = WildlandsSystemLibrary.Get().PointsTarget(level);
            // For example, with speeeed 10, 25 points take about 2.5 seconds regardless of frame
            // rate; the loop ends only once remainingPoints drops below zero.
            float ptsThisFrame = 1 * Time.unscaledDeltaTime * speeeed;
            remainingPoints -= ptsThisFrame;
            curPoints += ptsThisFrame;
            if (curPoints >= adjustedTargetAmount)
            {
                curPoints = 0;
                level++;
            }
            RenderMeter(curPoints, adjustedTargetAmount, level, false);
            yield return null;
        }
        this.pointsMeter.sound = false;
        Refresh();
        RenderMeter(WorldManager.I().wildlandsPoints, WildlandsSystemLibrary.Get().PointsTarget(WorldManager.I().wildlandsLevel), WorldManager.I().wildlandsLevel, false);
        if (WildlandsChallenge.levelUpHappened)
        {
            RenderReward();
        }
        earning = false;
    }
    private void RenderMeter(float curPoints, int targetPoints, int lvl, bool hard,bool hideIfNoMoreLevels = false)
    {
        // Levels are stored zero-based and shown one-based: lvl 8 shows Level 9 with next Level
        // 10. At lvl 9 the next level is 11, which marks the last level, so the next label is
        // blanked.
        int currentLevel = lvl + 1;
        int nextLevel = lvl + 2;
        bool lastLvlIn = false;
        if (nextLevel >= 11)
        {
            lastLvlIn = true;
        }
        this.RenderReward(nextLevel, WildlandsChallenge.Get(false));
        // The reward preview is drawn before this check, so it updates even when the meter section
        // is hidden.
        if (hideIfNoMoreLevels & lastLvlIn)
        {
            meterSection.SetActive(false);
            return;
        }
        meterSection.SetActive(true);
        if (hard)
        {
            pointsMeter.HardSet(curPoints, targetPoints);
        }
        else
        {
            pointsMeter.SetValues(curPoints, targetPoints);
        }
        curLevel.text = "Level n".Replace("n", currentLevel.ToString());
        this.nextLevel.text = lastLvlIn? "" : "Level n".Replace("n", nextLevel.ToString());
        points.text = Mathf.FloorToInt(curPoints).ToString() + "/" + targetPoints.ToString();
    }

    /// <summary>
    /// Shows the reward for the given display level. Levels 3, 4, 5, 7, 8 and 9 use the library
    /// reward at that index, and 2, 6 and 10 name a wildlands area. Any other level shows the
    /// challenge's custom reward, moving the section, or nothing when there is no challenge. The
    /// section is hidden whenever the resulting text is empty.
    /// </summary>
    private void RenderReward(int level, WildlandsChallenge chall)
    {
        RectTransform noReward = this.rewardSection.transform as RectTransform;
        noReward.anchoredPosition = new Vector2(-11.04696f, -407.893f);
        string rStr  = "";
        rewardSprite.transform.localScale = Vector3.one;
        switch (level)
        {
            case 3:
                rStr = WildlandsSystemLibrary.Get().rewards[3].DisplayName();
                WildlandsSystemLibrary.Get().rewards[3].DrawSprite(rewardSprite);
                break;
            case 4:
                rStr = WildlandsSystemLibrary.Get().rewards[4].DisplayName();
                WildlandsSystemLibrary.Get().rewards[4].DrawSprite(rewardSprite);
                break;
            case 5:
                rStr = WildlandsSystemLibrary.Get().rewards[5].DisplayName();
                WildlandsSystemLibrary.Get().rewards[5].DrawSprite(rewardSprite);
                break;
            case 7:
                rStr = WildlandsSystemLibrary.Get().rewards[7].DisplayName();
                WildlandsSystemLibrary.Get().rewards[7].DrawSprite(rewardSprite);
                break;
            case 8:
                rStr = WildlandsSystemLibrary.Get().rewards[8].DisplayName();
                WildlandsSystemLibrary.Get().rewards[8].DrawSprite(rewardSprite);
                break;
            case 9:
                rStr = WildlandsSystemLibrary.Get().rewards[9].DisplayName();
                WildlandsSystemLibrary.Get().rewards[9].DrawSprite(rewardSprite);
                break;
            case 2:
                rStr = "Spicyspear Scrub";
                rewardSprite.sprite = GraphicsLibrary.Get().trafficCone;
                break;
            case 6:
                rStr = "Droneydrip Pond";
                rewardSprite.sprite = GraphicsLibrary.Get().trafficCone;
                break;
            case 10:
                rStr = "Nurnycrop Crag";
                rewardSprite.sprite = GraphicsLibrary.Get().trafficCone;
                break;
            default:
                if(chall == null)
                {
                    rStr = "";
                    rewardSprite.sprite = null;
                }
                else
                {
                    rStr = chall.customReward.Description_Item();
                    chall.customReward.DrawSprite(rewardSprite);
                    noReward.anchoredPosition = new Vector2(223.6f, -169.68f);
                }
                break;
        }

        this.rewardSection.SetActive(rStr != "");
        rewardName1.SetText(rStr);
        rewardName2.text = rStr;

    }

    public void Refresh()
    {
        c = WildlandsChallenge.Get(false);
        // A finished challenge counts as none, and an active one is marked seen as soon as it is
        // displayed.
        bool noChallenge = c == null || c.done;
        if (!noChallenge)
        {
            c.seen = true;
        }
        RefreshEndsSoon(noChallenge, c);
        challengeContainer.SetActive(!noChallenge);
        noChallengeContainer.SetActive(noChallenge);
        doneChallengeBtn.transform.parent.gameObject.SetActive(!noChallenge);
        if (!noChallenge)
        {
            DrawChallenge();
        }

    }

    private void RefreshEndsSoon(bool noChallenge, WildlandsChallenge challenge)
    {
        endsSoon.SetActive(!noChallenge);
        beginsSoon.SetActive(noChallenge);
        if (noChallenge == true)
        {
            // With no challenge, the countdown target is now fast-forwarded with
            // FastForwardUntilTime(360). An active challenge counts down to its endsOnDay at 360.
            OobletsTime begins = OobletsTime.Now();
            begins.FastForwardUntilTime(360);
            DrawTime(beginsSoon, begins, "a new challenge will begin in [n] [unit]");
            return;
        }
        DrawTime(endsSoon, new OobletsTime(challenge.endsOnDay,360), "this challenge will end in [n] [unit]");
    }

    private void DrawTime(GameObject timeRender, OobletsTime t, string text)
    {
        // Ticks are divided by 1440 to get days. Under one day, counts over 60 ticks show floored
        // minutes (ticks / 60) and the rest show ticks as seconds; otherwise whole days are shown.
        // For example, 3000 ticks gives 2 days, 90 gives 1 minute and 45 gives 45 seconds. The
        // bounce runs when under two days remain, and a count of 1 picks the singular unit.
        int ticks = t.AsTicks() - OobletsTime.Now().AsTicks();
        float days = ticks * 1f / 1440f;

        bool aboveOneDay = days < 1;
        bool aboveOneMinute = ticks > 60;
        bool aboveTwoDays = days < 2;
        BounceNotification b = timeRender.GetComponentInChildren<BounceNotification>();
        if (b != null)
        {
            b.enabled = aboveTwoDays;
        }
        ContainedText cd = timeRender.GetComponentInChildren<ContainedText>();
        string unit = "";
        string units = "";
        int count = 0;
        if (aboveOneDay)
        {
            if (aboveOneMinute)
            {
                unit = "minute";
                units = "minutes";
                count = Mathf.FloorToInt(ticks / 60f);
            }
            else
            {
                unit = "second";
                units = "seconds";
                count = ticks;
            }
        }
        else
        {
            unit = "day";
            units = "days";
            count = Mathf.FloorToInt(days);
        }
        cd.SetText(text.Replace("[unit]", count == 1 ? unit : units).Replace("[n]", count.ToString()));
    }

    public override void OnPanelIsClosing()
    {
        OobletDepositInteractor.TryRefreshBounce();
    }

    private void RenderReward()
    {
        // The level-up flag is cleared first so the reveal shows once. The reward itself is
        // granted in GiveReward when the level-up panel closes.
        WildlandsChallenge.levelUpHappened = false;
        UIManager.I().GetPanel<UI_GenericModal>(null, 2);
        
        string ordinal = ("Level n".Replace("n", (WorldManager.I().wildlandsLevel + 1).ToString()));
        UIManager.I().GetPanel<UI_PlayerLevelUp>(null).Init_Generic("Wildlands Level Up!", ordinal);
        UI_PlayerLevelUp.instance.onClose = GiveReward;
    }
    private void GiveReward()
    {
        // The reward index is the stored level plus one. Out-of-range levels use the fallback
        // reward, and a nullReward type grants nothing. Levels 2, 6 and 10 also queue unlock
        // alerts for the same levels RenderReward labels with area names.
        int level = WorldManager.I().wildlandsLevel + 1;
        Reward r = null;
        if (HelperMonkey.OutOfRange(level, WildlandsSystemLibrary.Get().rewards.Length))
        {
            r = WildlandsSystemLibrary.Get().fallbackReward;
        }
        else
        {
            r = WildlandsSystemLibrary.Get().rewards[level];
        }
        if (r != null && r.rewardType == Reward.RewardType.nullReward)
        {
            r = null;
        }
        if (r != null)
        {
            UIManager.I().GetPanel<UI_JunkGet_Simple>(null).Go(new Reward[] { r }, NPCName.nobody);

        }

        switch (level)
        {
            case 6:
                UI_QueuedAlert.NewAlert_B("The wildlands fishing area is now accessible!");
                break;
            case 10:
                UI_QueuedAlert.NewAlert_B("The wildlands nurny mine is now accessible!");
                break;
            case 2:
                UI_QueuedAlert.NewAlert_B("A rare item can now be found in the wildlands!");
                break;
            default:
                break;
        }
    }
    private void DrawChallenge()
    {
        string header = c.Header();
        string detail = c.Details();
        challengeHeader.SetText(header);
        challengeDetails.SetText(detail);
        // The done button is enabled, and the ready marker and checkbox shown, only when the
        // challenge reports it can be completed.
        bool really = c.ReadyToBeDone();
        if (really)
        {
            this.doneChallengeBtn.UnDisable();
        }
        else
        {
            this.doneChallengeBtn.Disable();
        }
        ready.SetActive(really);
        checkbox.SetActive(really);

    }

    private void Update()
    {
        // Cancel is blocked while the meter animation runs and during open or close transitions.
        if (earning)
        {
            return;
        }
        if (closing || opening)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            CloseUI();
        }
       
    }

    private void CloseUI()
    {
        CameraLerp.InstantDefault();
        GameManager.I().GoToNormalState();
        base.BeginClose();
    }

    public void DoneBtn()
    {
        if (this.closing || this.opening)
        {
            return;
        }
        if (c == null)
        {
            return;
        }
        if (!c.ReadyToBeDone())
        {
            return;
        }
        // StartCoroutine runs MeterInc up to its first yield immediately, so the coroutine reads
        // level and points before c.BeDone() runs. Refresh then redraws the challenge state.
        this.StartCoroutine(MeterInc(25));
        c.BeDone();
        this.Refresh();
    }
    /// <summary>
    /// Closes the recorded panel if one exists and is not already closing.
    /// </summary>
    public static void CloseIfNotClosed()
    {
        if (instance != null)
        {
            if (instance.closing == false)
            {
                instance.BeginClose();
            }
        }
    }
}
