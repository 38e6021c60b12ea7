// Stand-in for UnityEngine.AI: there is no navmesh, so every point is walkable and agents move in straight lines.
// An agent stands on the ground plane y = 0 (where the host lays out every scene): enabling or warping it puts it there, as Unity's agent snaps onto the mesh.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] cornerPoints = new Vector3[0];
        public Vector3[] corners => (Vector3[])cornerPoints.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always succeeds with the hit at the source point itself and mask 1, ignoring maxDistance
        /// and areaMask; Unity returns the nearest navmesh point and returns false when none lies
        /// within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }

        /// <summary>
        /// Always yields a complete two-corner straight path and ignores areaMask; Unity routes
        /// along the navmesh and can report a partial or invalid path.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.cornerPoints = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        // Nothing blocks a straight line, so the hit lies at the target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = 1, hit = false };
            return false;
        }

        // There are no edges.
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = Mathf.Infinity, hit = false };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        static readonly HashSet<NavMeshAgent> moving = new HashSet<NavMeshAgent>();
        static readonly System.Action tick = Tick;

        Vector3 velocityValue;
        NavMeshPath currentPath = new NavMeshPath();

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public bool autoBraking = true;
        public bool isStopped;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public float baseOffset;
        public float radius = 0.5f;
        public float height = 2f;
        public int avoidancePriority = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int areaMask = NavMesh.AllAreas;

        public Vector3 destination { get => hasPath ? pathEndPosition : transform.position; set => SetDestination(value); }
        public bool hasPath { get; private set; }
        /// <summary>
        /// Paths are computed at once here, so this is always false; Unity computes them
        /// asynchronously, and pathPending can be true right after SetDestination.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public NavMeshPathStatus pathStatus => hasPath ? currentPath.status : NavMeshPathStatus.PathComplete;
        public Vector3 pathEndPosition { get; private set; }
        public Vector3 steeringTarget => hasPath ? pathEndPosition : transform.position;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, pathEndPosition) : 0f;
        public Vector3 nextPosition { get => transform.position; set => transform.position = value; }
        public NavMeshPath path
        {
            get { var p = new NavMeshPath { status = currentPath.status }; p.cornerPoints = hasPath ? new[] { transform.position, pathEndPosition } : new Vector3[0]; return p; }
            set => SetPath(value);
        }

        public Vector3 velocity
        {
            get => velocityValue;
            set { velocityValue = value; Track(); }
        }

        void Track() { moving.Add(this); ModuleTicker.Ensure(tick); }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            NavMesh.CalculatePath(transform.position, target, areaMask, currentPath);
            pathEndPosition = target;
            hasPath = true;
            Track();
            return true;
        }

        public bool SetPath(NavMeshPath newPath)
        {
            if (newPath == null || newPath.cornerPoints.Length == 0) { ResetPath(); return false; }
            currentPath = new NavMeshPath { status = newPath.status, cornerPoints = newPath.cornerPoints };
            pathEndPosition = newPath.cornerPoints[newPath.cornerPoints.Length - 1];
            hasPath = true;
            Track();
            return true;
        }

        // Clearing the path also lifts a stop, so the next path set is followed (the player stops its agent, then resets the path before pathing to a target).
        public void ResetPath() { hasPath = false; currentPath = new NavMeshPath(); isStopped = false; }

        internal override void Enabled() { if (go != null) transform.position = OnMesh(transform.position); }
        Vector3 OnMesh(Vector3 p) => new Vector3(p.x, baseOffset, p.z);

        public bool Warp(Vector3 newPosition)
        {
            transform.position = OnMesh(newPosition);
            ResetPath();
            velocityValue = Vector3.zero;
            return true;
        }

        static void Tick()
        {
            foreach (var a in new List<NavMeshAgent>(moving))
            {
                if (!a) { moving.Remove(a); continue; }
                if (a.gameObject.IsLive && a.isActiveAndEnabled) a.Step(Time.deltaTime);
            }
        }

        /// <summary>
        /// Unlike Unity's agent, a path is followed at full speed from the first frame with no
        /// acceleration or auto-braking, and the agent turns to face its direction at once instead
        /// of at angularSpeed; radius and avoidance settings play no part.
        /// </summary>
        void Step(float dt)
        {
            Vector3 pos = transform.position;
            if (hasPath && !isStopped)
            {
                Vector3 to = pathEndPosition - pos;
                float dist = to.magnitude, travel = dist - stoppingDistance;
                if (travel <= 0f || dist < 1e-4f)
                {
                    velocityValue = Vector3.zero;
                    if (dist < 1e-4f) ResetPath();
                }
                else
                {
                    float step = speed * dt;
                    velocityValue = to / dist * speed;
                    if (step >= travel)
                    {
                        pos += to / dist * travel;
                        if (stoppingDistance <= 0f) { pos = pathEndPosition; ResetPath(); }
                        velocityValue = Vector3.zero;
                        if (updatePosition) transform.position = pos;
                        Face(to);
                        return;
                    }
                    pos += to / dist * step;
                }
            }
            else
            {
                pos += velocityValue * dt;
                velocityValue = Vector3.MoveTowards(velocityValue, Vector3.zero, acceleration * dt);
                if (velocityValue == Vector3.zero && !hasPath) moving.Remove(this);
            }
            if (updatePosition) transform.position = pos;
            Face(velocityValue);
        }

        void Face(Vector3 dir)
        {
            dir.y = 0f;
            if (updateRotation && dir.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(dir);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public float radius = 0.5f;
        public float height = 2f;
    }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform;
        public Transform endTransform;
    }
}
