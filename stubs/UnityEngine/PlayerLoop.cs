// Host side of the Unity stand-in: the scene's root objects and the player loop, which plays one frame at a time
// with a fixed time step (Start, Update, coroutines, LateUpdate, OnGUI, then the destroys), and clears the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the scene through a fixed pipeline. Each Frame first starts new behaviours, then runs
    /// Update, coroutines, LateUpdate and OnGUI on live behaviours, and finally works off the queue
    /// that Destroy fills. Messages are looked up by reflection and cached per type. Wake and
    /// ChangeActivity send Awake, OnEnable and OnDisable when objects are copied in or change
    /// activity, and Clear resets everything between runs.
    /// </summary>
    public static class PlayerLoop
    {
        public static float timeStep = 0.02f;
        public static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;

        /// <summary>Plays one frame.</summary>
        public static void Frame()
        {
            frame++;
            Time.deltaTime = timeStep;
            Time.time += timeStep;
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour mb in Live())
                    if (!mb.started)
                    {
                        any = mb.started = true;
                        if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                    }
            }
            // FixedUpdate is never sent and Update always sees the same deltaTime, while Unity
            // calls FixedUpdate on its own fixed step and varies deltaTime with real frame time.
            foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "LateUpdate");
            GUILayout.labels.Clear();
            // OnGUI runs once per frame here, while Unity calls it at least twice per frame, for
            // the layout and repaint events, and again for each input event.
            foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "OnGUI");
            ProcessDestroys();
        }

        /// <summary>Plays frames for the given seconds.</summary>
        public static void Play(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / timeStep - 1e-4); n > 0; n--) Frame();
        }

        /// <summary>Empties the scene and resets time, input, screen and preferences.</summary>
        public static void Clear()
        {
            foreach (GameObject g in roots.ToArray()) QueueDestroy(g);
            ProcessDestroys();
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            Time.time = Time.deltaTime = 0f;
            Screen.width = 1024; Screen.height = 768;
            Input.mousePosition = Vector3.zero;
            Input.SetMouseButton(0, false);
            PlayerPrefs.DeleteAll();
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
        }

        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 0 || (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))))
                        return m;
                }
            return null;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((mb.GetType(), name), out m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(mb.GetType(), name)] = m;
            }
            return m == null ? null : Invoke(mb, m, null);
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        /// <summary>Runs a change of active flags or parents, then gives Awake/OnEnable or OnDisable to what changed.</summary>
        internal static void ChangeActivity(GameObject root, Action change)
        {
            List<GameObject> all = root.Subtree();
            bool[] before = all.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < all.Count; i++)
            {
                bool now = all[i].activeInHierarchy;
                if (now == before[i]) continue;
                foreach (MonoBehaviour mb in all[i].components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now) Wake(mb);
                    else if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !obj.destroyQueued) { obj.destroyQueued = true; destroyQueue.Add(obj); }
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject g)
                {
                    List<GameObject> all = g.Subtree();
                    foreach (GameObject s in all)
                        foreach (MonoBehaviour mb in s.components.OfType<MonoBehaviour>().ToArray())
                        {
                            if (mb.enabled && mb.awoken && s.activeInHierarchy) Call(mb, "OnDisable");
                            if (mb.awoken) Call(mb, "OnDestroy");
                        }
                    Transform p = g.transform.parentInternal;
                    if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
                    foreach (GameObject s in all) Kill(s);
                }
                else if (obj is Component c && !(c is Transform))
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        if (mb.enabled && c.go.activeInHierarchy) Call(mb, "OnDisable");
                        Call(mb, "OnDestroy");
                    }
                    c.go.components.Remove(c);
                    Kill(c);
                }
                else obj.destroyed = true;
            }
        }

        static void Kill(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject g) foreach (Component c in g.components) Kill(c);
            if (obj is MonoBehaviour mb) behaviours.Remove(mb);
        }
    }

    /// <summary>Instantiate: copies a GameObject with its hierarchy, each component field by field; references
    /// into the copied hierarchy point at the copies.</summary>
    static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            foreach (GameObject g in copy.Subtree())
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray()) PlayerLoop.Wake(mb);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, parent != null);
            dst.isAsset = false;
            if (parent == null) PlayerLoop.roots.Add(dst);
            else { dst.transform.parentInternal = parent; parent.children.Add(dst.transform); }
            dst.activeSelf = src.activeSelf;
            dst.isStatic = src.isStatic;
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            map[src] = dst; map[st] = dt;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)n).mEnabled = b.mEnabled;
                n.go = dst;
                dst.components.Add(n);
                if (n is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
                map[c] = n;
            }
            foreach (Transform child in st.children.ToArray()) CopyTree(child.gameObject, dt, map);
            return dst;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool builtIn = t.Assembly == engine || t.Assembly.GetCustomAttribute<StandInAttribute>() != null;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!builtIn && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.Name.Contains("<"))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, builtIn, map));
                }
            }
        }

        static object CopyValue(object v, Type type, bool builtIn, Dictionary<Object, Object> map)
        {
            // A null field of a serializable class stays null here, whereas Unity's serialization
            // gives the copy a new instance of that class.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), null, builtIn, map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) n.Add(CopyValue(e, null, builtIn, map));
                return n;
            }
            if (v.GetType().IsDefined(typeof(SerializableAttribute)) && !v.GetType().IsGenericType)
            {
                object n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, v.GetType(), map);
                return n;
            }
            // A field that Unity does not serialize is set to null in the copy, while Unity leaves
            // it at the value its field initializer or constructor gave it.
            return builtIn ? v : null;
        }
    }

    /// <summary>Marks an assembly of stand-in components (like NGUI's) whose fields all copy on Instantiate.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class StandInAttribute : Attribute { }
}
