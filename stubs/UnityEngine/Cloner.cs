// Part of the engine stand-in: Object.Instantiate's deep copy of a prefab's objects and components, with
// references inside the prefab pointing at the copy, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(original, null, map);
            copy.isPrefab = true; // no lifecycle while the fields are filled
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            copy.isPrefab = false;
            copy.name = original.name + "(Clone)";
            if (copy.activeInHierarchy) EngineLoop.HierarchyActivationChanged(copy, true);
            return copy;
        }

        private static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            if (!src.activeSelf) go.SetActive(false);
            foreach (Component c in src.components)
                if (!(c is Transform))
                {
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.gameObject = go;
                    go.components.Add(nc);
                    map[c] = nc;
                }
            foreach (Transform child in src.transform) CopyObjects(child.gameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly;
                    object v = f.GetValue(src);
                    // Private fields without SerializeField are still copied here when they hold a
                    // value type, a string or an object reference; Unity's Instantiate does not
                    // copy such fields, so they keep their initializer values.
                    if (v == null || f.FieldType.IsValueType || v is string) f.SetValue(dst, v);
                    else if (v is Object o) f.SetValue(dst, map.TryGetValue(o, out Object m) ? m : o);
                    else if (!serialized) continue;
                    else if (v is Array a)
                    {
                        Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                        f.SetValue(dst, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) nl.Add(Remap(e, map));
                        f.SetValue(dst, nl);
                    }
                    else if (f.GetValue(dst) == null) f.SetValue(dst, v);
                }
        }

        private static object Remap(object v, Dictionary<Object, Object> map) =>
            v is Object o && map.TryGetValue(o, out Object m) ? m : v;

        internal static object CopyPlain(object original)
        {
            object copy = Activator.CreateInstance(original.GetType(), true);
            for (Type t = original.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
            return copy;
        }
    }
}
