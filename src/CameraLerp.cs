/*
 * Moves a camera rig each frame toward a pose built from the current CameraSetting and a followed
 * Transform. Update first places a separate audio listener. It then reads right-stick offsets,
 * advances any setting animation, computes target position and rotations in CamValues, and eases
 * toward them in Lerp. The rig root carries position and yaw, pitchController carries pitch, and
 * cameraTransform carries height, zoom distance and twist through its local values. SwitchState
 * and ChangeTarget pick what is tracked, InstantSnapToState skips the easing, and static helpers
 * route through the instance set in Awake.
 */
using System.Collections;
using UnityEngine;

public class CameraLerp : MonoBehaviour
{
    public static CameraLerp instance;
    public float positionalLerpSpeed;
    public float rotationalLerpSpeed;
    public Transform cameraTarget;
    private Vector3 target;
    public CameraSetting cameraSetting;
    public Transform pitchController;
    public Transform twistController;
    Quaternion targetTwistRotation;
    Quaternion targetPitchRotation;
    Vector3 targetCameraPosition;
    Quaternion targetRotation;
    public Transform cameraTransform;
    Camera cam;
    GameObject[] cameraHalters;
    AreaTriggerToScene2[] cameraHalters2;
    private bool ready;
    public CustomShake shaker;
    private Transform al;
    private Vector3 directionalOffset;

    private void Awake()
    {
        // The child listener is replaced by one on a new unparented object, which Update keeps
        // positioned itself.
        Destroy(GetComponentInChildren<AudioListener>());
        al = new GameObject().transform;
        al.gameObject.AddComponent<AudioListener>();


        instance = this;
        cam = Camera.main;
        // Halters are gathered once, so objects tagged or spawned later are never checked by
        // InsideHalter.
        cameraHalters = GameObject.FindGameObjectsWithTag("cameraHalter");
        cameraHalters2 = FindObjectsOfType<AreaTriggerToScene2>();
        cam.nearClipPlane = 0.15f;
    }

    /// <summary>
    /// GUILayout calls only work during an OnGUI pass, so callers need to invoke this from one.
    /// </summary>
    public static void Static_DebugGUI()
    {
        if (instance == null)
        {
            GUILayout.Box("no instance of this class exists yet");
        }
        else
        {
            instance.Instance_DebugGUI();
        }
    }

    /// <summary>
    /// Setting, then target, then snap: the snap reads both, so it must run last. Every static
    /// helper here dereferences instance, so a CameraLerp must have run Awake first.
    /// </summary>
    public static void InstantDefault()
    {
        instance.DefaultState();
        instance.ChangeTargetToPlayer();
        instance.InstantSnapToState();
    }

    /// <summary>
    /// If the name is unknown or free cam is running, SwitchState leaves the setting alone, but the
    /// target change and snap still happen.
    /// </summary>
    public static void InstantSwitch(Transform target, string cameraSetting)
    {
        instance.ChangeTarget(target);
        instance.SwitchState(cameraSetting);
        instance.InstantSnapToState();
    }

    public static void InstantSwitch(Transform target, CameraSetting cameraSetting)
    {
        instance.ChangeTarget(target);
        instance.SwitchState(cameraSetting);
        instance.InstantSnapToState();
    }



    /// <summary>
    /// JsonUtility needs this to be serializable, and FromJsonOverwrite fills the empty-constructor
    /// instance. The cameraSetting field holds the whole setting as a nested JSON string.
    /// </summary>
    [System.Serializable]
    public class SavePositionHelper
    {
        public string cameraSetting;
        public Vector3 pos;
        public Vector3 eulerRot;
        public bool isPlayer;

        public SavePositionHelper(string cs, Vector3 p, Vector3 er, bool isP)
        {
            cameraSetting = cs;
            pos = p;
            eulerRot = er;
            isPlayer = isP;
        }

        public SavePositionHelper()
        {
        }
    }

