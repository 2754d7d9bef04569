// Stand-in for Unity's script lifecycle: message methods (Awake, OnEnable, Update, ...) found by name on the most
// derived class, private ones included; keeping each script's Awake/OnEnable/OnDisable state in step with its
// object's activity; deferred Destroy with OnDisable/OnDestroy down the hierarchy; Invoke timers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        // Lifecycle messages take no parameter; a message with an argument may take it or not.
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n > (withArg ? 1 : 0)) continue;
                    if (best is null || n == 1) best = m;
                }
                if (best != null) { found = best; break; }
            }
            cache[key] = found;
            return found;
        }

        // Calls the message method if the object has one; exceptions are logged as Unity does, the caller goes on.
        internal static object Send(Object target, string name) { return Call(target, Find(target.GetType(), name, false), null); }

        internal static object Send(Object target, string name, object arg) { return Call(target, Find(target.GetType(), name, true), arg); }

        static object Call(Object target, MethodInfo m, object arg)
        {
            if (m is null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Report(e); return null; }
        }

        // Calls each handler of an engine event; one that throws is logged and the others still run.
        internal static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers is null) return;
            foreach (var h in handlers.GetInvocationList())
            {
                try { h.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Report(e.InnerException); }
            }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly List<(MonoBehaviour mb, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static int deferDepth;
        static readonly List<Object> deferred = new List<Object>();

        // While deferring (a scene or the host's assets being built), Awake/OnEnable wait until the build is done.
        internal static void BeginDefer() { deferDepth++; }

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var now = deferred.ToArray();
            deferred.Clear();
            foreach (var o in now)
            {
                if (o is GameObject go) SyncTree(go);
                else if (o is ScriptableObject so) SyncAsset(so);
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (deferDepth > 0) { deferred.Add(go); return; }
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) Sync(c);
            foreach (var child in go.transform.children.ToArray()) SyncTree(child.gameObject);
        }

        // Brings a script to the state its object's activity and `enabled` ask for: Awake once the object is active,
        // OnEnable while active and enabled, OnDisable when that ends; coroutines stop when the object goes inactive.
        internal static void Sync(Component c)
        {
            if (deferDepth > 0) { deferred.Add(c.gameObject); return; }
            if (c is Animator animador) animador.SegunActividad();
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            var go = mb.gameObject;
            if (go.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            bool run = mb.awoken && !mb.destroyed && mb.m_enabled && go.activeInHierarchy;
            if (run && !mb.running)
            {
                mb.running = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!run && mb.running)
            {
                mb.running = false;
                Messages.Send(mb, "OnDisable");
            }
            if (!go.activeInHierarchy) Coroutines.StopAll(mb);
        }

        internal static void SyncAsset(ScriptableObject so)
        {
            if (deferDepth > 0) { deferred.Add(so); return; }
            if (so.destroyed || so.running) return;
            so.awoken = so.running = true;
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroys.Add((obj, Time.timeD + t)); }

        // Destroys what is due; run by the frame loop at the end of each frame.
        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroys.FindAll(d => d.due <= Time.timeD);
                if (due.Count == 0) break;
                destroys.RemoveAll(d => d.due <= Time.timeD);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.running) { mb.running = false; Messages.Send(mb, "OnDisable"); }
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray()) Finish(c);
                    g.destroyed = true;
                }
                go.transform.SetParentRaw(null);
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.running) { mb.running = false; Messages.Send(mb, "OnDisable"); }
                Finish(comp);
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                if (obj is ScriptableObject so && so.running) { so.running = false; Messages.Send(so, "OnDisable"); }
                if (obj is ScriptableObject && obj.awoken) Messages.Send(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, all);
        }

        static void Finish(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) { invokes.Add((mb, method, Time.timeD + time)); }

        internal static void RunInvokes()
        {
            var due = invokes.FindAll(i => i.due <= Time.timeD);
            invokes.RemoveAll(i => i.due <= Time.timeD);
            foreach (var i in due)
                if (!i.mb.destroyed) Messages.Send(i.mb, i.method);
        }

        // Drops destroyed objects from the registries.
        internal static void Prune()
        {
            Object.live.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}
