/*
 * Drives one ooblet in the scene: its NavMeshAgent movement, animator parameters and clip
 * overrides, face animations, scale effects, and which OobletBehaviour component is attached. Most
 * methods read species, rarity and level data through `stats`, so it must be assigned before Start
 * runs. Each frame, Update forwards clicks to BattleHandler, aims a worn wand, and feeds the
 * animator from agent velocity and the music tempo. Clip swaps go through one lazily created
 * AnimatorOverrideController that replaces the animator's controller on first use. Movement
 * requests go through GoHere, and coroutines poll ReachedTarget to learn when a move has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.AI;

public class OobletController : MonoBehaviour
{
    /// <summary>
    /// Source of species, rarity and level data; most methods dereference it, so Init or the
    /// inspector must fill it before Start.
    /// </summary>
    public OobletStats stats;
    public MeshFilter faceMesh;
    public MeshFilter leftEyeMesh;
    public MeshFilter rightEyeMesh;

    /// <summary>
    /// Set only by RunHome away from the farm; DestroyMobletRoutine destroys the object only while
    /// it is still set, so CancelRunHome clearing it cancels the removal.
    /// </summary>
    public bool runningHome;
    /// <summary>
    /// Filled on the first NavAgent call; Start calls NavAgent, and AnimatorBehaviour,
    /// DisableForBeingMovedInCode and ResumeNavMeshAgentControl read this field directly.
    /// </summary>
    private NavMeshAgent navMeshAgent;
    [NonSerialized] public Animator animator;
    /// <summary>
    /// Instance of the library's rootBouncer prefab, created on the first Bounce; while it plays,
    /// its animated local scale is copied onto this ooblet.
    /// </summary>
    Animation bouncer;
    /// <summary>
    /// testMe turns on the per-instance debug GUI and logs every NavAgent access; dodebug turns on
    /// the DoDebug messages from ReachedTarget.
    /// </summary>
    public bool testMe, dodebug;

    /// <summary>
    /// Extra factor on the beat-synced cycleOffset; OverrideIdle(group) sets it to the group's
    /// per-rig dance multiplier for dance idles and to 1 for any other group.
    /// </summary>
    private float danceSyncHelperMultiplier = 1f;

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor; if any of the fixed
    /// child paths is missing, Find returns null and the lookup throws.
    /// </summary>
    private void Reset()
    {
        faceMesh = transform.Find("root/faces/mouth").gameObject.GetComponent<MeshFilter>();
        leftEyeMesh = transform.Find("root/faces/leftEye").gameObject.GetComponent<MeshFilter>();
        rightEyeMesh = transform.Find("root/faces/rightEye").gameObject.GetComponent<MeshFilter>();
    }

    /// <summary>
    /// The chosen clip replaces the clip of the "Stubby_spin" state, then PlayOnceInitialized fires
    /// the "attack" trigger once the animator is ready; PlayStarjump and PlayPetting do the same
    /// with other clips.
    /// </summary>
    public void PlayHappy()
    {
        AnimationClip clip = OobletLibrary.Get().soHappy.Get(RigType(), stats.oobletType.species);
        OverrideAnimation(clip, "Stubby_spin");
        PlayOnceInitialized();
    }
    
    public void PlayStarjump()
    {
        AnimationClip clip = OobletLibrary.Get().starjump.Get(RigType(), stats.oobletType.species);
        OverrideAnimation(clip, "Stubby_spin");
        PlayOnceInitialized();
    }
    public void PlayPetting()
    {
        // The petting clip is chosen by rig type alone, without the species argument the other two
        // one-shot plays pass.
        AnimationClip clip = OobletLibrary.Get().petting.Get(RigType());
        OverrideAnimation(clip, "Stubby_spin");
        PlayOnceInitialized();
    }

    public OobletSpeciesData.RigType RigType()
    {
        return stats.oobletType.rigType;
    }

    public void Lovehearts()
    {
        // Spawns one instance of each friendship particle prefab at the body center; FindCenter
        // creates that center point on first use.
        foreach (var particle in GraphicsLibrary.Get().friendshipParticles)
        {
            Instantiate(particle, FindCenter().position, Quaternion.identity);
        }
    }
    
    public void GenericEffect() 
    {
        BattleVisualsHelper.PerformMoveTester( GraphicsLibrary.Get().bloopBloopParticles, GraphicsLibrary.Get().bloopBloopAnim, this );
    }
    public void PotionEffect() 
    {
        BattleVisualsHelper.PerformMoveTester( GraphicsLibrary.Get().potionParticles, GraphicsLibrary.Get().potionAnim, this );
    }

    public void SetPropsofNavAgentToDefault()
    {
        // The rarity enum value is used directly as the index into variations, so the settings
        // come from the prefab of this ooblet's rarity.
        NavMeshAgent defaultAgent = stats.oobletType.variations[(int)stats.rarity].Prefab().GetComponent<NavMeshAgent>();
        NavAgent().acceleration = defaultAgent.acceleration;
        NavAgent().speed = defaultAgent.speed;
        NavAgent().angularSpeed = defaultAgent.angularSpeed;
        NavAgent().autoBraking = defaultAgent.autoBraking;
        NavAgent().stoppingDistance = defaultAgent.stoppingDistance;
    }

    bool idleIsOverriden = false;

    private void Start()
    {
        // The agent is switched on here, and NavAgent fills the cached field before any Update
        // reads it.
        NavAgent().enabled = true;
        GetAnimator();
        // Skips the standard idle when an OverrideIdle call already ran before Start, for example
        // right after the object was spawned.
        if (!idleIsOverriden)
        {
            OverrideIdle( OobletLibrary.Get().standardIdles[0] );
        }

        AnimateFace(GetAppropriateFace());
    }

    public void GetAnimator()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void Init(OobletStats s)
    {
        stats = s;
        NavAgent().radius = .3f;
        // A radius of 0.3 and the ooblet avoidance level are applied on every Init, overwriting
        // whatever the prefab's agent had.
        DataLibrary.SetAgentAvoidance(NavAgent(), DataLibrary.AvoidanceLevel.ooblet, true);
    }

    public void Bounce( AnimationClip clip )
    {
        if( bouncer == null )
            bouncer= Instantiate( OobletLibrary.Get().rootBouncer ).GetComponent<Animation>();

        // Only one bounce runs at a time; a call made while the bouncer is still playing is
        // dropped, not queued.
        if( bouncer.isPlaying )
            return;

        bouncer.clip = clip;
        StartCoroutine( BounceRoutine() );
    }

    public void Bounce(int index = 5)
    {
        // An index of -1 means no bounce; with no argument, clips[5] is used.
        if(index == -1 )
            return;

        Bounce( OobletLibrary.Get().clips[index] );
    }

    /// <summary>
    /// Uses GUILayout, so it only works when called from an OnGUI pass; instances with testMe off
    /// draw nothing.
    /// </summary>
    public static void Static_DebugGUI()
    {
        OobletController[] all = FindObjectsOfType<OobletController>();

        if( all == null || all.Length == 0 )
        {
            GUILayout.Box( "no instance of this class exists yet" );
            return;
        }

        foreach (var controller in all)
        {
            controller.Instance_DebugGUI();
        }
    }

    public void Instance_DebugGUI()
    {
        if( !testMe )
            return;

        GUILayout.BeginHorizontal();
        if( GUILayout.Button( "test center" ) )
        {
            HelperMonkey.DrawSphere(FindCenter().transform.position, Color.black, .1f, .5f );
        }

        if( GUILayout.Button( "test top" ) )
        {
            HelperMonkey.DrawSphere(FindTop().transform.position, Color.black, .1f, .5f );
        }
        GUILayout.EndHorizontal();

        if (testMe)
        {
            if( GUILayout.Button( "testMe" ) )
            {
                // Creates a new marker object one unit in front of the player, with the player's
                // rotation, and sends the ooblet there; after arriving it turns and snaps onto
                // that rotation.
                Transform go = new GameObject().transform;
                go.transform.position = Player.instance.transform.position + Player.instance.transform.forward;
                go.transform.rotation = Player.instance.transform.rotation;
                GoHere( go );
            }
        }
    }

    IEnumerator BounceRoutine()
    {
        bouncer.Play();

        Vector3 ex = new Vector3( 0, 0, 0);
        // Example: a level scale of 1.2 and a bouncer scale of (1, 1.1, 1) give this ooblet a
        // scale of (1.2, 1.32, 1.2) for that frame.
        float normalScale = stats.oobletType.GetLevelScale(stats);

        while( bouncer.isPlaying )
        {
            // stacking
            ex = bouncer.transform.localScale * normalScale;
            transform.localScale = ex;
            yield return null;
        }
        // When the clip ends, the scale is restored to a uniform level scale, so each bounce ends
        // at the correct size.
        transform.localScale = Vector3.one * normalScale;
    }

    public Transform FindCenter()
    {
        // The generated point is created once and found by name on later calls, so repeated calls
        // share one child.
        Transform trans = transform.Find("root/generatedCenter" );

        if (trans != null)
        {
            return trans;
        }

        trans = new GameObject( "generatedCenter" ).transform;
        trans.parent = transform.Find( "root" );
        // The offset is local to root, so the level scale on this transform moves it along with
        // the model; an unscaled height of 2 puts the point 1 unit up in root space.
        trans.localPosition = Vector3.up * (stats.oobletType.variations[(int)stats.rarity].unscaledHeight * .5f);

        return trans;
    }

    public Transform FindTop()
    {
        Transform trans = transform.Find("root/generatedTop" );

        if (trans != null)
        {
            return trans;
        }

        trans = new GameObject( "generatedTop" ).transform;
        trans.parent = transform.Find( "root" );
        // Same scheme as FindCenter, but placed at the full unscaled height, for example 2 units
        // up when the unscaled height is 2.
        trans.localPosition = Vector3.up * ( stats.oobletType.variations[(int)stats.rarity].unscaledHeight );

        return trans;
    }

    public float GetHeight()
    {
        // Example: an unscaled height of 2 and a level scale of 1.5 give a height of 3.
        return stats.oobletType.variations[(int)stats.rarity].unscaledHeight * stats.oobletType.GetLevelScale(stats);
    }

    public NavMeshAgent NavAgent()
    {
        if( testMe )
            Debug.Log( "who is tryin to access this" );

        if( navMeshAgent == null )
            navMeshAgent = GetComponent<NavMeshAgent>();

        return navMeshAgent;
    }

    public void DisableForBeingMovedInCode()
    {
        // Disabling this component also stops Update, so click handling, wand aiming and animator
        // parameters pause until ResumeNavMeshAgentControl runs.
        navMeshAgent.enabled = false;
        enabled = false;
    }
    public void ResumeNavMeshAgentControl()
    {
        navMeshAgent.enabled = true;
        enabled = true;
    }

    /// <summary>
    /// Set by GoHere(Vector3); ReachedTarget uses it so a path is not treated as stalled in its
    /// first second.
    /// </summary>
    private float timePathBegan;
    /// <summary>
    /// A lenient check, tried in order: nearly stopped (speed under 0.1) more than one second after
    /// the last GoHere, even short of the goal; false while the path is still being computed; a
    /// partial or invalid path counts as arrival, so waiting callers stop; otherwise a complete
    /// path whose remaining distance is below the stopping distance.
    /// </summary>
    public bool ReachedTarget()
    {
        if (NavAgent().velocity.magnitude < .1f && Time.time - timePathBegan > 1)
        {
            DoDebug("a");
            return true;
        }

        if (NavAgent().pathPending)
            return false;

        if (NavAgent().pathStatus == NavMeshPathStatus.PathPartial || NavAgent().pathStatus == NavMeshPathStatus.PathInvalid)
        {
            DoDebug("b");
            return true;
        }

        if (NavAgent().remainingDistance != Mathf.Infinity && NavAgent().pathStatus == NavMeshPathStatus.PathComplete
            && NavAgent().remainingDistance < NavAgent().stoppingDistance )
        {
            DoDebug("c");

            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the last rule of ReachedTarget applies here, so a stalled agent or an unreachable goal
    /// never counts as arrived.
    /// </summary>
    public bool ReachedTarget_Strict()
    {
        if (NavAgent().pathPending)
            return false;

        if (NavAgent().remainingDistance != Mathf.Infinity && NavAgent().pathStatus == NavMeshPathStatus.PathComplete
                                                           && NavAgent().remainingDistance < NavAgent().stoppingDistance )
        {
            return true;
        }
        return false;
    }

    void DoDebug( string msg )
    {
        if( !dodebug )
            return;

        Debug.Log( "nav test " + msg );
    }

    FaceAnimator faceAnimator;
    public void AnimateFace( FaceRoutine fr )
    {
        // A null routine is ignored; the FaceAnimator is looked up in the children on first use
        // and cached.
        if( fr == null )
            return;
        
        if( faceAnimator == null )
            faceAnimator = GetComponentInChildren<FaceAnimator>();
        
        
        faceAnimator.PlayThisFace( fr );
    }

    public void AnimateFaceAndThenRevert( FaceRoutine fr, float wait )
    {
        if( fr == null )
            return;

        // The revert wait uses real time, so a wait of 2 shows the face for 2 real seconds even
        // when the time scale is 0; the face then goes back to the species' neutral face.
        StartCoroutine( AnimateFaceAndThenRevertRoutine( fr, wait ) );
    }

    private IEnumerator AnimateFaceAndThenRevertRoutine( FaceRoutine fr, float wait )
    {

        AnimateFace( fr );
        yield return new WaitForSecondsRealtime( wait );
        AnimateFace( GetAppropriateFace() );
    }

    private FaceRoutine GetAppropriateFace()
    {
        return stats.oobletType.neutralFace;
    }

    public void SetToWalkSpeed()
    {
        NavAgent().speed = stats.oobletType.followBaby_walkSpeed;
    }
    
    public void SetToTrotSpeed()
    {
        NavAgent().speed = stats.oobletType.herdingPreferences.trotSpeed;
    }
    
    public void SetToBattleSpeed()
    {
        // Unlike the other speed setters, this applies a whole shared set of battle agent
        // properties rather than only the speed.
        NumberLibrary.Get().navAgentProps_battle.Apply( NavAgent() );
    }
    
    public void SetToRunSpeed()
    {
        NavAgent().speed = stats.oobletType.herdingPreferences.runSpeed;
    }

    public void SetToFleeSpeed()
    {
        NavAgent().speed = stats.oobletType.herdingPreferences.fleeSpeed;
    }

    /// <summary>
    /// Turns about the vertical axis only; zeroing both heights removes any pitch, so the forward
    /// axis points along the flat direction from the camera to the ooblet.
    /// </summary>
    public void CameraLook()
    {
        Vector3 from = CameraLerp.instance.transform.position;
        Vector3 to = transform.position;
        from.y = 0;
        to.y = 0;
        transform.rotation = Quaternion.LookRotation( to - from );
    }

    public void ScaleToAppropriateSize( float multiplier )
    {
        float scale = stats.oobletType.GetLevelScale(stats);
        // Tweens instead of snapping; example: a level scale of 1.2 and a multiplier of 0.5 tween
        // toward a scale of 0.6 on each axis.
        transform.ZKlocalScaleTo( Vector3.one * scale * multiplier ).start();
    }

    public void Celebrate()
    {
        animator.SetTrigger( "celebrate" );
    }
    
    public void Bop()
    {
        animator.SetTrigger( "bopped" );
    }

    public void TriggerAnimation( string tr )
    {
        animator.SetTrigger( tr );
    }

    public void OverrideIdle(OobletAnimationGroup grp, float speed = 1)
    {
        // default stub anim processed in call below this
        OobletSpeciesData.RigType rigType = stats.GetRigType();
        // The rig type is read before the clip lookup so the dance multiplier matches the rig the
        // clip is chosen for.
        danceSyncHelperMultiplier = grp.isDance ? grp.DanceMultiplier( rigType ) : 1f;

        AnimationClip clip = grp.Get(rigType, stats.oobletType.species);
        OverrideIdle( clip, speed );
    }
    
    public void OverrideIdle(AnimationClip clip, float speed = 1 )
    {
        // The clip goes into the "oobletIdleStub" slot and the idleSpeed float sets its playback
        // rate; the flag keeps Start from replacing it with the standard idle.
        OverrideAnimation( clip, "oobletIdleStub" );
        animator.SetFloat( "idleSpeed", speed );
        idleIsOverriden = true;
    }

    public void OverrideAnimation( AnimationClip clip, string srcAnimationName )
    {
        // The animator is fetched again on every call, so overrides also work before Start has
        // run.
        GetAnimator();
        // The first override wraps the animator's current controller and installs the wrapper;
        // later calls reuse it, so earlier slot overrides stay in place.
        if( overrideController == null )
        {
            overrideController = new AnimatorOverrideController();
            overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
            overrideController.name = animator.runtimeAnimatorController.name;
            animator.runtimeAnimatorController = overrideController;
        }

        overrideController[ srcAnimationName ] = clip;
    }

    public void PlayOnceInitialized(float speedMultiplier = 1f)
    {
        StartCoroutine( PlayOnceInitialized_Routine( speedMultiplier ) );
    }

    /// <summary>
    /// Polls once per frame until the animator reports it is initialized, then fires the "attack"
    /// trigger.
    /// </summary>
    IEnumerator PlayOnceInitialized_Routine(float speedMultiplier)
    {
        while( !animator.isInitialized )
        {
            yield return null;
        }
        TriggerAnimation("attack");
    }
    AnimatorOverrideController overrideController;

    // -- changing state!  cuz they suddenly be in a battle
    public BattleOoblet JoinBattleAsBattleOoblet( int team, string hookPath )
    {
        // ResetPath is only called while the agent is placed on a navmesh, which is why this check
        // comes first.
        if( NavAgent().isOnNavMesh )
        {
            NavAgent().ResetPath();
        }

        // Swaps the attached behaviour for a BattleOoblet, then gives it the team, the hook path
        // and the battle layout group.
        BattleOoblet controller = BecomeBattleOoblet();
        controller.Init(team, hookPath, BattleHandler.I().LayoutGroup() );
        return controller;
    }

    public T BecomeOobletOfType<T>() where T : OobletBehaviour
    {
        // Unity defers Destroy to the end of the frame, so the old behaviours still exist, and may
        // still run, during the rest of this frame.
        DestroyOobletBehavioursExcept( typeof(T) );

        T controller = GetComponent<T>();

        if (controller == null)
        {
            controller = gameObject.AddComponent<T>();
        }

        controller.enabled = true;
        return controller;
    }

    void DestroyOobletBehavioursExcept(Type t)
    {
        OobletBehaviour[] oobehaviours = GetComponents<OobletBehaviour>();
        for (int i = 0; i < oobehaviours.Length; i++)
        {
            // The comparison uses exact runtime types, so subclasses of the kept type are
            // destroyed too.
            if( oobehaviours[i].GetType() != t )
                Destroy( oobehaviours[i] );
        }
    }

    public void BecomeSpectator()
    {
        // GetComponent returns a single component, so only the first OobletBehaviour found is
        // removed.
        Destroy( GetComponent<OobletBehaviour>() );
    }

    public BattleOoblet BecomeBattleOoblet()
    {
        DestroyOobletBehavioursExcept( typeof(BattleOoblet) );
                
        BattleOoblet controller = GetComponent<BattleOoblet>();

        if (controller == null)
        {
            controller = gameObject.AddComponent<BattleOoblet>();
        }

        controller.enabled = true;
        return controller;
    }

    public FollowBaby BecomeFollowBaby()
    {
        DestroyOobletBehavioursExcept( typeof(FollowBaby) );
        // Besides swapping the behaviour, marks the stats as following and sets the walk speed
        // from the species data.
        stats.status = OobletStats.Status.following;
        FollowBaby controller = GetComponent<FollowBaby>();

        if (controller == null)
        {
            controller = gameObject.AddComponent<FollowBaby>();
        }

        controller.enabled = true;
        SetToWalkSpeed();
        return controller;
    }

    public void DestroyOnceOffscreen( float wait = 10 )
    {
        StartCoroutine( DestroyOnceOffscreenRoutine( wait ) );
    }

    IEnumerator DestroyOnceOffscreenRoutine( float wait )
    {
        // The first wait uses scaled time; after it, the object is removed on the first frame when
        // neither its base nor a point 2 units above it is on screen.
        yield return new WaitForSeconds( wait );
        
        while (HelperMonkey.PositionIsOnScreen(transform.position) || HelperMonkey.PositionIsOnScreen(transform.position + Vector3.up * 2))
        {
            yield return null;
        }
        
        Destroy( gameObject );
    }

    private void Update()
    {
        // A click counts only when an InputController exists, the cursor ray hits this object and
        // the left-click check passes.
        if (InputController.instance != null && InputController.I().IsCursorHittingThis(gameObject) && InputController.I().LeftClickDown())
        {
            BattleHandler.OobletWasClickedOn(this);
        }

        WandFaceUp();
        AnimatorBehaviour();
    }

    /// <summary>
    /// Set from outside; WandFaceUp does nothing while it is null, and the wand hook is found once
    /// and cached.
    /// </summary>
    [NonSerialized] public OobletAccessory wornWand;
    Transform wand;

    public void WandFaceUp()
    {
        if(wornWand == null)
            return;

        if(wand == null )
            wand = stats.GetAccessoryHook( transform, OobletAccessory.AccessoryType.wand );

        if(wand == null)
            return;

        // wandLook is turned from this ooblet's local space into world space, so the aim point
        // turns with the ooblet.
        wand.LookAt( transform.TransformPoint( wornWand.wandLook ) );
    }

    public void PoofDestroy()
    {
        // Stops pending moves, face reverts and bounces first so they cannot act on the shrinking
        // object.
        StopAllCoroutines();
        StartCoroutine(PoofDestroy_Routine());
    }
    
    IEnumerator PoofDestroy_Routine()
    {
        OobletBehaviour[] ob = GetComponents<OobletBehaviour>();

        foreach (var o in ob)
        {
            Destroy( o );
        }

        // Shrinks to zero over 0.75 seconds while a ground puff and the happy clip play, then
        // spawns the final poof and destroys the object.
        ITween<Vector3> tw = transform.ZKlocalScaleTo( Vector3.zero, .75f );
        Instantiate( GraphicsLibrary.Get().groundPuff,
                     transform.position + Vector3.up * .5f,
                     Quaternion.identity );
        tw.start();
        PlayHappy();

        while (tw.isRunning())
        {
            yield return null;
        }

        Instantiate( GraphicsLibrary.Get().getPoof, transform.position + Vector3.up * .5f, Quaternion.identity ); 
        Destroy( gameObject );
    }

    public void RunHome()
    {
        // The flag blocks repeat calls once an off-farm run home has started.
        if(runningHome)
            return;

        if (GetComponent<FollowBaby>() != null)
        {
            GetComponent<FollowBaby>().doFollow = false;
        }

        if (GetComponent<SimpleHerder>() != null)
        {
            Destroy( GetComponent<SimpleHerder>() );
        }

        // Away from the player farm, the ooblet runs at speed 5 to the scene's flee position and
        // is destroyed when it arrives; on the farm it becomes a HomeBuddy instead.
        if( GameManager.I().WhatSceneAreWeIn() != SceneTag.playerFarm )
        {
            runningHome = true;
            NavAgent().speed = 5;
            // The position is a Vector3, so this calls the GoHere(Vector3, reset) overload and
            // clears any old path first.
            GoHere(SceneData.GetFleePosition(), true);
            Vector3 residence = SceneData.GetFleePosition();
            StartCoroutine( DestroyMobletRoutine( residence ) );
            return;
        }

        DestroyOobletBehavioursExcept( typeof(HomeBuddy) );
        gameObject.AddComponent<HomeBuddy>().Init();
    }

    public void SyncAnimations()
    {
        if(animator == null) return;

    }

    public void CancelRunHome()
    {
        // Stops and clears the path, then clears runningHome so DestroyMobletRoutine skips the
        // destroy, and lets an attached FollowBaby follow again.
        NavAgent().isStopped = true;
        NavAgent().ResetPath();
        NavAgent().velocity = Vector3.zero;
        runningHome = false;

        if (GetComponent<FollowBaby>() != null)
        {
            GetComponent<FollowBaby>().doFollow = true;
        }
    }

    IEnumerator DestroyMobletRoutine(Vector3 position)
    {
        float timeout = Time.time + 30f;
        // Waits until the ooblet is within 1 unit of the position, 30 seconds pass, or the run
        // home is cancelled.
        while (Vector3.Distance(position, transform.position) > 1 && Time.time < timeout  && runningHome)
        {
            yield return null;
        }

        if (runningHome)
        {
            Destroy(gameObject);
        }

        // Destroy takes effect at the end of the frame, so the FollowBaby component is still found
        // here and reported.
        if( runningHome && GetComponent<FollowBaby>() != null )
            NewFollowbabyTest.S_FollowBabyWasDestroyed( GetComponent<FollowBaby>() );
    }

    void AnimatorBehaviour()
    {
        if(animator == null || !animator.gameObject.activeInHierarchy )
            return;
        
        // Multiplication and % bind left to right, so this is the fraction of the current cycle;
        // example: at 90 BPM and a multiplier of 1, Time.time 2 gives 2 × 0.75 = 1.5, so 0.5.
        animator.SetFloat("cycleOffset", Time.time * (MusicManager.I().currentBPM / 120f) * danceSyncHelperMultiplier % 1 );
        
        if (navMeshAgent != null && navMeshAgent.velocity.magnitude > NumberLibrary.Get().oobletMaxMovingVelocity)
        {
            animator.SetBool("moving", true);
            // Walk playback follows the ground speed; example: 2 units per second times a species
            // multiplier of 0.5 gives an animator speed of 1.
            animator.speed = navMeshAgent.velocity.magnitude * stats.oobletType.followBaby_animatorMultiplier;
        }
        else
        {
            animator.SetBool("moving", false);
            animator.speed = 1.0f; 
        }
    }

    public void GoHere(Transform hook, bool waitUntilNotPlayingGesture = false)
    {
        // With the flag set, the move waits until the current gesture has finished; either way it
        // ends with the facing coroutine.
        if( waitUntilNotPlayingGesture )
        {
            StartCoroutine( GoHereWhenNotGesture( hook ) );
            return;
        }
        
        GoHere( hook.position );
        StartCoroutine( FaceDirectionWhenReachedPosition(hook) );
    }

    IEnumerator GoHereWhenNotGesture(Transform hook)
    {
        while (PlayingGesture())
        {
            // Plays the gesture at triple speed to finish it sooner, then resets the speed to 1
            // and starts the move.
            animator.speed = 3.0f;
            yield return null;
        }
        animator.speed = 1;
        GoHere(hook );
    }

    /// <summary>
    /// Any base-layer state other than "idle" or "walk" counts as a gesture; without an animator
    /// nothing counts as one.
    /// </summary>
    bool PlayingGesture()
    {
        if (animator == null)
            return false;

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
            return false;

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("walk"))
            return false;
        
        return true;
    }

    IEnumerator FaceDirectionWhenReachedPosition(Transform hook)
    {
        // Keeps only the hook's yaw so the first turn stays level; the full hook rotation is
        // tweened in at the end.
        Vector3 euler = hook.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        yield return new WaitForSeconds( .2f );
        // Uses the lenient ReachedTarget, so a stalled or partial path also ends this wait before
        // the turn starts.
        while (!ReachedTarget())
        {
            
            yield return null;
        }
        NavAgent().ResetPath();
        while ( Quaternion.Angle(transform.rotation, Quaternion.Euler(euler) ) > 5 )
        {
            // Turns at 300 degrees per second until within 5 degrees; a 90-degree turn takes about
            // 0.3 seconds.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(euler), Time.deltaTime * 300 );
            yield return null;
        }
        // Both tweens run 0.2 seconds, snapping the ooblet exactly onto the hook's position and
        // rotation.
        transform.ZKpositionTo( hook.position, .2f ).setEaseType( EaseType.SineOut ).start();
        transform.ZKrotationTo( hook.rotation, .2f ).setEaseType( EaseType.SineOut ).start();
    }


    public void GoHere(Vector3 pos, bool reset = true )
    {
        // Stamps the time for ReachedTarget's stall rule, and turns the agent back on if something
        // disabled it, as TeleportFromSky does during its drop.
        timePathBegan = Time.time;
        if (!NavAgent().enabled)
        {
            NavAgent().enabled = true;
        }
        if( reset )
        {
            NavAgent().ResetPath();
        }
        NavAgent().SetDestination(pos);
    }

    public void Teleport(Transform hook )
    {
        // Teleporting to a hook never spawns the poof effect.
        Teleport( hook.position, hook.rotation, false );
    }

    public void Teleport(Vector3 position, Quaternion rotation, bool mobletPoof = true)
    {
        if (stats.belongsToPlayer)
        {
            Debug.Log( "did try to tlepeort mee " );
        }
        // Stops every coroutine, including pending moves and face reverts, before moving.
        StopAllCoroutines();
        // isStopped is set only while the agent is on a navmesh; Warp then moves the agent and the
        // transform together.
        if (NavAgent().isOnNavMesh)
        {
            NavAgent().isStopped = true;
        }
        NavAgent().velocity = Vector3.zero;
        NavAgent().Warp(position);
        transform.rotation = rotation;
        if (mobletPoof)
        {
            Instantiate( DataLibrary.Get().mobletPoof, position + Vector3.up * .5f, Quaternion.identity );
        }
    }

    public void TeleportFromSky(Vector3 position, Quaternion rotation, bool mobletPoof = true)
    {
        StartCoroutine(TeleportFromSkyRoutine(position, rotation, mobletPoof));
    }

    IEnumerator TeleportFromSkyRoutine(Vector3 position, Quaternion rotation, bool oobletPoof = true )
    {
        // The agent is off during the drop so the transform can be tweened freely, starting 2
        // units above the target.
        NavAgent().enabled = false;
        transform.position = position + Vector3.up * 2;
        transform.rotation = rotation;
        transform.ZKpositionTo( position, .3f ).setEaseType(EaseType.CircIn).start();
        // The drop lasts 0.3 seconds: the poof appears at 0.225 seconds, and at 0.3 seconds the
        // agent is switched back on and the camera shakes.
        yield return new WaitForSeconds(.3f * .75f);
        if(oobletPoof)
        {
            Instantiate(DataLibrary.Get().mobletPoof, position + Vector3.up * .5f, Quaternion.identity);
        }
        yield return new WaitForSeconds(.3f * .25f);
        NavAgent().enabled = true;
        CameraLerp.instance.Shake(1f, 1f);
    }

    public void MakeCollider()
    {
        Collider col = GetComponent<Collider>();
        bool destroy = false;
        // Any collider that is not a capsule is removed and replaced by a capsule sized from the
        // species bounds; an existing capsule keeps its own size.
        if (col != null && col.GetType() != typeof(CapsuleCollider))
        {
            destroy = true;
            Destroy(col);
        }

        if (col == null || destroy)
        {
            col = gameObject.AddComponent<CapsuleCollider>();
            stats.oobletType.colliderBounds.CopyTo(col as CapsuleCollider);
        }

        col.enabled = true;
        // Always ends as an enabled trigger, whether the collider was new or reused.
        col.isTrigger = true;

    }

    public void DepletedHPAnimation(int amount)
    {
        StartCoroutine(DepletedHPAnimation_Routine(amount));
    }
    public void IncreasedHPAnimation(int amount)
    {
        StartCoroutine(IncreasedHPAnimation_Routine(amount));
    }

    IEnumerator DepletedHPAnimation_Routine(int amount)
    {
        // After 0.5 seconds, shows -amount in hurt colors and the perturbed face for 2 seconds,
        // then shows "hrmph" at the top of the ooblet one second later.
        yield return new WaitForSeconds( .5f );
        UIManager.I().GetPanel<UI_OobletFloatingData>(null,0).Go(this, -amount, BattleLibrary.Get().hurtColors);
        AnimateFaceAndThenRevert( ( stats.oobletType.perturbedFace ), 2 );
        yield return new WaitForSeconds( 1f );
        UIManager.I().GetPanel<UI_KapowText>(null,0).Go_WorldPosition( "hrmph", FindTop().position, BattleLibrary.Get().infoKapow, BattleLibrary.Get().infoKapowDeets );
    }
    IEnumerator IncreasedHPAnimation_Routine(int amount)
    {
        // The game state is read before the waits, so whether "nice" appears depends on the state
        // when the heal began.
        bool nice = GameManager.I().currentState == GameManager.GameState.battle || GameManager.I().currentState == GameManager.GameState.preBattle;
        yield return new WaitForSeconds( .5f ); 
        UIManager.I().GetPanel<UI_OobletFloatingData>(null,0).Go(this, amount, BattleLibrary.Get().healColors);
        AnimateFaceAndThenRevert( stats.oobletType.happyFace, 2 );
        
        if( nice )
        {
            yield return new WaitForSeconds( 1f );
            UIManager.I().GetPanel<UI_KapowText>(null,0).Go_WorldPosition( "nice", FindTop().position, BattleLibrary.Get().infoKapow, BattleLibrary.Get().infoKapowDeets );
        }
    }

    public void ScaleToLevel()
    {
        // Instant version of ScaleToAppropriateSize with a multiplier of 1.
        transform.localScale = Vector3.one * stats.oobletType.GetLevelScale(stats);
    }
}
