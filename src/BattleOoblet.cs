//UNITY
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Battle-side body of an ooblet: it holds its team, its stand point in the arena and its active
/// effects, keeps their particle visuals and idle animation in step, and walks itself to the spots
/// a move needs before returning to its point.
/// </summary>
public class BattleOoblet : OobletBehaviour
{
    public int teamIndex;
    /// <summary>
    /// Selects the side for colours, team effects and who takes the ooblet back after battle; Init
    /// writes it.
    /// </summary>
    public int team; //0 is player, 1 is enemy
    /// <summary>
    /// Stand point found under the battle group in Init; the stand-target, return and
    /// effect-positioning code all read it, so Init must run first.
    /// </summary>
    private Transform myPoint;
    public bool appropriateTarget;
    private bool mouseover;

    public MeshRenderer[] meshRenderers;
    public GameObject ring;
    public bool selectable;

    public int movesPerformed;

    public BattleEffect[] effects;
    /// <summary>
    /// One slot per value of the battle-move enum, indexed by the enum value; a non-null slot means
    /// that effect's visual is alive.
    /// </summary>
    private GameObject[] currentEffectFX;

    void Awake()
    {
        OC().GetAnimator();
        OC().OverrideIdle(OobletLibrary.Get().danceIdles[2], 1);

        meshRenderers = GetComponentsInChildren<MeshRenderer>();
        OC().SetPropsofNavAgentToDefault();
    }

    public void EffectEnded(BattleEffect effect)
    {
        // Builds a new array without every entry equal to the given effect, so an effect that is
        // listed twice is removed in full.
        List<BattleEffect> newEffects = new List<BattleEffect>();

        foreach(BattleEffect be in effects)
        {
            if(effect != be)
            {
                newEffects.Add(be);
            }
        }

        effects = newEffects.ToArray();
    }

    public NumberLibrary.ColourPairing Color()
    {
        // The player team (0) reads colour index 1 and any other team reads index 0.
        return BattleLibrary.Get().oobletColors[(team==0 ? 1 : 0)];
    }

    public void Die()
    {
        // Shows the perturbed face for 2 seconds and walks to a spot 3 units behind its stand
        // point.
        OC().AnimateFaceAndThenRevert(Stats().oobletType.perturbedFace, 2.0f);
        OC().GoHere(StandPoint().position - StandPoint().forward * 3, true);
    }

    public float angleA;

    public bool IsStunned()
    {
        return GetEffectOfType(BattleMove_New.BattleMoveDo.stun) != null;
    }

    public bool IsBusy()
    {
        return GetEffectOfType(BattleMove_New.BattleMoveDo.busy) != null;
    }

    public bool IsHyped()
    {
        return false;
    }

    /// <summary>
    /// Returns the first effect whose type matches, or null when there are no effects or none
    /// match.
    /// </summary>
    public BattleEffect GetEffectOfType(BattleMove_New.BattleMoveDo type)
    {
        if (effects == null)
        {
            return null;
        }

        foreach(BattleEffect be in effects)
        {
            if(be.type == type)
            {
                return be;
            }
        }
        return null;
    }

