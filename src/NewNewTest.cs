/*
 * Oscillates a transform's local rotation or local position using a value from either a sine wave
 * or a looping animation curve. The value is scaled by amplitude and applied only to the axes that
 * are switched on. It runs in Update or LateUpdate depending on lateUpdate. TweenAmp animates
 * amplitude linearly by tweening a hidden helper object's x position with ZestKit and copying it
 * back each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;


public class NewNewTest : MonoBehaviour
{
    public float amplitude = 1f;
    public float ySpeed = 1f;

    public bool doRandomize = true;
    public bool useUnscaledTime;
    public float val;
    public float time;
    public float xMultiplier;
    public float yMultiplier;
    public float zMultiplier;
    public bool x;
    public bool y;
    public bool z;
    public float offset2;
    public bool lateUpdate = false;
    public Mode mode = Mode.rotation;
    public enum Mode
    {
        rotation,
        position
    }
    private Transform tweenHelp;
    void Start()
    {
        if (doRandomize)
        {
            // A random phase keeps instances out of step. It only affects the sine path.
            offset2 = UnityEngine.Random.Range(-0.3f, 0.3f);
        }
    }

    public Vector3 offset;
    public AnimationCurve curveIfApplicable;

    public bool useCurve = false;
    void Do()
    {



        if (useCurve)
        {
            time = Timey() * ySpeed;
            // Wraps the input to [0,1) so the curve repeats every 1/ySpeed seconds. Example:
            // ySpeed 2 at time 1.3 gives 2.6, which wraps to 0.6.
            time = time % 1;
            val = curveIfApplicable.Evaluate(
            time
            );
            val *= amplitude;
        }
        else
        {
            val = amplitude * Mathf.Sin(ySpeed * (Timey() + offset2));
        }


        if (mode == Mode.rotation)
        {
            transform.localRotation = Quaternion.Euler(GetAngle());
            // offset is applied as an extra fixed rotation after the oscillation.
            transform.localRotation *= Quaternion.Euler(offset);
        }
        else
        {
            if (lateUpdate)
            {
                // In LateUpdate mode the oscillation is added on top of whatever set the position
                // earlier in the frame, instead of replacing it.
                transform.localPosition += GetAngle();
                transform.localPosition += offset;
            }
            else
            {
                // In Update mode the local position is overwritten with the oscillation plus
                // offset, so it does not build up.
                transform.localPosition = GetAngle();
                transform.localPosition += offset;

            }
        }
    }

    public void LateUpdate()
    {
        if (!lateUpdate) return;
        Do();
    }

    public void TweenAmp(float from, float to, float time)
    {
        StartCoroutine(TweenAmp_R(from, to, time));
    }

    public IEnumerator TweenAmp_R(float from, float to, float time)
    {
        if (tweenHelp == null)
        {
            // The helper is created once and reused by later tweens.
            tweenHelp = new GameObject().transform;

        }
        // Stops any earlier tween on the helper so two tweens don't fight over amplitude.
        ZestKit.StopOn(tweenHelp, false);
        tweenHelp.position = new Vector3(from, 0, 0);
        ITween<Vector3> iT =
         tweenHelp.
         ZKpositionTo(new Vector3(to, 0, 0), time).
         setIsTimeScaleIndependent().
         setEaseType(EaseType.Linear);
        iT.start();
        while (iT.isRunning())
        {
            // amplitude follows the helper's x for as long as the tween reports it is running.
            amplitude = tweenHelp.position.x;
            yield return null;
        }
    }

    public void Update()
    {
        if (lateUpdate) return;
        Do();
    }

    // We need a three element angle
    Vector3 GetAngle()
    {
        // Disabled axes give zero. Each enabled axis gets val times its own multiplier.
        return new Vector3(
        x ? (val * xMultiplier) : 0,
        y ? (val * yMultiplier) : 0,
        z ? (val * zMultiplier) : 0);
    }
    float Timey()
    {
        // Unscaled time keeps the motion going while timeScale is zero.
        return useUnscaledTime ? Time.unscaledTime : Time.time;
    }
}
