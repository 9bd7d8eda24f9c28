// Stand-in for Unity's Resources and assets: text, prefab files (format in DESIGN.md), blank sprites, sounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is stored; no pixel storage is made, unlike Unity, whose constructor
        /// allocates the texture's pixel data.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG header; nothing is decoded, since nothing is drawn.</summary>
        internal bool LoadPng(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
    }

    /// <summary>
    /// No sound data is held, so a loaded .wav file gives an empty clip, whereas Unity's clip
    /// carries samples, channels, frequency and length.
    /// </summary>
    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly (string ext, Type type)[] kinds =
        {
            (".txt", typeof(TextAsset)), (".prefab", typeof(GameObject)), (".png", typeof(Sprite)), (".wav", typeof(AudioClip)),
        };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// Unity searches every Resources folder of the project by path, but this stub looks only
        /// in a Resources folder beside the program and tries the extensions in the order of kinds.
        /// When several files share a path, the first match wins: with a.txt and a.png present,
        /// Load("a") returns the TextAsset and Load&lt;Sprite&gt;("a") the sprite. Asking for
        /// Texture2D reads a .png as a bare texture rather than a sprite.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            foreach (var (ext, kind) in kinds)
            {
                bool texture = ext == ".png" && type == typeof(Texture2D);
                if (!texture && !type.IsAssignableFrom(kind)) continue;
                string file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                return LoadFile(file, texture ? typeof(Texture2D) : kind);
            }
            return null;
        }

        /// <summary>
        /// Only files directly in the folder with one of the four known extensions are returned,
        /// sorted by ordinal file name.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            var list = new List<T>();
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
            {
                var kind = kinds.FirstOrDefault(k => k.ext == Path.GetExtension(file));
                if (kind.type != null && typeof(T).IsAssignableFrom(kind.type)) list.Add((T)LoadFile(file, kind.type));
            }
            return list.ToArray();
        }

        static Object LoadFile(string file, Type kind)
        {
            string key = kind.Name + ":" + file;
            if (cache.TryGetValue(key, out var o)) return o;
            string name = Path.GetFileNameWithoutExtension(file);
            if (kind == typeof(TextAsset)) o = new TextAsset { text = File.ReadAllText(file) };
            else if (kind == typeof(GameObject)) o = PrefabFile.Load(file, name);
            else if (kind == typeof(AudioClip)) o = new AudioClip();
            else
            {
                var tex = new Texture2D(1, 1) { name = name };
                tex.LoadPng(File.ReadAllBytes(file));
                o = kind == typeof(Texture2D) ? tex : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            o.name = name;
            return cache[key] = o;
        }
    }

    /// <summary>Reads a prefab file: one line a node or a field, as DESIGN.md describes.</summary>
    internal static class PrefabFile
    {
        internal static GameObject Load(string file, string name)
        {
            var root = new GameObject(name, true);
            var fields = new List<(GameObject node, string member, string json, int line)>();
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                if (colon < 0) throw Error(file, i, "no ':'");
                string path = line.Substring(0, colon).Trim(), rest = line.Substring(colon + 1).Trim();
                bool inactive = path.StartsWith("!");
                GameObject node = Node(root, inactive ? path.Substring(1) : path);
                if (inactive) node.SetActive(false);
                int eq = rest.IndexOf(" = ", StringComparison.Ordinal);
                if (eq >= 0) { fields.Add((node, rest.Substring(0, eq).Trim(), rest.Substring(eq + 3).Trim(), i)); continue; }
                foreach (var comp in rest.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    Type t = FindType(comp) ?? throw Error(file, i, "no component type " + comp);
                    node.AddComponent(t);
                }
            }
            foreach (var (node, member, json, line) in fields)
            {
                int dot = member.IndexOf('.');
                string typeName = member.Substring(0, dot), memberName = member.Substring(dot + 1);
                Component c = node.components.FirstOrDefault(x => x.GetType().Name == typeName || (typeName == "RectTransform" && x is Transform))
                    ?? throw Error(file, line, "no component " + typeName + " on " + node.name);
                try
                {
                    using var doc = JsonDocument.Parse(json);
                    SetMember(c, memberName, doc.RootElement, root);
                }
                catch (Exception e) when (e is not FormatException) { throw Error(file, line, e.Message); }
            }
            foreach (var t in root.tr.Walk(true))
                foreach (var c in t.go.components) if (!(c is Transform)) Cloner.FillEmpty(c);
            return root;
        }

        static Exception Error(string file, int line, string what) =>
            new FormatException($"{Path.GetFileName(file)}:{line + 1}: {what}");

        static GameObject Node(GameObject root, string path)
        {
            if (path == "." || path.Length == 0) return root;
            Transform t = root.tr;
            foreach (var part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    var go = new GameObject(part, true);
                    go.tr.parentT = t;
                    t.children.Add(go.tr);
                    next = go.tr;
                }
                t = next;
            }
            return t.go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            return types[name] = t;
        }

        static void SetMember(object target, string name, JsonElement v, GameObject root)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Convert(v, f.FieldType, root, f.GetValue(target))); return; }
                var p = t.GetProperty(name, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(v, p.PropertyType, root, p.CanRead ? p.GetValue(target) : null)); return; }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        /// <summary>Converts a JSON value to a member's type, as DESIGN.md lays out.</summary>
        internal static object Convert(JsonElement v, Type t, GameObject root, object current = null)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var ev = (UnityEventBase)(current ?? Activator.CreateInstance(t));
                foreach (var call in v.EnumerateArray())
                {
                    var target = Node(root, call.GetProperty("target").GetString().TrimStart('@'));
                    bool hasArg = call.TryGetProperty("arg", out var arg);
                    ev.persistent.Add(new PersistentCall { target = target, method = call.GetProperty("method").GetString(),
                        arg = hasArg ? arg.GetRawText() : null });
                }
                return ev;
            }
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Vector4) || t == typeof(Quaternion))
            {
                float[] n = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
                float At(int i, float d) => i < n.Length ? n[i] : d;
                if (t == typeof(Vector2)) return new Vector2(At(0, 0), At(1, 0));
                if (t == typeof(Vector3)) return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                if (t == typeof(Vector4)) return new Vector4(At(0, 0), At(1, 0), At(2, 0), At(3, 0));
                if (t == typeof(Quaternion)) return Quaternion.Euler(At(0, 0), At(1, 0), At(2, 0));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                string s = v.GetString();
                if (s.StartsWith("@"))
                {
                    GameObject node = Node(root, s.Substring(1));
                    if (t == typeof(GameObject) || t == typeof(Object)) return node;
                    return node.GetComponent(t) ?? throw new MissingMemberException(node.name, t.Name);
                }
                return Resources.Load(s, t == typeof(Object) ? typeof(GameObject) : t)
                    ?? throw new FileNotFoundException("no asset " + s + " of type " + t.Name);
            }
            Type e = Cloner.ElementType(t);
            if (e != null)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, e, root)).ToList();
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            object o = current ?? Activator.CreateInstance(t, true);
            foreach (var p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, root);
            Cloner.FillEmpty(o);
            return o;
        }
    }
}
