// Stand-in for the Unity player loop: messages, coroutines, the frame step, destroys and 2D triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal bool done;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// Ready treats this as always ready, so a coroutine that yields it resumes in the coroutine
    /// pass of the next Step, after that frame's Update; Unity resumes it at the end of the same
    /// frame, after rendering.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>The frame loop that the host drives.</summary>
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static readonly FrameContext context = new FrameContext();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set by Application.Quit; the host then ends the program.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Installs the frame loop's SynchronizationContext on the calling thread.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(context);

        /// <summary>Writes an exception from game code to stderr, as the Unity console would.</summary>
        public static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine("exception: " + e);
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name);
            return methods[(t, name)] = m;
        }

        /// <summary>Calls a message by reflection; exceptions go to stderr. A Start that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var m = FindMethod(b.GetType(), message);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (Exception e) { Report(e); }
        }

        /// <summary>Sends a message to every live behaviour that is active and enabled.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToList())
                if (!b.destroyed && b.isActiveAndEnabled) Send(b, message, args);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.isAsset || c is not Behaviour b) return;
            behaviours.Add(b);
            if (c.go.activeInHierarchy) Activate(b);
        }

        internal static void Register(Behaviour b)
        {
            if (!behaviours.Contains(b)) behaviours.Add(b);
        }

        static void Activate(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.go.activeInHierarchy && b.enabled && !b.enableCalled && !b.destroyed)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            foreach (var t in Subtree(go.tr, nowActive))
            {
                foreach (var c in t.go.components.ToList())
                {
                    if (c is not Behaviour b || b.destroyed) continue;
                    if (nowActive)
                    {
                        if (!t.go.activeInHierarchy) break;
                        Register(b);
                        Activate(b);
                    }
                    else
                    {
                        if (b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                        if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        /// <summary>The nodes whose state follows go's: go and the descendants that are active themselves.</summary>
        static IEnumerable<Transform> Subtree(Transform t, bool activating)
        {
            yield return t;
            foreach (var c in t.children.ToList())
                if (c.go.activeSelf && (!activating || t.go.activeInHierarchy))
                    foreach (var d in Subtree(c, activating)) yield return d;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, root = routine, methodName = name };
            c.stack.Push(routine);
            // On an inactive node this stub returns an already finished coroutine and logs
            // nothing; Unity logs an error instead of starting it.
            if (!owner.go.activeInHierarchy) { c.done = true; return c; }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0 && !c.done)
                {
                    var e = c.stack.Peek();
                    if (!e.MoveNext())
                    {
                        c.stack.Pop();
                        c.waitFor = null;
                        continue;
                    }
                    object y = e.Current;
                    if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waitFor = y;
                    if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception ex) { Report(ex); }
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
                foreach (var t in go.tr.Walk(true).ToList())
                    foreach (var c in t.go.components.ToList()) Destroyed(c);
                if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr); else roots.Remove(go.tr);
                foreach (var t in go.tr.Walk(true).ToList()) t.go.destroyed = true;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                Destroyed(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Destroyed(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.awoken) Send(b, "OnDestroy");
                behaviours.Remove(b);
                if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            c.destroyed = true;
        }

        /// <summary>One frame of dt seconds, in Unity's order.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            foreach (var b in behaviours.ToList())
                if (!b.destroyed && !b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            foreach (var b in behaviours.ToList())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && Ready(c)) Advance(c);
            DG.Tweening.DOTween.Step(Time.deltaTime);
            // FixedUpdate is sent exactly once per Step, after Update and the coroutines, and no
            // LateUpdate is ever sent; Unity runs FixedUpdate on its fixed timestep, zero or more
            // times per frame before Update, and sends LateUpdate after the coroutines.
            foreach (var b in behaviours.ToList())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, "FixedUpdate");
            Triggers();
            context.Drain();
            foreach (var d in pendingDestroys.Where(p => p.at <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour and saves PlayerPrefs, as Unity does on exit.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent here; on exit Unity goes on to disable and destroy
            // every object, which sends OnDisable and OnDestroy.
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Any two enabled BoxCollider2D on different nodes whose world rects overlap count as a
        /// trigger pair here; Unity sends trigger messages only when one of the colliders is a
        /// trigger and a Rigidbody2D is attached to one of them, and it tests the physics shapes,
        /// not RectTransform rects.
        /// </summary>
        static void Triggers()
        {
            var live = behaviours.OfType<BoxCollider2D>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToList();
            var rects = live.Select(c => ((RectTransform)c.transform).WorldRect()).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if (live[i].go != live[j].go && rects[i].Overlaps(rects[j])) now.Add((live[i], live[j]));
            foreach (var p in now)
                TriggerPair(p, touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
                if (!p.Item1.destroyed && !p.Item2.destroyed) TriggerPair(p, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void TriggerPair((BoxCollider2D a, BoxCollider2D b) p, string message)
        {
            foreach (var m in p.a.go.components.OfType<MonoBehaviour>().ToList())
                if (m.isActiveAndEnabled) Send(m, message, p.b);
            foreach (var m in p.b.go.components.OfType<MonoBehaviour>().ToList())
                if (m.isActiveAndEnabled) Send(m, message, p.a);
        }

        /// <summary>Runs await continuations on the frame loop, as Unity's context does.</summary>
        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            /// <summary>
            /// This always runs the callback at once on the calling thread; Unity's context does
            /// that only on the main thread, and from another thread it queues the callback and
            /// waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback d, object s) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    try { item.d(item.s); } catch (Exception e) { Report(e); }
                }
            }
        }
    }
}
