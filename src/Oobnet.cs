/*
 * Runs a timed launch sequence: it switches the game to the cutscene state, after one second
 * points the camera at camTarget, and after another second opens the Oobnet UI panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Oobnet : MonoBehaviour
{
    public Transform camTarget;
    public Transform pcTarget;

    public void LaunchOobnet()
    {
        StartCoroutine(OobnetLaunchRoutine());
    }

    IEnumerator OobnetLaunchRoutine()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        yield return new WaitForSeconds(1);
        CameraLerp.instance.ChangeTarget(camTarget, false);
        CameraLerp.instance.SwitchState("lookingAtOobnet");
        
        yield return new WaitForSeconds(1);

        UIManager.I().GetPanel<UI_Oobnet>();
    }
}