    public void Instance_DebugGUI()
    {
        if (GUILayout.Button("copy current camera setting to clipboard"))
        {
            string csjson = JsonUtility.ToJson(cameraSetting, true);

            // Recorded so the relative pull can reattach to the live player instead of a fixed
            // pose.
            bool isPlayer = cameraTarget == Player.instance.transform;
            HelperMonkey.Clipboard = JsonUtility.ToJson(new SavePositionHelper(csjson, cameraTarget.position, cameraTarget.eulerAngles, isPlayer), true);
        }
        if (GUILayout.Button("pull camera - relative to player"))
        {
            SavePositionHelper sph = new SavePositionHelper();
            JsonUtility.FromJsonOverwrite(HelperMonkey.Clipboard, sph);
            bool isPlayer = sph.isPlayer;

            // The clipboard values are written into a clone, so the setting object that was
            // referenced stays unchanged.
            this.cameraSetting = Instantiate(cameraSetting);
            JsonUtility.FromJsonOverwrite(sph.cameraSetting, this.cameraSetting);
            if (isPlayer)
            {

                cameraTarget = Player.instance.transform;
            }
            else
            {
                // A bare object at the saved world position and rotation stands in as the target.
                cameraTarget = new GameObject().transform;

                cameraTarget.position = sph.pos;
                cameraTarget.eulerAngles = sph.eulerRot;
            }



            InstantSnapToState();
        }

        // Unlike the relative pull, this always uses the saved pose, even when it was taken from
        // the player.
        if (GUILayout.Button("pull camera - global"))
        {
            SavePositionHelper sph = new SavePositionHelper();
            JsonUtility.FromJsonOverwrite(HelperMonkey.Clipboard, sph);
            bool isPlayer = sph.isPlayer;

            this.cameraSetting = Instantiate(cameraSetting);
            JsonUtility.FromJsonOverwrite(sph.cameraSetting, this.cameraSetting);

            cameraTarget = new GameObject().transform;
            cameraTarget.position = sph.pos;
            cameraTarget.eulerAngles = sph.eulerRot;



            InstantSnapToState();
        }
    }

    public void Shake(float multiplier, float falloffMultiplier)
    {
        if (shaker == null)
        {
            return;
        }

        // The falloff scales with the strength; for example, Shake(2, 0.5) calls BeginShake(2, 1).
        shaker.BeginShake(multiplier, multiplier * falloffMultiplier);
    }
    public void MatchButDontFollow(float offset = 180)
    {
        Debug.Log("MatchButDontFollow");
        SwitchState(cameraSetting.MatchButDontFollow(cameraTarget, offset));
    }

    /// <summary>
    /// All the work happens in the first step; the coroutine then yields a single frame.
    /// </summary>
    public IEnumerator SceneLoad_Walk()
    {
        SwitchState(DefaultForThisScene());
        ChangeTargetToPlayer();
        InstantSnapToState();
        yield return null;
    }

    public void DefaultState()
    {
        SwitchState(DefaultForThisScene());
    }

    /// <summary>
    /// In precision mode a library setting is used, with the "precision_minus90" variant in the
    /// player house. Otherwise the scene's own setting is used.
    /// </summary>
    CameraSetting DefaultForThisScene()
    {
        if (InputController.I().inPrecisionMode)
        {
            var index = GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse
                ? "precision_minus90"
                : "precision";

            return DataLibrary.Get().GetCameraSetting(index);
        }

        return SceneData.GetCameraSetting();
    }
    private void Update()
    {

        // The listener sits 6 units from the rig root toward the camera. With the root at the
        // origin and the camera at (0,0,-10), dif is (0,0,1) and the listener lands at (0,0,-6).
        Vector3 dif = transform.position - cam.transform.position;
        dif = dif.normalized;
        al.transform.position = transform.position - dif * 6;
        al.transform.rotation = cam.transform.rotation;


        // The listener update runs even without a target, and everything below needs one.
        if (!cameraTarget)
        {
            return;
        }

        // CamValues must run before Lerp so the easing uses this frame's targets.
        PlayerControlABit();
        Animate(Time.deltaTime);
        CamValues();
        Lerp();
        PresetShake();
    }

    private void PresetShake()
    {
        if (cameraSetting != null)
        {
            if (cameraSetting.continuousShake != 0)
            {
                // A nonzero continuousShake is renewed every frame while that setting is active.
                shaker.MaintainShake(cameraSetting.continuousShake);
            }
        }
    }

    void Animate(float deltaTime)
    {
        if (cameraSetting.cameraAnimation.enabled)
        {
            // The setting is cloned once and flagged, so later frames keep animating the same
            // copy.
            if (!cameraSetting.HasBeenInstanced())
            {
                cameraSetting = Instantiate(cameraSetting);
                cameraSetting.instanced = true;
            }
            cameraSetting.Animate(deltaTime);
        }
    }
    public void ChangeTarget(Transform to, bool force = false)
    {
        // force bypasses the free-cam lock that otherwise keeps the current target.
        if (force)
        {
            cameraTarget = to; return;
        }

        if (NewFreeCam.freeCamRunning)
        {
            return;
        }
        cameraTarget = to;
    }


    public void ChangeTargetToPlayer()
    {

        ChangeTarget(Player.instance.transform);
    }

    public void SwitchState(string to)
    {
        if (NewFreeCam.freeCamRunning)
        {
            return;
        }

        var setting = DataLibrary.Get().GetCameraSetting(to);
        if (setting == null)
        {
            return;
        }
        SwitchState(setting);

    }

