// Stand-in for part of Unity's UnityEngine (not the real engine; written from the game's calls):
// colliders as world-space boxes, Physics.Raycast (slab test, nearest hit), CharacterController moving its transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled
        {
            get { return enabledState; }
            set { enabledState = value; }
        }

        // World bounds are kept until any transform changes.
        private int boundsChanges = -1;
        private Vector3 boundsCenter, boundsSize;
        private Bounds cachedBounds;

        public Bounds bounds
        {
            get
            {
                if (boundsChanges != Transform.Changes || boundsCenter != LocalCenter || boundsSize != LocalSize)
                {
                    boundsCenter = LocalCenter;
                    boundsSize = LocalSize;
                    cachedBounds = Physics.WorldBounds(transform, boundsCenter, boundsSize);
                    boundsChanges = Transform.Changes;
                }
                return cachedBounds;
            }
        }

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var b = (BoxCollider)src;
            center = b.center;
            size = b.size;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// The sphere is treated as a box whose side is twice the radius, scaled on each axis by
        /// the transform. Raycasts can therefore hit its corners, where Unity tests against a true
        /// sphere.
        /// </summary>
        internal override Vector3 LocalSize => Vector3.one * (radius * 2f);

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var s = (SphereCollider)src;
            center = s.center;
            radius = s.radius;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter => center;

        internal override Vector3 LocalSize
        {
            get
            {
                var s = Vector3.one * (radius * 2f);
                // The capsule is also a box: the axis picked by direction (clamped to 0..2) gets
                // the height, but never less than the diameter. The other two axes get the
                // diameter.
                s[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, radius * 2f);
                return s;
            }
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var c = (CapsuleCollider)src;
            center = c.center;
            radius = c.radius;
            height = c.height;
            direction = c.direction;
        }
    }

    // A unit box (no mesh data in the stand-in).
    public class MeshCollider : Collider
    {
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        CollidedSides = 1,
        Above = 2,
        CollidedAbove = 2,
        Below = 4,
        CollidedBelow = 4
    }

    // Moves its transform; always grounded, no obstacles.
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool isGrounded => true;
        public CollisionFlags collisionFlags { get; private set; }

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f);

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            collisionFlags = CollisionFlags.Below;
            return collisionFlags;
        }

        public bool SimpleMove(Vector3 speed)
        {
            // Unity's SimpleMove drops the y speed and applies gravity. This one only drops y, so
            // the character never falls.
            speed.y = 0f;
            Move(speed * Time.deltaTime);
            return true;
        }

        internal override void CopyBuiltinState(Component src, Dictionary<Object, Object> map)
        {
            var c = (CharacterController)src;
            center = c.center;
            radius = c.radius;
            height = c.height;
        }
    }

    // Nothing collides in the stand-in, so OnCollisionEnter is never sent; the type is here for the scripts' signatures.
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // Nearest enabled collider on an active object whose world box the ray enters within maxDistance
        // (a ray starting inside a box doesn't hit it, as in Unity).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            if (ray.direction.sqrMagnitude < 1e-12f) return false;
            float best = float.PositiveInfinity;
            foreach (var col in EngineLoop.AllColliders())
            {
                if (col.destroyed || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                var b = col.bounds;
                if (b.Contains(ray.origin)) continue;
                // The ray is tested against the collider's world axis-aligned box, not its exact
                // shape. A rotated box or a round collider can be hit here where Unity's ray would
                // miss it.
                if (!b.IntersectRay(ray, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
            }
            return best < float.PositiveInfinity;
        }

        // World axis-aligned box around a local box (center, size) under the transform's TRS.
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            var half = size * 0.5f;
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                b.Encapsulate(t.TransformPoint(corner));
            }
            return b;
        }
    }
}
