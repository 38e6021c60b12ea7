/*
 * Plays a scripted camera fly-through. For each step, the camera snaps to a temporary hook placed
 * at the step's transform, the hook glides forward, and the shot holds before the next step. The
 * game stays in cutscene state throughout, and the scene's name appears as the second step begins.
 * Afterwards the camera returns to the player, unless another cutscene follows.
 */
using Prime31.ZestKit;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FancyCameraMovement : MonoBehaviour
{
    [System.Serializable]
    public class MovementStep
    {

        public Transform hook;
        public CameraSetting setting;
        public float time;
        public float speed;
        public EaseType easeType;
        public float hold = 1;

    }



    public MovementStep[] movementSteps;
    /// <summary>
    /// Static request flag: when it is set, the next instance's Start plays the sequence once, and
    /// the flag is then cleared.
    /// </summary>
    public static bool dogo = false;
    public static bool isGoing = false;
    public bool cutsceneAfterThis;

    public void Go(bool withText = true)
    {
        StartCoroutine(Go_Routine(withText));
    }

    public static FancyCameraMovement instance;
    public void Start()
    {
        instance = this;
        if (dogo)
        {
            isGoing = true;
            Go();
        }
        dogo = false;
    }

    IEnumerator Go_Routine(bool withText)
    {
        isGoing = true;
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);

        Transform camhook = new GameObject().transform;

        for(int i = 0; i < movementSteps.Length; i++)
        {

            if (i == 1 & withText)
            {
                string kapow = SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneVisualName;
                UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(kapow, GraphicsLibrary.Get().sceneIntroKapow, GraphicsLibrary.Get().sceneIntroKapowDeets);
            }


            MovementStep ms = movementSteps[i];

            camhook.transform.position = ms.hook.position;
            camhook.transform.rotation = ms.hook.rotation;

            CameraLerp.instance.ChangeTarget(camhook);
            CameraLerp.instance.SwitchState(ms.setting);
            CameraLerp.instance.InstantSnapToState();

            // The forward distance is time × speed: a 3 s step at speed 2 moves 6 units along the
            // hook's forward axis.
            float distance = ms.time * ms.speed;

            var dog = camhook.ZKpositionTo(camhook.position + camhook.forward * distance, ms.time).setEaseType(ms.easeType);
            dog.start();

            while(dog.isRunning())
                yield return null;

            // The hold uses scaled time, so it stretches or pauses with Time.timeScale.
            yield return new WaitForSeconds(ms.hold);
        }

        // With cutsceneAfterThis set, the camera stays on the last hook and the game state stays
        // cutscene.
        if (!cutsceneAfterThis)
        {

            CameraLerp.instance.DefaultState();
            CameraLerp.instance.ChangeTargetToPlayer();
            CameraLerp.instance.InstantSnapToState();

            yield return new WaitForSeconds(1);
            GameManager.I().TransitionState(GameManager.GameState.normal, 0);

        }

        isGoing = false;

    }

    private void OnGUI()
    {
        if (!DeveloperSettings.Get().allowOnGUIDebug)
            return;

        if (GUILayout.Button("yoyoyo"))
            Go();

    }
}
