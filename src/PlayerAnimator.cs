/*
 * Drives the player's Animator by swapping clips into stub slots of an AnimatorOverrideController
 * (idle, one-shot action, looped action), setting the "normalizedTime" parameter each frame and
 * adjusting bones in LateUpdate after the animated pose is applied. Update times looping idles to
 * the music's BPM, or to the clip's own length when music sync is off. LateUpdate turns the head
 * toward a target and then bends spine and forearms by a smoothed sleepiness taken from player
 * energy. The head target is chosen in priority order: a static override, the NPC in dialogue, the
 * interactable being looked at, or a nearby NPC found by a once-per-second coroutine.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnimator : MonoBehaviour
{
    public Player player;
    public Animator animator;
    /// <summary>
    /// Spine lean in degrees at a lean-curve value of 1; Sleepy adds it to every spine bone, so the
    /// total bend grows with the number of bones.
    /// </summary>
    public float sleepyOffset = 20;
    /// <summary>
    /// Smoothed head rotation kept between frames; Head writes it to the head bone each LateUpdate,
    /// so the head eases toward its goal instead of snapping.
    /// </summary>
    private Quaternion lerpedLookRotation;
    public Transform spine;
    public Transform head;
    /// <summary>
    /// Degrees. When the look direction is further than this from the spine's rotation, the head
    /// eases back to the spine instead.
    /// </summary>
    public float lookLimit = 80;
    public float snapSpeed = 2;
    public float lookSpeed = 2;

    [System.NonSerialized]
    public Transform lookTarget_npc;
    /// <summary>
    /// Static, so whoever starts dialogue sets it for the player; Target reads its head only while
    /// the game state is dialogue.
    /// </summary>
    public static NPCController npcTalking;

    public ParticleSystem zzzParticles;

    bool disallowHeadLook;

    /// <summary>
    /// Names of placeholder clips in the base controller; the override controller's string indexer
    /// uses them to bind real clips into those slots.
    /// </summary>
    const string STUB_LOOPED_ACTION = "stub_loopedAction";
    const string STUB_ACTION = "stubClip_player_gesture";
    const string STUB_IDLE = "standard_idle";

    private float normalizedTime;


    bool dontRotateHead;

    public AnimationCurve leanCurve;
    public AnimationCurve armSlackCurve;

    public Transform[] sleepyArms;
    public Transform[] sleepyForearms;
    public float sleepyForearmsAmount;
    public Transform[] sleepySpines;

    /// <summary>
    /// Static; when set, Target returns it ahead of every game-state rule.
    /// </summary>
    public static Transform overrideTarget;

    //STATICS
    public static bool sleepinessAllowed = true;
    /// <summary>
    /// Static, so the smoothed sleepiness is shared by all PlayerAnimator instances and carries
    /// over to later ones.
    /// </summary>
    static float sleepinessLerped = 0;

    bool overrideSetup;
    AnimatorOverrideController overrideController;

    AnimationClip curIdleClip;
    AnimationClip curActionClip;
    AnimationClip curLoopedActionClip;
    bool dontSync;

    public float dontSync_multiplier = 1;

    private void Awake()
    {
        // Wraps the animator's controller before any clip override is requested; this needs the
        // animator field assigned before Awake.
        OverrideController();
    }
    void Start()
    {
        sleepinessAllowed = true;
        StartCoroutine(GetNearbyNPCs());
    }
    IEnumerator GetNearbyNPCs()
    {
        while (true)
        {
            lookTarget_npc = null;
            // Takes the first NPC within 3 units in FindObjectsOfType order, not the closest one,
            // and scans the scene only once a second.
            foreach (NPCController npc in FindObjectsOfType<NPCController>())
            {
                if (HelperMonkey.FlattenedDistance(transform.position, npc.transform.position) < 3)
                {
                    lookTarget_npc = npc.head;
                    break;
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    #region GESTURES
    public void PerformGesture(DialogueGroup.DialogueGesture gesture, DialogueGroup.DialogueFX fx)
    {
        if (gesture == DialogueGroup.DialogueGesture.none)
        {
            disallowHeadLook = false;
        }

        if (animator != null && gesture != DialogueGroup.DialogueGesture.none)
        {
            // Indexes the library's array by the enum's integer value, so the array order must
            // match the enum order.
            DialogueGestureLibrary.Gesture cur = DialogueGestureLibrary.Get().gestures[(int)gesture];
            disallowHeadLook = cur.disallowHeadLook;
            // Gestures always go through the upper-body trigger at playback speed 1 with no snap
            // back.
            QuickPlayClip(cur.clip);
        }
    }

    #endregion
    #region IDLE+ACTION

    float DanceSyncHelperMultiplier()
    {

        if (curIdleClip != null)
        {
            // Rounds the idle length to whole seconds and returns a slower multiplier for longer
            // clips. For example, a 4.3 s clip rounds to 4 and gives 0.25. Lengths under 0.5 s
            // give 2, and lengths of 17 s or more fall through to 0.0625.
            int lengthCurve = Mathf.RoundToInt(curIdleClip.length);

            if (lengthCurve <= 0) 
            {
                return 2;
            }
            else
            {
                switch (lengthCurve)
                {
                    case 0:
                        return 2;
                    case 1:
                        return 1;
                    case 2:
                        return 0.5f;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        return 0.25f;
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                        return 0.125f;
                    case 15:
                    case 16:
                        return 0.0625f;
                }
            }
        }


        return 0.0625f;
    }

    void Update()
    {
        normalizedTime = Time.time;


        // Idles flagged not to sync loop on their own length instead of on the music.
        if (dontSync)
        {
            if (curIdleClip == null)
            {
                normalizedTime %= 1;
            }
            else
            {
                // Gives cycles of the clip since startup, wrapped to 0..1. For example, Time.time
                // 10 with a 4 s clip and multiplier 1 gives 2.5, so the phase is 0.5.
                normalizedTime = (normalizedTime * (1f / curIdleClip.length) * dontSync_multiplier) % 1;
            }
        }
        else if (curIdleClip != null && curIdleClip.isLooping)
        {
            // The BPM is measured against 120, so at 120 BPM a 2 s clip (multiplier 0.5) takes one
            // cycle every 2 s, and at 240 BPM one cycle every second. Every instance uses the same
            // clock, so all synced idles share the same phase.
            normalizedTime = (normalizedTime * (MusicManager.I().currentBPM / 120) * DanceSyncHelperMultiplier()) % 1;
        }
        else
        {
            // Non-looping or missing idle clips get Time.time clamped into 0..1, which stays at 1
            // once the first second of game time has passed.
            normalizedTime = Mathf.Clamp(normalizedTime, 0, 1);
        }

        if (animator != null)
        {
            animator.SetFloat("normalizedTime", normalizedTime);
        }
        
    }
    #endregion
   


    void LateUpdate()
    {
        // Read before Head runs, because states tagged "dontFlip" switch head tracking to follow
        // the animated pose.
        dontRotateHead = animator.GetCurrentAnimatorStateInfo(0).IsTag("dontFlip");
        Head();
        Sleepy();
    }
    void Sleepy()
    {

        // Sleepiness is the missing share of energy. For example, energy 25 of a maximum of 100
        // gives 1 - 0.25 = 0.75, and overfull or negative energy is clamped into 0..1.
        float energySpread = InventoryManager.I().currentPlayerEnergy * 1f / (NumberLibrary.PlayerEnergySize(true) * 1f);
        energySpread = 1f - energySpread;
        energySpread = Mathf.Clamp(energySpread, 0, 1);

        // Eases toward the target at a rate of 2 per second. When sleepiness is disallowed the
        // target is 0, so the posture relaxes back gradually.
        sleepinessLerped = Mathf.Lerp(sleepinessLerped, sleepinessAllowed ? energySpread : 0, Time.deltaTime * 2);
        // The particles follow the raw, unsmoothed value and ignore sleepinessAllowed, so they
        // start as soon as energy falls below 10% of its maximum.
        if (energySpread > 0.9f)
        {
            if (!zzzParticles.isPlaying)
            {
                zzzParticles.Play();
            }
        }
        else if (zzzParticles.isPlaying)
        {
            zzzParticles.Stop();
        }

        //arm stuff
        Quaternion[] cur = new Quaternion[sleepyArms.Length];
        // Arm world rotations are recorded before the spines bend and restored afterward, so the
        // lean does not swing the arms away from their animated orientation.
        for (int i = 0; i < cur.Length; i++)
        {
            cur[i] = sleepyArms[i].rotation;
        }

        for (int i = 0; i < sleepySpines.Length; i++)
        {
            Quaternion existing = sleepySpines[i].localRotation;
            // Applied on top of this frame's animated local rotation about X. For example, an
            // offset of 20 and a curve value of 0.5 tilt each spine bone by 10 degrees.
            existing *= Quaternion.Euler(new Vector3(sleepyOffset * leanCurve.Evaluate(sleepinessLerped), 0, 0));
            sleepySpines[i].localRotation = existing;
        }


        for (int i = 0; i < sleepyArms.Length; i++)
        {
            sleepyArms[i].rotation = cur[i];
        }

        //forearms
        for (int i = 0; i < sleepyForearms.Length; i++)
        {
            // Pulls each forearm toward its rest (identity) local rotation by the curve value; 0
            // keeps the animation and 1 fully straightens it.
            sleepyForearms[i].localRotation = Quaternion.Lerp(sleepyForearms[i].localRotation, Quaternion.identity, armSlackCurve.Evaluate(sleepinessLerped));
        }

    }

    #region ANIMATION
    public void PerformAnimationForInteraction(string animationName, GameObject target, bool useTool)
    {
        float specialMult = 1;
        // Only the "watering" clip gets its speed from the job library; every other clip plays at
        // its library multiplier.
        if (animationName == "watering")
        {
            specialMult = JobLibrary.WCP().animationSpeed;
        }

            PlayClip(animationName, specialMult);


        if (target != null)
        {
            if (useTool)
            {
                // Uses the first ToolJoint in the scene, and only when there is a target and the
                // interaction asks for a tool.
                FindObjectOfType<ToolJoint>().UseTool(target);
            }
        }

    }
    public void PlayClip(string animationName, float speedMultiplier = 1)
    {
        PlayerAnimationLibrary.AnimationClipHolder cur = PlayerAnimationLibrary.Get().GetClip(animationName);


        // The snap-back flag is set before the lookup, so an unknown clip name still leaves
        // instantSnapBack true on the animator.
        bool snapback = cur == null ? true : cur.snapback;
        animator.SetBool("instantSnapBack", snapback);

        if (cur == null) { return; }

        if (cur != null)
        {
            OverrideActionAnimation(cur.clip);
            // Final speed is the library's multiplier times the caller's, e.g. 1.5 × 0.8 = 1.2.
            animator.SetFloat("gesturePlayback", cur.playbackMultiplier * speedMultiplier);
        }

        // Clips marked wholeBody fire "playClip_upper_new"; all others fire "playClip_new".
        if (cur.wholeBody)
        {
            animator.SetTrigger("playClip_upper_new");
        }
        else
        {
            animator.SetTrigger("playClip_new");
        }

    }
    void QuickPlayClip(AnimationClip clip)
    {
        if (clip == null) { return; }

        bool snapback = false;
        animator.SetBool("instantSnapBack", snapback);

        if (clip != null)
        {
            OverrideActionAnimation(clip);
            animator.SetFloat("gesturePlayback", 1);
        }

        animator.SetTrigger("playClip_upper_new");

    }
    public void PlayLoopedAction(string animationName)
    {
        PlayerAnimationLibrary.AnimationClipHolder cur = PlayerAnimationLibrary.Get().GetClip(animationName);

        // An unknown name leaves the animator untouched, whereas the clip overload still raises
        // the flag when given null.
        if (cur == null) { return; }

        AnimationClip actionClip = cur.clip;

        PlayLoopedAction(actionClip);
    }
    public void PlayLoopedAction(AnimationClip clip)
    {
        if (clip != null)
        {
            // A null clip keeps whatever clip is already bound, and the looped flag is raised
            // anyway.
            OverrideLoopedAction(clip);
        }

        animator.SetBool("loopedAction", true);

    }
    public void StopLoopedAction()
    {
        animator.SetBool("loopedAction", false);
    }
    #endregion
    #region HEAD TRACKING
    void Head()
    {
       // Head tracking is skipped in the overworld scene, which leaves the animated head pose
       // unchanged.
       if(GameManager.I().WhatSceneAreWeIn() == SceneTag.overworld)
        {
            return;
        }


        if (spine == null) { return; }
        if (dontRotateHead)
        {
            // Fast easing toward the animated head rotation, so the head leaves tracking smoothly
            // when a tagged state begins.
            lerpedLookRotation = Quaternion.Lerp(lerpedLookRotation, head.rotation, Time.deltaTime * 20);
            head.rotation = lerpedLookRotation;

        }
        else
        {
            if (Target() == null)
            {
                // With no target, the head drifts back to face where the spine faces.
                lerpedLookRotation = Quaternion.Lerp(lerpedLookRotation, spine.rotation, Time.deltaTime * snapSpeed);
                head.rotation = lerpedLookRotation;
                return;
            }

            if(head == null)
            {
                Debug.LogWarning("you forgot the head");
                return;
            }

            Vector3 dir = Target().position - head.position;
            dir.Normalize();

            // Caps the downward component before LookRotation so the head does not pitch steeply
            // toward targets at the feet.
            if (dir.y < -.5f)
            {
                dir.y = -.5f;
            }

            Quaternion lookDir = Quaternion.LookRotation(dir);

            if (Quaternion.Angle(spine.rotation, lookDir) > lookLimit)
            {
                lerpedLookRotation = Quaternion.Lerp(lerpedLookRotation, spine.rotation, Time.deltaTime * snapSpeed);
            }
            else
            {
                lerpedLookRotation = Quaternion.Lerp(lerpedLookRotation, lookDir, Time.deltaTime * lookSpeed);
            }


            head.rotation = lerpedLookRotation;
        }

    }
    Transform Target()
    {
        GameManager.GameState cur = GameManager.I().currentState;

        // Unity's object truth test also treats a destroyed override target as absent.
        if (overrideTarget)
        {
            return overrideTarget;
        }
        else if (cur == GameManager.GameState.dialogue)
        {
            return npcTalking != null ? npcTalking.head : null;
        }
        else if (cur == GameManager.GameState.cutscene)
        {
            return null;
        }
        else if (cur == GameManager.GameState.cutscene_noFrame)
        {
            return null;
        }
        else
        {
            Interactable target = InputController.I().lookingAt;
            // Interactables only count in the normal game state; in any other non-dialogue,
            // non-cutscene state the code falls through to the nearby NPC.
            if (cur != GameManager.GameState.normal)
            {
                target = null;
            }

            // NPC interactables are skipped here, so NPCs are looked at only through the
            // nearby-NPC or dialogue paths.
            if ((!DeveloperSettings.Get().disableLookAtInteractables) && (target != null) && (target.interactor.GetType() != typeof(NPCController)))
            {
                return target.tooltipHook != null ? target.tooltipHook.transform : target.transform;
            }
            else
            {
                return lookTarget_npc;
            }

        }
    }
    #endregion

    public AnimatorOverrideController OverrideController()
    {
        // Created lazily and only once; every later call, including PlayerLayerController's, gets
        // the same controller, so all clip overrides share it.
        if (overrideController == null)
        {
            AnimatorOverrideController myOverrideController = new AnimatorOverrideController();
            myOverrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
            myOverrideController.name = animator.runtimeAnimatorController.name;
            animator.runtimeAnimatorController = myOverrideController;
            overrideController = myOverrideController;
        }

        return overrideController;
    }
    public void OverrideIdleAnimation(PlayerAnimationLibrary.AnimationIdleHolder clipHolder)
    {
        // The clip overload clears dontSync, so the non-sync flag and multiplier must be set after
        // it. A clip that is already bound returns early without clearing the flag.
        OverrideIdleAnimation(clipHolder.clip);
        if (!clipHolder.doSyncWithMusic)
        {
            dontSync = true;
            dontSync_multiplier = clipHolder.speedMultiplier;
        }

    }
    public void OverrideIdleAnimation(AnimationClip clip)
    {
        // A non-null clip that is already bound is not rebound; null is always rewritten.
        if (clip != null && curIdleClip == clip)
        {
            return;
        }


        dontSync = false;
        curIdleClip = clip;
        OverrideController()[STUB_IDLE] = clip;

    }
    public void OverrideLoopedAction(AnimationClip clip)
    {
        if (clip != null && curLoopedActionClip == clip)
        {
            return;
        }


        curLoopedActionClip = clip;
        OverrideController()[STUB_LOOPED_ACTION] = clip;

    }
    public void OverrideActionAnimation(AnimationClip clip)
    {
        // Unlike the other two setters, this one also skips a repeated null.
        if (curActionClip == clip)
        {
            return;
        }


        curActionClip = clip;
        OverrideController()[STUB_ACTION] = clip;

    }

    public void DropFertilizerAnimation(Transform target, CollectableItem fertilizer)
    {
        StartCoroutine(RenderFert_Routine(target, fertilizer));
    }
    IEnumerator RenderFert_Routine(Transform target, CollectableItem fertilizer)
    {
        GameObject drop = Instantiate(GraphicsLibrary.Get().fertDrop);
        // Passing false keeps the prefab's local pose, so the drop snaps into the right hand.
        drop.transform.SetParent(PropJoint.Get().rightHand, false);
        drop.GetComponentInChildren<MeshFilter>().mesh = fertilizer.mesh;

        yield return new WaitForSeconds(0.4f);
        // After 0.4 s it is detached and its world rotation is reset before the drop animation
        // plays.
        drop.transform.parent = null;
        drop.transform.rotation = Quaternion.identity;
        Animation anim = drop.GetComponent<Animation>();
        anim.Play("DropFertilizer");
        yield return new WaitForSeconds(0.4f);

        // Effects appear 0.8 s after the call, at the target's position at that moment.
        Instantiate(GraphicsLibrary.Get().groundPuff_noDelay, target.transform.position, Quaternion.identity);
        Instantiate(GraphicsLibrary.Get().sparkleMoment, target.transform.position, Quaternion.identity);

        // The drop object is destroyed only after its Animation finishes.
        while (anim.isPlaying)
        {
            yield return null;
        }

        Destroy(drop);
    }
    public string GetIdleName()
    {
        // Reports the clip the override controller holds for the slot, or "<null>" if there is
        // none.
        AnimationClip clip = OverrideController()[STUB_IDLE];
        return clip != null ? clip.name : "<null>";

    }
    public string GetLoopedActionName()
    {
        AnimationClip clip = OverrideController()[STUB_LOOPED_ACTION];
        return clip != null ? clip.name : "<null>";

    }
    public string GetActionName()
    {
        AnimationClip clip = OverrideController()[STUB_ACTION];
        return clip != null ? clip.name : "<null>";

    }
}
