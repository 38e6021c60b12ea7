/*
 * Plays the level-up celebration that UI_OobletEarnXP opens with the ooblet and its level before
 * the gain. FullCoroutine shows the kapow text, switches the camera, spawns effects and plays the
 * happy reaction. It then counts the displayed level up step by step and only afterwards shows the
 * default button. Done offers any newly unlocked move through UI_JunkGet_BattleMove, or clears
 * UI_OobletEarnXP.earnRoutineInProgress when there is none, and then closes the panel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class UI_OobletLevelUp : UI_Panel, IRecordInstance
{
    public static UI_OobletLevelUp instance;

    OobletStats ooblet;

    public float spinSpeed;

    bool showingCreature;

    public float duration1, duration2, duration3, duration4;

    public EaseType ease1, ease2, ease3;

    public float wait1, wait2, wait3, wait4;

    public CanvasGroup creatureDataCanvasGroup;

    public TMP_Text maxHP;

    public UI_LinearMeter hpMeter;

    public TMP_Text creatureLevel;

    GameObject levelUpEffect;

    public void RecordInstance()
    {
        instance = this;
    }

    public override void OnPanelIsClosing()
    {
        // The level-up particles are stopped on close, so they do not keep emitting once the panel
        // is gone.
        if(levelUpEffect != null)
        {
            levelUpEffect.GetComponent<ParticleSystem>().Stop();
        }
    }

    public IEnumerator FullCoroutine()
    {
        yield return new WaitForSeconds(.4f);

        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(
             "LEVEL UP!",
             GraphicsLibrary.Get().levelUpKapow,
             GraphicsLibrary.Get().levelUpKapowDeets
        );

        CameraLerp.instance.SwitchState("levelUp");

        Instantiate(GraphicsLibrary.Get().eatEffect, ooblet.oobletInWorld.transform.position, Quaternion.identity);

        levelUpEffect = Instantiate(GraphicsLibrary.Get().levelUpEffect, ooblet.oobletInWorld.transform.position, GraphicsLibrary.Get().levelUpEffect.transform.rotation);


        ooblet.OC().PlayHappy();
        ooblet.OC().AnimateFace(ooblet.oobletType.happyFace);        


        yield return StartCoroutine(FadeInData());



        // The button appears only once the level counter has finished.
        defaultButton.SetActive(true);
    }

    public void Init(OobletStats ms, int o)
    {
        // The number of count-up steps. For example, going from level 5 to level 7 gives 2.
        timesLeveledUp = ms.level - o;
        originalLevel = o;

        // Kept hidden until FullCoroutine reaches its end.
        defaultButton.SetActive(false);

        ooblet = ms;

        StartCoroutine(FullCoroutine());
    }

    int timesLeveledUp, originalLevel;

    IEnumerator FadeInData()
    {
        // The fade is started but not awaited, so the level counting begins right away.
        creatureDataCanvasGroup.ZKalphaTo(1f, .3f).setIsTimeScaleIndependent().start();

        creatureLevel.text = "lvl " + originalLevel.ToString();

        // For example, with an original level of 5 and two level-ups, the label shows "lvl 5",
        // then "lvl 6" after 0.5 s, then "lvl 7" after another 0.5 s.
        for (int i = 0; i < timesLeveledUp; i++)
        {
            yield return new WaitForSecondsRealtime(0.5f);

            creatureLevel.text = "lvl " + (originalLevel + i + 1).ToString();
        }

        yield return null;
    }

    IEnumerator DisplayCreature()
    {
        yield return new WaitForSecondsRealtime(wait3);

        AudioManager.I().PlaySequence(AudioLibrary.Get().levelUp);

        Animator animator = gameObject.GetComponentInChildren<Animator>();

        animator.enabled = true;
        animator.speed = spinSpeed;

        showingCreature = true;
    }

    void Update()
    {
    }



    public void Done()
    {
        // Whether a move is unlocked decides which side ends the XP flow. Here it either hands off
        // to the move panel or clears the flag itself.
        var move = ooblet.UnlockNextMove();

        if(move != null)
        {
            UIManager.I().GetPanel<UI_JunkGet_BattleMove>().Go(
            new BattleMove_New[] { move },
            ooblet.oobletType.species.ToString() + " got a",
            "new move!"
            );
        }
        else
        {
            UI_OobletEarnXP.earnRoutineInProgress = false;
        }

        BeginClose();
    }
}
