// Part of the stand-in of the Unity engine: UnityEvent. Runtime listeners (AddListener) live
// with the event object only; persistent calls (what the editor wires in a scene: a target
// object, a method name and an optional argument) are serialized, so Instantiate copies them and
// points them at the copied target.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // One call wired in the scene: target.methodName(argument). Kept in serialized fields, so
    // Instantiate copies it and points the target (and an object argument) at the copies.
    [Serializable]
    internal sealed class PersistentCall
    {
        internal enum Kind { None, String, Int, Float, Bool, Object }

        public Object target;
        public string methodName;
        public Kind kind;
        public string stringArgument;
        public int intArgument;
        public float floatArgument;
        public bool boolArgument;
        public Object objectArgument;

        internal static PersistentCall Create(Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case null:
                    call.kind = Kind.None;
                    break;
                case string s:
                    call.kind = Kind.String;
                    call.stringArgument = s;
                    break;
                case Enum e:
                    call.kind = Kind.Int;
                    call.intArgument = Convert.ToInt32(e);
                    break;
                case int i:
                    call.kind = Kind.Int;
                    call.intArgument = i;
                    break;
                case float f:
                    call.kind = Kind.Float;
                    call.floatArgument = f;
                    break;
                case bool b:
                    call.kind = Kind.Bool;
                    call.boolArgument = b;
                    break;
                case Object o:
                    call.kind = Kind.Object;
                    call.objectArgument = o;
                    break;
                default:
                    throw new ArgumentException("A persistent call takes no argument or a string, int, enum, float, bool or engine object, not " + argument.GetType().Name + ".");
            }
            return call;
        }

        internal void Invoke()
        {
            if (target == null)
                return;
            MethodInfo method = FindMethod();
            if (method == null)
                throw new MissingMethodException(target.GetType().Name, methodName);
            object[] args = kind == Kind.None ? new object[0] : new[] { Argument(method.GetParameters()[0].ParameterType) };
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private object Argument(Type parameter)
        {
            switch (kind)
            {
                case Kind.String: return stringArgument;
                case Kind.Int: return parameter.IsEnum ? Enum.ToObject(parameter, intArgument) : intArgument;
                case Kind.Float: return floatArgument;
                case Kind.Bool: return boolArgument;
                default: return objectArgument;
            }
        }

        private bool Accepts(Type parameter)
        {
            switch (kind)
            {
                case Kind.String: return parameter == typeof(string);
                case Kind.Int: return parameter == typeof(int) || parameter.IsEnum;
                case Kind.Float: return parameter == typeof(float);
                case Kind.Bool: return parameter == typeof(bool);
                default: return typeof(Object).IsAssignableFrom(parameter)
                    && (ReferenceEquals(objectArgument, null) || parameter.IsInstanceOfType(objectArgument));
            }
        }

        // The target's instance method of that name taking no parameter, or one that fits the
        // argument; the most derived first.
        private MethodInfo FindMethod()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != methodName || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (kind == Kind.None ? ps.Length == 0 : ps.Length == 1 && Accepts(ps[0].ParameterType))
                        return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // What the editor saves when a method is picked for the event in the inspector: a call of
        // target.methodName with no argument, or with a string, int (or enum), float, bool or
        // engine object argument. RemoveAllListeners leaves these in place, as in Unity.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            if (ReferenceEquals(target, null))
                throw new ArgumentNullException(nameof(target));
            m_PersistentCalls.Add(PersistentCall.Create(target, methodName, argument));
        }

        protected void InvokePersistentCalls()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                call.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        // Removes the runtime listeners; persistent calls stay, as in Unity.
        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // The persistent calls first, then the runtime listeners.
        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }
}
