// Stand-in for Unity's physics, written for this game's calls. It is no physics engine:
// Rigidbody2D moves by its velocity (no gravity, no collisions), Physics.Raycast hits axis-aligned
// BoxColliders, Physics2D.Raycast hits nothing, and no trigger or collision message is raised.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public RigidbodyConstraints2D constraints { get; set; } = RigidbodyConstraints2D.None;
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1;

        /// <summary>A force applied over one step of 1/50 s, as Unity's fixed step.</summary>
        public void AddForce(Vector2 force) => velocity += force * 0.02f;

        internal void Simulate(float step)
        {
            if (!simulated) return;
            var v = velocity;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            // The body moves by its velocity alone. Unlike Unity, gravityScale and FreezeRotation
            // have no effect.
            transform.position += (Vector3)(v * step);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider { }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class CapsuleCollider2D : Collider2D { }
    public class CircleCollider2D : Collider2D { }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled BoxCollider on an active object, as a box from its world position and scale.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                {
                    if (!(c is BoxCollider box) || !box.enabled || box.m_Destroyed) continue;
                    // The box is not turned by the object's rotation, and other collider types are
                    // never hit. Unity tests every collider type in its true orientation.
                    var half = Vector3.Scale(go.transform.lossyScale, box.size) * 0.5f;
                    if (Intersect(ray, go.transform.position, half, out float t) && t < best)
                    {
                        best = t;
                        hit = new RaycastHit { point = ray.origin + ray.direction * t, collider = box };
                    }
                }
            }
            return hit.collider != null;
        }

        static bool Intersect(Ray ray, Vector3 center, Vector3 half, out float t)
        {
            float near = 0, far = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] c = { center.x, center.y, center.z }, h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i] - c[i]) > h[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (c[i] - h[i] - o[i]) / d[i], t2 = (c[i] + h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            t = near;
            return near <= far;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Nothing is ever hit here, unlike Unity, which tests the scene's 2D colliders.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    }
}
