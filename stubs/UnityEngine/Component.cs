// Part of the stand-in of the Unity engine: Component (something attached to a GameObject)
// and Behaviour (a component that can be enabled and disabled).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;

        // Life-cycle bookkeeping (LifeCycle.cs): Awake called, OnEnable delivered, Start called.
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledDelivered;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool waking;

        public GameObject gameObject
        {
            get { return gameObjectRef; }
        }

        public Transform transform
        {
            get { return gameObjectRef.transform; }
        }

        public override string name
        {
            get { return gameObjectRef.name; }
            set { gameObjectRef.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectRef.GetComponentInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                if (gameObjectRef != null && !isDestroyed)
                    LifeCycle.Sync(gameObjectRef);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObjectRef != null && gameObjectRef.activeInHierarchy && !isDestroyed; }
        }

        // For the engine's own components (not scripts): called when the component becomes
        // enabled and active in the hierarchy.
        internal virtual void OnEnabledByEngine()
        {
        }
    }
}
