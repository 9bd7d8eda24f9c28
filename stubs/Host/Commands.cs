// Stand-in for the player's screen and finger: the typed commands show, click, drag, wait and quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        public static bool Quitting { get; private set; }

        /// <summary>Runs one command line; the answer ends with an empty line, errors start with "error:".</summary>
        public static string Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "\n";
            try
            {
                string answer = words[0] switch
                {
                    "show" => Show(words.Length > 1 ? Resolve(words[1], false) : Scene.Canvas.transform),
                    "click" when words.Length == 2 => Click(Resolve(words[1], true)),
                    "drag" when words.Length == 3 => Drag(Resolve(words[1], true), Resolve(words[2], false)),
                    "wait" when words.Length == 2 => Wait(float.Parse(words[1], CultureInfo.InvariantCulture)),
                    "quit" => Quit(),
                    _ => throw new ArgumentException("commands: show [PATH], click PATH, drag PATH TO, wait SECONDS, quit"),
                };
                return answer + "\n";
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                return "error: " + e.Message + "\n\n";
            }
        }

        static string Quit()
        {
            Quitting = true;
            Engine.Quit();
            return "bye\n";
        }

        /// <summary>Runs frames in real time, as the player would let the game run: the game reads the wall clock too.</summary>
        static string Wait(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0, n = (int)Math.Round(seconds / Scene.FrameTime); i < n && !Engine.QuitRequested; i++)
            {
                int due = (int)(i * 1000 * Scene.FrameTime - clock.ElapsedMilliseconds);
                if (due > 0) System.Threading.Thread.Sleep(due);
                Scene.Frame();
            }
            return "ok\n";
        }

        static string PathOf(Transform t)
        {
            var parts = new List<string>();
            for (; t != null && t != Scene.Canvas.transform; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        static IEnumerable<Transform> All(Transform t)
        {
            foreach (Transform c in t)
            {
                yield return c;
                foreach (var d in All(c)) yield return d;
            }
        }

        static bool Hidden(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.alpha <= 0) return true;
            }
            return false;
        }

        /// <summary>A path under Canvas, or a unique ending of an active node's path (visible ones first).</summary>
        static Transform Resolve(string path, bool forUse)
        {
            var exact = Scene.Canvas.transform.Find(path);
            if (exact != null) return exact;
            var found = All(Scene.Canvas.transform).Where(t => t.gameObject.activeInHierarchy
                && ("/" + PathOf(t)).EndsWith("/" + path.Trim('/'), StringComparison.Ordinal)).ToList();
            if (found.Count > 1 && found.Count(t => !Hidden(t)) >= 1) found = found.Where(t => !Hidden(t)).ToList();
            if (found.Count == 1) return found[0];
            if (found.Count == 0) throw new ArgumentException("no active node " + path);
            throw new ArgumentException("several nodes match " + path + ":\n" + string.Join("\n", found.Select(PathOf)));
        }

        static void Usable(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) throw new ArgumentException(PathOf(t) + " is inactive");
            for (var p = t; p != null; p = p.parent)
            {
                var g = p.GetComponent<CanvasGroup>();
                if (g == null) continue;
                if (g.alpha <= 0) throw new ArgumentException(PathOf(t) + " is hidden");
                if (!g.blocksRaycasts) throw new ArgumentException(PathOf(t) + " takes no taps");
                if (!g.interactable) throw new ArgumentException(PathOf(t) + " is not interactable");
            }
        }

        static PointerEventData Pointer(Transform node, Vector3 at) => new PointerEventData
        {
            position = at, pressPosition = at, selectedObject = node.gameObject,
        };

        static string Click(Transform t)
        {
            Usable(t);
            var target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(t.gameObject);
            var s = target?.GetComponent<Selectable>();
            if (s != null && !s.interactable) throw new ArgumentException(PathOf(target.transform) + " is not interactable");
            var e = Pointer(t, t.position);
            var down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(t.gameObject);
            ExecuteEvents.Execute<IPointerDownHandler>(down, h => h.OnPointerDown(e));
            ExecuteEvents.Execute<IPointerUpHandler>(down, h => h.OnPointerUp(e));
            if (target == null && down == null) throw new ArgumentException(PathOf(t) + " takes no taps");
            ExecuteEvents.Execute<IPointerClickHandler>(target, h => h.OnPointerClick(e));
            Scene.Frame();
            return "ok\n";
        }

        static string Drag(Transform from, Transform to)
        {
            Usable(from);
            Vector3 start = from.position, end = to.position;
            var e = Pointer(from, start);
            var down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(from.gameObject);
            var drag = ExecuteEvents.GetEventHandler<IDragHandler>(from.gameObject) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(from.gameObject);
            if (drag == null) throw new ArgumentException(PathOf(from) + " cannot be dragged");
            ExecuteEvents.Execute<IPointerDownHandler>(down, h => h.OnPointerDown(e));
            ExecuteEvents.Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(e));
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Vector3 p = Vector3.LerpUnclamped(start, end, i / (float)steps);
                e.delta = (Vector2)(p - (Vector3)e.position);
                e.position = p;
                ExecuteEvents.Execute<IDragHandler>(drag, h => h.OnDrag(e));
                Scene.Frame();
                Scene.Frame();
            }
            e.delta = Vector2.zero;
            ExecuteEvents.Execute<IPointerUpHandler>(down, h => h.OnPointerUp(e));
            ExecuteEvents.Execute<IEndDragHandler>(drag, h => h.OnEndDrag(e));
            Scene.Frame();
            return "ok\n";
        }

        /// <summary>One line a visible node that shows something, indented, with what a player sees there.</summary>
        static string Show(Transform root)
        {
            var sb = new StringBuilder();
            Print(root, 0, sb);
            return sb.ToString();
        }

        static bool Print(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return false;
            var g = t.GetComponent<CanvasGroup>();
            if (g != null && g.alpha <= 0) return false;
            var line = new StringBuilder(new string(' ', depth * 2) + t.name);
            bool shows = false;
            foreach (var c in t.gameObject.GetComponents<Component>())
            {
                string what = Describe(c);
                if (what == null) continue;
                shows = true;
                if (what.Length > 0) line.Append(' ').Append(what);
            }
            var children = new StringBuilder();
            bool any = false;
            foreach (Transform c in t) any |= Print(c, depth + 1, children);
            if (!shows && !any && depth > 0) return false;
            sb.AppendLine(line.ToString());
            sb.Append(children);
            return true;
        }

        static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>What a component shows: null for nothing, "" for something without words.</summary>
        static string Describe(Component c)
        {
            if (c is Behaviour b && !b.enabled) return null;
            switch (c)
            {
                case Text text: return "\"" + text.text.Replace("\n", "\\n") + "\"";
                case Image img:
                    string s = img.sprite != null ? "<" + img.sprite.name + ">" : "";
                    if (img.type == Image.Type.Filled) s += " fill=" + F(img.fillAmount);
                    return s.Trim();
                case Spine.Unity.SkeletonGraphic sk:
                    return "spine:" + string.Join(",", sk.AnimationState.Tracks.Select(tr => tr.Animation));
                case UnityEngine.Animation anim: return anim.playing != null ? "anim:" + anim.playing : "";
                case Toggle tog: return tog.isOn ? "[on]" : "[off]";
                case Slider sl: return "value=" + F(sl.value);
                case Button btn: return btn.interactable ? "[button]" : "[button, off]";
                default: return null;
            }
        }
    }
}
