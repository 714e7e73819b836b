// Stand-in for UnityEngine.Events: UnityEvent with persistent calls (set by a view: a target object, a
// method name, an optional argument) and runtime listeners. RemoveAllListeners clears only the runtime
// listeners, as in Unity. Instantiate copies the persistent calls with their targets re-pointed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    internal sealed class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
        public bool hasArgument;

        /// <summary>Calls the method on the target (a component, or a GameObject and then its components).</summary>
        public void Invoke(object dynamicArgument, bool hasDynamic)
        {
            if (Object.IsNull(target)) return;
            string typeName = null, name = method;
            int dot = method.LastIndexOf('.');
            if (dot > 0) { typeName = method.Substring(0, dot); name = method.Substring(dot + 1); }
            List<object> receivers = new List<object>();
            if (target is GameObject go)
            {
                receivers.Add(go);
                // A GameObject target also reaches its components, while in Unity a call on a
                // GameObject target reaches only the GameObject's own methods.
                receivers.AddRange(go.components);
            }
            else receivers.Add(target);
            foreach (object r in receivers)
            {
                if (typeName != null && r.GetType().Name != typeName && r.GetType().FullName != typeName) continue;
                // The first method that has the name and a usable parameter count is called, and
                // overloads are not told apart by type, while Unity binds the exact signature
                // stored with the call.
                foreach (MethodInfo m in r.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args;
                    if (ps.Length == 0) args = new object[0];
                    else if (ps.Length == 1 && hasArgument) args = new[] { Convert(argument, ps[0].ParameterType) };
                    else if (ps.Length == 1 && hasDynamic) args = new[] { dynamicArgument };
                    else continue;
                    PlayerLoop.Call(() => m.Invoke(r, args));
                    return;
                }
            }
            Debug.Log("UnityEvent: no method " + method + " on " + target.name);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type);
        }
    }

    public abstract class UnityEventBase
    {
        internal readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public abstract void RemoveAllListeners();

        internal abstract UnityEventBase CloneEmpty();
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public override void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            foreach (PersistentCall p in persistentCalls.ToArray()) p.Invoke(null, false);
            foreach (UnityAction a in calls.ToArray()) a();
        }

        internal override UnityEventBase CloneEmpty() { return (UnityEventBase)Activator.CreateInstance(GetType(), true); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public override void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (PersistentCall p in persistentCalls.ToArray()) p.Invoke(arg0, true);
            foreach (UnityAction<T0> a in calls.ToArray()) a(arg0);
        }

        internal override UnityEventBase CloneEmpty() { return (UnityEventBase)Activator.CreateInstance(GetType(), true); }
    }
}