    /// <summary>
    /// The lerp speeds are copied from the setting, and a nonzero shakeBlast fires one shake each
    /// time a setting is switched in.
    /// </summary>
    public void SwitchState(CameraSetting to)
    {
        if (NewFreeCam.freeCamRunning)
        {
            return;
        }

        cameraSetting = to;
        positionalLerpSpeed = to.positionalLerpSpeed;
        rotationalLerpSpeed = to.rotationalLerpSpeed;

        if (to.shakeBlast != 0)
        {
            shaker.BeginShake(to.shakeBlast, to.shakeBlast);
        }



    }

    /// <summary>
    /// Works on a clone: field of view 40 becomes 80, zoom 10 becomes 4, and both speeds become 20.
    /// </summary>
    public void WeirdZoom()
    {
        CameraSetting cs = Instantiate(cameraSetting);
        cs.fieldOfView *= 2f;
        cs.zoom *= .4f;
        cs.positionalLerpSpeed = 20f;
        cs.rotationalLerpSpeed = 20f;
        SwitchState(cs);
    }

    public void CloneSetting()
    {
        // The setting is cloned unless it reports being instanced, so Zoom edits a copy.
        if (!cameraSetting.HasBeenInstanced())
        {
            cameraSetting = Instantiate(cameraSetting);
        }
    }

    public void Zoom(float amount)
    {
        Debug.Log("Zoom");
        CloneSetting();
        cameraSetting.zoom += amount;
        // Reapplied to refresh the lerp speeds, which also fires shakeBlast again if it is
        // nonzero.
        SwitchState(cameraSetting);
    }

    void CamValues()
    {
        // Inside a halter during normal play, the targets keep their last values and Lerp keeps
        // easing toward that old pose.
        if (InsideHalter() && GameManager.I().InNormalState())
        {
            return;
        }

        if (cameraTarget == null)
        {
            return;
        }


        target = cameraTarget.position + cameraSetting.Offset();

        // There are three modes: a fixed yaw from the setting; the target's full rotation plus a
        // yaw offset, with the offset in the target's local axes; or the scene yaw plus an offset,
        // with a world-space offset.
        if (!cameraSetting.matchOrientationOfTarget && !cameraSetting.matchScenePreferedOrientation)
        {
            targetRotation = Quaternion.Euler(0, cameraSetting.Orientation(), 0);
        }
        else if (cameraSetting.matchOrientationOfTarget)
        {
            targetRotation = cameraTarget.rotation;

            targetRotation = Quaternion.Euler(cameraTarget.eulerAngles.x, cameraTarget.eulerAngles.y + cameraSetting.OrientationOffsetFromTarget(), cameraTarget.eulerAngles.z);

            // Offset x, y and z run along the target's right, up and forward. For a target facing
            // +X with offset (0,2,-5), the target point is position + (-5,2,0).
            target = cameraTarget.position + cameraTarget.right * cameraSetting.Offset().x + cameraTarget.up * cameraSetting.Offset().y + cameraTarget.forward * cameraSetting.Offset().z;
        }
        else
        {
            targetRotation = Quaternion.Euler(0, (SceneOrientation() + cameraSetting.OrientationOffsetFromTarget()), 0);
            target = cameraTarget.position + cameraSetting.Offset();
        }

        // Player offsets are clamped to the setting's range before use, and the clamped value is
        // stored back.
        rotOffset = Mathf.Clamp(rotOffset, cameraSetting.playerRotOffset.min, cameraSetting.playerRotOffset.max);
        pitchOffset = Mathf.Clamp(pitchOffset, cameraSetting.playerPitchOffset.min, cameraSetting.playerPitchOffset.max);

        // Right-multiplying turns the rig about its own up axis after the base orientation.
        targetRotation *= Quaternion.Euler(0, rotOffset, 0);

        targetRotation *= Quaternion.Euler(0, NewCutsceneSystem.CamRotOffset(), 0);

        targetTwistRotation = Quaternion.Euler(0, 0, cameraSetting.Twist());

        // Both rotations are about x, so the player's pitch offset simply adds to the setting's
        // pitch.
        targetPitchRotation = Quaternion.Euler(cameraSetting.Pitch(), 0, 0) * Quaternion.Euler(pitchOffset, 0, 0);
        // The x component is never assigned, so it stays zero.
        targetCameraPosition.y = cameraSetting.height;
        targetCameraPosition.z = cameraSetting.Zoom() + NewCutsceneSystem.CamZoomOffset();

        // The offset is smoothed toward its goal at dirSpeed instead of jumping when the player
        // turns.
        directionalOffset = Vector3.Lerp(directionalOffset, GetDirectionalOffset(), DeltaTime() * cameraSetting.dirSpeed);
        target += directionalOffset;
    }

    Vector3 GetDirectionalOffset()
    {
        // This only applies while following the player, pushing the focus ahead of where the
        // player faces.
        if (Player.instance != null && cameraTarget == Player.instance.transform)
        {
            return Player.instance.transform.forward * cameraSetting.directionalPlayerOffset;
        }
        return Vector3.zero;
    }

