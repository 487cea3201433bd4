// Stand-in for Unity's GameObject (UnityEngine): a named node of the scene holding components, with its own
// active flag, component look-ups and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            Attach(new Transform());
            if (!asset) PlayerLoop.roots.Add(this);
        }

        public Transform transform { get; private set; }
        public bool isStatic { get; set; }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelf || destroyed) return false;
                Transform p = transform.parentInternal;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }
        public bool active
        {
            get { return activeSelf; }
            set { PlayerLoop.ChangeActivity(this, () => activeSelf = value); }
        }
        public void SetActiveRecursively(bool state)
        {
            PlayerLoop.ChangeActivity(this, () => { foreach (GameObject g in Subtree()) g.activeSelf = state; });
        }

        internal List<GameObject> Subtree()
        {
            List<GameObject> all = new List<GameObject>();
            Collect(all);
            return all;
        }
        void Collect(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform c in transform.children.ToArray()) c.gameObject.Collect(all);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t) transform = t;
            components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) PlayerLoop.Wake(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>()
        {
            foreach (GameObject g in Subtree())
                if (g.activeInHierarchy) { Component c = g.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Subtree())
                if (includeInactive || g.activeInHierarchy)
                    foreach (Component c in g.components) if (!c.destroyed && c is T t) found.Add(t);
            return found.ToArray();
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject g in Subtree()) if (g.activeInHierarchy) any |= g.Deliver(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Deliver(string methodName, object value)
        {
            bool any = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                MethodInfo m = PlayerLoop.FindMessage(mb.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                PlayerLoop.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            return any;
        }
    }
}
