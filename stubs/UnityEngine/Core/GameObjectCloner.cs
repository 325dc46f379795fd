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
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType == typeof(MonoBehaviour)) continue;
                    object value = f.GetValue(c);
                    if (value is Array && !(value is Object)) value = ((Array)value).Clone();
                    else if (value is IList && value.GetType().IsGenericType) value = Activator.CreateInstance(value.GetType(), value);
                    f.SetValue(copy, value);
                }
            }
            return copy;
        }

        private static void Remap(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    Object o = value as Object;
                    Object mapped;
                    if (o != null && map.TryGetValue(o, out mapped)) { f.SetValue(copy, mapped); continue; }
                    IList list = value as IList;
                    if (list == null || list.IsReadOnly && !(list is Array)) continue;
                    for (int i = 0; i < list.Count; i++)
                    {
                        Object item = list[i] as Object;
                        if (item != null && map.TryGetValue(item, out mapped)) list[i] = mapped;
                    }
                }
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
