/*
 * Keeps one hook transform per registered FollowBaby and moves each hook every frame relative to
 * the NavMeshAgent found on this object or a parent. FetchTarget registers a baby, removes nulls
 * and duplicates, resizes the hook list to match, then gives baby i hook i and index i. Once the
 * agent has moved for half a second, the hooks form a chain with each one trailing the one ahead.
 * Otherwise they fan out in an arc around the agent. S_FollowBabyWasDestroyed tells every instance
 * to drop a baby and renumber the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System.Linq;

public class NewFollowbabyTest : MonoBehaviour
{

    NavMeshAgent nma;
    List<Transform> hooks;
    List<FollowBaby> followBabies;
    public float speed = 3;
    public float rotSpeed = 4;

    void Awake()
    {
        hooks = new List<Transform>();
        // Update returns early if no agent is found.
        nma = GetComponentInParent<NavMeshAgent>();

    }
    public static void S_FollowBabyWasDestroyed(FollowBaby f)
    {
        foreach (NewFollowbabyTest n in GameObject.FindObjectsOfType<NewFollowbabyTest>())
        {
            n.FollowBabyWasDestroyed(f);
        }
    }

    public void FollowBabyWasDestroyed(FollowBaby f)
    {
        if (followBabies != null)
        {
            followBabies.Remove(f);
        }
        // Passing null reuses FetchTarget's cleanup to resize the hooks and reassign the remaining
        // babies.
        FetchTarget(null);

    }
    public void FetchTarget(FollowBaby followBaby)
    {
        if (followBabies == null)
        {
            followBabies = new List<FollowBaby>();
        }

        followBabies.Add(followBaby);
        followBabies = HelperMonkey.ClearNulls<FollowBaby>(followBabies);
        followBabies = HelperMonkey.ClearDuplicates<FollowBaby>(followBabies);

        CorrectHookCount();

        for (int i = 0; i < followBabies.Count; i++)
        {
            // Indexing hooks by i is valid because CorrectHookCount has just made both lists the
            // same length.
            followBabies[i].followTarget = hooks[i];
            followBabies[i].myIndex = i;
        }
    }
    void CorrectHookCount()
    {
        // Each HookCount call adds or removes exactly one hook, so the loop ends when the counts
        // match.
        while (followBabies.Count != hooks.Count)
        {
            HookCount();
        }
    }
    public float movingHelper;
    void Update()
    {
        if (nma == null)
        {
            return;
        }

        bool movingByTravel = nma.velocity.magnitude >= 0.1f;
        if (!movingByTravel)
        {
            // Any frame under 0.1 speed resets the timer, so only continuous movement counts.
            movingHelper = 0;
        }
        else
        {
            movingHelper += Time.deltaTime;
        }

        // The chain formation needs 0.5 s of unbroken movement, so brief nudges don't make the
        // hooks snap into a line.
        bool movingtest = movingHelper >= 0.5f;
        for (int x = 0; x < hooks.Count; x++)
        {
            Transform boop; Vector3 target;

            if (movingtest)
            {
                if (x == 0)
                {
                    boop = nma.transform;
                }
                else
                {
                    boop = hooks[x - 1];
                }
                // Hook 0 trails the agent and hook x trails hook x-1, each by
                // spaceBetweenFollowBabies along the forward direction of the one ahead.
                target = boop.position - (boop.forward * NumberLibrary.Get().spaceBetweenFollowBabies);
            }
            else
            {

                float offsetThis = 0;
                if (hooks.Count != 1)
                {

                    // Spreads degreesAroundPlayer across the hooks, then shifts by offset and the
                    // scene orientation. Example: 180 degrees, testOffset 0 and 3 hooks give 0, 60
                    // and 120 before the shifts. A single hook stays at angle 0.
                    offsetThis = NumberLibrary.Get().degreesAroundPlayer / (hooks.Count + NumberLibrary.Get().testOffset) * x;
                    offsetThis -= NumberLibrary.Get().offset;
                    offsetThis += (SceneInfo.Current() == null) ? 0 : SceneInfo.Current().sceneOrientation;
                }

                Quaternion rot = Quaternion.Euler(new Vector3(0, offsetThis, 0));

                boop = nma.transform;
                // Uses world forward scaled to 2, not the agent's facing, so each idle hook sits 2
                // units from the agent at its rotated angle.
                Vector3 vOffset = Vector3.forward;
                vOffset.y = 0;
                vOffset *= 2;
                target = (rot * vOffset) + nma.transform.position;
            }

            // Both the position and rotation smoothing are slowed by slowSpeed while the agent is
            // nearly stationary.
            hooks[x].position = Vector3.Lerp(hooks[x].position,
                target,
                Time.deltaTime * this.speed * (!movingByTravel ? NumberLibrary.Get().slowSpeed : 1f));

            Vector3 dir = boop.position - hooks[x].position;
            // Skipped when the hook sits exactly on the point it faces, since LookRotation of a
            // zero vector has no direction.
            if (dir != Vector3.zero)
            {
                hooks[x].rotation = Quaternion.Lerp(
                    hooks[x].rotation,
                    Quaternion.LookRotation(dir),
                    Time.deltaTime * rotSpeed * (!movingByTravel ? NumberLibrary.Get().slowSpeed : 1f));
            }
        }
    }

    void HookCount()
    {
        if (hooks.Count != followBabies.Count)
        {
            if (hooks.Count < followBabies.Count)
            {
                AddHook();
            }
            else
            {
                RemoveHook();
            }
        }
    }

    void AddHook()
    {
        Transform th = new GameObject().transform;
        // A new hook starts at this object's position.
        th.transform.position = transform.position;
        hooks.Add(th);
    }

    void RemoveHook()
    {
        // Hooks are removed from the end, so lower indices keep their existing hooks.
        Transform t = hooks[hooks.Count - 1];
        hooks.Remove(t);
        GameObject.Destroy(t.gameObject);
    }
}