    public void RefreshEffects()
    {
        // Redraws effect visuals from scratch: it flags each enum value used by the ooblet's own
        // effects or by its side's team effects, then creates or destroys only the visuals whose
        // flag differs from their slot.
        bool ownedByBabyTeam = true;
        
        // Indexing by enum value assumes the values run from 0 up to the count of names, one slot
        // per name.
        int effectNames = System.Enum.GetNames(typeof(BattleMove_New.BattleMoveDo)).Length;
        bool[] _usingEffect = new bool[effectNames];

        if(currentEffectFX == null)
        {
            // The slot array is sized on the first call only and is reused after that.
            currentEffectFX = new GameObject[effectNames];
        }

        for (int i = 0; i < (effects == null ? 0 : effects.Length); i++)
        {
            _usingEffect[(int)effects[i].type] = true;
        }
        if (ownedByBabyTeam)
        {
            BattleTeam _t = team == 0 ? BattleHandler.I().playerTeam : BattleHandler.I().enemyTeam;
            for (int i = 0; i < (_t.teamEffects == null ? 0 : _t.teamEffects.Count); i++)
            {
                _usingEffect[(int)_t.teamEffects[i].type] = true;
            }
        }
        // While fluster is active, the busy and hype visuals are hidden even if those effects are
        // present.
        if (_usingEffect[(int)BattleMove_New.BattleMoveDo.fluster])
        {
            _usingEffect[(int)BattleMove_New.BattleMoveDo.busy] = false;
            _usingEffect[(int)BattleMove_New.BattleMoveDo.hype] = false;
        }
        for (int i=0; i < _usingEffect.Length; i++)
        {
            bool hasGo = currentEffectFX[i] != null;
            if (_usingEffect[i] != hasGo)
            {
                if (!_usingEffect[i])
                {
                    GameObject rip = currentEffectFX[i];
                    currentEffectFX[i] = null;
                    // The old visual is dropped from its slot before it is handed over for
                    // destruction, so the slot reads as empty straight away.
                    NewAutoDestroy.Particles(rip, 0);
                } else
                {
                    currentEffectFX[i] = BattleLibrary.Get().CreateEffectForEffectType((BattleMove_New.BattleMoveDo)i, this);
                }
            }
        }
        // The idle comes only from the ooblet's own effects, not team effects: stun wins over
        // busy, and with neither the default dance idle 2 plays.
        if (IsStunned())
        {
            OC().OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
        }
        else
        {
            if (IsBusy())
            {
                OC().OverrideIdle(OobletLibrary.Get().danceIdles[13], 1);
            } else
            {
                OC().OverrideIdle(OobletLibrary.Get().danceIdles[2], 1);
            }
        }
        UI_BattleOobletInfo.RefreshEffects();
    }

    public void ExitBattle()
    {
        // Walks 3 units backwards along its current facing.
        OC().GoHere(transform.position + transform.forward * -3, true);
    }

    public void AnimateMove(BattleMove_New move, bool firstOoblet)
    {
        AudioManager.I().MobletJibberish(true);
        BattleVisualsHelper.I().Move_PlayAppropriateAnimationQueue(move.performerAnimation, OC());

        // Only the player's first ooblet in a move switches the camera, so a multi-ooblet move
        // cuts to the arena centre once.
        if(team == 0 && firstOoblet)
        {
            CameraLerp.instance.SwitchState("Battle_danceTest_player");
            CameraLerp.instance.ChangeTarget(GameObject.Find("battleArena_centre").transform, false);
            CameraLerp.instance.InstantSnapToState();
        }
    }

    const bool normalWait = false;

    public IEnumerator MoveToStandPosition(MoveInBattle moveID)
    {
        // The return value is not used here.
        moveID.move.IsMultiTarget();

        AudioManager.I().MobletJibberish(true);

        if (moveID.move.RequiresStandNear())
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().oobletRunSequence);
            GameObject newPuff = GraphicsLibrary.Get().groundPuff;
            Instantiate(newPuff, transform.position, newPuff.transform.rotation);

            Transform standTarget = GetStandTarget(moveID.move, moveID.finalTarget);

            // The walk runs as its own coroutine and is not awaited, so this routine ends after
            // 0.15 seconds while the ooblet is still moving.
            StartCoroutine(StandAtTarget(standTarget));

