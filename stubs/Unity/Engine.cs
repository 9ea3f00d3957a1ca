// Stand-in for the engine's player loop: the scene, the frame loop (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, delayed Destroy, Instantiate's copy and the
// blank placeholders that loaded assets are. No rendering, no physics but the ray cast a touch needs (Input.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Time.Advance();
                Input.Advance();
                var behaviours = Behaviours();
                foreach (var b in behaviours.Where(x => !x.started && x.isActiveAndEnabled && !x.destroyed))
                {
                    b.started = true;
                    Call(b, "Start");
                }
                foreach (var b in behaviours.Where(x => x.isActiveAndEnabled && !x.destroyed))
                {
                    Call(b, "Update");
                }
                foreach (var r in routines.ToList())
                {
                    if (r.frame != Time.frameCount)
                    {
                        Step(r);
                    }
                }
                foreach (var call in invokes.Where(x => x.Item3 <= Time.time).ToList())
                {
                    invokes.Remove(call);
                    if (!call.Item1.destroyed)
                    {
                        Call(call.Item1, call.Item2);
                    }
                }
                foreach (var b in behaviours.Where(x => x.isActiveAndEnabled && !x.destroyed))
                {
                    Call(b, "LateUpdate");
                }
                foreach (var d in destroys.Where(x => x.Value <= Time.time).ToList())
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        static List<Behaviour> Behaviours()
        {
            var found = new List<Component>();
            foreach (var root in roots.ToList())
            {
                Collect(root, typeof(Behaviour), false, found);
            }
            return found.Cast<Behaviour>().Where(b => b.awoken).ToList();
        }

        internal static IEnumerable<T> AllComponents<T>()
        {
            var found = new List<Component>();
            foreach (var root in roots.ToList())
            {
                Collect(root, typeof(T), false, found);
            }
            return found.Cast<T>();
        }

        internal static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeSelf)
            {
                return;
            }
            found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
            foreach (var child in go.transform.children.ToList())
            {
                Collect(child.gameObject, type, includeInactive, found);
            }
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
            {
                foreach (var g in Tree(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        internal static void Call(Component target, string name)
        {
            string key = target.GetType().FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = target.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by Start, Update, LateUpdate or any other callback is
                // unwrapped and rethrown here, so it leaves RunFrames and the rest of that frame's
                // callbacks do not run; Unity instead logs the exception and goes on with the
                // other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Send(GameObject go, string name)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.enabled)
                {
                    Call(b, name);
                }
            }
        }

        /// <summary>Calls the method of that name taking one argument (or none) on each enabled behaviour.</summary>
        internal static void Send(GameObject go, string name, object value)
        {
            foreach (var b in go.components.OfType<Behaviour>().Where(x => x.enabled).ToList())
            {
                MethodInfo m = null;
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                try
                {
                    m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.gameObject.inScene || !b.gameObject.activeInHierarchy || b.destroyed)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledValue && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(Behaviour b)
        {
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabledValue)
            {
                Wake(b);
            }
            else
            {
                Sleep(b);
            }
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!go.inScene || was == now)
            {
                return;
            }
            foreach (var g in Tree(go).Where(x => x.activeInHierarchy == now))
            {
                foreach (var b in g.components.OfType<Behaviour>().ToList())
                {
                    if (now)
                    {
                        Wake(b);
                    }
                    else
                    {
                        Sleep(b);
                        routines.RemoveAll(r => r.owner == b);
                    }
                }
            }
        }

        internal static IEnumerable<GameObject> Objects()
        {
            return roots.ToList().Where(g => g.activeSelf).SelectMany(Tree).Where(g => g.activeInHierarchy);
        }

        public static string PathOf(GameObject go)
        {
            var p = go.transform.parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                var all = Tree(go).ToList();
                foreach (var b in all.SelectMany(g => g.components).OfType<Behaviour>().ToList())
                {
                    DestroyBehaviour(b);
                }
                var parent = go.transform.parentValue;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                    go.transform.parentValue = null;
                }
                roots.Remove(go);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                }
            }
            else if (comp != null && !(comp is Transform))
            {
                if (comp is Behaviour b)
                {
                    DestroyBehaviour(b);
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else
            {
                // A Transform passed here is only flagged destroyed and stays on its object; Unity
                // refuses to destroy a Transform component and logs an error instead.
                obj.destroyed = true;
            }
        }

        static void DestroyBehaviour(Behaviour b)
        {
            Sleep(b);
            routines.RemoveAll(r => r.owner == b);
            invokes.RemoveAll(x => x.Item1 == b);
            if (b.awoken)
            {
                Call(b, "OnDestroy");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(r => r.owner == owner);
        }

        static void Step(Coroutine r)
        {
            r.frame = Time.frameCount;
            if ((r.www != null && !r.www.isDone) || (r.waitFor != null && !r.waitFor.done) || Time.time < r.waitUntil)
            {
                return;
            }
            r.www = null;
            r.waitFor = null;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator e)
                {
                    r.stack.Push(e);
                    continue;
                }
                r.www = cur as WWW;
                r.waitFor = cur as Coroutine;
                r.waitUntil = cur is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
            r.done = true;
            routines.Remove(r);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time)
        {
            invokes.Add(Tuple.Create(owner, name, Time.time + time));
        }

        internal static GameObject Clone(GameObject src)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = src.name + "(Clone)";
            copy.fromAsset = assets.ContainsValue(src);
            foreach (var g in Tree(copy))
            {
                g.inScene = true;
            }
            roots.Add(copy);
            ActivationChanged(copy, false);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name, false) { placeholder = src.placeholder, tag = src.tag };
            copy.activeSelfValue = src.activeSelfValue;
            var t = copy.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            map[src] = copy;
            map[src.transform] = t;
            foreach (var c in src.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.AddComponentInternal(cc);
                map[c] = cc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform.parentValue = t;
                t.children.Add(cg.transform);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type, bool internals = true)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(Members))
                {
                    // While internals is true, a field declared in the same assembly as Engine
                    // counts as serialized even when it is neither public nor marked
                    // SerializeField; Unity does not serialize such fields.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || (internals && f.DeclaringType.Assembly == typeof(Engine).Assembly);
                    if (serialized && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb)
            {
                ((Behaviour)dst).enabledValue = sb.enabledValue;
            }
            foreach (var f in SerializedFields(src.GetType()))
            {
                object v = f.GetValue(src);
                if (v is Object o)
                {
                    Object mapped;
                    v = map.TryGetValue(o, out mapped) ? mapped : o;
                }
                else if (v is IList list && !(v is string))
                {
                    var copy = v is Array a ? (IList)Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(v.GetType());
                    for (int i = 0; i < list.Count; i++)
                    {
                        Object mapped = null;
                        object item = list[i] is Object io && map.TryGetValue(io, out mapped) ? mapped : list[i];
                        if (copy is Array)
                        {
                            copy[i] = item;
                        }
                        else
                        {
                            copy.Add(item);
                        }
                    }
                    v = copy;
                }
                // A value that is neither an engine Object nor a list is set as it is, so a
                // reference-type field, such as an instance of a serializable class, ends up
                // shared between the source and the copy; Unity's Instantiate gives the copy its
                // own instance.
                f.SetValue(dst, v);
            }
        }

        internal static bool CanCreate(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Transform);
        }

        internal static GameObject NewPlaceholder(string name, Transform parent)
        {
            var go = new GameObject(name, parent.gameObject.inScene) { placeholder = true };
            go.transform.SetParent(parent, false);
            return go;
        }

        internal static GameObject Asset(string path)
        {
            GameObject go;
            if (!assets.TryGetValue(path, out go))
            {
                string file = path.Substring(path.LastIndexOf('/') + 1);
                go = new GameObject(file.Contains('.') ? file.Substring(0, file.LastIndexOf('.')) : file, false) { placeholder = true };
                assets[path] = go;
            }
            return go;
        }

        internal static void FillSerializedFields(Component c)
        {
            foreach (var f in SerializedFields(c.GetType(), false))
            {
                Type type = f.FieldType;
                bool isGo = type == typeof(GameObject);
                object value = f.GetValue(c);
                var attrs = f.GetCustomAttributes(true);
                var bind = attrs.FirstOrDefault(a => a.GetType().Name == "AutoBindAttribute");
                bool isTransform = type == typeof(Transform) && bind != null;
                if (value == null && typeof(IList).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    f.SetValue(c, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                    continue;
                }
                if ((!isGo && !isTransform && !CanCreate(type)) || (value as Object) != null)
                {
                    continue;
                }
                string path = bind == null ? null : (string)bind.GetType().GetField("path").GetValue(bind);
                bool inProject = bind != null && Convert.ToInt32(bind.GetType().GetField("range").GetValue(bind)) == 3;
                GameObject target;
                if (inProject || attrs.Any(a => a.GetType().Name == "UnbindDependenceAttribute"))
                {
                    target = Asset(path ?? f.Name);
                }
                else
                {
                    var owner = isTransform ? null : Ancestor(c.gameObject, type);
                    if (owner != null)
                    {
                        f.SetValue(c, owner);
                        continue;
                    }
                    target = c.transform.Find(path ?? f.Name).gameObject;
                }
                f.SetValue(c, isGo ? (object)target : isTransform ? target.transform : target.GetComponent(type));
            }
        }

        static Component Ancestor(GameObject go, Type type)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var found = t.gameObject.components.FirstOrDefault(x => x.GetType() == type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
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
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal int frame;
        internal WWW www;
        internal Coroutine waitFor;
        internal bool done;
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;
        internal static int frameCount { get; private set; }
        const float FrameTimeUnscaled = Engine.FrameTime;

        internal static void Advance()
        {
            frameCount++;
            // deltaTime is always the fixed 1/30 s step times timeScale, whatever wall-clock time
            // has passed. At timeScale 1, 30 frames add exactly one second to time. Unity instead
            // measures how long each frame really took.
            deltaTime = FrameTimeUnscaled * timeScale;
            time += deltaTime;
            // realtimeSinceStartup also adds the same fixed unscaled step each frame rather than
            // following the wall clock as in Unity, so 30 frames add one second even when
            // timeScale is 0 or the host runs slower.
            realtimeSinceStartup += FrameTimeUnscaled;
        }
    }
}
