// Stand-in for the game engine's physics queries and collider components: Collider and its shapes,
// Rigidbody and Physics.Raycast. A collider is its world-space bounding box, worked out from the
// transform's position, rotation and lossyScale and the collider's own center/size/radius; a raycast
// is tested against the boxes of the active, enabled colliders (Bounds.IntersectRay) and reports the
// nearest. Physics.gravity is held (reset on EngineLoop.Reset). Bodies are not simulated (no forces,
// gravity or contacts), and trigger and collision messages (OnTriggerEnter ...) are not raised: the
// frame loop's caller sends them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A plain collider (or one whose shape is the engine's data) is a unit box scaled by its
    /// transform.</summary>
    public class Collider : Component
    {
        bool enabledFlag = true;

        public bool isTrigger;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; }
        }

        public Bounds bounds
        {
            get { return ComputeBounds(); }
        }

        internal virtual Bounds ComputeBounds()
        {
            return Physics.WorldBox(transform, Vector3.zero, Vector3.one);
        }

        /// <summary>The rigidbody on this object or its nearest parent that has one.</summary>
        internal Rigidbody AttachedBody()
        {
            return GetComponentInParent<Rigidbody>();
        }

        /// <summary>Whether queries and character controllers meet this collider now.</summary>
        internal bool IsLive()
        {
            if (destroyed || !enabledFlag || !gameObject.activeInHierarchy) return false;
            Rigidbody body = AttachedBody();
            return body == null || body.detectCollisions;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds ComputeBounds()
        {
            return Physics.WorldBox(transform, center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        /// <summary>The box around the sphere; the radius grows with the largest axis of the scale.</summary>
        internal override Bounds ComputeBounds()
        {
            float r = radius * Physics.MaxAbs(transform.lossyScale);
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    /// <summary>An upright capsule (along the object's y axis).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Bounds ComputeBounds()
        {
            float d = radius * 2f;
            return Physics.WorldBox(transform, center, new Vector3(d, Math.Max(height, d), d));
        }
    }

    /// <summary>The mesh is engine data: the collider is the unit box scaled by the transform.</summary>
    public class MeshCollider : Collider
    {
    }

    /// <summary>Holds its settings; nothing moves it. A body with detectCollisions off is left out of
    /// raycasts and character controller contacts, together with the colliders under it.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool detectCollisions = true;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics
    {
        /// <summary>Objects on this layer are left out of raycasts, as the engine's default mask does.</summary>
        internal const int IgnoreRaycastLayer = 2;

        public static Vector3 gravity;

        static Physics()
        {
            EngineLoop.Resetting += Reset;
            Reset();
        }

        static void Reset()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        /// <summary>The nearest collider the ray enters within maxDistance. Triggers are hit too (the
        /// engine's default setting); colliders the ray starts inside are not (as in the engine), nor
        /// those on the Ignore Raycast layer (the default layer mask).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                if (c.gameObject.layer == IgnoreRaycastLayer) continue;
                Bounds b = c.bounds;
                float d;
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d)) continue;
                if (d > maxDistance || (found && d >= hitInfo.distance)) continue;
                found = true;
                hitInfo.collider = c;
                hitInfo.distance = d;
                hitInfo.point = ray.GetPoint(d);
                hitInfo.normal = FaceNormal(b, hitInfo.point);
            }
            return found;
        }

        /// <summary>Every live collider of the loaded scenes.</summary>
        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.IsLive()) list.Add(c);
                }
            }
            return list;
        }

        /// <summary>The world-space box around a local box (center, size) under the transform's
        /// position, rotation and lossyScale.</summary>
        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 half = Vector3.Scale(t.lossyScale, size) * 0.5f;
            Quaternion r = t.rotation;
            Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
            b.extents = Abs(r * new Vector3(half.x, 0, 0)) + Abs(r * new Vector3(0, half.y, 0))
                + Abs(r * new Vector3(0, 0, half.z));
            return b;
        }

        internal static float MaxAbs(Vector3 v)
        {
            return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        }

        static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        /// <summary>The outward normal of the box face nearest to a point on its surface.</summary>
        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 normal = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float toMin = Math.Abs(p[i] - b.min[i]), toMax = Math.Abs(b.max[i] - p[i]);
                if (toMin < best)
                {
                    best = toMin;
                    normal = Vector3.zero;
                    normal[i] = -1f;
                }
                if (toMax < best)
                {
                    best = toMax;
                    normal = Vector3.zero;
                    normal[i] = 1f;
                }
            }
            return normal;
        }
    }
}