            Instantiate(newPuff, transform.position, newPuff.transform.rotation);
            yield return new WaitForSeconds(0.15f);
        }
        else
        {
            yield return new WaitForSeconds(0.05f);
        }
    }

    private Transform myHelperTarget;
    /// <summary>
    /// Lazily makes a single parentless helper transform named after the species; every
    /// stand-target request moves this same object, so an earlier returned target moves too.
    /// </summary>
    public Transform MyHelperTarget()
    {
        if (myHelperTarget == null)
        {
            myHelperTarget = new GameObject(OC().stats.oobletType.species.ToString() + "_helperTarget").transform;
        }
        return myHelperTarget;
    }

    public Transform GetStandTarget(BattleMove_New move, BattleOoblet moveTarget_ifApplicable)
    {
        return GetStandTarget(move.standNearType, moveTarget_ifApplicable, move.standNearDistance);
    }

    /// <summary>
    /// Places the helper transform for the given stand type; only the near case uses
    /// standNearDistance, and near and infront fall back to justForward when there is no target.
    /// </summary>
    public Transform GetStandTarget(BattleMove_New.StandNearType snt, BattleOoblet moveTarget_ifApplicable, float standNearDistance)
    {
        switch(snt)
        { 
            case BattleMove_New.StandNearType.near:
                if (moveTarget_ifApplicable != null)
                {
                    // Example: target at the origin, this ooblet at (6,0,0), distance 2 gives a
                    // unit direction (1,0,0) and a stand spot at (2,0,0), on this ooblet's side of
                    // the target.
                    Vector3 directionAway = transform.position - moveTarget_ifApplicable.transform.position;
                    directionAway = Vector3.Normalize(directionAway);

                    Vector3 newPos = moveTarget_ifApplicable.transform.position + directionAway * standNearDistance;

                    MyHelperTarget().position = newPos;
                    MyHelperTarget().LookAt(moveTarget_ifApplicable.myPoint);

                    return MyHelperTarget();
                } else
                {
                    return GetStandTarget(BattleMove_New.StandNearType.justForward, null, standNearDistance);
                }
            case BattleMove_New.StandNearType.infront:
                if (moveTarget_ifApplicable != null)
                {
                    // Three units in front of the target's stand point, turned 180 degrees so it
                    // faces back towards that point.
                    Vector3 newPos = moveTarget_ifApplicable.myPoint.position + moveTarget_ifApplicable.myPoint.forward * 3;
                    MyHelperTarget().position = newPos;    
                    MyHelperTarget().rotation = moveTarget_ifApplicable.myPoint.rotation * Quaternion.Euler(new Vector3(0, 180, 0));
                    return myHelperTarget;
                } else
                {
                    return GetStandTarget(BattleMove_New.StandNearType.justForward, null, standNearDistance);
                }
            case BattleMove_New.StandNearType.centerOfRing:
                // The arena centre is looked up by name on each call.
                MyHelperTarget().position = GameObject.Find("battleArena_centre").transform.position;
                MyHelperTarget().rotation = myPoint.rotation;
                return myHelperTarget;
            case BattleMove_New.StandNearType.justForward:
                MyHelperTarget().position = myPoint.position + myPoint.forward * 1f;
                MyHelperTarget().rotation = myPoint.rotation * Quaternion.Euler(new Vector3(0, 0, 0));
                return myHelperTarget;
            default:
                return null;
        }
    }

    public void ScaleToAppropriateSize(float multiplier = 1)
    {
        OC().ScaleToAppropriateSize(multiplier);
    }

    public Transform StandPoint()
    {
        return myPoint;
    }

    public IEnumerator ReturnToPosition()
    {
        yield return StartCoroutine(StandAtTarget(myPoint, true));
    }

    public void EndMove()
    {
        StartCoroutine(MultiJibber());
    }

    IEnumerator MultiJibber()
    {
        for (int i = 0; i < OobletLibrary.Get().multiJibberQuantity; i++)
        {
            AudioManager.I().MobletJibberish(true);
            yield return new WaitForSeconds(OobletLibrary.Get().multiJibberWait);
        }
    }

    /// <summary>
    /// Walks by setting the agent's velocity each frame instead of pathing, then turns to the
    /// target's rotation until within 5 degrees.
    /// </summary>
    IEnumerator StandAtTarget(Transform target, bool rotFirst = false)
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().oobletRunToSequence);
        OC().NavAgent().isStopped = true;
        OC().NavAgent().ResetPath();
        // With rotFirst it first turns to the target rotation plus 180 degrees of yaw and then
        // keeps that facing during the walk.
        if (rotFirst)
        {
            float angle = Quaternion.Angle(transform.rotation, target.rotation * Quaternion.Euler(0, 180, 0));
            while(angle > 5)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation * Quaternion.Euler(0, 180, 0), Time.deltaTime * BattleLibrary.Get().oobyRotateSpeed);
                angle = Quaternion.Angle(transform.rotation, target.rotation * Quaternion.Euler(0, 180, 0));
                yield return null;
            }
        }

        // The goal position is read once, so a target that moves during the walk is not followed.
        Vector3 targetPos = target.position;
        Vector3 dif = targetPos - transform.position;
        float currentDistance = dif.magnitude;

        // Arrival is within 0.1 units; the height difference counts only before the first step,
        // since y is zeroed on each later update.
        while (currentDistance > 0.1f)
        {
            // Direction comes from the offset measured on the previous frame, and its length is
            // the fixed speed value from the number library.
            Vector3 direction = Vector3.Normalize(dif);
            direction = direction * NumberLibrary.Get().testbattlething;
            OC().NavAgent().velocity = direction;
            dif = targetPos - transform.position;
            dif.y = 0;
            currentDistance = dif.magnitude;
            if (!rotFirst)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, Time.deltaTime * BattleLibrary.Get().oobyRotateSpeed);
            }
            yield return null;
        }

        OC().NavAgent().baseOffset = 0;
        OC().NavAgent().velocity = Vector3.zero;
        OC().NavAgent().isStopped = true;

        float angle2 = Quaternion.Angle(transform.rotation, target.rotation);
        while (angle2 > 5)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, Time.deltaTime * BattleLibrary.Get().oobyRotateSpeed);
            angle2 = Quaternion.Angle(transform.rotation, target.rotation);
            yield return null;
        }
    }

    public float angleB = 205;

    public void Init(int teamID, string hookPath, Transform battleGroup)
    {
        OC().MakeCollider();
        team = teamID; //0 is the player
        // Looks up the stand point by its child path under the battle group.
        myPoint = battleGroup.Find(hookPath);

        // Removes the overworld interaction component so the ooblet cannot be interacted with
        // during battle.
        Destroy(GetComponent<Interactable>());

        OC().GoHere(myPoint, true);

    }

    public bool AtPoint()
    {
        return OC().ReachedTarget();
    }

    private void Update()
    {
        if(currentEffectFX == null)
        {
            return;
        }

        for(int i = 0; i < currentEffectFX.Length; i++)
        {
            if (currentEffectFX[i] != null)
            {
                // Each live visual follows the ooblet's center every frame.
                Vector3 stationaryEffectPosition = OC().FindCenter().position;

                BattleMove_New.BattleMoveDo effect = (BattleMove_New.BattleMoveDo)i;
                if (effect == BattleMove_New.BattleMoveDo.busy
                    || effect == BattleMove_New.BattleMoveDo.fluster)
                {
                    //busy and fluster are stationary effects
                    stationaryEffectPosition = myPoint.position;
                }

                currentEffectFX[i].transform.position = stationaryEffectPosition;
            }
        }
    }

    public void AmAppropriateTarget (bool b)
    {
        appropriateTarget = b;
    }

    public void AmSelectable(bool b)
    {
        selectable = b;
    }

    public FollowBaby ReturnToFollowBaby()
    {
        // Every mesh renderer gets the same shared material before the ooblet turns back into a
        // follower.
        foreach (MeshRenderer mr in meshRenderers)
        {
            mr.sharedMaterial = GraphicsLibrary.Get().biggerSwatch;
        }
        FollowBaby recovered = OC().BecomeFollowBaby();
        // The player team hands the follower back to the player; any other team hands it to the
        // battle's enemy NPC.
        if (team == 0)
        {
            recovered.ReturnedFromBattle(Player.instance);
        }
        else
        {
            recovered.ReturnedFromBattle(BattleHandler.I().BD().enemyNPC);
        }
        return recovered;
    }
}
