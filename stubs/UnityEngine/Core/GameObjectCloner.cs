// Stand-in of the Unity engine: Instantiate's copy of a GameObject tree. Components are copied field by
// field; references to objects inside the copied tree are pointed at their copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class GameObjectCloner
    {
        internal static GameObject CloneTree(GameObject source, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            List<KeyValuePair<Component, Component>> copies = new List<KeyValuePair<Component, Component>>();
            GameObject clone = null;
            StandIn.Compose(() =>
            {
                clone = CopyObject(source, map, copies);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in copies) Remap(p.Value, map);
                Transform t = clone.transform;
                if (parent != null)
                {
                    t.SetParentInternal(parent);
                    clone.MoveToScene(parent.gameObject.mScene);
                    // With worldSpace set and no position given, only a position is set, and it
                    // comes from the source's localPosition; rotation and scale stay as local
                    // copies, whereas Unity keeps the original's world position, rotation and
                    // scale.
                    if (worldSpace && position == null)
                    {
                        Vector3 pos = source.transform.localPosition;
                        t.localPosition = Vector3.zero;
                        t.position = pos;
                    }
                }
                if (position != null) t.position = position.Value;
                if (rotation != null) t.rotation = rotation.Value;
            });
            return clone;
        }

        private static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> copies)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.ComponentList.Skip(1))
            {
                Component cc = (Component)CloneFields(c);
                cc.AttachTo(copy);
                copy.ComponentList.Add(cc);
                map[c] = cc;
                copies.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.Children.ToList())
            {
                GameObject childCopy = CopyObject(child.gameObject, map, copies);
                childCopy.transform.SetParentInternal(ct);
            }
            foreach (KeyValuePair<Component, Component> p in copies.Where(p => p.Value.gameObject == copy))
                StandIn.ComponentAdded(p.Value);
            return copy;
        }

        private static object CloneFields(Component c)
        {
            Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                // Every instance field is copied, private and non-serialized ones included, while
                // Unity copies only serialized fields and leaves the others at the values the new
                // instance starts with.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType == typeof(MonoBehaviour)) continue;
                    f.SetValue(copy, CloneValue(f.GetValue(c), 0));
                }
            }
            return copy;
        }

        private static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A field's value in the copy: arrays and lists are new ones, and a plain class of the
        /// game's marked [Serializable] is copied by value (to Unity's depth of 10), as Unity's
        /// serialization gives each copy its own; engine objects and other values stay shared.
        /// </summary>
        private static object CloneValue(object value, int depth)
        {
            if (value == null || value is Object || depth > 10) return value;
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length && array.Rank == 1; i++) array.SetValue(CloneValue(array.GetValue(i), depth + 1), i);
                return array;
            }
            if (value is IList && type.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(type, value);
                for (int i = 0; i < list.Count && !list.IsReadOnly; i++) list[i] = CloneValue(list[i], depth + 1);
                return list;
            }
            if (!IsCopiedByValue(type)) return value;
            object copy = sMemberwiseClone.Invoke(value, null);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CloneValue(f.GetValue(copy), depth + 1));
            return copy;
        }

        private static bool IsCopiedByValue(Type type)
        {
            return type.IsClass && type.Assembly != typeof(object).Assembly && Attribute.IsDefined(type, typeof(SerializableAttribute), false);
        }

        private static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    RemapField(f, copy, map, 0);
        }

        /// <summary>
        /// A reference to an object inside the copied tree points at its copy, also in the copy's
        /// lists and in the plain classes it got by value (as Unity remaps them).
        /// </summary>
        private static object RemapValue(object value, Dictionary<Object, Object> map, int depth)
        {
            Object o = value as Object;
            Object mapped;
            if (o != null) return map.TryGetValue(o, out mapped) ? mapped : value;
            if (value == null || depth > 10) return value;
            IList list = value as IList;
            if (list != null)
            {
                if (!list.IsReadOnly || list is Array)
                    for (int i = 0; i < list.Count; i++) list[i] = RemapValue(list[i], map, depth + 1);
                return value;
            }
            if (IsCopiedByValue(value.GetType()))
                for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        RemapField(f, value, map, depth + 1);
            return value;
        }

        private static void RemapField(FieldInfo f, object owner, Dictionary<Object, Object> map, int depth)
        {
            object value = f.GetValue(owner);
            object mapped = RemapValue(value, map, depth);
            if (!ReferenceEquals(mapped, value)) f.SetValue(owner, mapped);
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
