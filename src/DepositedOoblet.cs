//UNITY
using UnityEngine;
using System.Collections;

/// <summary>
/// Ooblet left at a hook that wanders around it, greets the player when they come near, and offers
/// petting or retrieval while greeting.
/// </summary>
public class DepositedOoblet : OobletBehaviour, IInteractable
{
    /// <summary>
    /// Wander targets and the player-range check are centred on this hook, set in Init.
    /// </summary>
    private Transform myHk;
    public float lastAnimationPlayed;

    public void Init(Transform hk)
    {
        myHk = hk;
        EnterState(State.needTarget);
    }

    public void SetupInteractor()
    {
        gameObject.AddComponent<Interactable>().interactor = this;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        // Button 0 retrieves and button 1 pets, and both are offered only while greeting the
        // player.
        if (i.btnPress == 0)
        {
            if (currentState == State.happyToSeePlayer)
            {
                i.completeAction += Retreive;
            }
        }

        if (i.btnPress == 1)
        {
            if (currentState == State.happyToSeePlayer)
            {
                i.completeAction += PetOoblet;
            }
        }
    }

    public void PetOoblet(PlayerInteraction i)
    {
        StartCoroutine(PetOobletRoutine());
    }

    IEnumerator PetOobletRoutine()
    {
        // Pauses so the greeting cannot restart during petting, then wanders again 2 seconds after
        // the pet routine ends.
        EnterState(State.paused);
        yield return StartCoroutine(OobletManager.I().PetOobletRoutine(OC()));
        yield return new WaitForSeconds(2);
        EnterState(State.needTarget);
    }

    public void Retreive(PlayerInteraction i)
    {
        // Stays paused after the dialog opens; nothing in this class resumes it except a later
        // NeedTarget or EnterState call.
        EnterState(State.paused);
        HomeBuddy.OpenDialog(OC());
    }

