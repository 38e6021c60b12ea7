/*
 * Controls one wild ooblet in a herd as it wanders, reacts to the player, and leads into petting
 * or a battle. EnterState runs each state's entry action once. Update checks the player's distance
 * every frame and steers movement in goingToTarget, happyToSeePlayer and fleeingFromPlayer. Timid
 * ooblets flee and expose no interaction, while the others approach the player, play a challenge
 * animation and offer challenge or pet actions. Entering wannaBattle_selected or paused pushes
 * that state to every herd member. The member at index 0 acts as challenger and faces the camera,
 * while the others step aside from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TileStuff;
using UnityEngine;
using UnityEngine.AI;

public class SimpleHerder : OobletBehaviour, IInteractable
{
    [NonSerialized]
    public HerdLog herd;
    public bool timid;
    public bool amChallenger;
    /// <summary>
    /// Time.time of the last challenge animation, used to space those animations at least 2 seconds
    /// apart.
    /// </summary>
    public float lastAnimationPlayed;
    /// <summary>
    /// Created on first use and then moved for each new wander target.
    /// </summary>
    Transform wanderTarget;
    /// <summary>
    /// Loaded from the current scene's info on first access and cached for this instance.
    /// </summary>
    [NonSerialized] NumberLibrary.Radius[] wanderRadii;

#region "dev/test vars"
    /// <summary>
    /// Receives the NavMesh.Raycast result in CheckBlocked.
    /// </summary>
    UnityEngine.AI.NavMeshHit hit;
#endregion
    


    /// <summary>
    /// Herd index 0 becomes the challenger. Entering needTarget picks a wander point and switches
    /// straight to goingToTarget.
    /// </summary>
    public void Init(int index, HerdLog _herd, OobletHerdData srcHerd)
    {
        amChallenger = index == 0;
        timid = srcHerd.timid;
        herd = _herd;
        EnterState(State.needTarget);
    }



#region interaction events


    //---------------install interaction/battle
    public void SetupInteractor()
    {
        // Timid ooblets get no Interactable, so they cannot be challenged or petted.
        if (timid)
        {
            return;
        }
        Interactable ixble = gameObject.AddComponent<Interactable>();
        ixble.interactor = this;

        //Ooblet behavior on this gameObject is accessable to all interactions
        //but we need to provide all meshRenderers (of this and the other oobs) to the Interactable's transparency refresh function

        System.Collections.Generic.List<Renderer> rendos = new System.Collections.Generic.List<Renderer>();
        for (int i = 0; i < herd.ooblets.Length; i++)
        {
            Renderer[] oobRendosArr = herd.ooblets[i].oobletInWorld.GetComponentsInChildren<Renderer>();

            for (int j = 0; j < oobRendosArr.Length; j++)
            {
                rendos.Add(oobRendosArr[j]);
            }
        }
        
        ixble.HaveRenderers(rendos.ToArray());
    }

    /// <summary>
    /// Both actions are offered only in happyToSeePlayer: button 0 subscribes the challenge popup
    /// to completeAction, and button 1 subscribes petting.
    /// </summary>
    public void DetermineAction(PlayerInteraction i)
    {
        if (timid)
        {
            return;
        }
        if (i.btnPress == 0)
        {
            if (currentState == State.happyToSeePlayer)
            {
                i.completeAction += OpenChallengePopup;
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
        // The state is set to paused before the routine starts, because entering paused calls
        // StopAllCoroutines; in the reverse order the new pet routine would be stopped at once.
        EnterState(State.paused);
        StartCoroutine(PetOobletRoutine());
    }

    /// <summary>
    /// After the pet routine and a 2-second wait, every herd member is sent back to needTarget.
    /// </summary>
    IEnumerator PetOobletRoutine()
    {
        yield return StartCoroutine(OobletManager.I().PetOobletRoutine(OC()));
        yield return new WaitForSeconds(2);
        for (int i = 0; i < herd.ooblets.Length; i++)
        {
            herd.ooblets[i].oobletInWorld.GetComponent<SimpleHerder>().EnterState(State.needTarget);
        }
    }









//---------------------------------DETAILS-----------------------------------
public void OpenChallengePopup(PlayerInteraction i)
    {
        // Entering wannaBattle_selected also moves the rest of the herd into that state before the
        // popup opens.
        EnterState(State.wannaBattle_selected);
        UI_OobletChallengePopup2 pop = UIManager.I().GetPanel<UI_OobletChallengePopup2>(null);
        pop.Init(herd, this);
    }


    /// <summary>
    /// Interaction requires a non-timid ooblet, the wildOobletsChallenge toggle being on, and the
    /// happyToSeePlayer state.
    /// </summary>
    public bool CanBeInteractedWith()
    {
        if (timid)
        {
            return false;
        }
        if (SystemToggle.Get().wildOobletsChallenge == false)
        {
            return false;
        }
        return currentState == State.happyToSeePlayer;

    }



    


    public string[] FetchHeaders()
    {
        return new string[0];
    }




    //---------------------------------DETAILS-----------------------------------








    #endregion






    public void PlayAnAnimation()
    {
        // Replaces the Stubby_spin slot with a random clip for this ooblet's rig and plays it
        // once.
        OC().OverrideAnimation(OobletLibrary.Get().GetRandomClip(OC().RigType()), "Stubby_spin");
        OC().PlayOnceInitialized(1);
    }
    public void PlayChellengeAnimation()
    {
        // Uses the challenge clip for this rig and species and records the time for the 2-second
        // spacing in RunTowardPlayer.
        OC().OverrideAnimation(OobletLibrary.Get().challengeMe.Get(OC().RigType(), OC().stats.oobletType.species), "Stubby_spin");
        OC().PlayOnceInitialized(1);
        lastAnimationPlayed = Time.time;
    }
    /// <summary>
    /// Resetting targetAge restarts the 10-second give-up timer in Update. The new point is random
    /// within this herd's wander radius.
    /// </summary>
    void FetchWanderTarget()
    {
        if (wanderTarget == null)
        {
            wanderTarget = new GameObject("oobletWanderTarget").transform;
        }
        targetAge = 0;
        wanderTarget.position = HelperMonkey.GetRandomPositionInsideRadius(MyRad().position, MyRad().radius);
    }







    /// <summary>
    /// The index is checked only when the radii are first loaded; if it is out of range, the herd's
    /// radiusGrp is reset to 0 so MyRad stays in bounds.
    /// </summary>
    public NumberLibrary.Radius[] WanderRadii(int checkIndexExists)
    {
        if (wanderRadii == null)
        {
            wanderRadii = SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).wanderRadii;
            if (HelperMonkey.OutOfRange(checkIndexExists, wanderRadii.Length))
            {
                herd.radiusGrp = 0;
            }
        }
        return wanderRadii;
    }
    private NumberLibrary.Radius MyRad()
    {
        return WanderRadii(herd.radiusGrp)[herd.radiusGrp];
    }
    /// <summary>
    /// Non-timid ooblets react only in the normal game state, while timid ones react in any state.
    /// A timid ooblet needs the player within playerDist of itself. Others also need the player
    /// within 6 of the wander radius centre. For example, a non-timid ooblet with the player 2.5
    /// away but 7 from the centre returns false.
    /// </summary>
    public bool NearPlayer(float playerDist = 3)
    {
        bool conditions_normalState = GameManager.I().currentState == GameManager.GameState.normal;
        if (!timid && conditions_normalState == false)
        {
            return false;
        }


        bool camNear = Vector3.Distance(Player.instance.transform.position, transform.position) < playerDist;
        bool wanderZone = Vector3.Distance(Player.instance.transform.position, MyRad().position) < 6f;
        if (timid)
        {
            return camNear;
        }
        else
        {
            return camNear && wanderZone;

        }
	}





	/// <summary>
	/// The push grows as the player gets closer, scaled by 11 minus the distance. For example, a
	/// player 4 away gives a length of 7 before HelperMonkey.ClampMagnitude is applied with 3 and
	/// 5.
	/// </summary>
	void RunAwayFromPlayer()
	{
		Vector3 runDir = transform.position - Player.instance.transform.position;
		float distance = runDir.magnitude;
		Vector3 dir = runDir.normalized;

		dir *= 11 - distance;


        dir = HelperMonkey.ClampMagnitude(dir, 3, 5);
        
		OC().NavAgent().velocity = dir;
    }

    /// <summary>
    /// The offset points from the player to the ooblet, and the negative multiplier turns it toward
    /// the player at 1.4 times herding speed (2 × 0.7). Within 2 units on the flat plane, the
    /// ooblet stops, faces the player and, at most every 2 seconds, plays the challenge animation
    /// with a poof. When the player holds one of the species' favourite foods, the challenger also
    /// opens the challenge popup if none is open, and a sound and friendship particles play.
    /// </summary>
    public void RunTowardPlayer()
    {
        float multi = -0.7f;
        Vector3 herderTransOffset = transform.position - Player.instance.transform.position;
        herderTransOffset.y = 0;
        if (herderTransOffset.magnitude > 2) //2
        {
            OC().NavAgent().velocity = herderTransOffset.normalized * NumberLibrary.Get().herdingOobletVelocity * 2 * multi;
        }
        else
        {
            transform.rotation = Quaternion.LookRotation(-herderTransOffset);
            OC().NavAgent().velocity = Vector3.zero;
            OC().NavAgent().isStopped = true;


            if (Time.time > lastAnimationPlayed + 2)
            {
                PlayChellengeAnimation();

                Instantiate(GraphicsLibrary.Get().getPoof, transform.position + (Vector3.up * 0.5f), Quaternion.identity);

                if (PlayerHasItems())
                {
                    if (amChallenger && UI_OobletChallengePopup3.instance == null)
                    {
                        UIManager.I().GetPanel<UI_OobletChallengePopup3>(null).Init(herd, this);
                    }

                    AudioManager.I().PlaySequence3D(AudioLibrary.Get().oobletProcessing[UnityEngine.Random.Range(0, AudioLibrary.Get().oobletProcessing.Length)], transform.position);

                    //get happy
                    Instantiate(GraphicsLibrary.Get().friendshipParticles[0], transform.position + (Vector3.up * 0.5f), Quaternion.identity);
                }
            }

        }
    }





	/// <summary>
	/// The agent and animator are re-enabled on every call. With a clear straight line, velocity is
	/// set directly. The offset ×10 is flattened; past 0.1 world units it moves at full herding
	/// speed, under 0.05 it counts as reached, and in between it slows down. For example, 0.08 away
	/// gives 0.8 × speed. When blocked, it falls back to NavMesh pathing, setting a destination
	/// only when there is no path.
	/// </summary>
	public void TottleOverThere(Transform target)
    {
        OC().NavAgent().enabled = true;
        OC().NavAgent().isStopped = false;
		OC().animator.enabled = true;

		OC().NavAgent().speed = NumberLibrary.Get().herdingOobletVelocity;
        if (!CheckBlocked(target))
        {
            OC().NavAgent().ResetPath();
			Vector3 mousish = (target.position - transform.position) * 10;
			mousish.y = 0;
			if (mousish.magnitude > 1)
            {
				mousish = mousish.normalized * NumberLibrary.Get().herdingOobletVelocity;
			}
			else
			{
				if (mousish.magnitude < 0.5f)
				{
					ReachedTarget();
					return;
				}


           		mousish *= NumberLibrary.Get().herdingOobletVelocity;
			}
            OC().NavAgent().velocity = mousish;

            return;
        }
        if (!OC().NavAgent().hasPath)
        {
            OC().NavAgent().SetDestination(target.position);
        }
    }
    /// <summary>
    /// NavMesh.Raycast returns true when something on the NavMesh interrupts the straight line, so
    /// true means the direct route is blocked.
    /// </summary>
    bool CheckBlocked(Transform dest)
    {
        return NavMesh.Raycast(transform.transform.position, dest.position, out hit, NavMesh.AllAreas);
    }

    




    /// <summary>
    /// Seconds spent heading for the current wander target.
    /// </summary>
    float targetAge = 0;
    public void ReachedTarget()
    {
        // Picks standAround or briefPause through PercentBasedChance(50, 100).
        EnterState(HelperMonkey.PercentBasedChance(50, 100) ? State.standAround : State.briefPause);
    }

    public enum State
    {
        none,
        needTarget,
        goingToTarget,
        standAround,
        briefPause,
        happyToSeePlayer,
        wannaBattle_selected,
        paused,

        fleeingFromPlayer
    }
    public State currentState;
	/// <summary>
	/// Pending delayed transitions run as coroutines, so the StopAllCoroutines call in paused and
	/// wannaBattle_selected cancels them.
	/// </summary>
	void EnterState_Delay(float seconds, State state)
    {
        StartCoroutine(EnterState_Delay_Routine(seconds, state));
    }
    IEnumerator EnterState_Delay_Routine(float seconds, State state)
    {
        yield return new WaitForSeconds(seconds);
        EnterState(state);
    }
    public void EnterState(State newState)
    {
        // This early return also ends the herd broadcast below: members call EnterState on each
        // other, including this one, with the same state, and the call returns here instead of
        // recursing.
        if (currentState == newState)
        {
            return;
        }
        currentState = newState;

        // Avoidance is reset to the ooblet level on every change; only the challenger in a paused
        // or battle state raises it to the player level.
        DataLibrary.SetAgentAvoidance(OC().NavAgent(), DataLibrary.AvoidanceLevel.ooblet, false);
        switch (currentState)
        {
            case State.none:
                break;
            // needTarget switches straight to goingToTarget, so it is never held beyond this call.
            case State.needTarget:
                FetchWanderTarget();
                EnterState(State.goingToTarget);
                break;
            case State.standAround:
                PlayAnAnimation();
                EnterState_Delay(4, State.needTarget);
                break;
            case State.briefPause:
                EnterState_Delay(0.75f, State.needTarget);
                break;
            case State.happyToSeePlayer:
            case State.fleeingFromPlayer:
                // Both reactions log the herd's first ooblet as seen.
                global::Stats.LoggedOoblet.Seen(herd.ooblets[0]);
                break;
            case State.wannaBattle_selected: case State.paused:

                StopAllCoroutines(); //stop the petOoblet stuffs

                for (int i = 0; i < herd.ooblets.Length; i++)
                {
                    herd.ooblets[i].oobletInWorld.GetComponent<SimpleHerder>().EnterState(currentState);
                }
                if (amChallenger)
                {
                    Vector3 camTransOffset = Camera.main.transform.position;
                    camTransOffset.y = transform.position.y;
                    transform.LookAt(camTransOffset);
                    MovePlayerAwayFromMe();

                    DataLibrary.SetAgentAvoidance(OC().NavAgent(), DataLibrary.AvoidanceLevel.player, true);
                }
                else
                {
                    MoveAwayFromChallenger();
                }
                break;
        }
    }





    private void MovePlayerAwayFromMe()
	{
		// Sends the player 2 units along the camera's flattened left from the ooblet, with the
		// ooblet position passed as the orientation target.
		Vector3 tmpVec = Camera.main.transform.right;
		tmpVec.y = 0;
		tmpVec *= 2;

		Player.instance.SetPathTargetWithFixedOrientation(transform.position - tmpVec, transform.position);
	}
	private void MoveAwayFromChallenger()
	{
		// Herd members other than the challenger walk to 2 units along the camera's flattened
		// right of the challenger.
		Vector3 tmpVec = Camera.main.transform.right;
		tmpVec.y = 0;
		tmpVec *= 2;

        OC().GoHere(herd.ooblets[0].oobletInWorld.transform.position + tmpVec, true);
	}









    public void Update()
    {
        DebugStuff_Update();

        // An ooblet with no state yet starts wandering on its first Update.
        if (currentState == State.none)
        {
            EnterState(State.needTarget);
            return;
        }


        // Player checks are skipped while already reacting or paused. The states below then decide
        // when to leave, with a wider 10-unit range for fleeing.
        if (!ReactingToPlayer())
        {
            if (timid)
            {
                if (NearPlayer(2))
                {
                    EnterState(State.fleeingFromPlayer);
                    return;
                }
            }
            else
            {
                if (NearPlayer())
                {
                    EnterState(State.happyToSeePlayer);
                    return;
                }
            }
        }


        switch (currentState)
        {
            // After 10 seconds without arriving, the target counts as reached anyway.
            case State.goingToTarget:
                targetAge += Time.deltaTime;
                if (targetAge > 10)
                {
                    ReachedTarget();
                    break;
                }
                TottleOverThere(wanderTarget);
                break;

            case State.happyToSeePlayer:
                // This uses the default 3-unit range, so the ooblet returns to wandering once the
                // player moves away.
                RunTowardPlayer();
                if (NearPlayer())
                {
                    break;
                }
                EnterState(State.needTarget);
                break;

            case State.fleeingFromPlayer:
                RunAwayFromPlayer();
                if (NearPlayer(10))
                {
                    break;

                }
                EnterState(State.needTarget);
                break;
        }
    }
    bool ReactingToPlayer()
    {
        // wannaBattle_selected is not included in this check.
        return currentState == State.happyToSeePlayer || currentState == State.fleeingFromPlayer || currentState == State.paused;
    }





    //---------------------------------BEHAVIOR CHANGES------------
    public void CancelBattle()
    {
        // Restores the camera, player visibility and the normal game state, resumes wandering,
        // cancels a battle plan if one exists and resets the idle animation.
        CameraLerp.InstantDefault();
        Player.BeVisible();
        GameManager.I().TransitionState(GameManager.GameState.normal, 0);
        EnterState(State.needTarget);

        if (battle != null)
        {
            battle.Cancel();
        }


        OC().OverrideIdle(OobletLibrary.Get().standardIdles[0], 1);

    }
    public void ConfirmBattle()
    {
        // The plan must exist before InitiateBattle, which uses battle without a null check.
        CreateBattlePlan();
        InitiateBattle();


    }




    private bool PlayerHasItems()
    {


        return OC().stats.oobletType.FavouriteFoods().PlayerHas(InventoryManager.PlayerInv());
    }





    //---------------------------------BATTLEO------------

    BattlePlan battle;
    public void CreateBattlePlan()
    {
        // Pausing spreads to the whole herd. The plan is built once and reused on later calls.
        EnterState(State.paused);
        if (battle == null)
        {
            battle = new BattlePlan();
            battle.CreateBattlePlan(this.Stats(), herd);
        }


    }

    public void InitiateBattle()
    {
        // Opens the battle planner with the plan and then calls EndSFS on it.
        UI_BattlePlanner pop = UIManager.I().GetPanel<UI_BattlePlanner>(null);
        pop.Init(battle, this);

        battle.EndSFS();
    }





    //debug
    public Transform debugCube;
    public void DebugStuff_Update()
    {
    }
}
