/*
 * Shows an NPC's portrait, name and a two-bar friendship meter, animates a points gain, and closes
 * itself once allowed. Init draws the static view, sets cantClose and starts FullRoutine, which
 * fills the meter, can refill it from zero for a second stage, and then clears cantClose. Update
 * closes the panel on any frame where cantClose is false and the game is not in dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using UnityEngine.UI;
using TMPro;

public class UI_FriendshipHUD : UI_Panel, IRecordInstance
{

    public static UI_FriendshipHUD instance;
    public Image portrait;
    public UI_LinearMeter fastMeter;
    public UI_LinearMeter slowMeter;
    public TMP_Text[] npcName;
    public ContainedText npcName_container;
    public CanvasGroup tooltip;
    public ParticleSystem poof;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// A totalPoints_nextLevel above zero adds a second fill from zero up to that value after the
    /// first fill.
    /// </summary>
    public void Init(int initialPoints, int totalPoints, int totalPoints_nextLevel, NPCName npc)
    {
        JustDusplay(npc, initialPoints);

        // Set before the routine starts so that Update cannot close the panel mid-animation;
        // FullRoutine clears it at the end.
        cantClose = true;
        StartCoroutine(FullRoutine(initialPoints, totalPoints, totalPoints_nextLevel));
    }

    public void JustDusplay(NPCName npc, int currentPoints)
    {
        UI_NewDialogueBubble.DrawNPCName(npc, npcName_container, npcName);
        portrait.sprite = StaticNPCData.Get(npc).portrait;

        // Passing the same value to both bars shows a settled meter with no pending gain.
        Meter(currentPoints, currentPoints);
        portrait.SetNativeSize();
    }

    /// <summary>
    /// fastMeter jumps to the new total while slowMeter holds the old value, so the gap between the
    /// bars shows the gain until slowMeter catches up.
    /// </summary>
    public void Meter(int initialPoints, int totalPoints)
    {
        fastMeter.HardSet(totalPoints, 80f);
        slowMeter.HardSet(initialPoints, 80f);
    }

    IEnumerator IncFX()
    {
        yield return new WaitForSeconds(.5f);
        poof.Play();

        // Tweens from 0 to 1 over .4s, then back to 0 after another half second.
        GetComponentInChildren<NewNewTest>().TweenAmp(0f, 1f, .4f);

        yield return new WaitForSeconds(.5f);
        GetComponentInChildren<NewNewTest>().TweenAmp(1f, 0f, .4f);
    }

    IEnumerator FullRoutine(int meter_from, int meter_to, int meter_to_andThenSome)
    {
        StartCoroutine(IncFX());
        Meter(meter_from, meter_to);
        yield return new WaitForSeconds(.5f);

        // slowMeter now eases up to the new total, closing the gap.
        slowMeter.SetValues(meter_to, 80f);

        yield return new WaitForSeconds(1f);


        tooltip.ZKalphaTo(0f, .5f).start();

        // For example, Init(10, 30, 15) fills the bars from 10 to 30, then after a pause resets
        // them and fills from 0 to 15.
        if (meter_to_andThenSome > 0)
        {
            yield return new WaitForSeconds(1f);
            StartCoroutine(IncFX());
            Meter(0, meter_to_andThenSome);
            yield return new WaitForSeconds(.5f);

            slowMeter.SetValues(meter_to_andThenSome, 80f);
        }


        yield return new WaitForSeconds(1f);


        cantClose = false;
        yield break;
    }

    bool cantClose = false;

    private void Update()
    {
        if (cantClose)
        {
            return;
        }
        // During dialogue the HUD stays on screen even when cantClose is false.
        if (GameManager.I().currentState == GameManager.GameState.dialogue)
        {
            return;
        }
        BeginClose();
    }

    public static void TalkingToDailyNPC(NPCName npc, int currentPoints)
    {
        if (!SystemToggle.Friendship())
        {
            return;
        }


        // cantClose is not set here, so the panel stays up only while the game state is dialogue.
        UIManager.I().GetPanel<UI_FriendshipHUD>().JustDusplay(npc, currentPoints);
    }


}
