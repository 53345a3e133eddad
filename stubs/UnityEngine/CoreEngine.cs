// Stands in for Unity's player loop: the Engine frame loop (stand-in), coroutines and yields, messages, Instantiate's copy, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, eof; internal float wakeAt; internal object wait; internal int frame;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal int readyFrame; internal Action onDone;
        public bool isDone { get; internal set; }
        /// <summary>
        /// A handler added after Finish has run is never called in this stub; Unity calls a
        /// completed handler at once when it is added to an operation that has already finished.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; onDone?.Invoke(); completed?.Invoke(this); }
    }
    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    // stand-in: the host drives frames through Engine (Unity runs its own player loop).
    public static class Engine
    {
        public static int frameCount;
        public static bool stopped;
        public static readonly List<Exception> exceptions = new List<Exception>(); // stand-in: script exceptions caught and logged as Unity does
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static bool inStep;
        internal static Action pendingLoad;
        internal class Inv { public MonoBehaviour mb; public string name; public float at, rate; public int frame; public bool dead; }

        public static void Stop() => stopped = true; // stand-in: Application.Quit / the framework's quit ends Run
        public static void Run(float seconds, float dt = 1 / 30f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n && !stopped; i++) Step(dt);
        }
        public static void Step(float dt = 1 / 30f)
        {
            inStep = true;
            frameCount++;
            Time.deltaTime = dt * Time.timeScale; Time.time += Time.deltaTime;
            Input.BeginFrame();
            foreach (var op in pendingOps.ToArray())
                if (frameCount >= op.readyFrame) { pendingOps.Remove(op); Guard(op.Finish); }
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && Active(mb)) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in behaviours.ToArray()) if (mb.started && Active(mb)) Send(mb, "Update");
            foreach (var iv in invokes.ToArray())
            {
                if (iv.dead || Object.Dead(iv.mb)) { iv.dead = true; continue; }
                if (iv.frame == frameCount || iv.at > Time.time) continue;
                if (iv.rate > 0) iv.at += iv.rate; else iv.dead = true;
                iv.frame = frameCount;
                if (!Send(iv.mb, iv.name)) Debug.LogError($"Trying to Invoke method: {iv.mb.GetType().Name}.{iv.name} couldn't be called.");
            }
            invokes.RemoveAll(i => i.dead);
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.eof || co.frame == frameCount || co.wakeAt > Time.time) continue;
                if (co.wait is Coroutine c && !c.done || co.wait is AsyncOperation op && !op.isDone) continue;
                Advance(co);
            }
            DG.Tweening.DOTween.StandInUpdate(dt);
            foreach (var mb in behaviours.ToArray()) if (mb.started && Active(mb)) Send(mb, "LateUpdate");
            foreach (var co in coroutines.ToArray()) if (co.eof && !co.done) Advance(co);
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj, true); }
            if (pendingLoad != null) { var l = pendingLoad; pendingLoad = null; Guard(l); }
            coroutines.RemoveAll(c => c.done);
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
            inStep = false;
        }
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingOps.Clear(); exceptions.Clear();
            pendingLoad = null; frameCount = 0; stopped = false; inStep = false;
            Time.time = Time.deltaTime = 0; Time.timeScale = 1;
            Input.Clear(); Resources.Clear(); SceneManager.Clear(); PlayerPrefs.Clear(); Screen.SetResolution(1024, 768, true);
            AudioListener.volume = 1; AudioListener.pause = false; Application.Clear();
            DG.Tweening.DOTween.StandInReset();
            FrameworkStandIn.Reset();
        }

        static bool Active(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy && mb.go.IsLive;
        internal static IEnumerable<GameObject> SceneObjects(bool activeOnly) => objects.ToArray().Where(g => g.IsLive && (!activeOnly || g.activeInHierarchy));
        internal static void Guard(Action a) { try { a(); } catch (Exception e) { Report(e); } }
        static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            exceptions.Add(e); Debug.LogException(e);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            return methods[(type, name)] = m;
        }
        // Calls a message by name (private too); a Start returning IEnumerator runs as a coroutine. False when there is no such method.
        internal static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && name == "Start") mb.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
            return true;
        }
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnEnable");
        }
        // Runs Awake/OnEnable (or OnDisable) over the part of the tree whose activeInHierarchy just changed.
        internal static void ActivationChanged(GameObject g, bool now)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (now) Wake(mb);
                else
                {
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                    foreach (var co in coroutines) if (co.owner == mb) co.done = true;
                }
            }
            foreach (var k in g.tr.kids.ToArray()) if (k.go.active && !k.go.destroyed) ActivationChanged(k.go, now);
        }
        internal static void DestroyNow(Object obj, bool messages)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject g)
            {
                if (messages && g.IsLive && g.activeInHierarchy) ActivationChanged(g, false);
                Kill(g, messages && g.IsLive);
                g.tr.par?.kids.Remove(g.tr);
            }
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && messages && mb.awoken && c.go.IsLive)
                {
                    if (mb.enabled && c.go.activeInHierarchy) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
                Forget(c); c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void Kill(GameObject g, bool messages)
        {
            foreach (var c in g.comps.ToArray()) { if (messages && c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy"); Forget(c); }
            g.destroyed = true;
            foreach (var k in g.tr.kids.ToArray()) Kill(k.go, messages);
        }
        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                foreach (var co in coroutines) if (co.owner == mb) co.done = true;
                foreach (var i in invokes) if (i.mb == mb) i.dead = true;
            }
        }

        internal static void Advance(Coroutine co)
        {
            co.frame = frameCount; co.wait = null; co.eof = false; co.wakeAt = 0;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.wakeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.eof = true; return;
                    case Coroutine c: if (c.done) continue; co.wait = c; return;
                    case AsyncOperation op: if (op.isDone) continue; co.wait = op; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: return;
                }
            }
        }
    }

    // Instantiate's deep copy: the tree's GameObjects and components are copied field by field; references into the tree are remapped,
    // lists, arrays, dictionaries and [Serializable]/UnityEngine classes are cloned, delegates targeting a copied component are rebound.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = l.ToArray();
        }
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsPointer || t == typeof(string) || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            if (plainCache.TryGetValue(t, out var p)) return p;
            plainCache[t] = true;
            return plainCache[t] = Fields(t).All(f => Plain(f.FieldType));
        }
        static bool Cloneable(Type t)
        {
            var ns = t.Namespace ?? "";
            if (t.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
            return ns.StartsWith("UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false) && !ns.StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied here, private and unserialized ones included, and no
            // constructor or field initializer runs on the copy. Unity's Instantiate copies only
            // serialized fields, so on a real clone the other fields keep what the constructor and
            // initializers set, and Dictionary and plain C# delegate fields are not carried over.
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
        }
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (Plain(t)) return v;
            if (t.IsValueType) { foreach (var f in Fields(t)) f.SetValue(v, Remap(f.GetValue(v), map)); return v; }
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Delegate d)
            {
                var list = d.GetInvocationList();
                var outs = list.Select(x => x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray();
                return Delegate.Combine(outs);
            }
            if (v is Array a)
            {
                var na = (Array)a.Clone(); map[v] = na;
                // Elements of arrays with more than one dimension are left as the shallow copy's
                // references here; Unity serializes no multidimensional array fields, so they are
                // not copied to a real clone at all.
                if (a.Rank == 1 && !Plain(t.GetElementType())) for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (var x in (IList)v) nl.Add(Remap(x, map));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                foreach (DictionaryEntry e in (IDictionary)v) nd.Add(Remap(e.Key, map), Remap(e.Value, map));
                return nd;
            }
            if (!Cloneable(t)) return v;
            var c = RuntimeHelpers.GetUninitializedObject(t); map[v] = c;
            CopyFields(v, c, map);
            return c;
        }
        static void Collect(GameObject g, Dictionary<object, object> map)
        {
            map[g] = RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
            foreach (var c in g.comps) map[c] = RuntimeHelpers.GetUninitializedObject(c.GetType());
            foreach (var k in g.tr.kids) Collect(k.go, map);
        }
        internal static Object Clone(Object orig, Transform parent, bool stays, Vector3? pos, Quaternion? rot)
        {
            if (Object.Dead(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcGo = orig as GameObject ?? (orig as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(orig.GetType());
                map[orig] = copy; CopyFields(orig, copy, map); copy.NewId(); copy.name = orig.name + "(Clone)";
                return copy;
            }
            Collect(srcGo, map);
            foreach (var kv in map.ToArray()) if (kv.Key is Object) CopyFields(kv.Key, kv.Value, map);
            foreach (var o in map.Values.OfType<Object>().ToArray())
            {
                o.NewId();
                if (o is GameObject g) { g.template = g.keep = false; Engine.objects.Add(g); }
                if (o is MonoBehaviour mb) { mb.awoken = mb.started = false; Engine.behaviours.Add(mb); }
            }
            var root = (GameObject)map[srcGo];
            var tr = root.tr;
            root.name = srcGo.name + "(Clone)";
            tr.par = null; root.template = true;
            Vector3 wp = srcGo.tr.position, ws = srcGo.tr.lossyScale; Quaternion wr = srcGo.tr.rotation;
            tr.par = parent; parent?.kids.Add(tr);
            if (pos.HasValue) { tr.position = pos.Value; tr.rotation = rot.Value; }
            else if (stays) { tr.position = wp; tr.rotation = wr; tr.localScale = parent == null ? ws : new Vector3(ws.x / parent.lossyScale.x, ws.y / parent.lossyScale.y, ws.z / parent.lossyScale.z); }
            root.template = false;
            if (root.IsLive && root.activeInHierarchy) Engine.ActivationChanged(root, true);
            return (Object)map[orig];
        }
    }
}
