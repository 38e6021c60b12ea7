/*
 * Makes an NPC walk between the children of a hook transform, used as waypoints. Go turns off
 * agent rotation and starts an endless loop of WanderBit. The first waypoint is the closest one,
 * and after that they follow child order, wrapping around. Velocity is set toward the waypoint
 * until it is within 0.5 flat distance, then there is a one-in-three chance of stopping for five
 * seconds. The helper destroys itself once the NPC or its agent is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class WanderHelper : MonoBehaviour
{
    InteractionHook hook;
    NPCController npc;
    public float speed = 2;
    /// <summary>
    /// Any value below -50 makes the next pick the closest waypoint instead of the next in order.
    /// </summary>
    public int lastWanderPoint = -100;
    public void Go(InteractionHook hk, NPCController n)
    {
        n.agentDriver.currentRotationMode = AgentDriver.DriveRotationMode.none;
        hook = hk;
        npc = n;
        StartCoroutine(Wander());
    }

    public void End()
    {
        Destroy(gameObject);
    }

 
    IEnumerator Wander()
    {
        while(true)
        {
            yield return StartCoroutine(WanderBit());
        }
    }

    NPCController Npc()
    {
        if(npc == null)
        {
            // Destroy takes effect later, so npc is still returned, and callers stop on their own
            // null checks.
            End();
        }
        return npc;
    }
    IEnumerator WanderBit()
    {
        int next = GetNextWanderPoint(lastWanderPoint);
        Transform newDest = hook.transform.GetChild(next);
        lastWanderPoint = next;

        while (Npc() != null && HelperMonkey.FlattenedDistance(newDest.position, Npc().transform.position) > 0.5f)
        {
            if(Agent() != null)
            {
                // Velocity is set directly every frame at 3 units per second, toward the waypoint.
                Agent().velocity = (newDest.position - npc.transform.position).normalized * 3;
            }
            else
            {
                StopAllCoroutines();
                End();
                yield break;
            }
            yield return null;
        }

        //33% to stop for a bit
        if (HelperMonkey.PercentBasedChance(33.0f))
        {
            if (Agent() != null)
            {
                Agent().velocity = Vector3.zero;
                Agent().isStopped = true;
                yield return new WaitForSeconds(5);
            }
            else
            {
                End();
            }
        }
    }

    NavMeshAgent Agent()
    {
        if(npc == null)
        {
            return null;
        }
        return npc.Agent();
    }

    int GetRandomWanderPoint(int exclude)
    {
        if (hook.transform.childCount == 1) return 0;
        int index = Random.Range(0, hook.transform.childCount);

        while (index == exclude)
        {
            index = Random.Range(0, hook.transform.childCount);
        }

        return index;
    }

    int GetNextWanderPoint(int after)
    {
        // With 4 waypoints, 3 is followed by 0.
        if(after < -50)
        {
            return GetClosestWanderPoint();
        }

        //5 -> 6 mod 6 = 0
        return (after + 1) % hook.transform.childCount;
    }

    public int GetClosestWanderPoint()
    {
        // Returns -1 when the hook has no children.
        int closest = -1;
        float closestDistance = 9999999f;
        for(int i = 0; i < hook.transform.childCount; i++)
        {
            float distance = Vector3.Distance(npc.transform.position, hook.transform.GetChild(i).position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = i;
            }
        }

        return closest;
    }
}
