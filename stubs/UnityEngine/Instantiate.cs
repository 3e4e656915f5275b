// Part of the stand-in of the Unity engine: what Object.Instantiate does. The object tree is
// copied with every component; serialized fields (public or [SerializeField], not static,
// const, readonly or [NonSerialized]) are copied as Unity's serializer would: primitives,
// strings (never null), enums, [Serializable] structs and classes (deep, never null), lists and
// arrays element by element, and engine object references, pointed at the copies when they lie
// inside the copied tree. Other fields keep what the component's constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree in two passes: CopyTree builds the objects, transforms and fresh
    /// components and records each source-to-copy pair in a reference map. CopyFields then fills
    /// each component's serialized fields from its source, using the map so that references inside
    /// the tree point at the copies. Finally the root copy is placed and synced.
    /// </summary>
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool keepLocalValues,
            Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject;
            if (source == null && original is Component component)
                source = component.gameObject;
            // Only a GameObject or a Component can be copied in this stub, unlike Unity, which
            // also instantiates other engine objects such as a ScriptableObject. A null original
            // fails here with a NullReferenceException from GetType, where Unity throws an
            // ArgumentException.
            if (source == null)
                throw new NotSupportedException("This stand-in instantiates GameObjects and Components only, not " + original.GetType().Name + ".");

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, from.GetType(), map, 0);
            }

            Transform copyTransform = copy.transform;
            Transform sourceTransform = source.transform;
            copyTransform.localScaleValue = sourceTransform.localScaleValue;
            if (parent != null && keepLocalValues)
            {
                copyTransform.localPositionValue = sourceTransform.localPositionValue;
                copyTransform.localRotationValue = sourceTransform.localRotationValue;
                copyTransform.Attach(parent, -1);
            }
            else
            {
                // When keepLocalValues is false, this stub does not use parent: the copy becomes a
                // scene root at position (or the source's world position). Unity instead puts the
                // copy under any parent it is given.
                copyTransform.localPositionValue = position ?? sourceTransform.position;
                copyTransform.localRotationValue = rotation ?? sourceTransform.rotation;
                copyTransform.Attach(null, -1);
            }
            LifeCycle.Sync(copy);
            return original is GameObject ? copy : map[original];
        }

        // The structure: objects, names, tags, active flags, transforms and fresh components.
        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPositionValue = source.transform.localPositionValue;
            copy.transform.localRotationValue = source.transform.localRotationValue;
            copy.transform.localScaleValue = source.transform.localScaleValue;

            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                    continue;
                var fresh = (Component)Activator.CreateInstance(c.GetType(), true);
                fresh.gameObjectRef = copy;
                if (c is Behaviour b)
                    ((Behaviour)fresh).enabledValue = b.enabledValue;
                copy.components.Add(fresh);
                map[c] = fresh;
            }

            foreach (Transform child in source.transform.children)
            {
                if (child.isDestroyed)
                    continue;
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentRef = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Copies the serialized fields of type (and its bases) from "from" to "to". With from
        // null, the fields of "to" are put in the serializer's shape (no null string, list,
        // array or [Serializable] class).
        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (!IsSerialized(field))
                        continue;
                    object value = field.GetValue(from ?? to);
                    if (TryCopyValue(value, field.FieldType, map, depth, out object copied))
                        field.SetValue(to, copied);
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        private static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copied)
        {
            copied = null;
            if (type.IsPrimitive || type.IsEnum)
            {
                copied = value;
                return true;
            }
            if (type == typeof(string))
            {
                copied = value ?? "";
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var reference = value as Object;
                copied = !ReferenceEquals(reference, null) && map.TryGetValue(reference, out Object inCopy) ? inCopy : value;
                return true;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                if (type.GetArrayRank() != 1 || !IsSerializableElement(element))
                    return false;
                var source = value as Array;
                Array array = Array.CreateInstance(element, source != null ? source.Length : 0);
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(CopyElement(source.GetValue(i), element, map, depth), i);
                copied = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                if (!IsSerializableElement(element))
                    return false;
                var list = (IList)Activator.CreateInstance(type);
                if (value is IList source)
                    foreach (object item in source)
                        list.Add(CopyElement(item, element, map, depth));
                copied = list;
                return true;
            }
            if (IsCustomSerializable(type))
            {
                if (depth >= MaxDepth)
                {
                    copied = type.IsValueType ? Activator.CreateInstance(type) : null;
                    return true;
                }
                object instance = type.IsValueType ? (value ?? Activator.CreateInstance(type)) : NewInstance(type);
                CopyFields(value, instance, type, map, depth + 1);
                copied = instance;
                return true;
            }
            return false;
        }

        private static object CopyElement(object item, Type element, Dictionary<Object, Object> map, int depth)
        {
            TryCopyValue(item, element, map, depth, out object copied);
            return copied;
        }

        private static bool IsSerializableElement(Type element)
        {
            if (element.IsArray || (element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)))
                return false;
            return element.IsPrimitive || element.IsEnum || element == typeof(string)
                || typeof(Object).IsAssignableFrom(element) || IsCustomSerializable(element);
        }

        // A [Serializable] class or struct of the game or of the engine stand-in (not a .NET
        // type such as Dictionary or a delegate, which Unity does not serialize).
        private static bool IsCustomSerializable(Type type)
        {
            if (!type.IsDefined(typeof(SerializableAttribute), false))
                return false;
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (type.Assembly == typeof(object).Assembly || (type.Namespace != null && type.Namespace.StartsWith("System")))
                return false;
            return !typeof(Object).IsAssignableFrom(type);
        }

        // A new instance through the parameterless constructor when there is one, else an
        // uninitialized one (as Unity's serializer does).
        private static object NewInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                try
                {
                    return ctor.Invoke(null);
                }
                catch (TargetInvocationException)
                {
                }
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
