// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        static int lastId;
        int id = ++lastId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an || bn) return (an || a.destroyed) && (bn || b.destroyed);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;

        internal Object CloneRaw()
        {
            // MemberwiseClone copies every instance field, private and non-serialized ones
            // included. Unity's Instantiate carries over serialized fields, while the rest start
            // from their initial values.
            var o = (Object)MemberwiseClone();
            o.id = ++lastId;
            o.destroyed = false;
            return o;
        }

        public static Object Instantiate(Object original) => Clone(original, null, false, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        // Deferred to the end of the current frame (or of the next frame when called between frames).
        public static void Destroy(Object obj)
        {
            if (obj != null && !Engine.toDestroy.Contains(obj)) Engine.toDestroy.Add(obj);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var o = original.CloneRaw();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, map);
            foreach (var v in map.Values) if (v is Component c) c.OnClone(map);
            copy.name = src.name + "(Clone)";
            copy.isAsset = false;
            Transform t = copy.transform, st = src.transform;
            t.parentT = null;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
                if (worldStays) { t.position = st.position; t.rotation = st.rotation; }
            }
            else Engine.roots.Add(copy);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot; }
            foreach (var v in map.Values) if (v is Behaviour b) Engine.behaviours.Add(b);
            Engine.Wake(copy);
            return original is Component oc ? (Object)map[oc] : copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = (GameObject)src.CloneRaw();
            map[src] = g;
            g.components = new List<Component>();
            foreach (var c in src.components)
            {
                var nc = (Component)c.CloneRaw();
                nc.go = g;
                map[c] = nc;
                g.components.Add(nc);
            }
            g.transform = (Transform)map[src.transform];
            g.transform.children = new List<Transform>();
            foreach (var child in src.transform.children)
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool isAsset;
        bool active = true;

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.go = this;
            this.components.Add(transform);
            Engine.roots.Add(this);
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
        internal bool InScene { get { var r = transform.root.gameObject; return !r.isAsset && !r.destroyed && !destroyed; } }
        internal bool Live => activeInHierarchy && InScene;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.Wake(this);
            else foreach (var c in Engine.coroutines) if (!c.owner.Live) c.done = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b) Engine.behaviours.Add(b);
            if (c is MonoBehaviour m && !Engine.building && Live) Engine.Awake(m);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> l)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t) l.Add(t);
            foreach (var ch in g.transform.children) Collect(ch.gameObject, includeInactive, l);
        }

        // Active scene objects only: a plain name matches any of them, "a/b/c" is a path from a root.
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var r in Engine.roots)
                {
                    if (r.name != parts[0] || !r.activeSelf) continue;
                    Transform t = r.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                    {
                        t = t.Find(parts[i]);
                        if (t != null && !t.gameObject.activeSelf) t = null;
                    }
                    if (t != null) return t.gameObject;
                }
                return null;
            }
            foreach (var g in Engine.SceneObjects())
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // After Instantiate: references into the copied hierarchy point at the copies; lists, arrays,
        // dictionaries and UnityEvents become the copy's own.
        internal virtual void OnClone(Dictionary<Object, Object> map)
        {
            if (!fieldCache.TryGetValue(GetType(), out var fields))
            {
                var l = new List<FieldInfo>();
                for (var t = GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) l.Add(f);
                fieldCache[GetType()] = fields = l.ToArray();
            }
            foreach (var f in fields)
            {
                object v = f.GetValue(this), nv = CopyValue(v, map);
                if (!ReferenceEquals(v, nv)) f.SetValue(this, nv);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Events.UnityEventBase e: return e.Copy();
                case Array a:
                    var b = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < b.Length; i++) if (b.GetValue(i) is Object eo) b.SetValue(CopyValue(eo, map), i);
                    return b;
            }
            if (v == null || !v.GetType().IsGenericType) return v;
            var def = v.GetType().GetGenericTypeDefinition();
            if (def != typeof(List<>) && def != typeof(Dictionary<,>) && def != typeof(HashSet<>)) return v;
            object copy = Activator.CreateInstance(v.GetType(), v);
            if (copy is IList list)
                for (int i = 0; i < list.Count; i++) if (list[i] is Object eo) list[i] = CopyValue(eo, map);
            return copy;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this only stores the flag. In Unity, changing enabled on a MonoBehaviour also
        /// invokes its OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
        internal bool Live => !destroyed && go.Live;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double resumeAt;
        internal Coroutine waitFor;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!Live)
            {
                Console.Out.WriteLine("[Error] Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        internal override void OnClone(Dictionary<Object, Object> map)
        {
            base.OnClone(map);
            awoken = started = false;
        }
    }
}
