// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with persistent calls (set in prefabs) and run-time listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call set in a prefab: a component's method on a node, with an optional argument (JSON).</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        public GameObject target;
        public string method;
        public string arg;

        internal void Invoke(object value, bool hasValue)
        {
            int dot = method.IndexOf('.');
            string typeName = method.Substring(0, dot), name = method.Substring(dot + 1);
            object c = typeName == "GameObject" ? target : target.components.FirstOrDefault(x => x.GetType().Name == typeName);
            if (c == null) throw new MissingComponentException(typeName + " on " + target.name);
            // The first public or non-public method with this name and at most one parameter is
            // taken, whatever its parameter type; Unity binds a persistent call to the method
            // whose argument types match the ones it recorded.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1) ?? throw new MissingMethodException(typeName, name);
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (arg != null)
                {
                    using var doc = JsonDocument.Parse(arg);
                    args = new[] { PrefabFile.Convert(doc.RootElement, ps[0].ParameterType, target) };
                }
                else args = new[] { hasValue ? value : null };
            }
            m.Invoke(c, args);
        }
    }

    public class MissingComponentException : Exception { public MissingComponentException(string m) : base(m) { } }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistent = new List<PersistentCall>();
        protected readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() => listeners.Clear();

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType());
            e.persistent = persistent.Select(p => new PersistentCall
            {
                target = map.TryGetValue(p.target, out var t) ? (GameObject)t : p.target, method = p.method, arg = p.arg,
            }).ToList();
            return e;
        }

        /// <summary>Persistent calls first, then listeners; an exception goes to stderr and the rest still run.</summary>
        protected void Run(object value, bool hasValue, Action<Delegate> call)
        {
            foreach (var p in persistent.ToList())
                try { p.Invoke(value, hasValue); } catch (Exception e) { Engine.Report(e); }
            foreach (var d in listeners.ToList())
                try { call(d); } catch (Exception e) { Engine.Report(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => Run(null, false, d => ((UnityAction)d)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => Run(arg0, true, d => ((UnityAction<T0>)d)(arg0));
    }
}
