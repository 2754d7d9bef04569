// Stand-in for Unity's Object.Instantiate: clones a whole GameObject hierarchy (or a ScriptableObject or other asset),
// copying serialized fields only (public or [SerializeField]; not static, const, readonly or [NonSerialized]) of the
// game's classes and all the state of the engine's own; [Serializable] plain classes, lists and arrays are copied,
// not shared; references into the cloned hierarchy point at the clones; other fields keep their initializer values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                bool constructed = HasDefaultConstructor(original.GetType());
                var copy = constructed ? (Object)Activator.CreateInstance(original.GetType(), true) : Uninitialized(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0, constructed);
                copy.name = original.name + "(Clone)";
                copy.hideFlags = original.hideFlags;
                if (copy is ScriptableObject so) Lifecycle.SyncAsset(so);
                return copy;
            }

            GameObject root = CloneTree(src, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map, 0, true);
            root.name = src.name + "(Clone)";

            Transform t = root.transform, st = src.transform;
            if (parent is not null)
            {
                t.SetParentRaw(parent);
                // Only position and rotation are matched to the source's world pose here, and the
                // scale stays as copied locally, while Unity also adjusts the local scale so that
                // the world scale is kept.
                if (worldStays && position is null)
                {
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            else
            {
                root.sceneData = SceneManagement.SceneManager.CreationScene;
                t.localPosition = st.position;
                t.localRotation = st.rotation;
            }
            if (position is not null)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            Lifecycle.SyncTree(root);
            return original is Component ? (Object)map[original] : root;
        }

        static bool HasDefaultConstructor(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static Object Uninitialized(Type type)
        {
            var o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            live.Add(o);
            return o;
        }

        // New objects and components for the hierarchy, without messages; fills the map original -> clone.
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType());
            go.active = src.active;
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocalFrom(src.transform);
            go.transform.hideFlags = src.transform.hideFlags;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = go.Attach(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                nc.hideFlags = c.hideFlags;
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
                if (!child.gameObject.destroyed) CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(object);
        }

        // The engine's own classes copy all their fields (a constructed clone keeps its own readonly values, such as
        // serial numbers);
        // the game's classes their serialized fields only.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, bool constructed)
        {
            for (var t = src.GetType(); t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (own) { if (!(constructed && f.IsInitOnly && f.FieldType.IsValueType)) f.SetValue(dst, CopyEngineValue(f.GetValue(src), map)); }
                    else if (IsSerialized(f)) f.SetValue(dst, CopySerialized(f.GetValue(src), f.FieldType, map, depth));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && IsSerializableType(f.FieldType, true);
        }

        static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == engine) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        // A serialized value, as Unity's serializer would give it back: no nulls for strings, arrays, lists and
        // plain classes; plain classes built from their declared type.
        static object CopySerialized(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return v is Object o && map.TryGetValue(o, out var m) ? m : v;
            if (type == typeof(string)) return v ?? "";
            if (type.IsPrimitive || type.IsEnum) return v;
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var a = v as Array;
                var r = Array.CreateInstance(et, a?.Length ?? 0);
                for (int i = 0; i < r.Length; i++) r.SetValue(CopySerialized(a.GetValue(i), et, map, depth), i);
                return r;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(type);
                if (v is IList l) foreach (var item in l) r.Add(CopySerialized(item, et, map, depth));
                return r;
            }
            if (type.Assembly == engine)
                return v is null && !type.IsValueType && HasDefaultConstructor(type) ? Activator.CreateInstance(type, true) : CopyEngineValue(v, map);
            if (depth >= 10) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Without a parameterless constructor Unity's serializer makes the object without running one.
            var dst = type.IsValueType || HasDefaultConstructor(type) ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            if (v != null) CopyFields(v, dst, map, depth + 1, true);
            return dst;
        }

        // The engine's state: objects remapped into the clone, collections and engine classes copied (shared ones
        // once), delegates retargeted at the clones, anything else kept.
        static object CopyEngineValue(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string) return v;
            if (v is Delegate d) return Retarget(d, map);
            if (type.IsValueType)
            {
                if (type.Assembly != engine && (type.Namespace == null || type.Namespace.StartsWith("System"))) return v;
                object boxed = v;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive) f.SetValue(boxed, CopyEngineValue(f.GetValue(v), map));
                return boxed;
            }
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var r = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = r;
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyEngineValue(a.GetValue(i), map), i);
                return r;
            }
            if (v is IDictionary dict && type.IsGenericType)
            {
                var r = (IDictionary)Activator.CreateInstance(type);
                map[v] = r;
                foreach (DictionaryEntry e in dict) r[CopyEngineValue(e.Key, map)] = CopyEngineValue(e.Value, map);
                return r;
            }
            if (type.IsGenericType && type.Namespace == "System.Collections.Generic" && type.GetMethod("Add") is MethodInfo add
                && add.GetParameters().Length == 1 && v is IEnumerable items)
            {
                var r = Activator.CreateInstance(type);
                map[v] = r;
                foreach (var item in items) add.Invoke(r, new[] { CopyEngineValue(item, map) });
                return r;
            }
            if (type.Assembly == engine || (type.Attributes & TypeAttributes.Serializable) != 0 && !(type.Namespace ?? "").StartsWith("System"))
            {
                var r = RuntimeHelpers.GetUninitializedObject(type);
                map[v] = r;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(r, CopyEngineValue(f.GetValue(v), map));
                return r;
            }
            return v;
        }

        static Delegate Retarget(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var one in d.GetInvocationList())
            {
                var copy = one.Target != null && map.TryGetValue(one.Target, out var target)
                    ? Delegate.CreateDelegate(one.GetType(), target, one.Method)
                    : one;
                result = Delegate.Combine(result, copy);
            }
            return result;
        }
    }
}
