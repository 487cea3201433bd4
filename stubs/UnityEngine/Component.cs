// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Coroutine (UnityEngine): what is attached to a
// GameObject; the scripts' base with its coroutines. The player loop (PlayerLoop) calls their messages.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Light light { get { return go.light; } }
        public Camera camera { get { return go.camera; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy && !destroyed)
                    PlayerLoop.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = this };
            PlayerLoop.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal bool done;
        internal int lastFrame;

        internal void Step()
        {
            lastFrame = PlayerLoop.frame;
            try
            {
                if (routine.MoveNext()) waitFor = routine.Current;
                else done = true;
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
        }

        internal bool Ready
        {
            get
            {
                if (lastFrame >= PlayerLoop.frame) return false;
                if (waitFor is WWW w) return w.isDone;
                if (waitFor is Coroutine c) return c.done;
                // Only WWW and Coroutine are waited on here; any other yielded value resumes the
                // next frame. Unity also waits out yield instructions such as WaitForSeconds.
                return true;
            }
        }
    }
}
