/*
 * Sends the player to another scene through two sets of spherical zones. state is 0 when outside,
 * 1 inside the indication radii, where the camera switches to camSet and camTarget after saving
 * the previous setting, and 2 inside the switch radii, which starts the scene load. Update stops
 * checking once a load has begun or while leadsToScene is listed in WorldManager.blockedScenes.
 * The static helpers add scenes to that list and remove them.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class AreaTriggerToScene3 : MonoBehaviour
{
    //the first radius in this trigger area changes the camera to look somewhere else

    public Transform[] indicationRadii;

    /*Secondly the second radius changes the camera even more! This is the trigger that switches the scene. The camera functions so that it stays away from you a bit before actually changing the scene*/
    public Transform[] switchRadii;

    /// <summary>
    /// Saved on entering state 1 and restored on falling back to state 0.
    /// </summary>
    CameraSetting lastKnownSetting;
    Transform lastKnownCameraTarget;

    public CameraSetting camSet;
    public Transform camTarget;

    bool sceneIsChanging;
    public SceneTag leadsToScene;

    int state = 0;

    // Update is called once per frame
    void Update()
    {
        if (sceneIsChanging)
        {
            return;
        }
        if (SceneIsBlocked()) return;

        if (state == 0)
        {
            // In state 0 the indication radii are checked first; being inside both only gives
            // state 1 this frame, and the state 1 branch moves on to 2 next frame.
            if (PlayerIsInsideTrigger(indicationRadii))
            {
                state = 1;
                SwitchState();
                return;
            }
            else if (PlayerIsInsideTrigger(switchRadii))
            {
                state = 2;
                SwitchState();
                return;
            }
        }

        if (state == 1)
        {
            // Leaving the indication radii returns to state 0 even inside a switch radius; the
            // state 0 branch then picks up the switch next frame.
            if (!PlayerIsInsideTrigger(indicationRadii))
            {
                state = 0;
                SwitchState();
            }
            else if (PlayerIsInsideTrigger(switchRadii))
            {
                state = 2;
                SwitchState();
            }

        }
    }

    public bool SceneIsBlocked() //has a cutscene critical to the story been completed that bluckdes the travel to this scene?
    {
        return SceneBlocked(leadsToScene);
    }

    public static bool SceneBlocked(SceneTag which)
    {
        // A missing list means no scene is blocked.
        if (WorldManager.I().blockedScenes == null) return false;
        return WorldManager.I().blockedScenes.Contains(which);
    }

    public static void BlockThisScene(SceneTag scene)
    {
        // The list is created when first needed, and a scene is added only once.
        if (WorldManager.I().blockedScenes == null) WorldManager.I().blockedScenes = new List<SceneTag>();
        if (WorldManager.I().blockedScenes.Contains(scene)) return;
        else WorldManager.I().blockedScenes.Add(scene);
    }

    public static void UnblockThisScene(SceneTag scene)
    {
        if (WorldManager.I().blockedScenes == null) return;
        if (WorldManager.I().blockedScenes.Contains(scene)) WorldManager.I().blockedScenes.Remove(scene);
    }

    void SwitchState()
    {
        if (state == 0)
        {
            // If state 1 was never entered, nothing was saved, so the default camera and player
            // target are used.
            if (lastKnownSetting != null)
            {
                CameraLerp.instance.SwitchState(lastKnownSetting);
                CameraLerp.instance.ChangeTarget(lastKnownCameraTarget, false);
            }
            else
            {
                CameraLerp.instance.DefaultState();
                CameraLerp.instance.ChangeTargetToPlayer();
            }
        }
        if (state == 1)
        {
            lastKnownSetting = CameraLerp.instance.cameraSetting;
            lastKnownCameraTarget = CameraLerp.instance.cameraTarget;
            // camSet is given the current camera orientation before it is applied, so only its
            // other values change the view.
            camSet.orientation = lastKnownSetting.orientation;
            CameraLerp.instance.SwitchState(camSet);
            CameraLerp.instance.ChangeTarget(camTarget, false);
        }
        if (state == 2)
        {
            SwitchScene();
        }
    }

    void SwitchScene()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        // Set before the load begins so Update returns early from now on; the transition fades 0.4
        // seconds each way.
        sceneIsChanging = true;
        GameManager.I().sceneTransition = new SceneTransition(leadsToScene, 0.4f, 0.4f, SceneTransition.TravelMode.walk);
        GameManager.I().BeginLoadScene();
    }

    bool PlayerIsInsideTrigger(Transform[] radii)
    {
        if (Player.instance == null) return false;
        for (int i = 0; i < radii.Length; i++)
        {
            // Each radius is a sphere with a diameter equal to its x world scale; a scale of 6
            // means the player must be within 3 units of its center.
            if (Vector3.Distance(radii[i].transform.position, Player.instance.transform.position) < radii[i].lossyScale.x * 0.5f) return true;
        }
        return false;
    }
}
