// Stand-in for the game engine's CharacterController: an upright capsule (height, radius, center) that
// Move() carries through the world. The one contact worked out is the ground: a move that goes down
// (or stays level) stops on the top of the highest live, non-trigger collider under the capsule that
// its feet were on or above before the move, and then the controller is grounded (CollisionFlags.Below)
// and OnControllerColliderHit is sent to the object's scripts. Walls, ceilings, slopes and steps are
// not worked out: sideways and upward moves always go through.
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>How far under the feet a surface still counts as touched (floating point slack).</summary>
        const float ContactSlack = 1e-3f;

        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center;

        bool grounded;
        Vector3 lastVelocity;

        /// <summary>Whether the last Move ended on the ground.</summary>
        public bool isGrounded
        {
            get { return grounded; }
        }

        /// <summary>The distance the last Move really went, per second of that frame.</summary>
        public Vector3 velocity
        {
            get { return lastVelocity; }
        }

        internal override Bounds ComputeBounds()
        {
            float d = radius * 2f;
            return Physics.WorldBox(transform, center, new Vector3(d, Math.Max(height, d), d));
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            Vector3 start = transform.position;
            Vector3 end = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            Collider ground = null;
            if (motion.y <= 0f)
            {
                float feetOffset = Feet(start) - start.y;
                float startFeet = start.y + feetOffset;
                float endFeet = end.y + feetOffset;
                float top = float.NegativeInfinity;
                foreach (Collider c in Physics.LiveColliders())
                {
                    if (c == this || c.isTrigger || c.transform.IsChildOf(transform)) continue;
                    Bounds b = c.bounds;
                    if (!Under(b, end)) continue;
                    float surface = b.max.y;
                    if (startFeet >= surface - ContactSlack && endFeet <= surface + ContactSlack && surface > top)
                    {
                        top = surface;
                        ground = c;
                    }
                }
                if (ground != null)
                {
                    end.y = top - feetOffset;
                    flags |= CollisionFlags.Below;
                }
            }
            transform.position = end;
            grounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            lastVelocity = dt > 0f ? (end - start) / dt : Vector3.zero;
            if (ground != null) SendHit(ground, motion, end);
            return flags;
        }

        /// <summary>The y of the capsule's bottom with the object at that position.</summary>
        float Feet(Vector3 position)
        {
            float halfHeight = Math.Max(height, radius * 2f) * 0.5f * Math.Abs(transform.lossyScale.y);
            return WorldCenter(position).y - halfHeight;
        }

        Vector3 WorldCenter(Vector3 position)
        {
            return position + transform.rotation * Vector3.Scale(transform.lossyScale, center);
        }

        /// <summary>Whether the capsule's footprint (a circle at the object's x, z) overlaps the box's.</summary>
        bool Under(Bounds b, Vector3 position)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
            Vector3 c = WorldCenter(position);
            float dx = c.x - Mathf.Clamp(c.x, b.min.x, b.max.x);
            float dz = c.z - Mathf.Clamp(c.z, b.min.z, b.max.z);
            return dx * dx + dz * dz <= r * r;
        }

        void SendHit(Collider ground, Vector3 motion, Vector3 end)
        {
            Vector3 feet = new Vector3(end.x, Feet(end), end.z);
            ControllerColliderHit hit = new ControllerColliderHit
            {
                controller = this,
                collider = ground,
                point = feet,
                normal = Vector3.up
            };
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                EngineLoop.Send(mb, "OnControllerColliderHit", hit);
            }
        }
    }
}
