// Stand-in for Unity's UnityEvent family: lists of runtime listeners called in order by Invoke.
// A listener whose target is a destroyed UnityEngine.Object is skipped; Invoke runs over a copy, so listeners
// may be added or removed while it runs. Listeners are not serialized (a clone starts with none).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> oyentes;

        private protected void Agregar(Delegate d)
        {
            if (oyentes == null) oyentes = new List<Delegate>();
            oyentes.Add(d);
        }

        private protected void Quitar(Delegate d)
        {
            if (oyentes != null) oyentes.RemoveAll(x => x.Equals(d));
        }

        private protected Delegate[] Copia()
        {
            return oyentes == null ? Array.Empty<Delegate>() : oyentes.ToArray();
        }

        // False when the listener belongs to a destroyed object.
        private protected static bool Vivo(Delegate d)
        {
            return !(d.Target is UnityEngine.Object o && !o);
        }

        public void RemoveAllListeners()
        {
            if (oyentes != null) oyentes.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }
        public void AddListener(UnityAction call) { Agregar(call); }
        public void RemoveListener(UnityAction call) { Quitar(call); }
        public void Invoke()
        {
            foreach (var d in Copia()) if (Vivo(d)) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Agregar(call); }
        public void RemoveListener(UnityAction<T0> call) { Quitar(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var d in Copia()) if (Vivo(d)) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Agregar(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Quitar(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in Copia()) if (Vivo(d)) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
