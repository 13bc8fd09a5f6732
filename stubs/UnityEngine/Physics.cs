// Stands in for the Unity engine (UnityEngine): Physics.Raycast against box colliders (Ray, RaycastHit, Collider, BoxCollider); no physics simulation.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }

        public override string ToString()
        {
            return "Origin: " + m_Origin + ", Dir: " + m_Direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; internal set; }

        /// <summary>
        /// Unity gives the transform of the attached Rigidbody when the collider has one, but this
        /// stub always gives the collider's own transform.
        /// </summary>
        public Transform transform
        {
            get { return Object.IsNullOrDestroyed(collider) ? null : collider.transform; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The distance along the ray (unit direction) where it enters the collider, or -1.</summary>
        internal virtual float Intersect(Ray ray)
        {
            // A collider class that does not override this never reports a hit in this stub,
            // unlike Unity, whose raycasts test every collider shape.
            return -1f;
        }

        internal virtual Vector3 NormalAt(Vector3 worldPoint)
        {
            return Vector3.zero;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Added to a GameObject that shows a sprite, the box fits the sprite's bounds (flat in z), as in Unity.</summary>
        public BoxCollider()
        {
            // Only a sprite sizes the box here, and otherwise it stays a unit cube at the origin,
            // whereas Unity also fits a newly added box to a mesh's bounds.
            GameObject owner = gameObject;
            SpriteRenderer spriteRenderer = owner is null ? null : owner.GetComponent<SpriteRenderer>();
            Sprite sprite = spriteRenderer is null ? null : spriteRenderer.sprite;
            if (Object.IsNullOrDestroyed(sprite) || sprite.pixelsPerUnit <= 0f)
            {
                return;
            }
            Rect r = sprite.rect;
            float width = r.width / sprite.pixelsPerUnit;
            float height = r.height / sprite.pixelsPerUnit;
            size = new Vector3(width, height, 0f);
            center = new Vector3(width * 0.5f - sprite.pivot.x / sprite.pixelsPerUnit, height * 0.5f - sprite.pivot.y / sprite.pixelsPerUnit, 0f);
        }

        /// <summary>Slab test in the box's local space (the transform's position, rotation and scale applied to center and size).</summary>
        internal override float Intersect(Ray ray)
        {
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin) - center;
            Vector3 direction = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
            Vector3 half = size * 0.5f;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = direction[axis];
                float h = Math.Abs(half[axis]);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < -h || o > h)
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (-h - o) / d;
                float t2 = (h - o) / d;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                enter = Math.Max(enter, t1);
                exit = Math.Min(exit, t2);
                if (enter > exit)
                {
                    return -1f;
                }
            }
            // A ray that starts inside the box does not hit it (as in Unity).
            return enter >= 0f ? enter : -1f;
        }

        internal override Vector3 NormalAt(Vector3 worldPoint)
        {
            Transform t = transform;
            Vector3 local = t.InverseTransformPoint(worldPoint) - center;
            Vector3 half = size * 0.5f;
            int best = 0;
            float bestDistance = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float h = Math.Abs(half[axis]);
                float distance = Math.Abs(h - Math.Abs(local[axis]));
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = axis;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[best] = local[best] >= 0f ? 1f : -1f;
            Vector3 scale = t.lossyScale;
            Vector3 scaled = new Vector3(scale.x == 0f ? 0f : normal.x / scale.x, scale.y == 0f ? 0f : normal.y / scale.y, scale.z == 0f ? 0f : normal.z / scale.z);
            return (t.rotation * scaled).normalized;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit _, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>Tests every enabled collider on an active GameObject in the layer mask; the nearest hit wins.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            if (ray.direction.sqrMagnitude == 0f)
            {
                return false;
            }
            Collider nearest = null;
            float nearestDistance = maxDistance;
            foreach (GameObject go in Engine.SceneObjectsSnapshot())
            {
                if (!go.IsAliveAndActive || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component component in go.m_Components)
                {
                    if (!(component is Collider collider) || collider.m_Destroyed || !collider.enabled)
                    {
                        continue;
                    }
                    float distance = collider.Intersect(ray);
                    if (distance >= 0f && distance <= nearestDistance)
                    {
                        nearest = collider;
                        nearestDistance = distance;
                    }
                }
            }
            if (nearest is null)
            {
                return false;
            }
            Vector3 point = ray.GetPoint(nearestDistance);
            hitInfo = new RaycastHit
            {
                point = point,
                normal = nearest.NormalAt(point),
                distance = nearestDistance,
                collider = nearest
            };
            return true;
        }
    }
}
