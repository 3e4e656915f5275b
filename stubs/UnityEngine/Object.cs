// Part of the stand-in of the Unity engine: the base of every engine object, with its name,
// Destroy (done at the end of the frame), Instantiate (a deep copy) and Unity's "fake null":
// a destroyed object compares equal to null.
using System;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";

        // Set when the object is really gone (end of the frame after Destroy, or Reset).
        internal bool isDestroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Destroy: the object goes at the end of the current frame (or of the next frame when
        // called between frames).
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
                return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            LifeCycle.QueueDestroy(obj);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            CheckOriginal(original);
            return ObjectCloner.Instantiate(original, parent, true, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            CheckOriginal(original);
            return ObjectCloner.Instantiate(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        private static void CheckOriginal(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
        }
    }
}
