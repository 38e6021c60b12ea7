// Stand-in for UnityEngine's colliders and Rigidbody: settings are kept; a body that isn't kinematic moves by its
// velocity (changed by the forces added, slowed by drag) each physics step. There is no ground or collision to rest on,
// so gravity isn't applied: a body rests where it is put, as on the ground.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// These bounds ignore the transform's rotation and take the scaled size as is, while
        /// Unity's bounds enclose the rotated box in world axes.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * 2f * radius * MaxScale(transform.lossyScale));
        internal static float MaxScale(Vector3 s) => Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                float s = SphereCollider.MaxScale(transform.lossyScale), d = 2f * radius * s;
                var size = new Vector3(d, d, d);
                size[direction] = Mathf.Max(d, height * s);
                return new Bounds(transform.TransformPoint(center), size);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            moving.Add(this);
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Force: velocity += force * Time.fixedDeltaTime / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
            }
        }

        /// <summary>
        /// Only bodies once pushed by AddForce are stepped, so setting velocity directly never
        /// moves a body in this stub, unlike Unity, which moves any non-kinematic body by its
        /// velocity.
        /// </summary>
        static readonly HashSet<Rigidbody> moving = new HashSet<Rigidbody>();

        // The physics step after FixedUpdate: the bodies that were pushed move by their velocity.
        internal static void Simulate(float dt)
        {
            foreach (var rb in new List<Rigidbody>(moving))
            {
                if (!rb) { moving.Remove(rb); continue; }
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }
        }
    }
}
