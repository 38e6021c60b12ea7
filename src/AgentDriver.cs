/*
 * Drives an NPC through a NavMeshAgent. It moves the NPC to a target Transform (the hook), turns
 * it once it arrives, and can instead steer it through a list of waypoints. SetDestination stores
 * the hook in dest and gives its position to the agent. Each Update then either steps through the
 * waypoints or handles the destination: it rotates, checks for arrival, and steers straight at the
 * hook when the agent has no path. SwitchState sets speed, braking and avoidance for each NPC
 * behaviour. Arrival, CancelDestination and PauseStrolling stop the agent, and Update does nothing
 * more until SetDestination is called again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class AgentDriver : MonoBehaviour
{
    public enum DriveRotationMode { none, matchHook, lookAtPlayer }
    public enum followingPathStatus { none, paused, running, runningPlayerDependent}
    public bool isOffMesh;
    NavMeshAgent agent;
    Animator an;
    public DriveRotationMode currentRotationMode;

    [SerializeField]
    int myPriority;
    /// <summary>
    /// Copied from the NPC in SwitchState; while true, SetAgentAvoidance ignores the requested
    /// level and applies cutsceneActor.
    /// </summary>
    bool involvedInCutcene = false;
    /// <summary>
    /// While this is running or runningPlayerDependent, Update hands control to FollowPath_Update
    /// and skips destination handling; SetDestination calls are ignored only while it is running.
    /// </summary>
    public followingPathStatus followPathStatus = followingPathStatus.none;
    Vector3[] path;
    /// <summary>
    /// Index of the waypoint being steered to; it goes back to 0 when the last waypoint is reached.
    /// </summary>
    int pathIndex = 0;
    /// <summary>
    /// Set by DidWeReachDest or PauseStrolling. It stops Update's arrival checks, and Rot turns the
    /// NPC only once it is true.
    /// </summary>
    bool reachedDest;
    Transform dest;
    float debugDist;
    string debug_causeOfNullDest;
    string debug_causeOfReachedDest = "";
    NavMeshHit hit;
    /// <summary>
    /// Result of the last CheckBlocked: true when a NavMesh raycast to the target hits an edge, so
    /// a straight-line push would not get there.
    /// </summary>
    bool blocked;

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        DataLibrary.SetAgentAvoidance(agent, DataLibrary.AvoidanceLevel.nudgeableNPC);
        agent.speed = 1.8f;
    }
    public void Init()
    {
        // Init can run before Awake has cached the agent, so the agent is fetched here if it is
        // missing.
        if (agent == null) agent = GetComponent<NavMeshAgent>();
        agent.enabled = true;
    }

    public void LookAtPlayer()
    {
        currentRotationMode = DriveRotationMode.lookAtPlayer;
    }

    public void Teleport(Vector3 pos, Quaternion rot)
    {
        if (agent.enabled == false) //just move
        {
            transform.position = pos;
            transform.rotation = rot;
            return;
        }

        // The agent is stopped, its velocity zeroed and the agent disabled before the transform is
        // moved, so no leftover motion or agent position works against the jump; re-enabling it
        // places it at the new spot.
        agent.isStopped = true;
        agent.velocity = Vector3.zero;
        agent.enabled = false;
        transform.position = pos;
        transform.rotation = rot;
        agent.enabled = true;
    }

    public void SwitchState(NPCController.BehaviourType b, NPCController npc)
    {
        // Read before the avoidance calls below, so they see the current cutscene flag.
        involvedInCutcene = npc.InvolvedInCutscene();

        //reset rotation mode for most cases
        if (b != NPCController.BehaviourType.talkingToPlayer)   currentRotationMode = DriveRotationMode.none;

        if (b == NPCController.BehaviourType.inBattle)
        {
            SetAgentAvoidance(agent, DataLibrary.AvoidanceLevel.staticNPC);
        }

        if (b == NPCController.BehaviourType.wander)
        {
            agent.speed = 1.8f;
            agent.autoBraking = true;
            SetAgentAvoidance(agent, DataLibrary.AvoidanceLevel.walkingNPC);

        }

        if (b == NPCController.BehaviourType.talkingToPlayer)
        {
            agent.speed = 1.8f;
            agent.autoBraking = true;
            if (agent.isOnNavMesh) agent.ResetPath();            
            SetAgentAvoidance(agent, DataLibrary.AvoidanceLevel.staticNPC);
        }

        // Also matches whichever behaviour has the underlying value 0.
        if (b == NPCController.BehaviourType.standing || (int)b == 0)
        {
            agent.speed = 2.0f;
            agent.autoBraking = true;            
        }

        if (b == NPCController.BehaviourType.journey)
        {
            agent.speed = NumberLibrary.Get().npc_journeySpeed;
            // Without auto braking the agent keeps journey speed up to its destination.
            agent.autoBraking = false;
            SetAgentAvoidance(agent, DataLibrary.AvoidanceLevel.walkingNPC);
        }
    }

    public void NoAvoidance()
    {
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
    }

    /// <summary>
    /// The agent parameter hides the field of the same name; the passed agent is the one changed.
    /// </summary>
    public void SetAgentAvoidance(NavMeshAgent agent, DataLibrary.AvoidanceLevel lvl)
    {
        DataLibrary.SetAgentAvoidance(agent, involvedInCutcene?DataLibrary.AvoidanceLevel.cutsceneActor: lvl);
    }

    public bool IsMoving()
    {
        // Reports moving only while a destination is set and not yet reached, and the speed is
        // above 0.5.
        if (dest == null) return false;
        if (!reachedDest)
        {
            return agent.velocity.magnitude > 0.5f;
        }
        return false;
    }

    Animator Animtr()
    {
        if (an == null) an = GetComponent<Animator>();
        return an;
    }

    public void SetDestination(Vector3 pos, bool run = false)
    {
        if (followPathStatus == followingPathStatus.running) return;
        if (run) agent.speed = 6f;
        else agent.speed = 2f;
        // A Vector3 target becomes a hook by creating a new GameObject at pos; the Transform
        // overload then does the rest and sets speed again (6 when running, otherwise 2).
        var g = new GameObject();
        var t = g.transform;
        t.position = pos;
        SetDestination(t, DriveRotationMode.none, run);
    }

    public void SetDestination(Transform hook, DriveRotationMode mode = DriveRotationMode.none, bool run = false)
    {
        if (hook == null)
        {
            Debug.LogError("passed a null hook to agent driver ");
            return;
        }
        if (agent == null) return;
        if (followPathStatus == followingPathStatus.running) return;
        if (run) agent.speed = 6f;
        else agent.speed = 2f;
        if (DeveloperSettings.Get().UglyDevTools())
        {
            HelperMonkey.DrawSphere(hook.position, Color.yellow, 0.5f, 20f);
            StartCoroutine(DrawNodes());
        }
        // A path is requested only on the NavMesh, but dest and the flags below are stored either
        // way, so Update can still push toward the hook.
        if(agent.isOnNavMesh) { agent.isStopped = false; agent.SetDestination(hook.position); }

        dest = hook;
        currentRotationMode = mode;
        // Clearing reachedDest turns arrival checks back on and holds Rot until the next arrival.
        reachedDest = false;
        debugDist = -1f;
        debug_causeOfNullDest = "";
        debug_causeOfReachedDest = "";
    }

    IEnumerator DrawNodes()
    {
        while (agent.pathPending) yield return null;
        foreach (var c in agent.path.corners) HelperMonkey.DrawSphere(c, Color.red, 0.25f, 20f);
    }

    public void CancelDestination()
    {
        currentRotationMode = DriveRotationMode.none;
        reachedDest = false;
        debug_causeOfNullDest = "cancel";
        // Unlike PauseStrolling, reachedDest is left false; with dest null, Update returns early
        // either way.
        dest = null;
        agent.isStopped = true;
        agent.ResetPath();
        agent.velocity = Vector3.zero;
    }

    void Update()
    {
        AgentDriverDebug();
        if (followPathStatus == followingPathStatus.running || followPathStatus == followingPathStatus.runningPlayerDependent)
        {
            FollowPath_Update();
            return;
        }
        // Rot runs before the dest checks but needs dest set and reachedDest true itself, so it
        // acts only after arrival.
        Rot();
        if (dest == null) return;
        if (reachedDest) return;

        // While the path is still being computed, hasPath and remainingDistance do not yet
        // describe it, so all checks wait a frame.
        if (agent.pathPending) return;

        float dist = HelperMonkey.FlattenedDistance(dest.position, transform.position);

        if (!reachedDest && !agent.hasPath)
        {
            //i have been blocked, and am trying to path.
            CheckBlocked();
            if (!blocked)
            {
                // Without a path and with a clear raycast, velocity is set straight at the hook at
                // agent speed. Example: agent at (0,0,0), hook at (3,0,4), speed 2:
                // dir=(-0.6,0,-0.8)*2, so velocity=(1.2,0,1.6).
                var dir = transform.position - dest.position;
                dir.Normalize();
                dir = dir * agent.speed;
                agent.velocity = -dir;
            }
            else
            {
                // When blocked, the path is requested again; run defaults to false, so speed goes
                // back to 2.
                SetDestination(dest, currentRotationMode);
            }
            DidWeReachDest(dist);
            return;
        }
        DidWeReachDest(dist);
    }

    void FollowPath_Update()
    {
        if (followPathStatus == followingPathStatus.paused) return;
        if (followPathStatus == followingPathStatus.runningPlayerDependent)
        {
            // In player-dependent mode the NPC waits while the player is more than 5 units away.
            if (Vector3.Distance(transform.position, Player.instance.transform.position) > 5f)
                return;
        }
        CheckBlocked(path[pathIndex]);
        if (!blocked)
        {
            var dir = transform.position - path[pathIndex];
            dir.Normalize();
            dir = dir * agent.speed;
            agent.velocity = -dir;
            // With a clear line, velocity is set directly and the agent's own path is cleared so
            // the two don't compete; a blocked waypoint goes to the agent's pathfinding instead.
            agent.ResetPath();
        }
        else
        {
            agent.SetDestination(path[pathIndex]);
        }
        
        // A waypoint counts as reached within 0.5 units, measured in 3D including height; after
        // the last one, following ends and normal destination handling resumes.
        if (Vector3.Distance(transform.position, path[pathIndex]) < 0.5f)
        {
            pathIndex++;
            if (pathIndex == path.Length)
            {
                followPathStatus = followingPathStatus.none;
                path = null;
                pathIndex = 0;
            }
        }
    }

    private void OnGUI()
    {
    }

    void AgentDriverDebug()
    {
        // Drawing runs only with developer tools on; the spheres last 0.1 seconds, so they are
        // redrawn every frame.
        if (!DeveloperSettings.Get().UglyDevTools()) return;
        if (dest != null) HelperMonkey.DrawSphere(dest.position + (Vector3.up * 0.5f), Color.red, 0.1f, 0.1f);
        if (agent.path != null)
        {
            var next = agent.nextPosition;
            HelperMonkey.DrawSphere(agent.nextPosition, Color.green, 0.1f, 0.1f);
            var steering = agent.steeringTarget;
            foreach (var c in agent.path.corners) HelperMonkey.DrawSphere(c + (Vector3.up * 0.3f), Color.yellow, 0.25f, 0.1f);
            HelperMonkey.DrawSphere(agent.steeringTarget, Color.yellow, 0.25f, 0.1f);
        }
    }

    private void DidWeReachDest(float dist)
    {
        if (agent == null) return;
        if (!agent.isOnNavMesh) return;
        debugDist = dist;

        if (agent.pathPending) return;
        // All checks must pass: the agent is on the NavMesh, no path is pending, remaining
        // distance is within stopping distance plus 0.05, and dist is at most 0.75. With
        // stoppingDistance 0.5, a remaining 0.54 goes on and 0.56 returns.
        if (agent.remainingDistance > agent.stoppingDistance + 0.05f) return;

        if (dist > 0.75f) return;        

        reachedDest = true;
        debug_causeOfReachedDest = "normal " + dist;
        agent.isStopped = true;
        // dest is kept after arrival, so Rot can still read the hook's rotation.
        agent.ResetPath();
        agent.velocity = Vector3.zero;
        debug_causeOfNullDest = "reached ";
    }

    void Rot()
    {
        if (dest == null) return;
        if (!reachedDest) return;
        if (currentRotationMode == DriveRotationMode.matchHook)
            transform.rotation = Quaternion.Slerp(transform.rotation, dest.rotation, Time.deltaTime * 20f);
        if (currentRotationMode == DriveRotationMode.lookAtPlayer)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(Player.instance.transform.position - transform.position), Time.deltaTime * 20f);
    }

    public bool ReachedTarget()
    {
        return reachedDest;
    }

    public bool NearlyReachedTarget()
    {
        if (agent.pathPending) return false;
        if (agent.remainingDistance > 0.5f) return false;
        return true;
    }

    public void PauseStrolling(string cause)
    {
        // Does nothing while the agent is disabled. Otherwise it clears dest and marks the NPC as
        // arrived, so Update and Rot stop acting.
        if (!agent.enabled) return;
        dest = null;
        reachedDest = true;
        debug_causeOfNullDest = "pauseStrolling " + cause;
        debug_causeOfReachedDest = "pauseStrolling " + cause;
        agent.isStopped = true;
        agent.ResetPath();
        agent.velocity = Vector3.zero;
    }

    public void StandAtPoint(Transform t, bool run = false)
    {
        // matchHook makes Rot turn the NPC to the hook's rotation once it arrives.
        SetDestination(t, DriveRotationMode.matchHook, run);
    }

    public float GetCurrentFlattenedSpeed()
    {
        // Vertical velocity is dropped, so falling or climbing does not count as speed.
        var v = new Vector3(agent.velocity.x, 0f, agent.velocity.z);
        return(v.magnitude);
    }

    void CheckBlocked(Vector3 pos)
    {
        // NavMesh.Raycast returns true when the straight line along the NavMesh meets an edge
        // before reaching pos.
        blocked = NavMesh.Raycast(transform.position, pos, out hit, NavMesh.AllAreas);        
    }

    void CheckBlocked()
    {
        // Needs dest to be set; Update has checked that before calling.
        CheckBlocked(dest.position);
    }
}
