// Stand-in for Unity's physics (the Unity engine cannot be had here): Rigidbody, Collider, BoxCollider,
// SphereCollider, Collision, RaycastHit, Physics.Raycast, LayerMask and ForceMode. Plain: a Rigidbody keeps what is
// set on it and forces change its velocity, but nothing integrates motion, gravity or contacts; the host sends the
// contact messages. Raycasts test the world boxes of the enabled colliders in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        public float angularDrag = 0.05f;

        /// <summary>The change of velocity that a force gives in a mode; none on a kinematic body.</summary>
        private Vector3 Change(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return Vector3.zero;
            }
            switch (mode)
            {
                case ForceMode.Impulse: return force / mass;
                case ForceMode.VelocityChange: return force;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                default: return force / mass * Time.fixedDeltaTime;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += Change(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        /// <summary>Only the push: the turn a force off the centre would give is left out.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity += Change(torque, mode);
        }

        /// <summary>
        /// Pushes away from the explosion, fading to nothing at the radius (full force at any distance when the radius
        /// is 0); the upwards modifier lowers the explosion's centre.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float strength = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            away.y += upwardsModifier;
            AddForce(away.normalized * (explosionForce * strength), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world axis-aligned box around the collider.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Bounds box = new Bounds(transform.TransformPoint(center), Vector3.zero);
                Vector3 half = size * 0.5f;
                for (int i = 0; i < 8; ++i)
                {
                    Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    box.Encapsulate(transform.TransformPoint(corner));
                }
                return box;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float largest = Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * largest));
            }
        }
    }

    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// The nearest enabled collider in the scene whose world box the ray enters within maxDistance, on a layer of
        /// the mask. As in Unity, a collider the ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || ((1 << collider.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (collider.bounds.IntersectRay(origin, dir, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo.point = origin + dir * distance;
                    hitInfo.normal = normal;
                    hitInfo.distance = distance;
                    hitInfo.collider = collider;
                }
            }
            return found;
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>
        {
            { 0, "Default" },
            { 1, "TransparentFX" },
            { 2, "Ignore Raycast" },
            { 4, "Water" },
            { 5, "UI" },
            { 8, "Flat Surface" },
            { 9, "Sticky Object" },
            { 10, "Mixed Reality" }
        };

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> layer in _names)
            {
                if (layer.Value == layerName)
                {
                    return layer.Key;
                }
            }
            return -1;
        }

        public static string LayerToName(int layer)
        {
            string name;
            return _names.TryGetValue(layer, out name) ? name : "";
        }
    }
}
