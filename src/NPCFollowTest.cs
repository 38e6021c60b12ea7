/*
 * Keeps an NPC at a set distance from a target. Each frame it places a helper transform on the
 * line from the target toward the NPC. While a NavMesh raycast to the target is clear, it steers
 * the agent by setting its velocity directly. When the raycast is blocked, it falls back to
 * pathfinding toward the helper. Init must run before Update, since Update reads dat without a
 * null check. Nothing moves while the NPC's current journey is unfinished.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class NPCFollowTest : MonoBehaviour
{

    NavMeshAgent nma;
    NPCName whoisthis;
    NPCStatus dat;

    Transform targ;

    Transform helperHook;
    NavMeshHit hit;

    bool blocked;

    public void Init(Transform target)
    {
        targ = target;
        whoisthis = GetComponent<NPCController>().whom;
        nma = GetComponent<NavMeshAgent>();
        dat = NPCStatus.Get(whoisthis);

    }

    bool follow = true;
    void Update()
    {
        if (dat.currentJourney != null && !dat.currentJourney.journeyCompleted)
        {
            return;
        }
        if (targ == null) return;
        HelperHook();
        CheckBlocked();
        if (!blocked)
        {



            if (nma.hasPath)
            {
                nma.ResetPath();
            }

            // dest points from the helper toward the NPC, so the agent's velocity is set to its
            // negative to move toward the helper.
            Vector3 dest = transform.position - helperHook.position;
            float mag = dest.magnitude;

            // Hysteresis: movement stops inside 1 unit and only restarts beyond 3. For example, at
            // a distance of 2 a following NPC keeps moving at speed 3, while a stopped NPC stays
            // put.
            if (follow && mag < 1f)
            {
                follow = !follow;
            }
            if (!follow && mag > 3f)
            {
                follow = !follow;
            }

            if (!follow)
            {
                mag = 0;
            }
            else
            {
                // While following, speed never drops below 3, so the approach doesn't slow to a
                // crawl near the helper.
                if (mag < 3f)
                { mag = 3f; }
            }
            dest = Vector3.Normalize(dest) * mag;
            nma.velocity = -dest;

        }
        else
        {

            // A path is only set when none exists. follow is forced on so direct steering resumes
            // as soon as the line to the target clears.
            if (!nma.hasPath)
            {
                nma.SetDestination(helperHook.position);
                follow = true;
            }

        }
    }

    void HelperHook()
    {
        if (helperHook == null)
        {
            // Created lazily on first use and reused every frame afterwards.
            helperHook = new GameObject().transform;
        }

        // Example: an NPC 10 units east of the target with npcFollow_distance 2 puts the hook 2
        // units east of the target.
        helperHook.position = Vector3.Normalize(
            transform.position - targ.position
        ) * NumberLibrary.Get().npcFollow_distance + targ.position;
    }

    void CheckBlocked()
    {
        // An areaMask of -1 includes every area. The result is true when a NavMesh edge lies
        // between the NPC and the target.
        blocked = NavMesh.Raycast(transform.position, targ.position, out hit, -1);
        Debug.DrawLine(transform.position, targ.position, blocked ? Color.red : Color.green);
        if (blocked)
        {
            Debug.DrawRay(hit.position, Vector3.up, Color.red);
        }
    }
}
