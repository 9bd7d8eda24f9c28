// Stand-in for Unity's sound, animation, 2D physics and Android bridge: they record what was asked, as a device would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>The legacy animation component: records the clip last asked for.</summary>
    public sealed class Animation : Behaviour
    {
        public string playing { get; private set; }
        public void CrossFade(string animation) => playing = animation;
    }

    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => ints[name] = value;
    }

    public class Collider2D : Behaviour { }
    /// <summary>Its rect is the RectTransform's rect in world space; overlaps send the trigger messages.</summary>
    public sealed class BoxCollider2D : Collider2D { }

    /// <summary>No Android device here: each call is written to stderr and returns the default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Console.Error.WriteLine($"android: new {className}({string.Join(", ", args)})");
        }
        public void Call(string method, params object[] args) =>
            Console.Error.WriteLine($"android: {className}.{method}({string.Join(", ", args)})");
        public T Call<T>(string method, params object[] args) { Call(method, args); return Default<T>(method); }
        public T GetStatic<T>(string field)
        {
            Console.Error.WriteLine($"android: {className}.{field}");
            return Default<T>(field);
        }
        /// <summary>A Java object answer stands for the object itself, so that calls on it are written too.</summary>
        T Default<T>(string member) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
