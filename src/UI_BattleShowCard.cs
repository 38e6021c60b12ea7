/*
 * Deals played move cards onto a stack and sweeps them away again. Go clones the template
 * renderer, renders the move onto the clone, and tweens it from the off point to the on point
 * while rotating it. num counts cards since the last reset and offsets each new card. Reset tweens
 * every clone back off and leaves the template alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class UI_BattleShowCard : UI_Panel, IRecordInstance {
    public static UI_BattleShowCard instance;

    public static void ResetIfRunning() {
        // Cards are cleared in any state except while the opponent is choosing or either side is
        // performing a move.
        switch (BattleHandler.I().battleState_new) {
            case BattleHandler.BattleState.opponentChooseMove:
            case BattleHandler.BattleState.playerPerformMove:
            case BattleHandler.BattleState.opponentPerformMove:
                break;
            default:
                if (instance != null) {
                    instance.Reset();
                }
                break;
        }
    }

    public void RecordInstance() {
        instance = this;
    }

    public UI_BattleMoveRenderer2 mrenderer;
    public RectTransform off;
    public RectTransform on;
    public float dur1;
    public float dur2;
    public float wait;
    public EaseType et1;
    public EaseType et2;
    public Vector3 eulOn;
    public Vector3 eulOff;

    public int num = 0;
    public Vector3 offset;

    public void Go(MoveInBattle move) {
        var inst = Instantiate(mrenderer.gameObject, mrenderer.transform.parent).transform;
        inst.GetComponent<UI_BattleMoveRenderer2>().Render3D(move.move,
            false,
            move, move.level);
        Animate(inst);
    }

    private void Animate(Transform inst) {
        inst.position = off.position;
        inst.eulerAngles = eulOff;
        // Each card lands further along Vector3.back and offset; for example, with num = 2 the
        // target is on.position + (0, 0, -2) + 2 × offset.
        inst.ZKpositionTo(on.position + Vector3.back * num + offset * num, dur1).setEaseType(et1).start();
        EulerHelper(inst, eulOff, eulOn, dur1, et1);
        num++;
    }

    private void Reset() {
        var all = GetComponentsInChildren<UI_BattleMoveRenderer2>();
        for (int i = 0; i < all.Length; i++) {
            if (all[i] == mrenderer) {
                continue;
            }
            var t = all[i].transform;
            t.ZKpositionTo(off.position, dur2).setEaseType(et2).start();
            EulerHelper(t, eulOn, eulOff, dur2, et2);
        }

        // Resetting num makes the next card land on the on point again.
        num = 0;
    }

    private void EulerHelper(Transform t, Vector3 origEul, Vector3 eul, float dur, EaseType et) {
        StartCoroutine(EulerHelper_R(t, origEul, eul, dur, et));
    }

    private IEnumerator EulerHelper_R(Transform t, Vector3 origEul, Vector3 eul, float dur, EaseType et) {
        // A new transform created at the world origin has its y eased from 0 to 1, and that eased
        // value is used as the lerp fraction, so the Euler rotation follows the same ease curve as
        // the position tween.
        var invisibleTransform = new GameObject().transform;
        var tw = invisibleTransform.ZKpositionTo(Vector3.up, dur).setEaseType(et);
        tw.start();
        while (tw.isRunning()) {
            float f = invisibleTransform.position.y;
            t.eulerAngles = Vector3.Lerp(origEul, eul, f);
            yield return null;
        }
        // The end angles are set exactly after the tween stops, since the last frame inside the
        // loop may fall short of 1.
        t.eulerAngles = eul;
    }
}
