// Part of the stand-in of the Unity engine: the life cycle of MonoBehaviours. Messages (Awake,
// OnEnable, Start, Update, OnDisable, OnDestroy, OnApplicationPause) are found by reflection at
// any access level, inherited ones too, and every call is guarded: an exception is reported to
// the host and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class LifeCycle
    {
        private sealed class Messages
        {
            public MethodInfo awake, onEnable, start, update, onDisable, onDestroy, onApplicationPause;
        }

        private static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        // MonoBehaviours that have been woken and are not destroyed, in the order they woke.
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly HashSet<Object> destroyQueued = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        private static Messages MessagesOf(Type type)
        {
            if (!messageCache.TryGetValue(type, out Messages m))
            {
                m = new Messages
                {
                    awake = FindMessage(type, "Awake"),
                    onEnable = FindMessage(type, "OnEnable"),
                    start = FindMessage(type, "Start"),
                    update = FindMessage(type, "Update"),
                    onDisable = FindMessage(type, "OnDisable"),
                    onDestroy = FindMessage(type, "OnDestroy"),
                    onApplicationPause = FindMessage(type, "OnApplicationPause", typeof(bool)),
                };
                messageCache[type] = m;
            }
            return m;
        }

        // The most derived instance method of that name and those parameters, declared below
        // MonoBehaviour.
        internal static MethodInfo FindMessage(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = method.GetParameters();
                    if (ps.Length != parameters.Length)
                        continue;
                    bool same = true;
                    for (int i = 0; i < ps.Length; i++)
                        same &= ps[i].ParameterType == parameters[i];
                    if (same)
                        return method;
                }
            }
            return null;
        }

        internal static object Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                StandInHost.ReportException(e.InnerException ?? e, method.Name + " of " + target.name + " (" + target.GetType().Name + ")");
            }
            catch (Exception e)
            {
                StandInHost.ReportException(e, method.Name + " of " + target.name + " (" + target.GetType().Name + ")");
            }
            return null;
        }

        // Brings the components of go and of its subtree in line with their state: Awake once
        // when first active in the hierarchy, OnEnable / OnDisable when that and the enabled flag
        // change, and coroutines stopped on objects that are not active.
        internal static void Sync(GameObject go)
        {
            var subtree = new List<GameObject>();
            Scene.AddSubtree(go, subtree);
            foreach (GameObject each in subtree)
                SyncObject(each);
        }

        private static void SyncObject(GameObject go)
        {
            if (go.isDestroyed)
                return;
            foreach (Component c in go.components.ToArray())
            {
                // A component whose Awake is running is finished by the call that woke it.
                if (c.isDestroyed || c.waking)
                    continue;
                if (c is MonoBehaviour mb)
                {
                    Messages m = MessagesOf(mb.GetType());
                    if (!mb.awoken && go.activeInHierarchy)
                    {
                        mb.awoken = true;
                        behaviours.Add(mb);
                        mb.waking = true;
                        Call(mb, m.awake);
                        mb.waking = false;
                    }
                    bool shouldBeEnabled = mb.awoken && mb.enabledValue && go.activeInHierarchy && !mb.isDestroyed;
                    if (shouldBeEnabled && !mb.enabledDelivered)
                    {
                        mb.enabledDelivered = true;
                        Call(mb, m.onEnable);
                    }
                    else if (!shouldBeEnabled && mb.enabledDelivered)
                    {
                        mb.enabledDelivered = false;
                        Call(mb, m.onDisable);
                    }
                }
                else if (c is Behaviour engineBehaviour)
                {
                    bool shouldBeEnabled = engineBehaviour.enabledValue && go.activeInHierarchy;
                    if (shouldBeEnabled != engineBehaviour.enabledDelivered)
                    {
                        engineBehaviour.enabledDelivered = shouldBeEnabled;
                        if (shouldBeEnabled)
                        {
                            try
                            {
                                engineBehaviour.OnEnabledByEngine();
                            }
                            catch (Exception e)
                            {
                                StandInHost.ReportException(e, "enabling " + c.GetType().Name + " of " + go.name);
                            }
                        }
                    }
                }
            }
            if (!go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                        CoroutineRunner.StopAll(mb);
            }
        }

        // Start, once, for every woken component that is enabled and active (those woken during
        // this phase wait for the next frame).
        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || mb.isDestroyed || !mb.isActiveAndEnabled)
                    continue;
                mb.started = true;
                object result = Call(mb, MessagesOf(mb.GetType()).start);
                if (result is IEnumerator routine && mb.isActiveAndEnabled)
                    mb.StartCoroutine(routine);
            }
        }

        internal static void RunUpdates()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.isDestroyed && mb.isActiveAndEnabled)
                    Call(mb, MessagesOf(mb.GetType()).update);
            }
        }

        internal static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.isDestroyed && mb.isActiveAndEnabled)
                    Call(mb, MessagesOf(mb.GetType()).onApplicationPause, paused);
            }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj)
        {
            if (destroyQueued.Add(obj))
                destroyQueue.Add(obj);
        }

        internal static bool IsPendingDestroy(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parentRef)
                if (destroyQueued.Contains(t.gameObject))
                    return true;
            return false;
        }

        // End of frame: everything Destroy was called for goes now.
        internal static void ProcessDestroyQueue()
        {
            Object[] due = destroyQueue.ToArray();
            destroyQueue.Clear();
            destroyQueued.Clear();
            foreach (Object obj in due)
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
                return;
            if (obj is GameObject go)
            {
                var subtree = new List<GameObject>();
                Scene.AddSubtree(go, subtree);
                foreach (GameObject each in subtree)
                    foreach (Component c in each.components.ToArray())
                        if (c is MonoBehaviour mb)
                            Disable(mb);
                foreach (GameObject each in subtree)
                    foreach (Component c in each.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed)
                            Call(mb, MessagesOf(mb.GetType()).onDestroy);
                if (!go.isDestroyed)
                    go.transform.Detach();
                foreach (GameObject each in subtree)
                {
                    foreach (Component c in each.components)
                        Forget(c);
                    each.isDestroyed = true;
                }
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken)
                        Call(mb, MessagesOf(mb.GetType()).onDestroy);
                }
                // Any component is removed here, its Transform included, unlike Unity, which
                // refuses to destroy a Transform and logs an error instead.
                component.gameObject.components.Remove(component);
                Forget(component);
            }
            else
            {
                // Objects that are neither GameObjects nor components are only flagged as
                // destroyed, unlike Unity, which also frees what the engine holds for them.
                obj.isDestroyed = true;
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb.enabledDelivered && !mb.isDestroyed)
            {
                mb.enabledDelivered = false;
                Call(mb, MessagesOf(mb.GetType()).onDisable);
            }
            CoroutineRunner.StopAll(mb);
            Invoker.Cancel(mb, null);
        }

        private static void Forget(Component c)
        {
            c.isDestroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                CoroutineRunner.StopAll(mb);
                Invoker.Cancel(mb, null);
            }
        }

        // Reset: every object goes at once (their OnDisable/OnDestroy still run).
        internal static void DestroyAll()
        {
            for (int round = 0; round < 10; round++)
            {
                GameObject[] roots = Scene.Roots();
                if (roots.Length == 0 && destroyQueue.Count == 0)
                    break;
                foreach (GameObject root in roots)
                    DestroyNow(root);
                ProcessDestroyQueue();
            }
            behaviours.Clear();
            destroyQueue.Clear();
            destroyQueued.Clear();
        }
    }
}
