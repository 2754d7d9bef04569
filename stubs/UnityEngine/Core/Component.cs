// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the link to the GameObject, the GetComponent family,
// `enabled` (running OnEnable/OnDisable), coroutines, Invoke by name and print.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A component's gameObject, transform, tag and GetComponent calls all read gameObjectRef with
    /// no check on whether the component is destroyed, unlike Unity, which throws
    /// MissingReferenceException for a destroyed component.
    /// </summary>
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } internal set { gameObjectRef = value; } }
        public Transform transform { get { return gameObjectRef.transform; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }

        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectRef.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return gameObjectRef.GetComponentsInParent<T>(); }

        // Called by the frame loop once per frame, after the scripts' Update, on enabled engine components of active objects.
        internal virtual void TickMotor() { }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Lifecycle.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Messages.Send(this, methodName, value) is IEnumerator routine ? StartCoroutine(routine) : null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Lifecycle.AddInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }
}
