// Stand-in for Unity's runtime services: time, random numbers, PlayerPrefs, application, logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : min + rng.Next(max - min);
        /// <summary>
        /// The upper bound is never returned here, since NextDouble stays below 1, while Unity's
        /// float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    /// <summary>One JSON file in Application.persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, Dictionary<string, JsonElement>> data;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Section(string kind)
        {
            if (data == null)
            {
                data = System.IO.File.Exists(File)
                    ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(System.IO.File.ReadAllText(File))
                    : new Dictionary<string, Dictionary<string, JsonElement>>();
                foreach (var k in new[] { "int", "float", "string" }) if (!data.ContainsKey(k)) data[k] = new Dictionary<string, JsonElement>();
            }
            return data[kind];
        }

        static void Set(string kind, string key, object value)
        {
            foreach (var k in new[] { "int", "float", "string" }) Section(k).Remove(key);
            Section(kind)[key] = JsonSerializer.SerializeToElement(value);
        }

        public static void SetInt(string key, int value) => Set("int", key, value);
        public static void SetString(string key, string value) => Set("string", key, value);
        public static int GetInt(string key, int defaultValue = 0) => Section("int").TryGetValue(key, out var v) ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Section("string").TryGetValue(key, out var v) ? v.GetString() : defaultValue;
        public static void DeleteKey(string key) { foreach (var k in new[] { "int", "float", "string" }) Section(k).Remove(key); }

        public static void Save()
        {
            Section("int");
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class Application
    {
        /// <summary>The folder given by the environment variable GAME_DATA (the host's --data).</summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA") ?? Directory.GetCurrentDirectory();
        /// <summary>
        /// This stub always returns the fixed string 1.0, where Unity returns the version set in
        /// the player settings.
        /// </summary>
        public static string version => "1.0";
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>Writes the public and [SerializeField] fields of obj, as Unity's serializer would.</summary>
        public static string ToJson(object obj)
        {
            var sb = new StringBuilder("{");
            bool first = true;
            foreach (var f in Cloner.SerializedFields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                object v = f.GetValue(obj);
                sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                // Values other than bool and string are written with Convert.ToString, so nested
                // objects and arrays do not come out as JSON objects or arrays as they do in
                // Unity.
                sb.Append(v is bool b ? (b ? "true" : "false") : v is string || v is null ? JsonSerializer.Serialize((v as string) ?? "")
                    : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            }
            return sb.Append('}').ToString();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only 0 or 1, while Unity reports fractional progress during a load.
        /// </summary>
        public float progress => isDone ? 1 : 0;
    }
}
