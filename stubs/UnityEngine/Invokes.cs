// Part of the stand-in of the Unity engine: MonoBehaviour.Invoke, a call of a parameterless
// method by its name after some seconds of scaled time, and CancelInvoke.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps pending named calls, each due at Time.time plus its delay and tagged with its frame.
    /// RunDue runs those due from later frames, earliest first, skipping destroyed targets, and
    /// Cancel removes them by target and name.
    /// </summary>
    internal static class Invoker
    {
        private sealed class Pending
        {
            public MonoBehaviour target;
            public string methodName;
            public MethodInfo method;
            public float due;
            public int frame;
        }

        private static readonly List<Pending> pending = new List<Pending>();

        internal static void Add(MonoBehaviour target, string methodName, float delay)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            pending.Add(new Pending
            {
                target = target,
                methodName = methodName,
                method = method,
                due = Time.time + delay,
                frame = Time.frameCount,
            });
        }

        private static MethodInfo FindMethod(System.Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (System.Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                        return m;
            }
            return null;
        }

        // methodName null cancels every pending call of the target.
        internal static void Cancel(MonoBehaviour target, string methodName)
        {
            pending.RemoveAll(p => ReferenceEquals(p.target, target) && (methodName == null || p.methodName == methodName));
        }

        internal static void Clear()
        {
            pending.Clear();
        }

        // The frame's Invoke phase: the calls that are due, earliest first.
        internal static void RunDue()
        {
            var due = pending.FindAll(p => p.frame < Time.frameCount && Time.time >= p.due).OrderBy(p => p.due).ToList();
            foreach (Pending p in due)
            {
                if (!pending.Remove(p))
                    continue;
                if (!p.target.isDestroyed)
                    LifeCycle.Call(p.target, p.method);
            }
        }
    }
}