    float SceneOrientation()
    {
        // Scenes tagged notApplicable have no SceneInfo lookup and use yaw 0.
        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.notApplicable)
        {
            return 0f;
        }
        else
        {
            return SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneOrientation;
        }
    }

    public void InstantSnapToState()
    {
        // All targets are written directly, with no easing. If CamValues returned early inside a
        // halter, the previous targets are written.
        CamValues();
        transform.position = target;
        transform.rotation = targetRotation;
        pitchController.localRotation = targetPitchRotation;
        cameraTransform.localPosition = targetCameraPosition;
        cam.fieldOfView = cameraSetting.FieldOfView();
        cameraTransform.localRotation = targetTwistRotation;
    }

    public void Detach()
    {
        // The copy keeps the camera at the current spot while the original target moves on.
        var phanton = new GameObject().transform;
        phanton.rotation = cameraTarget.rotation;
        phanton.position = cameraTarget.position;
        cameraTarget = phanton;
    }

    bool InsideHalter()
    {
        for (int i = 0; i < cameraHalters.Length; i++)
        {
            if (HalterBounds(cameraHalters[i]).Contains(cameraTarget.transform.position))
            {
                return true;
            }
        }
        // These count as inside whenever their triggered flag is set, wherever the target is.
        for (int i = 0; i < cameraHalters2.Length; i++)
        {
            if (cameraHalters2[i].triggered)
            {
                return true;
            }
        }
        return false;
    }
    Bounds HalterBounds(GameObject halter)
    {
        // Position is the centre and localScale is the full size; rotation and parent scale are
        // ignored. A scale of (4,2,4) gives a 4×2×4 box.
        return new Bounds { center = halter.transform.position, extents = halter.transform.localScale * .5f };
    }

    private Rewired.Player controller;
    public Rewired.Player Controller()
    {
        // Rewired player 0 is fetched once, on first use.
        if (controller == null)
        {
            controller = Rewired.ReInput.players.GetPlayer(0);
        }
        return controller;
    }
    /// <summary>
    /// These hold degrees of stick-driven yaw and pitch. CamValues clamps them, and Lerp eases them
    /// back to zero once the stick is released.
    /// </summary>
    public float rotOffset = 0, pitchOffset = 0;
    bool playerFiddling;

    void PlayerControlABit()
    {
        if (NewFreeCam.freeCamRunning)
        {
            return;
        }

        float pitch = Controller().GetAxis("freeCam_pitch");
        float ori = Controller().GetAxis("freeCam_orientation");

        // Below the 0.01 dead zone the flag clears, so Lerp starts returning the offsets to zero.
        if (Mathf.Abs(pitch) < 0.01f && Mathf.Abs(ori) < 0.01f)
        {
            playerFiddling = false;
            return;
        }

        playerFiddling = true;


        // With axis 1, dt 0.02 and playerCamSpeed 90, the offset grows by 1.8 degrees this frame.
        pitchOffset += pitch * DeltaTime() * NumberLibrary.Get().playerCamSpeed;
        rotOffset += ori * DeltaTime() * NumberLibrary.Get().playerCamSpeed;
    }
    void Lerp()
    {
        if (!playerFiddling)
        {
            // Each Lerp covers dt × speed of the remaining gap; with dt 0.02 and speed 5, 10%
            // closes per frame. Interpolation parameters above 1 clamp to an immediate snap.
            pitchOffset = Mathf.Lerp(pitchOffset, 0, DeltaTime() * NumberLibrary.Get().playerCamReturnSpeed);
            rotOffset = Mathf.Lerp(rotOffset, 0, DeltaTime() * NumberLibrary.Get().playerCamReturnSpeed);
        }
        transform.position = Vector3.Lerp(transform.position, target, DeltaTime() * positionalLerpSpeed);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, DeltaTime() * rotationalLerpSpeed);
        pitchController.localRotation = Quaternion.Slerp(pitchController.localRotation, targetPitchRotation, DeltaTime() * rotationalLerpSpeed);
        cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, targetCameraPosition, DeltaTime() * positionalLerpSpeed);
        cameraTransform.localRotation = Quaternion.Slerp(cameraTransform.localRotation, targetTwistRotation, DeltaTime() * rotationalLerpSpeed);

        // Field of view eases at the positional speed.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, cameraSetting.FieldOfView(), DeltaTime() * positionalLerpSpeed);
    }

    float DeltaTime()
    {
        // While free cam is frozen, unscaled time keeps the easing moving regardless of
        // Time.timeScale.
        if (NewFreeCam.freeCamRunning && NewFreeCam.frozen)
        {
            return Time.unscaledDeltaTime;
        }
        else
        {
            return Time.deltaTime;
        }
    }
}
