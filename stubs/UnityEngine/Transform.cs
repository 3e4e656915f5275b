// Part of the stand-in of the Unity engine: Transform, the place of a GameObject in the
// hierarchy (parent, ordered children, lookup by name or path) and its position, rotation and
// scale, local and in the world.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentRef;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        [NonSerialized] internal Vector3 localPositionValue = Vector3.zero;
        [NonSerialized] internal Quaternion localRotationValue = Quaternion.identity;
        [NonSerialized] internal Vector3 localScaleValue = Vector3.one;

        internal Transform()
        {
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentRef))
                return;
            for (Transform t = newParent; t != null; t = t.parentRef)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of one of its children.");
                    return;
                }
            }

            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;

            Detach();
            Attach(newParent, -1);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parentRef != null ? parentRef.lossyScale : Vector3.one;
                localScaleValue = new Vector3(SafeDivide(worldScale.x, parentScale.x),
                    SafeDivide(worldScale.y, parentScale.y), SafeDivide(worldScale.z, parentScale.z));
            }
            LifeCycle.Sync(gameObject);
        }

        // Takes this transform out of its parent's children (or out of the scene roots).
        internal void Detach()
        {
            if (parentRef != null)
                parentRef.children.Remove(this);
            else
                Scene.RemoveRoot(gameObject);
            parentRef = null;
        }

        // Puts this detached transform under newParent (or at the scene roots) at index (-1: last).
        internal void Attach(Transform newParent, int index)
        {
            parentRef = newParent;
            List<Transform> siblings = newParent != null ? newParent.children : null;
            if (siblings != null)
            {
                if (index < 0 || index > siblings.Count)
                    siblings.Add(this);
                else
                    siblings.Insert(index, this);
            }
            else
            {
                Scene.AddRoot(gameObject, index);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
                throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        // Finds a child by name, or a descendant by a path of names like "a/b/c"; inactive
        // objects are found too.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public void SetAsFirstSibling()
        {
            Transform p = parentRef;
            Detach();
            Attach(p, 0);
        }

        /// <summary>
        /// Enumerates a copy of the children taken at the call, so children added or removed during
        /// the loop are not seen, unlike Unity, whose enumerator reads the live child list by
        /// index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return parentRef == null ? localPositionValue : parentRef.TransformPoint(localPositionValue); }
            set { localPositionValue = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRotationValue : parentRef.rotation * localRotationValue; }
            set { localRotationValue = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentRef == null ? localScaleValue : Vector3.Scale(parentRef.lossyScale, localScaleValue); }
        }

        internal Vector3 TransformPoint(Vector3 local)
        {
            return position + rotation * Vector3.Scale(lossyScale, local);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 unrotated = Quaternion.Inverse(rotation) * (world - position);
            Vector3 s = lossyScale;
            return new Vector3(SafeDivide(unrotated.x, s.x), SafeDivide(unrotated.y, s.y), SafeDivide(unrotated.z, s.z));
        }

        private static float SafeDivide(float value, float by)
        {
            return Math.Abs(by) < 1e-12f ? 0f : value / by;
        }
    }
}
