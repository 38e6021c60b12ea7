/*
 * Drives a spectator ooblet that walks to a hook object, dances in step with its team and
 * sometimes reacts to battle moves. Go starts the walk and the first dance. Update then polls the
 * static globalAnimation table each frame, so changing a team's entry switches every spectator in
 * that group. LeaveNow walks the ooblet away and removes it, and losing the hook destroys it
 * outright.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;

public class SpectatorOoblet : OobletBehaviour
{
    int animationGroup = -1;
    GameObject hk;

    int currentAnimation = -1;
    /// <summary>
    /// Shared by all spectators: the index is the team, and the value is an index into
    /// OobletLibrary's danceIdles.
    /// </summary>
    public static int[] globalAnimation;

    bool leaving;
    bool startedDancing;

    public void Go(GameObject hook, int team)
    {
        animationGroup = team;
        OC().GetAnimator();
        DanceIdle(true);

        hk = hook;
        StartCoroutine(StandAtTarget(hk.transform));
    }

    void DanceIdle(bool now = false)
    {
        if (globalAnimation == null || globalAnimation.Length == 0)
            return;

        // currentAnimation is recorded before the coroutine finishes, so repeated polls don't
        // start duplicate switches.
        if (currentAnimation == globalAnimation[animationGroup])
            return;

        currentAnimation = globalAnimation[animationGroup];

        StartCoroutine(SwitchDanceIdleSoon(now));
    }

    IEnumerator SwitchDanceIdleSoon(bool now = false)
    {
        if (!now)
        {
            // Unless the switch is immediate, this waits until the animator's cycleOffset is at or
            // below 0.05, so the new dance starts near the beginning of a cycle.
            while (OC().animator.GetFloat("cycleOffset") > 0.05f)
                yield return null;
        }

        OC().OverrideIdle(OobletLibrary.Get().danceIdles[currentAnimation], 1f);

        yield break;
    }

    private void Update()
    {
        // A spectator lives only as long as its hook; when the hook is destroyed, this object is
        // removed at once.
        if (hk == null)
        {
            Destroy(gameObject);
            return;
        }

        if (leaving)
            return;

        DanceIdle();
    }

    public void LeaveNow()
    {
        if (leaving)
            return;
        Leave();
        // leaving is set after Leave starts. It also stops Update's dance polling and blocks
        // React.
        leaving = true;
    }

    void Leave()
    {
        StartCoroutine(LeaveRoutine());
    }

    IEnumerator LeaveRoutine()
    {
        var timeStarted = Time.time;

        OC().NavAgent().isStopped = true;
        OC().NavAgent().ResetPath();

        bool left = false;
        while (!left)
        {
            if (TryLeaveThisFrame(timeStarted))
            {
                left = true;
            }

            yield return null;
        }

        if (hk != null) hk.name = "available";
    }

    /// <summary>
    /// Each frame this pushes the agent backward relative to the hook at speed 2. It poofs the
    /// ooblet and returns true when the hook is gone, the ooblet leaves the screen, or 4 seconds
    /// have passed.
    /// </summary>
    bool TryLeaveThisFrame(float timeStarted)
    {
        if (hk == null)
        {
            OC().PoofDestroy();
            return true;
        }

        OC().NavAgent().velocity = - hk.transform.forward * 2;

        if (!HelperMonkey.PositionIsOnScreen(transform.position))
        {
            OC().PoofDestroy();
            return true;
        }

        if (Time.time - timeStarted > 4f)
        {
            OC().PoofDestroy();
            return true;
        }

        return false;
    }

    IEnumerator StandAtTarget(Transform target)
    {
        // The target position is captured once, so a hook that moves later is not followed. Height
        // is ignored from the first update on, and walking stops within 0.1 units.
        Vector3 targetPos = target.position;
        Vector3 dif = targetPos - transform.position;
        float currentDistance = dif.magnitude;

        //walk to target
        while (currentDistance > 0.1f)
        {
            if (target == null)
                yield break;

            var velPow = (Vector3.Normalize(dif)) * 2;
            OC().NavAgent().velocity = velPow;

            dif = targetPos - transform.position; //update distance
            dif.y = 0; //ignore height when getting distance
            currentDistance = dif.magnitude;

            // The ooblet turns at up to 400 degrees per second while walking. The second loop
            // finishes the turn to within 5 degrees.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, Time.deltaTime * 400f);

            yield return null;
        }

        OC().NavAgent().velocity = Vector3.zero;
        OC().NavAgent().isStopped = true;

        if(target == null)
            yield break;

        //This code turns the Ooblet into the right direction (between 5 degrees from target)
        float angle = Quaternion.Angle(transform.rotation, target.rotation);
        while (angle > 5)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, Time.deltaTime * 400f);
            angle = Quaternion.Angle(transform.rotation, target.rotation);
            yield return null;
        }
    }

    public void React(BattleMove_New move, int moveTeam)
    {
        if (leaving)
            return;

        // The ooblet reacts to the other team's moves twice as often as to its own team's: 80
        // percent against 40.
        int percent = 40;
        if (moveTeam != animationGroup)
            percent = 80;

        if (HelperMonkey.PercentBasedChance(percent, 100))
        {
            StartCoroutine(React_Routine(move));
        }
    }

    IEnumerator React_Routine(BattleMove_New move)
    {
        yield return new WaitForSeconds(0.5f);

        Move_PlayAnimation(move.performerAnimation);
    }

    public void Move_PlayAnimation(BattleMoveAnimationQueue queue)
    {
        var rigtype = Stats().GetRigType();
        if (queue == null)
            return;

        string[] type = 
            new string[] 
            { 
                "Stubby_spin", 
                "longLeg_buttWiggle" 
            };

        // Only the first clip for this rig type is used. The rig type's integer value picks the
        // state to replace: 0 for "Stubby_spin" and 1 for "longLeg_buttWiggle".
        BattleMoveAnimationQueue.AnimationQueueClip newClip = queue.GetClips(rigtype)[0];

        OC().OverrideAnimation(newClip.clip, type[(int)rigtype]);
        OC().PlayOnceInitialized(newClip.speed);
    }
}
