// Stand-in for the Unity player's frame loop: the magic methods by reflection (Awake, OnEnable, Start,
// Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause/Quit), coroutines, Invoke by name,
// deferred Destroy, Instantiate (clone of the object tree, references inside the clone re-pointed),
// tweens, animators and pending scene loads. Frames run on a fixed delta time given by the caller.
// An exception in game code is logged, as Unity does, and the frame goes on; Errors keeps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private class Invocation { public MonoBehaviour owner; public string method; public double due; public float repeat; }

        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> enabledOnce = new HashSet<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions thrown by game code and logged, oldest first.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Clears the world: every object (with OnDisable and OnDestroy, as when the player closes),
        /// coroutine, invoke and tween; time starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots()) DestroyNow(root);
            foreach (GameObject go in sceneObjects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            sceneObjects.Clear();
            behaviours.Clear();
            started.Clear();
            enabledOnce.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            Errors.Clear();
            QuitRequested = false;
            Time.Reset();
            Random.Reset();
            Input.Reset();
            Resources.Reset();
            SceneManager.Reset();
            DG.Tweening.TweenManager.Reset();
            ANAMusic.Reset();
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            WWW.AwaitInFlight();
            Time.Advance(deltaTime);
            foreach (Behaviour b in behaviours.ToArray()) if (Runs(b)) StartOnce(b);
            foreach (Behaviour b in behaviours.ToArray()) if (Runs(b)) { StartOnce(b); Send(b, "Update"); }
            StepCoroutines(false);
            RunInvokes();
            DG.Tweening.TweenManager.Update(Time.deltaTime);
            foreach (Animator a in behaviours.OfType<Animator>().ToArray()) if (Runs(a)) a.Advance(Time.deltaTime);
            foreach (Behaviour b in behaviours.ToArray()) if (Runs(b) && started.Contains(b)) Send(b, "LateUpdate");
            foreach (Behaviour b in behaviours.ToArray()) if (Runs(b) && started.Contains(b)) Send(b, "OnGUI");
            StepCoroutines(true);
            Input.EndFrame();
            RunDestroys();
            SceneManager.RunPendingLoad();
        }

        /// <summary>Sends OnApplicationPause(paused) to every live script, as the player does; a script may declare it without the bool.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed) { if (HasMethod(b, "OnApplicationPause", 1)) Send(b, "OnApplicationPause", paused); else Send(b, "OnApplicationPause"); }
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (Behaviour b in behaviours.ToArray()) if (!b.destroyed) Send(b, "OnApplicationQuit");
        }

        internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.ToArray(); }

        /// <summary>The scene's root objects, in creation order (for the player).</summary>
        public static IEnumerable<GameObject> Roots()
        {
            return sceneObjects.Where(g => !g.destroyed && g.transform.parent == null).ToArray();
        }

        private static bool Runs(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.go.activeInHierarchy && b.go.awoken;
        }

        // ---- lifecycle ----

        internal static void Register(GameObject go)
        {
            sceneObjects.Add(go);
        }

        internal static void MoveIntoScene(GameObject go)
        {
            foreach (GameObject g in Tree(go))
            {
                if (g.inScene) continue;
                g.inScene = true;
                Register(g);
                foreach (Component c in g.components) if (c is Behaviour b) behaviours.Add(b);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.go.inScene) return;
            if (c is Behaviour b) behaviours.Add(b);
            if (c.go.activeInHierarchy && c.go.awoken) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c is MonoBehaviour) Send(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (!enabledOnce.Add(b)) return;
            b.OnEngineEnable();
            Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!enabledOnce.Remove(b)) return;
            b.OnEngineDisable();
            Send(b, "OnDisable");
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.children.ToArray())
                foreach (GameObject g in Tree(c.gameObject)) yield return g;
        }

        /// <summary>Called after a change that may have turned the object's hierarchy on or off.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!go.inScene || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in Tree(root).ToArray())
            {
                if (!g.activeInHierarchy || g.destroyed) continue;
                bool first = !g.awoken;
                g.awoken = true;
                foreach (Component c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (first) { if (c is MonoBehaviour) Send(c, "Awake"); }
                    if (c is Behaviour b && b.enabled && !c.destroyed && g.activeInHierarchy) Enable(b);
                }
            }
        }

        private static void Deactivate(GameObject g, bool isRoot = true)
        {
            if (!isRoot && !g.activeSelf) return;
            if (g.awoken)
            {
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b && !c.destroyed) Disable(b);
                coroutines.RemoveAll(r => r.owner.go == g);
            }
            foreach (Transform c in g.transform.children.ToArray()) Deactivate(c.gameObject, false);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, double at)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, at));
        }

        private static void RunDestroys()
        {
            var due = pendingDestroy.Where(p => p.Value <= Time.now).ToList();
            foreach (var p in due) pendingDestroy.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            bool active = go.activeInHierarchy;
            GameObject[] all = Tree(go).ToArray();
            if (active && go.inScene)
                foreach (GameObject g in all)
                        foreach (Component c in g.components.ToArray())
                            if (c is Behaviour b) Disable(b);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour && g.awoken && go.inScene) Send(c, "OnDestroy");
            Transform parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform);
            go.transform.parentValue = null;
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components) Forget(c);
                sceneObjects.Remove(g);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour && c.go.awoken) Send(c, "OnDestroy");
            c.go.components.Remove(c);
            Forget(c);
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Behaviour b)
            {
                behaviours.Remove(b);
                started.Remove(b);
                enabledOnce.Remove(b);
            }
            coroutines.RemoveAll(r => r.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        // ---- magic methods ----

        private static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        private static void StartOnce(Behaviour b)
        {
            if (!started.Add(b)) return;
            object r = Send(b, "Start");
            if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
        }

        /// <summary>Calls a method by name on one component, as a message; false when it has none.</summary>
        internal static object Send(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]) && args[i] is IConvertible)
                    args[i] = ps[i].ParameterType.IsEnum ? Enum.ToObject(ps[i].ParameterType, Convert.ToInt32(args[i])) : Convert.ChangeType(args[i], ps[i].ParameterType);
            return Call(() => m.Invoke(c, args));
        }

        internal static bool HasMethod(Component c, string name, int args) { return FindMethod(c.GetType(), name, args) != null; }

        internal static object Call(Func<object> f)
        {
            try { return f(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Errors.Add(inner);
                Debug.LogException(inner);
                return null;
            }
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.now + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == owner && i.method == method); }

        internal static bool IsInvoking(MonoBehaviour owner, string method) { return invokes.Any(i => i.owner == owner && i.method == method); }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.due <= Time.now).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat < 0) invokes.Remove(i);
                else i.due += Math.Max(i.repeat, 0.0001f);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                Send(i.owner, i.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            if (owner.go.activeInHierarchy) coroutines.Add(c);
            Step(c);
            if (c.done) coroutines.Remove(c);
            return c;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c) || c.endOfFrame != endOfFrame) continue;
                if (c.waitUntil > Time.now) continue;
                if (c.waitFor is Coroutine other && !other.done) continue;
                if (c.waitFor is AsyncOperation op && !op.isDone) continue;
                Step(c);
                if (c.done) coroutines.Remove(c);
            }
        }

        private static void Step(Coroutine c)
        {
            c.waitFor = null;
            c.waitUntil = 0;
            c.endOfFrame = false;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more = false;
                bool failed = false;
                Call(() => { try { more = top.MoveNext(); } catch { failed = true; throw; } return null; });
                if (failed) { c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) { c.waitUntil = Time.now + w.seconds; return; }
                if (y is WaitForEndOfFrame) { c.endOfFrame = true; return; }
                if (y is Coroutine || y is AsyncOperation) { c.waitFor = y; return; }
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                return;
            }
            c.done = true;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original)
        {
            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) Serialization.CopyFields(from, (Component)pair.Value, map);
            foreach (GameObject g in Tree(root)) Register(g);
            foreach (GameObject g in Tree(root))
                foreach (Component c in g.components) if (c is Behaviour b) behaviours.Add(b);
            if (root.activeSelf) Activate(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, false, src.transform is RectTransform);
            dst.inScene = true;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.activeSelfValue = src.activeSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = dst;
                dst.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentValue = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double waitUntil;
        internal bool endOfFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get { return true; } }
    }

    /// <summary>A yield that keeps a coroutine waiting while keepWaiting is true (WWW is one).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