    public bool CanBeInteractedWith()
    {
        return currentState == State.happyToSeePlayer;
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public void PlayAnAnimation()
    {
        OC().OverrideAnimation(OobletLibrary.Get().GetRandomClip(OC().RigType()), "Stubby_spin");
        OC().PlayOnceInitialized(1);
    }

    public void PlayChellengeAnimation()
    {
        OC().OverrideAnimation(OobletLibrary.Get().challengeMe.Get(OC().RigType(), OC().stats.oobletType.species), "Stubby_spin");
        OC().PlayOnceInitialized(1);
        // Time stamp used to space challenge animations at least 2 seconds apart.
        lastAnimationPlayed = Time.time;
    }

    Transform wanderTarget;
    /// <summary>
    /// Reuses one transform and moves it to a random spot within 1.5 units of the hook.
    /// </summary>
    void FetchWanderTarget()
    {
        if (wanderTarget == null)
        {
            wanderTarget = new GameObject("oobletWanderTarget").transform;
        }

        wanderTarget.position = HelperMonkey.GetRandomPositionInsideRadius(MyRad().position, 1.5f);
    }

    NumberLibrary.Radius MyRad()
    {
        return new NumberLibrary.Radius()
        {
            position = myHk.position,
            radius = 3
        };
    }

    /// <summary>
    /// True only in normal game state when the player is within playerDist of the ooblet and within
    /// twice the hook radius, 6 units, of the hook.
    /// </summary>
    public bool NearPlayer(float playerDist = 3)
    {
        if (GameManager.I().currentState != GameManager.GameState.normal)
        {
            return false;
        }

        bool playerNear = Vector3.Distance(Player.instance.transform.position, transform.position) < playerDist;
        bool insideRadius = Vector3.Distance(Player.instance.transform.position, MyRad().position) < MyRad().radius * 2;

        return playerNear & insideRadius;
    }

    void RunAwayFromPlayer()
    {
        Vector3 toPlayer = transform.position - Player.instance.transform.position;
        float distToPlayer = toPlayer.magnitude;
        Vector3 dirAwayFromPlayer = toPlayer.normalized * (10 + 1.0f - distToPlayer);
        dirAwayFromPlayer = HelperMonkey.ClampMagnitude(dirAwayFromPlayer, 3, 5);
        OC().NavAgent().velocity = dirAwayFromPlayer;
    }

    public void RunTowardPlayer()
    {
        // The offset points from the player to the ooblet, so this negative factor turns it
        // towards the player at 1.4 times the herding speed.
        float forwardsBackwards_RelativeToPlayerDirection =  -0.7f;

        Vector3 toPlayer = transform.position - Player.instance.transform.position;
        toPlayer.y = 0;

        // Within 2 units it stops, faces the player and plays the challenge animation with a poof,
        // at most once every 2 seconds.
        if(toPlayer.magnitude > 2)
        {
            OC().NavAgent().velocity = toPlayer.normalized * NumberLibrary.Get().herdingOobletVelocity * 2 * forwardsBackwards_RelativeToPlayerDirection;
        } else
        {
            transform.rotation = Quaternion.LookRotation(-toPlayer);
            OC().NavAgent().velocity = Vector3.zero;
            OC().NavAgent().isStopped = true;
            if (Time.time > lastAnimationPlayed + 2)
            {
                PlayChellengeAnimation();
                Instantiate(GraphicsLibrary.Get().getPoof, transform.position + Vector3.up * 0.5f, Quaternion.identity);
            }
        }
    }

    public void TottleOverThere(Transform target)
    {
        OC().NavAgent().enabled = true;
        OC().NavAgent().isStopped = false;
        OC().animator.enabled = true;

        OC().NavAgent().speed = NumberLibrary.Get().herdingOobletVelocity;
        bool blocked = CheckBlocked(target);
        if (!blocked)
        {
            OC().NavAgent().ResetPath();
            // The offset is scaled by 10 before the checks, so dist > 1 means more than 0.1 real
            // units away and dist < 0.5 means less than 0.05.
            Vector3 toDestination = (target.position - transform.position) * 10;
            toDestination.y = 0;
            float dist = toDestination.magnitude;
            if (dist > 1)
            {
                toDestination = toDestination.normalized * NumberLibrary.Get().herdingOobletVelocity;
            }
            else
            {
                if (dist < 0.5f)
                {
                    ReachedTarget();
                    return;
                }
                else
                {
                    // Example: 0.08 units away gives dist 0.8, so the velocity is 0.8 times the
                    // herding speed and slows on approach.
                    toDestination = toDestination * NumberLibrary.Get().herdingOobletVelocity;
                }
            }
            OC().NavAgent().velocity = toDestination;
        }
        else
        {
            // When blocked it pathfinds, but only sets a destination when the agent has no path
            // yet.
            if (!OC().NavAgent().hasPath)
            {
                OC().NavAgent().SetDestination(target.position);
            }
        }
    }

    UnityEngine.AI.NavMeshHit hit;
    bool CheckBlocked(Transform dest)
    {
        return UnityEngine.AI.NavMesh.Raycast(transform.position, dest.position, out hit, UnityEngine.AI.NavMesh.AllAreas);
    }

    public void ReachedTarget()
    {
        // Chooses by chance between standing around and a brief pause.
        EnterState((HelperMonkey.PercentBasedChance(50, 100) ? State.standAround : State.briefPause));
    }

    public void NeedTarget()
    {
        EnterState(State.needTarget);
    }

    public enum State
    {
        none,
        needTarget,
        goingToTarget,
        standAround,
        briefPause,
        happyToSeePlayer,
        paused
    }
    public State currentState;

    public void EnterState(State newState)
    {
        // Re-entering the current state does nothing, which also stops repeated calls from
        // restarting delays.
        if(currentState == newState)
        {
            return;
        }

        currentState = newState;
        DataLibrary.SetAgentAvoidance(OC().NavAgent(), DataLibrary.AvoidanceLevel.ooblet, false);

        switch(currentState)
        {
            case State.needTarget:
                // needTarget is passed through at once: it picks a new wander target and switches
                // to goingToTarget in the same call.
                FetchWanderTarget();
                EnterState(State.goingToTarget);
                break;
            case State.standAround: 
                PlayAnAnimation();
                // The delayed switch back to needTarget is not cancelled by a later state change
                // and still fires after its wait.
                EnterState_Delay(4, State.needTarget);
                break;
            case State.briefPause:
                EnterState_Delay(0.75f, State.needTarget);
                break;
        }
    }

    void MovePlayerAwayFromMe()
    {
        Vector3 camForward = Camera.main.transform.right;
        camForward.y = 0;
        camForward = camForward * 2;

        Player.instance.SetPathTargetWithFixedOrientation(transform.position - camForward, transform.position);
    }

    void EnterState_Delay(float seconds, State state)
    {
        StartCoroutine(EnterState_Delay_Routine(seconds, state));
    }

    IEnumerator EnterState_Delay_Routine(float seconds, State state)
    {
        yield return new WaitForSeconds(seconds);
        EnterState(state);
    }

    public void Update()
    {
        DebugStuff_Update();

        if(currentState==State.none)
        {
            // The first Update starts wandering when no state has been set.
            EnterState(State.needTarget);
            return;
        }

        bool needToRunAway = NearPlayer(3);
        // Greeting interrupts any state but paused, which petting and the retrieve dialog hold.
        if (!ReactingToPlayer() && needToRunAway)
        {
            EnterState(State.happyToSeePlayer);
            return;
        }

        switch (currentState)
        {
            case State.goingToTarget:
                TottleOverThere(wanderTarget);
                break;
            case State.happyToSeePlayer:
                RunTowardPlayer();
                // Goes back to wandering as soon as the player leaves the greeting range.
                if (!NearPlayer(3))
                {
                    EnterState(State.needTarget);
                }
                break;
        }
    }

    bool ReactingToPlayer()
    {
        return currentState == State.happyToSeePlayer || currentState == State.paused;
    }

    public Transform debugCube;
    public void DebugStuff_Update()
    {
    }
}
