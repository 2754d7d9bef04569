// Stand-in for Unity's GameObject: its components (AddComponent runs Awake/OnEnable at once when active and adds
// [RequireComponent] ones first), GetComponent(s)/InChildren/InParent (interfaces too), SetActive with
// OnEnable/OnDisable down the hierarchy, layer, tag, transform and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal SceneData sceneData;     // meaningful on roots; null for assets (the prefab holder)
        internal bool isAssetHolder;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneManager.CreationScene;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = (Transform)Attach(rect ? typeof(RectTransform) : typeof(Transform));
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // For clones: a bare object with a transform of the given type and no scene yet.
        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            m_transform = (Transform)Attach(transformType);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is taken as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// reports an error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as the tag in this stub, defined or not, while Unity throws when the
        /// tag is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (m_transform.parent is null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        // Active for GetComponent(s)InChildren/InParent: the inactive prefab holder does not count.
        internal bool activeForSearch
        {
            get
            {
                if (isAssetHolder) return true;
                return active && (m_transform.parent is null || m_transform.parent.gameObject.activeForSearch);
            }
        }

        public Scene scene { get { return new Scene(transform.root.gameObject.sceneData); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Lifecycle.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponentOfType(req) is null) AddComponent(req);
            var c = Attach(componentType);
            Lifecycle.Sync(c);
            return c;
        }

        // Creates the component and puts it on this object, without any message.
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Lifecycle.behaviours.Add(mb);
            return c;
        }

        internal Component GetComponentOfType(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default(T);
        }

        internal T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components)
                if (c is T t) r.Add(t);
            return r.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeForSearch) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in m_transform.children)
            {
                var r = child.gameObject.GetComponentInChildren<T>();
                if (r != null) return r;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            CollectInChildren(r, includeInactive);
            return r.ToArray();
        }

        void CollectInChildren<T>(List<T> r, bool includeInactive)
        {
            if (!includeInactive && !activeForSearch) return;
            r.AddRange(GetComponents<T>());
            foreach (var child in m_transform.children) child.gameObject.CollectInChildren(r, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_transform; t is not null; t = t.parent)
            {
                if (!t.gameObject.activeForSearch) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal T[] GetComponentsInParent<T>()
        {
            var r = new List<T>();
            for (var t = m_transform; t is not null; t = t.parent)
                if (t.gameObject.activeForSearch) r.AddRange(t.gameObject.GetComponents<T>());
            return r.ToArray();
        }

        // Calls the method of that name on every MonoBehaviour of this object, private ones included.
        internal void EnviarMensaje(string metodo, object arg)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Messages.Send(mb, metodo, arg);
        }
    }
}
