// Stands in for Unity's engine core objects: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string objName;
        public virtual string name { get => objName; set => objName = value; }
        internal void NewId() => id = ++nextId;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) { bool an = Dead(a), bn = Dead(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null, null);
        public static void Destroy(Object obj, float t = 0) { if (!Dead(obj)) Engine.destroyQueue.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!allowDestroyingAssets && Resources.Holds(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            Engine.DestroyNow(obj, true);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.keep = true;
        }
        /// <summary>
        /// Only components are searched, so asking for GameObject gives an empty array in this
        /// stub, unlike Unity, where FindObjectsOfType&lt;GameObject&gt;() returns the game objects
        /// themselves.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneObjects(true).SelectMany(g => g.comps).OfType<T>().Where(c => !Dead(c)).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true, template, keep;
        string tagName = "Untagged";
        public int layer;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = components != null && components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            tr.go = this; comps.Add(tr);
            Engine.objects.Add(this);
            if (components != null) foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.par == null || tr.par.go.activeInHierarchy);
        internal bool IsLive => !destroyed && !tr.root.go.template;
        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = IsLive && activeInHierarchy;
            active = value;
            if (IsLive && activeInHierarchy != was) Engine.ActivationChanged(this, !was);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ToRect();
                return tr;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Serialized(c, 0);
            c.go = this; comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                if (IsLive && activeInHierarchy) Engine.Wake(mb);
            }
            return c;
        }
        // Unity's serializer gives a component's serialized fields empty values, never null: strings,
        // arrays, lists, events and [Serializable] classes (what a scene or prefab holds).
        static void Serialized(object o, int depth)
        {
            for (var t = o.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(o) != null || f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    var ft = f.FieldType;
                    object v = ft == typeof(string) ? "" : ft.IsArray && ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0)
                        : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(ft)
                        : !typeof(Object).IsAssignableFrom(ft) && ft.IsClass && !ft.IsAbstract && !typeof(Delegate).IsAssignableFrom(ft) && (ft.IsSerializable || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ft)) && depth < 4 && ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : null;
                    if (v == null) continue;
                    f.SetValue(o, v);
                    if (!(v is string) && !(v is Array) && !(v is System.Collections.IList)) Serialized(v, depth + 1);
                }
        }
        void ToRect()
        {
            var old = tr;
            var rt = new RectTransform { go = this, lp = old.lp, lr = old.lr, ls = old.ls, par = old.par, kids = old.kids };
            if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = rt;
            foreach (var k in rt.kids) k.par = rt;
            comps[comps.IndexOf(old)] = rt; old.destroyed = true; tr = rt;
        }
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var k in tr.kids.ToArray()) foreach (var g in k.go.Tree(includeInactive)) yield return g;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToArray()) got |= Engine.Send(mb, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws; here the
        /// match is a plain string comparison with the stored tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects(true).FirstOrDefault(g => g.tagName == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects(true).Where(g => g.tagName == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && mb.awoken && go.IsLive && go.activeInHierarchy) Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!go.IsLive || !go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!"); return null; }
            var co = new Coroutine { owner = this, root = routine };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Inv { mb = this, name = methodName, at = Time.time + time, rate = -1, frame = Engine.frameCount });
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();
        public Transform parent { get => par; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            for (var t = p; t != null; t = t.par) if (t == this) { Debug.LogError("SetParent: a parent can't be its own child"); return; }
            bool was = go.IsLive && go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            par?.kids.Remove(this);
            par = p; p?.kids.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; localScale = p == null ? ws : Div(ws, p.lossyScale); }
            bool now = go.IsLive && go.activeInHierarchy;
            if (now != was) Engine.ActivationChanged(go, now);
        }
        static float D(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
        public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
        /// <summary>
        /// This multiplies the parent's and own scale axis by axis and ignores rotation, unlike
        /// Unity, where a rotated parent with non-uniform scale mixes the axes in lossyScale.
        /// </summary>
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 TransformPoint(Vector3 p) { var v = lr * Vector3.Scale(ls, p) + lp; return par == null ? v : par.TransformPoint(v); }
        public Vector3 InverseTransformPoint(Vector3 p) { if (par != null) p = par.InverseTransformPoint(p); return Div(Quaternion.Inverse(lr) * (p - lp), ls); }
        public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
        public int childCount => kids.Count;
        public int GetChildCount() => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.kids.FirstOrDefault(k => k.go.name == part);
                if (t == null) return null;
            }
            return t;
        }
        /// <summary>
        /// A transform with no parent is left where it is in this stub, unlike Unity, which
        /// reorders root objects among the scene's roots.
        /// </summary>
        public void SetSiblingIndex(int i) { if (par == null) return; par.kids.Remove(this); par.kids.Insert(Math.Clamp(i, 0, par.kids.Count), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        Vector2 amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        Rect ParentRect => par is RectTransform p ? p.rect : default;
        Vector2 RefPoint { get { var pr = ParentRect; return pr.min + Vector2.Scale(pr.size, amin + Vector2.Scale(amax - amin, piv)); } }
        public Vector2 anchoredPosition { get => (Vector2)lp - RefPoint; set { var r = RefPoint; lp = new Vector3(r.x + value.x, r.y + value.y, lp.z); } }
        public Rect rect
        {
            get
            {
                var s = Vector2.Scale(ParentRect.size, amax - amin) + sizeDelta;
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, piv);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - piv); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - piv);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, piv); }
        }
        public void GetLocalCorners(Vector3[] c)
        {
            var r = rect;
            c[0] = new Vector3(r.xMin, r.yMin); c[1] = new Vector3(r.xMin, r.yMax); c[2] = new Vector3(r.xMax, r.yMax); c[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] c) { GetLocalCorners(c); for (int i = 0; i < 4; i++) c[i] = TransformPoint(c[i]); }
    }
}
