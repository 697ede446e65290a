// Stands in for Unity's scene objects: GameObject, components, transforms, Instantiate, renderers, camera, animator, audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName;
        public virtual string name { get => objName; set => objName = value; }
        internal virtual void OnCloned() { }

        static readonly Dictionary<Type, FieldInfo[]> refFields = new Dictionary<Type, FieldInfo[]>();

        // Copies the object with its children and components; references inside the original point at the copy.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Copy(src, map);
            foreach (Object o in map.Values) Remap(o, map);
            GameObject go = (GameObject)map[src];
            go.transform.p = null;
            go.root = false;
            go.transform.SetParent(parent, false);
            // The copy keeps the original's name, while Unity names an instance with "(Clone)"
            // appended.
            return (T)map[original];
        }

        static void Copy(GameObject g, Dictionary<Object, Object> map)
        {
            // MemberwiseClone copies every field, private and non-serialized ones included, while
            // Unity's Instantiate copies only serialized fields and leaves the others as a fresh
            // instance has them.
            map[g] = (Object)g.MemberwiseClone();
            foreach (Component c in g.components) map[c] = (Object)c.MemberwiseClone();
            foreach (Transform t in g.transform.children) Copy(t.gameObject, map);
        }

        static void Remap(Object o, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in RefFields(o.GetType()))
            {
                object v = f.GetValue(o);
                if (v is Object u) { if (map.TryGetValue(u, out Object n)) f.SetValue(o, n); }
                else if (v is IList list)
                {
                    IList copy = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
                    for (int i = 0; i < copy.Count; i++)
                        if (copy[i] is Object e && map.TryGetValue(e, out Object n)) copy[i] = n;
                    f.SetValue(o, copy);
                }
            }
            o.OnCloned();
        }

        // Fields holding an Object, or an array or List of them, private ones of base classes too.
        static FieldInfo[] RefFields(Type type)
        {
            if (refFields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    Type e = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : ft;
                    if (typeof(Object).IsAssignableFrom(e)) list.Add(f);
                }
            return refFields[type] = list.ToArray();
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public string tag = "Untagged";
        bool active = true;
        internal bool root;
        internal List<Component> components = new List<Component>();
        Transform t;

        // A new object is a root of the scene; typeof(RectTransform) among the types gives it a RectTransform.
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            root = true;
            Engine.roots.Add(this);
            Attach(new Transform());
            foreach (Type type in types) Attach((Component)Activator.CreateInstance(type));
        }

        public Transform transform => t;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (t.p != null ? t.p.gameObject.activeInHierarchy : root);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)Attach(Activator.CreateInstance<T>());

        // A RectTransform takes the place of the Transform.
        Component Attach(Component c)
        {
            c.gameObject = this;
            if (c is RectTransform rt && t != null)
            {
                rt.p = t.p;
                rt.children = t.children;
                rt.localPosition = t.localPosition;
                rt.rotation = t.rotation;
                foreach (Transform child in rt.children) child.p = rt;
                if (rt.p != null) rt.p.children[rt.p.children.IndexOf(t)] = rt;
                components[0] = t = rt;
                return rt;
            }
            if (c is Transform tr) t = tr;
            components.Add(c);
            if (c is MonoBehaviour m && activeInHierarchy && !Engine.building) Engine.Wake(m);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T x) return x;
            return default;
        }

        // The first in the object or its active children, depth first.
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform c in t.children)
                if (found == null && c.gameObject.active) found = c.gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool en = true;
        public bool enabled { get => en; set { if (en != value) { en = value; Toggled(); } } }
        public bool isActiveAndEnabled => en && gameObject.activeInHierarchy;
        internal virtual void Toggled() { }
    }

    // No scale; rotation is kept as a plain value. position = parent.position + localPosition.
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation;

        public Vector3 position
        {
            get => p == null ? localPosition : p.position + localPosition;
            set => localPosition = p == null ? value : value - p.position;
        }
        public Transform parent { get => p; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
        public void SetParent(Transform parent) { SetParent(parent, true); }

        // Without a parent the object becomes a root of the scene.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (p != null) p.children.Remove(this);
            else if (go.root) Engine.roots.Remove(go);
            p = parent;
            go.root = p == null;
            if (p != null) p.children.Add(this);
            else Engine.roots.Add(go);
            if (worldPositionStays) position = world;
            Engine.Changed(go, was);
        }
    }

    // anchoredPosition is the local position's x and y.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    // Each renderer has its own material, made when first asked for.
    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;
        public Material material { get => mat ??= new Material(); set => mat = value; }
        /// <summary>
        /// One slot only: the getter gives a one-element array and the setter keeps value[0] and
        /// drops the rest, where Unity holds a material for each entry.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => mat = value[0]; }
        internal override void OnCloned() { mat = null; }
    }

    public class SpriteRenderer : Renderer { public Sprite sprite; }
    /// <summary>
    /// SetPosition discards its arguments, whereas Unity's LineRenderer keeps the point for drawing
    /// and for GetPosition.
    /// </summary>
    public class LineRenderer : Renderer { public void SetPosition(int index, Vector3 position) { } }
    public class TrailRenderer : Renderer { public Color startColor; }

    // Screen to world: ppu = Screen.width / 9, the screen's centre at the world's origin.
    public class Camera : Behaviour
    {
        static Camera cached;
        public static Camera main
        {
            get
            {
                if (cached == null || !cached.isActiveAndEnabled)
                    cached = Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                        .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
                return cached;
            }
        }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float ppu = Screen.width / 9f;
            // The camera's position, its orthographic size and the input z play no part, unlike
            // Unity; with Screen.width 900, ppu is 100, so a point 100 pixels right of centre maps
            // to world x = 1 wherever the camera stands.
            return new Vector3((s.x - Screen.width / 2f) / ppu, (s.y - Screen.height / 2f) / ppu, 0);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float ppu = Screen.width / 9f;
            return new Vector3(w.x * ppu + Screen.width / 2f, w.y * ppu + Screen.height / 2f, 0);
        }
    }

    // What an animation clip does by events: state null plays after enabling or Rebind, a state name after SetTrigger.
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string state;
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public class Animator : Behaviour
    {
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public RuntimeAnimatorController runtimeAnimatorController;
        List<AnimationEvent> pending;
        double start;

        public void SetTrigger(string name) { Play(name); }
        public void Rebind() { Play(null); }
        internal override void Toggled() { if (enabled) Play(null); }
        internal override void OnCloned() { pending = null; }
        internal void Stop() { pending = null; }

        void Play(string state)
        {
            start = Time.t;
            pending = events.Where(e => e.state == state).OrderBy(e => e.time).ToList();
        }

        // Calls each event whose scaled time has passed on every script of the object.
        internal void Tick()
        {
            List<AnimationEvent> list = pending;
            while (pending == list && list != null && list.Count > 0 && list[0].time <= Time.t - start + 1e-5)
            {
                AnimationEvent e = list[0];
                list.RemoveAt(0);
                Engine.SendAll(gameObject, e.functionName);
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // Plays for the clip's length in unscaled time, or on and on while loop is set after Play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool played;
        double until;
        public bool isPlaying => played && loop || Time.u < until;
        public void Play() { played = true; until = Time.u + (clip != null ? clip.length : 0); }
    }
}
