/*
 * Play stops the player's navigation agent and starts FullRoutine. FullRoutine switches
 * GameManager to the cutscene state, runs the coroutine whose name comes from the template, then
 * calls RoutineEnded. RoutineEnded restores the player camera, returns to the normal state and
 * destroys this object, so each event plays once. Play can come from autoPlay in Start, the debug
 * buttons, or the player walking within triggerDistance. The scripted routines read their timings,
 * camera settings and curves from the template by index and their scene objects from `objects`.
 */
using Prime31.ZestKit;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a cutscene coroutine named by the template, switching the game into the cutscene state
/// until the routine finishes and RoutineEnded runs.
/// </summary>
public class CinematicEvent : MonoBehaviour
{
    /// <summary>
    /// Static, so one flag blocks Play on every instance.
    /// </summary>
    public static bool halt = false;
    public GameObject[] objects;
    public CinematicEventTemplate t;
    public ParticleSystem[] particleSystems;
    public float triggerDistance = 5;

    public bool hiddengui = false;
    public bool playing = false;
    public bool autoPlay;
    public bool isTriggerObject;

    void Start()
    {
        if (autoPlay)
        {
            Play();
        }
    }

    void OnGUI()
    {
        // The debug buttons only show in the normal state, so they disappear while a cutscene
        // runs.
        if (GameManager.I().currentState != GameManager.GameState.normal)
            return;

        if (hiddengui)
            return;

        if (GUILayout.Button("play"))
        {
            Play();
        }

        if (GUILayout.Button("PRESS THIS BUTTON TO HIDE THESE BUTTONS, THEN CINEMATIC EVENT CAN BE TRIGGERED BY ALPHANUMERIC KEY '2'"))
        {
            hiddengui = true;
        }

    }
    void Update()
    {
        if (Player.instance == null)
            return;

        if (GameManager.I().currentState != GameManager.GameState.normal)
            return;

        // Distance ignores height; clearing isTriggerObject means the proximity trigger fires only
        // once.
        if (isTriggerObject && HelperMonkey.FlattenedDistance(Player.instance.transform.position, transform.position) < triggerDistance)
        {
            Play();
            isTriggerObject = false;
        }
    }

    public void Play()
    {
        if (halt)
            return;

        // But make sure the player has stopped at least somewhat.
        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.navMeshAgent.velocity = Vector3.zero;

        StartCoroutine(FullRoutine());
    }

    IEnumerator FullRoutine()
    {
        playing = true;

        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        // Starts a method of this component by name, so routineName must match one of the
        // IEnumerator methods below, such as Totem; FullRoutine waits until it finishes.
        yield return StartCoroutine(t.routineName);

        playing = false;
        RoutineEnded();
    }

    public void RoutineEnded()
    {
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.InstantSnapToState();
        GameManager.I().TransitionState(GameManager.GameState.normal);
        // The event object is removed, so it can't be played again.
        Destroy(gameObject);
    }

    public IEnumerator Cemetary()
    {
        // Kept so the camera can be pointed back at its previous target after the close-up.
        var originalTarget = CameraLerp.instance.cameraTarget;
        CameraLerp.instance.ChangeTarget(objects[1].transform, false);
        CameraLerp.instance.SwitchState(t.cameraSettings[0]);
        CameraLerp.instance.InstantSnapToState();

        // ---------------

        yield return new WaitForSeconds(t.values[2]);

        objects[0].transform.ZKlocalEulersTo(new Vector3(0, 90, 0), t.values[0]).setAnimationCurve(t.curves[0]).start();

        yield return new WaitForSeconds(t.values[0] + t.values[1]);

        // ---------------

        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTarget(originalTarget, false);
        CameraLerp.instance.InstantSnapToState();

        yield return new WaitForSeconds(t.values[3]);

        // The rotated object snaps back only after the camera has returned and values[3] has
        // passed.
        objects[0].transform.localEulerAngles = Vector3.zero;

    }

    public IEnumerator Totem()
    {
        PlayParticleEffects();
        var originalTarget = CameraLerp.instance.cameraTarget;
        CameraLerp.instance.ChangeTarget(objects[1].transform, false);
        CameraLerp.instance.SwitchState(t.cameraSettings[0]);
        CameraLerp.instance.InstantSnapToState();

        // Timing slots: values[0] delay, values[1] target local height, values[2] rise duration,
        // values[3] wait before the camera returns.
        yield return new WaitForSeconds(t.values[0]);

        objects[0].transform.ZKlocalPositionTo(new Vector3(0, t.values[1], 0), t.values[2]).setAnimationCurve(t.curves[0]).start();

        yield return new WaitForSeconds(t.values[3]);

        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTarget(originalTarget, false);
        CameraLerp.instance.InstantSnapToState();
    }

    public IEnumerator SpawnOoblet()
    {
        // Waits one frame before reading and swapping the camera target.
        yield return null;
        Debug.Log(CameraLerp.instance.cameraTarget.transform);
        PlayParticleEffects();
        var originalTarget = CameraLerp.instance.cameraTarget;
        CameraLerp.instance.ChangeTarget(objects[0].transform, false);
        CameraLerp.instance.SwitchState(t.cameraSettings[0]);
        CameraLerp.instance.InstantSnapToState();

        yield return new WaitForSeconds(t.values[0]);

        CameraLerp.instance.SwitchState(t.cameraSettings[1]);
        yield return new WaitForSeconds(t.values[1]);

        // Shrinks this event's own object to zero; once the routine ends, RoutineEnded destroys
        // it.
        transform.ZKlocalScaleTo(Vector3.zero, t.values[2]).setAnimationCurve(t.curves[0]).start();

        yield return new WaitForSeconds(t.values[3]);
    }

    public void PlayParticleEffects()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Play();
        }
    }
}
