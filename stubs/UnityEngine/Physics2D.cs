// Part of the stand-in of the Unity engine: 2D picking. Physics2D.GetRayIntersection hits the
// BoxCollider2D (active and enabled) whose box in the world (position + offset, size scaled by
// lossyScale) holds the ray's x, y; of several, the last one in hierarchy order (the topmost).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;

        public Ray(Vector3 origin)
        {
            this.origin = origin;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        internal virtual bool Contains(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// The box in this stub stays axis-aligned whatever the transform's rotation, unlike Unity,
        /// whose BoxCollider2D turns with its transform.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position;
            float cx = center.x + offset.x * scale.x;
            float cy = center.y + offset.y * scale.y;
            float halfWidth = Math.Abs(size.x * scale.x) / 2f;
            float halfHeight = Math.Abs(size.y * scale.y) / 2f;
            return Math.Abs(point.x - cx) <= halfWidth && Math.Abs(point.y - cy) <= halfHeight;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray)
        {
            return GetRayIntersection(ray, float.PositiveInfinity);
        }

        /// <summary>
        /// Only the origin's x and y are tested here, and distance is ignored, unlike Unity, which
        /// follows the ray's direction up to that distance.
        /// </summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
        {
            var point = new Vector2(ray.origin.x, ray.origin.y);
            Collider2D hit = null;
            foreach (GameObject go in Scene.AllInHierarchyOrder())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Collider2D collider in go.GetComponents<Collider2D>())
                    if (collider.enabled && collider.Contains(point))
                        hit = collider;
            }
            return hit == null ? new RaycastHit2D() : new RaycastHit2D { collider = hit };
        }
    }
}
