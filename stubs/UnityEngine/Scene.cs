// Part of the stand-in of the Unity engine: the one open scene, an ordered list of root
// objects, walked depth-first in hierarchy order.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scene
    {
        private static readonly List<GameObject> roots = new List<GameObject>();

        internal static void AddRoot(GameObject go, int index = -1)
        {
            if (index < 0 || index > roots.Count)
                roots.Add(go);
            else
                roots.Insert(index, go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static GameObject[] Roots()
        {
            return roots.ToArray();
        }

        // Every object of the scene, parents before children, siblings in order.
        internal static List<GameObject> AllInHierarchyOrder()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                AddSubtree(root, all);
            return all;
        }

        internal static void AddSubtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                AddSubtree(child.gameObject, into);
        }

        // Resolves "Root/Child/Grandchild" from the scene roots, inactive objects included.
        // When cloneNames is set, a name X also matches "X(Clone)" (the exact name first); among
        // several objects of one name the newest one that is not being destroyed wins.
        internal static GameObject FindByPath(string path, bool cloneNames)
        {
            string[] parts = path.Split('/');
            var candidates = new List<GameObject>(roots);
            return Resolve(candidates, parts, 0, cloneNames);
        }

        private static GameObject Resolve(List<GameObject> level, string[] parts, int index, bool cloneNames)
        {
            if (index == parts.Length)
                return null;
            string part = parts[index];
            var matches = new List<GameObject>();
            foreach (GameObject go in level)
                if (go.name == part)
                    matches.Add(go);
            if (matches.Count == 0 && cloneNames)
            {
                foreach (GameObject go in level)
                    if (go.name == part + "(Clone)")
                        matches.Add(go);
            }
            // Newest first, and objects waiting for Destroy last.
            matches.Reverse();
            var ordered = new List<GameObject>();
            ordered.AddRange(matches.FindAll(m => !LifeCycle.IsPendingDestroy(m)));
            ordered.AddRange(matches.FindAll(m => LifeCycle.IsPendingDestroy(m)));
            foreach (GameObject match in ordered)
            {
                if (index == parts.Length - 1)
                    return match;
                var children = new List<GameObject>();
                foreach (Transform child in match.transform.children)
                    children.Add(child.gameObject);
                GameObject found = Resolve(children, parts, index + 1, cloneNames);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
