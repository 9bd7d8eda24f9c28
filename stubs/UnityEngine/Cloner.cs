// Stand-in for Unity's serializer: which fields a component keeps, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The fields Unity would serialize on a component or a [Serializable] class.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.IsLiteral) continue;
                    if (t.Assembly == engine && typeof(Component).IsAssignableFrom(t)) { yield return f; continue; }
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)) yield return f;
                }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == engine) return true;
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializable(e);
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t) =>
            !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
            && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum
            && t != typeof(string);

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>Copies a serialized value, pointing references into the copied tree at the copies.</summary>
        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase ev: return ev.CloneFor(map);
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == engine)) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            if (ElementType(t) != null)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(Copy(x, map));
                return r;
            }
            if (IsSerializableClass(t))
            {
                object r = Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields(t)) f.SetValue(r, Copy(f.GetValue(v), map));
                return r;
            }
            return v;
        }

        /// <summary>As Unity's serializer does, null lists, arrays and [Serializable] classes become empty ones.</summary>
        internal static void FillEmpty(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine || f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (ElementType(t) != null) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object o = Activator.CreateInstance(t, true);
                    // This recursion has no depth limit, unlike Unity's serializer, which stops
                    // filling nested [Serializable] class fields after ten levels.
                    FillEmpty(o);
                    f.SetValue(target, o);
                }
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src.tr, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c)
                    foreach (var f in SerializedFields(c.GetType())) f.SetValue(pair.Value, Copy(f.GetValue(c), map));
            if (parent != null)
            {
                root.tr.parentT = parent;
                parent.children.Add(root.tr);
                // With worldStays only the world position is carried over here; Unity's
                // Instantiate with instantiateInWorldSpace keeps the world rotation and scale as
                // well.
                if (worldStays) root.tr.position = src.tr.position;
            }
            foreach (var t in root.tr.Walk(true)) t.go.isAsset = parent != null && parent.go.isAsset;
            if (!root.isAsset)
            {
                if (parent == null) Engine.roots.Add(root.tr);
                foreach (var t in root.tr.Walk(true))
                    foreach (var c in t.go.components.OfType<Behaviour>()) Engine.Register(c);
                if (root.activeInHierarchy) Engine.HierarchyActiveChanged(root, true);
            }
            return map[original];
        }

        static GameObject CloneTree(Transform t, Dictionary<Object, Object> map)
        {
            var go = new GameObject(t.go.name, true);
            go.SetActive(t.go.activeSelf);
            go.tag = t.go.tag;
            map[t.go] = go;
            map[t] = go.tr;
            foreach (var c in t.go.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in t.children)
            {
                if (child.destroyed) continue;
                var cg = CloneTree(child, map);
                cg.tr.parentT = go.tr;
                go.tr.children.Add(cg.tr);
            }
            return go;
        }
    }
}
