// Part of the stand-in of the Unity engine: GameObject, a named node of the scene with a
// Transform, components, a tag and an active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        private readonly Transform _transform;
        private string _tag = "Untagged";

        public GameObject(string name) : this(name, true)
        {
        }

        // The copier of Instantiate makes objects that are not yet placed in the scene.
        internal GameObject(string name, bool placeAtRoot)
        {
            this.name = name;
            _transform = new Transform();
            _transform.gameObjectRef = this;
            components.Add(_transform);
            if (placeAtRoot)
                Scene.AddRoot(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is taken here, and null or empty becomes "Untagged"; Unity throws when
            // the tag is not one defined in the project.
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            // A plain string comparison here, so an undefined tag just gives false; Unity reports
            // an error for a tag that is not defined.
            return _tag == tag;
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfValue)
                    return false;
                Transform parent = _transform.parentRef;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (isDestroyed || activeSelfValue == value)
                return;
            activeSelfValue = value;
            LifeCycle.Sync(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.isDestroyed)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default(T);
            T own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in _transform.children.ToArray())
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                throw new ArgumentException("A GameObject has exactly one Transform; it cannot be added.");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type.");
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectRef = this;
            components.Add(component);
            LifeCycle.Sync(this);
            return component;
        }
    }
}
