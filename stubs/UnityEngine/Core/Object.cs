// Stand-in for Unity's UnityEngine.Object and ScriptableObject: name, hideFlags, Unity's null semantics
// (false and == null once destroyed), the registry of live objects behind FindObjectOfType(s), Destroy
// (deferred to the end of the frame or after its delay) and DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, NotEditable = 8 }

    public partial class Object
    {
        internal static readonly List<Object> live = new List<Object>();

        string m_name = "";
        internal bool destroyed;
        internal bool awoken, running;   // messages state (MonoBehaviour, ScriptableObject)

        public Object() { live.Add(this); }

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return this is Component c && c.gameObject is not null ? ((Object)c.gameObject).m_name : m_name; }
            set { if (this is Component c && c.gameObject is not null) ((Object)c.gameObject).m_name = value; else m_name = value; }
        }

        // All live objects of type T, inactive ones and assets included (the engine's own use).
        internal static IEnumerable<T> Vivos<T>()
        {
            foreach (var o in live.ToArray())
                if (!o.destroyed && o is T t) yield return t;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in live.ToArray())
                if (o is T t && IsFindable(o)) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var o in live.ToArray())
                if (o is T t && IsFindable(o)) r.Add(t);
            return r.ToArray();
        }

        // Scene objects count when active in a loaded scene; other objects (assets) whenever alive.
        static bool IsFindable(Object o)
        {
            if (o.destroyed) return false;
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            return go is null || (go.activeInHierarchy && go.scene.IsValid());
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null || go.destroyed) return;
            if (go.transform.parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.sceneData is null) return;   // an asset (prefab)
            go.sceneData = SceneManager.dontDestroy;
        }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        static bool IsNull(Object o) { return o is null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (x is null) return IsNull(y);
            if (y is null) return x.destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other) { return other is Object o ? this == o : other is null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Lifecycle.SyncAsset(so);
            return so;
        }
    }
}
