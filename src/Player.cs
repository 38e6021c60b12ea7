/*
 * Moves, turns and animates the player character on a NavMeshAgent, switching between pathing
 * toward an interaction and direct velocity control. SetInteractionTarget builds a
 * PlayerInteraction, asks how close the character must stand, then either begins it at once or
 * goes through WaitForAnimatorToSetPathTarget and SetPathTarget, which start TryToSetDestination.
 * Each frame Update runs InterpretState, a state machine on the actionStatus string that goes from
 * "movingToTarget" to "atTarget", optionally "turningToTarget", then "navigationComplete", where
 * the interaction begins. Update then drives animator parameters and completes or ends the
 * interaction. SetVelocity is the manual path: it overrides the agent's velocity, spends stamina
 * when sprinting and sets "manualControl", dropping any planned path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TileStuff;
using UnityEngine;
using UnityEngine.AI;

public class Player : MonoBehaviour, IFollowee
{
    /// <summary>
    /// Static reference used by the static helpers and also read directly inside BeVisible(bool),
    /// SetVelocity and TryToSetDestination; only the static helpers check it for null.
    /// </summary>
    public static Player instance;
    public NavMeshAgent navMeshAgent;
    public Animator animator;
    private PlayerInteraction interaction;
    /// <summary>
    /// Destination compared on the flat plane by ReachedTarget; TryToSetDestination replaces it
    /// with the agent's actual path end.
    /// </summary>
    private Vector3 pathingTarget;
    /// <summary>
    /// String state read by InterpretState and AnimationBehaviour; values set here are
    /// "WaitingOnAnimatorState", "calculatingPath", "movingToTarget", "atTarget",
    /// "turningToTarget", "navigationComplete" and "manualControl".
    /// </summary>
    [NonSerialized] public string actionStatus;
    private GameObject targetIndicator;
    public Transform head;
    /// <summary>
    /// When true, arriving leads to a turn-in-place phase before NavigationComplete.
    /// </summary>
    private bool lookAtTarget;
    /// <summary>
    /// Point faced after arriving when there is no interaction.
    /// </summary>
    private Vector3 nonInteractionLookAt;
    public Transform hand;
    public Transform rightHand;
    public InventoryItemGetAnimatey animateItemGet;
    /// <summary>
    /// While true, SetVelocity zeroes movement and WaitForAnimatorToSetPathTarget holds back
    /// pathing.
    /// </summary>
    public bool performingWholeBodyGesture;
    private PlayerAnimator pa;
    private FloppySpine[] spines;
    /// <summary>
    /// Stores the requested velocity before a gesture zeroes it, so IsPlayerMoving reports input
    /// even while the body is held still.
    /// </summary>
    private float mLastVelMagnitude;
    private Vector3 mLastVel;

    public void Awake()
    {
        spines = GetComponentsInChildren<FloppySpine>();
        pa = GetComponentInChildren<PlayerAnimator>();
        DataLibrary.SetAgentAvoidance(navMeshAgent, DataLibrary.AvoidanceLevel.player);
    }

    /// <summary>
    /// Handle of the pending wait coroutine, kept so a new interaction can stop it; cleared when it
    /// finishes.
    /// </summary>
    IEnumerator mIEWaitForAnimatorSetPathTarget;

    public Transform headHookForDialogue;

    public Transform GetHeadHookForDialogue()
    {
        return headHookForDialogue;
    }

    /// <summary>
    /// Re-fetches pa if it has been lost; Dance, Alarmed, Plant and Toot use the field directly
    /// instead.
    /// </summary>
    public PlayerAnimator PA()
    {
        if (pa == null)
            pa = GetComponentInChildren<PlayerAnimator>();

        return pa;
    }

    public void SetNonInteractionLookAt(Vector3 pos)
    {
        nonInteractionLookAt = pos;
    }

    /// <summary>
    /// Acts on the renderers of instance rather than this object, and leaves the invisible flag
    /// unchanged.
    /// </summary>
    public void BeVisible(bool toggle)
    {
        var renderers = instance.gameObject.GetComponentsInChildren<Renderer>();

        foreach (var r in renderers)
        {
            r.enabled = toggle;
        }
    }


    NewFollowbabyTest followBabyHooker;

    public void FetchTarget(FollowBaby f)
    {
        if (followBabyHooker == null)
            followBabyHooker = GetComponentInChildren<NewFollowbabyTest>();
        followBabyHooker.FetchTarget(f);
    }

    public void Dance()
    {
        pa.PlayClip("dance", 1);
    }

    public void Alarmed()
    {
        pa.PlayClip("alarmed", 1);
    }

    public static void Static_DebugGUI()
    {
        if (instance == null)
        {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }

        instance.Instance_DebugGUI();
    }

    /// <summary>
    /// The first button restores playerIdles[0], so the loop starts at 1 to avoid listing it twice.
    /// </summary>
    public void Instance_DebugGUI()
    {
        if (GUILayout.Button("animator set default idle"))
            PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);

        for (int i = 1; i < PlayerAnimationLibrary.Get().playerIdles.Length; i++)
        {
            if (GUILayout.Button(PlayerAnimationLibrary.Get().playerIdles[i].clip.name))
                PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[i]);
        }
    }

    public void Plant()
    {
        pa.PlayClip("plant", 1);
    }

    /// <summary>
    /// Set true by SetInteractionTarget and false by NullInteraction, alongside interaction.
    /// </summary>
    bool hasInteraction;
    public bool HasInteraction()
    {
        return hasInteraction;
    }

    public void Arrive(float distance = 3) { StartCoroutine(ArriveRoutine(distance)); }

    public void SimpleArrive()
    {
        StartCoroutine(SimpleArriveRoutine());
    }

    /// <summary>
    /// Waits one frame before enabling the agent and another before clearing the interaction.
    /// </summary>
    IEnumerator SimpleArriveRoutine()
    {
        yield return null;
        navMeshAgent.enabled = true;
        yield return null;
        NullInteraction();
    }

    /// <summary>
    /// Walks the player distance units straight ahead while keeping the facing. Example: at the
    /// origin facing +z with distance 3, the stand point is (0,0,3) and the look point (0,0,4).
    /// Acceleration is raised to 30 and restored once the flattened distance drops to 0.3 or less.
    /// </summary>
    public IEnumerator ArriveRoutine(float distance = 3)
    {
        yield return null;
        navMeshAgent.enabled = true;
        yield return null;

        NullInteraction();

        var standPosition = transform.position + transform.forward * distance;
        var fakeTarget = standPosition + transform.forward;

        var defaultAcceleration = navMeshAgent.acceleration;
        navMeshAgent.acceleration = 30;

        SetPathTargetWithFixedOrientation(standPosition, fakeTarget);

        while (HelperMonkey.FlattenedDistance(transform.position, standPosition) > 0.3f)
        {
            yield return null;
        }

        navMeshAgent.acceleration = defaultAcceleration;
    }

    /// <summary>
    /// After moving, FloppySpine components restart so they do not swing from the old pose.
    /// </summary>
    public void Teleport(Transform hook)
    {
        Teleport(hook.position, hook.rotation);
        var floppy = GetComponentsInChildren<FloppySpine>();
        foreach (var f in floppy)
            f.Restart();
    }

    /// <summary>
    /// The point is lifted 0.5 above the given position; the agent warps there, then is disabled so
    /// the transform can be set by hand, then re-enabled. pathingTarget differs only in height,
    /// which ReachedTarget ignores.
    /// </summary>
    public void Teleport(Vector3 position, Quaternion rot)
    {
        pathingTarget = position;

        if (navMeshAgent.isOnNavMesh)
            navMeshAgent.ResetPath();

        lookAtTarget = false;

        var a = position + (Vector3.up * 0.5f);
        HelperMonkey.DrawSphere(a, Color.red, 0.1f);
        navMeshAgent.Warp(a);

        navMeshAgent.enabled = false; //this allows us to move the position of our agent manually
        transform.position = a;

        navMeshAgent.enabled = true; //this may cause snapping because we might fall and be on bicycle etc
        transform.rotation = rot;
    }

    public void CancelPath()
    {
        NullInteraction();
        navMeshAgent.ResetPath();
    }

    public bool invisible;
    /// <summary>
    /// Flips invisible and applies it to this object's renderers; BeInvisible and BeVisible toggle
    /// only when the flag differs, so repeated calls change nothing.
    /// </summary>
    public void ToggleRenderers()
    {
        invisible = !invisible;
        var renderers = GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
            r.enabled = !invisible;
        }
    }

    public static void BeInvisible()
    {
        if (instance && !instance.invisible)
        {
            instance.ToggleRenderers();
        }
    }


    public static void BeVisible()
    {
        if (instance && instance.invisible)
        {
            instance.ToggleRenderers();
        }
    }



    void OnGUI()
    {
    }

    /// <summary>
    /// Fraction factor per second used by LookAtTarget's rotation Lerp.
    /// </summary>
    public float turnSpeed = 7;
    /// <summary>
    /// Angle in degrees under which LookingAtTarget() counts as facing.
    /// </summary>
    public float turnTolerance = 3;
    /// <summary>
    /// Scales horizontal speed into the movementAnimationPlayback parameter.
    /// </summary>
    public float animatorMultiplier = 0.4f;




    WaitForEndOfFrame mWait = new WaitForEndOfFrame();


    /// <summary>
    /// Set when HopDown paths to a link end; blocks SetVelocity until PathComplete clears it.
    /// </summary>
    private bool hoppingDown;
    OffMeshLink[] links;


    /// <summary>
    /// Ignored outside normal or furniture placement state, while a modal is open, once the current
    /// interaction is at its target, or for the same target again. A new interaction cancels any
    /// pending wait coroutine before choosing how to approach.
    /// </summary>
    public void SetInteractionTarget(Interactable target, InventoryCell tool, int btnPressType)
    {
        if (!GameManager.I().InNormalOrFurniturePlacementState())
        {
            return;
        }

        if (UIManager.I().modalOpen) return;

        if (interaction != null && interaction.atTarget) { return; }
        if (interaction != null && interaction.target == target) { return; }

        this.interaction = new PlayerInteraction(target, tool, btnPressType);

        if (mIEWaitForAnimatorSetPathTarget != null) //we have to cancel the coroutine here
        {
            StopCoroutine(mIEWaitForAnimatorSetPathTarget);
            mIEWaitForAnimatorSetPathTarget = null;
        }

        hasInteraction = true;

        interaction.DetermineAction();

        interaction.PlayAudioIfSuccess();

        var standRequirement = interaction.GetStandRequirement();

        Debug.Log("<color=yellow>" + standRequirement + "</color>");

        // No stand requirement: the interaction begins without moving.
        if (standRequirement == PlayerInteraction.StandRequirement.none)
        {
            interaction.Begin();
        }

        // Stops the agent in place, then waits for any gesture before pathing to the stand
        // distance from the target.
        if (standRequirement == PlayerInteraction.StandRequirement.specifyDistance)
        {
            navMeshAgent.isStopped = true;
            navMeshAgent.velocity = Vector3.zero;
            mIEWaitForAnimatorSetPathTarget = WaitForAnimatorToSetPathTarget(interaction.GetTarget().position, true, interaction.GetStandDistance());
            StartCoroutine(mIEWaitForAnimatorSetPathTarget);
        }

        if (standRequirement == PlayerInteraction.StandRequirement.range)
        {
            //Maybe she is already in the range and looking there, no need to move.
            var range = interaction.GetStandDistances();
            var distanceToTarget = Vector3.Distance(transform.position, interaction.GetTarget().position);

            // Example: with range 1 to 3, a target 2 away and facing within 100 degrees, the
            // interaction begins at once; at 4 away, the player paths to a point 1 unit short of
            // the target.
            if (distanceToTarget > range.max || distanceToTarget < range.min || !LookingAtTarget(100f))
            {
                mIEWaitForAnimatorSetPathTarget = WaitForAnimatorToSetPathTarget(interaction.GetTarget().position, true, 1);
                StartCoroutine(mIEWaitForAnimatorSetPathTarget);
            }
            else
            {
                interaction.Begin();
            }
        }
    }

    public void NullInteraction()
    {
        interaction = null;
        hasInteraction = false;
    }

    /// <summary>
    /// With standNear, the goal moves from the target toward the player by standNearDistance.
    /// Example: player at (0,0,0), target (0,0,5), distance 2: the offset is (0,0,-1)*2, giving
    /// (0,0,3). lookAtTarget follows standNear, so arrival leads to turning.
    /// </summary>
    public void SetPathTarget(Vector3 targetPosition, bool standNear = false, float standNearDistance = 0)
    {
        pathingTarget = targetPosition;

        navMeshAgent.ResetPath();

        lookAtTarget = standNear;

        if (standNear)
        {
            //If the target is right in front, our vector calculation results in vector3.zero
            Vector3 vec = transform.position - pathingTarget;
            vec.y = 0;
            vec = Vector3.Normalize(vec) * standNearDistance;

            pathingTarget = pathingTarget + vec;
        }

        // Already within 0.2 of the goal: completes without asking for a path.
        if (ReachedTarget())
        {
            PathComplete();
            return;
        }

        StartCoroutine(TryToSetDestination());

    }

    /// <summary>
    /// Polls at the end of each frame while a gesture plays; after 10 seconds it reports an
    /// exception and drops the interaction instead of pathing.
    /// </summary>
    IEnumerator WaitForAnimatorToSetPathTarget(Vector3 targetPosition, bool standNear, float standNearDistance)
    {
        actionStatus = "WaitingOnAnimatorState";
        float startTime = Time.time;
        bool abort = false;
        while (performingWholeBodyGesture)
        {
            yield return mWait;
            if (Time.time - startTime > 10f)
            {
                abort = true;
                DebugGUI.OobletsException("Interaction Failed, Animator took too long.", null, true);
                break;
            }
        }
        if (abort)
        {
            NullInteraction();
        }
        else
        {
            SetPathTarget(targetPosition, standNear, standNearDistance);
        }
        mIEWaitForAnimatorSetPathTarget = null;
    }

    /// <summary>
    /// Keeps only the larger horizontal axis, ties going to z. Example: (0.6,0,-0.8) with magnitude
    /// 2 gives (0,0,-2).
    /// </summary>
    public Vector3 SnapAndRemoveDiagonal(Vector3 val, float magnitude)
    {
        if (Mathf.Abs(val.x) > Mathf.Abs(val.z))
        {
            if (val.x < 0)
            {
                return new Vector3(-1, 0, 0) * magnitude;
            }
            return new Vector3(1, 0, 0) * magnitude;
        }
        if (val.z < 0)
        {
            return new Vector3(0, 0, -1) * magnitude;
        }
        return new Vector3(0, 0, 1) * magnitude;


    }

    /// <summary>
    /// Does nothing unless the agent is enabled and on the NavMesh. LookAtTarget faces lookAt only
    /// while no interaction exists; otherwise it faces the interaction target.
    /// </summary>
    public void SetPathTargetWithFixedOrientation(Vector3 targetPosition, Vector3 lookAt)
    {
        if (!navMeshAgent.enabled || !navMeshAgent.isOnNavMesh) return;

        pathingTarget = targetPosition;

        navMeshAgent.ResetPath();

        nonInteractionLookAt = lookAt;
        lookAtTarget = true;

        if (ReachedTarget())
        {
            PathComplete();
            return;
        }

        StartCoroutine(TryToSetDestination());

    }

    /// <summary>
    /// A complete path is applied at once with no yield; otherwise the agent computes its own,
    /// possibly partial, path and this waits for it.
    /// </summary>
    IEnumerator TryToSetDestination()
    {
        actionStatus = "calculatingPath";

        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(instance.transform.position, pathingTarget, NavMesh.AllAreas, path);

        if (path.status == NavMeshPathStatus.PathComplete)
        {
            navMeshAgent.SetPath(path);
        }
        else
        {
            navMeshAgent.SetDestination(pathingTarget);
            while (navMeshAgent.pathPending)
            {
                yield return null;
            }
        }

        // Adopting the actual path end lets ReachedTarget succeed when the goal itself cannot be
        // reached.
        pathingTarget = navMeshAgent.pathEndPosition;

        actionStatus = "movingToTarget";
    }

    /// <summary>
    /// InterpretState runs first, so an interaction begun by NavigationComplete is checked by
    /// CanComplete in the same frame.
    /// </summary>
    private void Update()
    {
        InterpretState();
        AnimationBehaviour();
        if (interaction != null)
        {
            if (interaction.CanComplete())
                interaction.Complete();

            if (interaction == null)
                return; // this is in case someone nulls out our interaction while allowing it to complete

            if (interaction.CanEnd())
                NullInteraction();
        }
    }

    /// <summary>
    /// Written only when SetVelocity reaches its final line.
    /// </summary>
    public static bool playerIsSprinting;

    /// <summary>
    /// Needs more than 2 stamina and no exhausted flag.
    /// </summary>
    public bool CanSprint()
    {
        if (InventoryManager.I().exhausted)
            return false;

        return (InventoryManager.I().stamina > 2);
    }

    /// <summary>
    /// Returns true while a hop is in progress or once a nearby link start sends the player to its
    /// end.
    /// </summary>
    private bool HopDown(Vector3 dir)
    {
        if (hoppingDown) return true;

        var link = NearbyLink();
        if (!link) return false;

        SetPathTarget(link.endTransform.position, false, 0);
        hoppingDown = true;
        return true;
    }

    /// <summary>
    /// Searches the scene again while the cache is empty, then returns the first link whose start
    /// is within 0.25.
    /// </summary>
    private OffMeshLink NearbyLink()
    {
        if (links == null || links.Length == 0) //this is a workaround
            links = FindObjectsOfType<OffMeshLink>();

        for (int i = 0; i < links.Length; i++)
        {
            if (Vector3.Distance(links[i].startTransform.position, transform.position) < 0.25f)
            {
                return links[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Input below 0.01 magnitude stops the agent. Asking to sprint without enough stamina sets
    /// exhausted. Sprinting refills stamina to currentPlayerEnergy when depletion is toggled off,
    /// otherwise drains deltaTime times the depletion rate.
    /// </summary>
    public void SetVelocity(Vector3 velo, bool requestSprint = false)
    {
        if (hoppingDown) return;

        if (!navMeshAgent.enabled || !navMeshAgent.isOnNavMesh) return;
        Vector3 vel = velo;
        mLastVel = vel;
        mLastVelMagnitude = mLastVel.magnitude;

        if (instance.performingWholeBodyGesture)
        {
            vel = Vector3.zero;
        }

        if (vel.magnitude < 0.01f)
        {
            navMeshAgent.isStopped = true;
            return;
        }

        if (HopDown(vel.normalized))
            return;

        bool sprint = false;
        if (requestSprint)
        {
            if (CanSprint())
                sprint = true;
            else
                InventoryManager.I().exhausted = true;
        }

        if (sprint)
        {
            if (!SystemToggle.Get().staminaDeplete)
                InventoryManager.I().stamina = InventoryManager.I().currentPlayerEnergy;
            else
                InventoryManager.I().stamina -= Time.deltaTime * GetStaminaDepletionRate();
        }

        if (interaction != null && Time.time < interaction.createdAt + 2) return; //Give time for our interaction to calculate path before moving

        // Example: input magnitude 1, agent speed 3, sprint multiplier 1.5 and overall multiplier
        // 1.5 give a speed of 6.75.
        navMeshAgent.velocity = vel * navMeshAgent.speed * GetSprintMultiplier(sprint) * GetOverallSpeedMultiplier();


        // Switching into manual control clears the planned path once, not every frame.
        if (actionStatus != "manualControl")
        {
            navMeshAgent.ResetPath();
            actionStatus = "manualControl";
        }

        playerIsSprinting = sprint;
    }


    /// <summary>
    /// Returns the last requested input magnitude, not the agent's real speed.
    /// </summary>
    public float GetPlayerVelocityMagnitude()
    {
        return mLastVelMagnitude;
    }

    public bool IsPlayerMoving()
    {
        return GetPlayerVelocityMagnitude() > 0.1f;
    }

    private float GetSprintMultiplier(bool sprint)
    {
        if (!sprint)
        {
            return 1;
        }
        return DataLibrary.Get().sprintMultiplier;
    }

    /// <summary>
    /// Product of the farm path bonus, groggy and run-speed food effects, and WalkSpeedModifier
    /// plus 1. Example: on a path (1.5), groggy 0.8, food 1 and modifier 0.1 give 1.5 * 0.8 * 1 *
    /// 1.1 = 1.32.
    /// </summary>
    private float GetOverallSpeedMultiplier()
    {
        float overalSpeedMultiplier = 1;



        //SPECIAL CASE
        // SPEED ON PATH
        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm)
            overalSpeedMultiplier = TileManager.I().OnPath(transform.position) ? 1.5f : 1f;

        float groggyMultiplier = InventoryManager.I().GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.groggy);
        float speedFoodMultiplier = InventoryManager.I().GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.incRunSpeed);

        float speedMultiplierFromAffectModifier = InventoryManager.I().playerCharacterProperties.WalkSpeedModifier + 1;

        return overalSpeedMultiplier * groggyMultiplier * speedFoodMultiplier * speedMultiplierFromAffectModifier;
    }

    /// <summary>
    /// The base rate is divided by the sprint-duration food multiplier; a multiplier of 2 halves
    /// the drain.
    /// </summary>
    private float GetStaminaDepletionRate()
    {
        float baseResultDivider = NumberLibrary.Get().staminaDepletionRate;
        float staminaMultiplier = InventoryManager.I().GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.incSprintDuration);
        return baseResultDivider * (1 / staminaMultiplier);
    }

    public PlayerInteraction Interaction()
    {
        return interaction;
    }

    /// <summary>
    /// Each branch that acts returns, except "atTarget" with lookAtTarget, which becomes
    /// "turningToTarget" and is handled in the same call.
    /// </summary>
    private void InterpretState()
    {
        if (actionStatus == "movingToTarget" && ReachedTarget())
        {
            PathComplete();
            return;
        }

        if (actionStatus == "atTarget" && !lookAtTarget)
        {
            NavigationComplete();
            return;
        }

        if (actionStatus == "atTarget" && lookAtTarget)
            actionStatus = "turningToTarget";

        if (actionStatus == "turningToTarget" && !LookingAtTarget())
        {
            this.LookAtTarget();
            return;
        }

        if (actionStatus == "turningToTarget" && LookingAtTarget())
        {
            NavigationComplete();
            return;
        }
    }

    /// <summary>
    /// Uses horizontal agent speed: moving above 0.5, running above runningMagnitude. floppyAmt
    /// eases toward 1 while running and 0 otherwise at deltaTime*5 per frame.
    /// </summary>
    private void AnimationBehaviour()
    {
        var vel = navMeshAgent.velocity;
        vel.y = 0;

        if (GameManager.I().currentState == GameManager.GameState.dialogue)
            debugVel = vel.magnitude;
        else
            debugVel = 0;

        float moveMagnitude = vel.magnitude;
        bool moving = moveMagnitude > 0.5f;
        bool running = moveMagnitude > DataLibrary.Get().runningMagnitude;

        animator.SetBool("moving", moving);
        animator.SetBool("running", running);

        animator.SetBool("turningOnSpot", actionStatus == "turningToTarget");
        animator.SetFloat("movementAnimationPlayback", moveMagnitude * animatorMultiplier);

        foreach (var s in spines)
        {
            s.floppyAmt = Mathf.Lerp(s.floppyAmt, running ? 1 : 0, Time.deltaTime * 5);
        }

    }

    public void AnimatorHoldPose(int i)
    {
        animator.SetInteger("heldItemIndex", i);
    }

    /// <summary>
    /// Disabling this component stops Update, so the moving and running bools are cleared here
    /// because AnimationBehaviour no longer updates them.
    /// </summary>
    public void DisableForBeingMovedInCode(bool disableLerper = false, bool disablefloppies = false)
    {
        if (disableLerper)
        {
            var lerper = GetComponentInChildren<NewVerticalLerper>();
            if (lerper != null) lerper.enabled = false;
        }
        if (disablefloppies)
        {
            FloppySpine[] spines = GetComponentsInChildren<FloppySpine>();
            foreach (var f in spines)
                f.enabled = false;
        }

        navMeshAgent.enabled = false;
        this.enabled = false;

        animator.SetBool("moving", false);
        animator.SetBool("running", false);
    }

    /// <summary>
    /// HelpResume turns the agent off for one frame and back on.
    /// </summary>
    public void ResumePlayerControl()
    {
        var lerper = GetComponentInChildren<NewVerticalLerper>();

        if (lerper != null) lerper.enabled = true;

        StartCoroutine(HelpResume());
        this.enabled = true;
    }

    IEnumerator HelpResume()
    {
        navMeshAgent.enabled = false;
        yield return null;
        navMeshAgent.enabled = true;
    }

    private void NavigationComplete()
    {
        actionStatus = "navigationComplete";
        if (interaction != null)
            interaction.Begin();
    }

    /// <summary>
    /// Compares flattened facing with the direction to the interaction target, or to
    /// nonInteractionLookAt. A destroyed interaction target is logged, the interaction dropped and
    /// the fallback point used.
    /// </summary>
    private bool LookingAtTarget(float tolerance)
    {
        Vector3 vec;
        if (interaction == null)
        {
            vec = (nonInteractionLookAt - transform.position).normalized;
        }
        else
        {
            if (interaction.target == null)
            {
                Debug.LogError("Interaction has no target, removing");
                NullInteraction();
                vec = (nonInteractionLookAt - transform.position).normalized;
            }
            else
                vec = (interaction.target.transform.position - transform.position).normalized;
        }

        vec.y = 0;
        Quaternion tarRot = Quaternion.LookRotation(vec);

        if (Quaternion.Angle(transform.rotation, tarRot) < tolerance)
            return true;

        return false;
    }

    private bool LookingAtTarget()
    {
        return LookingAtTarget(turnTolerance);
    }

    /// <summary>
    /// Debug spheres: red at the requested point, green at the computed path end once it is ready.
    /// </summary>
    public void ShowTarget(Vector3 pos)
    {
        HelperMonkey.DrawSphere(pos, Color.red, 0.4f);
        StartCoroutine(ShowPathEndPoint());
    }

    IEnumerator ShowPathEndPoint()
    {
        while (navMeshAgent.pathPending)
        {
            yield return null;
        }
        HelperMonkey.DrawSphere(navMeshAgent.pathEndPosition, Color.green, 0.4f);

    }

    /// <summary>
    /// Ends hopping and halts the agent, leaving turning or completion to InterpretState.
    /// </summary>
    private void PathComplete()
    {
        hoppingDown = false;
        actionStatus = "atTarget";
        navMeshAgent.isStopped = true;
        navMeshAgent.ResetPath();
        navMeshAgent.velocity = Vector3.zero;

    }

    /// <summary>
    /// One Lerp step per frame; at 60 fps with turnSpeed 7 it covers about 0.117 of the remaining
    /// angle.
    /// </summary>
    private void LookAtTarget()
    {
        Vector3 vec;
        if (interaction == null)
        {
            vec = (nonInteractionLookAt - transform.position).normalized;
        }
        else
        {
            vec = (interaction.target.transform.position - transform.position).normalized;
        }

        vec.y = 0;

        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(vec), Time.deltaTime * turnSpeed);
    }

    /// <summary>
    /// Height is ignored. Example: (1,5,0) against (1.1,0,0.1) is about 0.141 apart, so true.
    /// </summary>
    public bool ReachedTarget()
    {
        Vector3 meFlat = transform.position;
        meFlat.y = 0;

        Vector3 tarFlat = pathingTarget;
        tarFlat.y = 0;

        float dist = Vector3.Distance(meFlat, tarFlat);
        if (dist <= 0.2) //I have to adjust for model errors
            return true;

        return false;
    }

    /// <summary>
    /// Sound and NPC reactions start before the tool lookup, so they happen even with no ToolJoint
    /// or tool. The effect spawns 0.8 below the tool's local origin, and a clip plays only if the
    /// instrument names one.
    /// </summary>
    public void Toot(CollectableItem instrument)
    {
        AudioManager.I().Play2D(AudioLibrary.Get().toot);
        StartCoroutine(ReactNPCs());

        ToolJoint tj = FindObjectOfType<ToolJoint>();

        if (tj == null)
            return;

        var tool = tj.instancedTool;
        if (tool == null) return;

        var t = tool.TransformPoint(new Vector3(0, -0.8f, 0));
        Instantiate(GraphicsLibrary.Get().toot, t, Quaternion.identity);

        if (!string.IsNullOrEmpty(instrument.handyProperties.stringProperty))
        {
            pa.PlayClip(instrument.handyProperties.stringProperty, 1);
        }
    }

    float debugVel;

    /// <summary>
    /// NPCs within 4 units react one after another, 0.1 seconds apart; NPCs out of range add no
    /// wait.
    /// </summary>
    IEnumerator ReactNPCs()
    {
        var npcs = FindObjectsOfType<NPCController>();
        var npcAngryDistance = 4f;

        foreach (var n in npcs)
        {
            if (Vector3.Distance(n.transform.position, transform.position) < npcAngryDistance)
            {
                n.React();
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
