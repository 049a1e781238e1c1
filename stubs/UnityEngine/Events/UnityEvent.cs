// Stand-in for Unity's UnityEvent: runtime listeners added in code, and persistent listeners (what
// the inspector wires: a target object and a method name, with an optional fixed argument), which
// Instantiate copies and points at the copy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
        }

        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Unity's UnityEventBase has no public method like this. Persistent listeners come from
        /// the inspector or from UnityEventTools in the editor, so this call exists only in the
        /// stub.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        public int GetPersistentEventCount() { return persistentCalls.Count; }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in persistentCalls)
            {
                Object mapped;
                copy.persistentCalls.Add(new PersistentCall
                {
                    target = call.target != null && map.TryGetValue(call.target, out mapped) ? mapped : call.target,
                    methodName = call.methodName,
                    argument = call.argument,
                    hasArgument = call.hasArgument
                });
            }
            return copy;
        }

        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToList())
            {
                if (call.target == null) continue;
                MethodInfo method = null;
                object[] args = null;
                var candidates = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == call.methodName).ToList();
                if (call.hasArgument)
                {
                    method = candidates.FirstOrDefault(m => m.GetParameters().Length == 1);
                    if (method != null) args = new[] { Convert(call.argument, method.GetParameters()[0].ParameterType) };
                }
                else
                {
                    method = candidates.FirstOrDefault(m => m.GetParameters().Length == dynamicArgs.Length
                        && m.GetParameters().Select((p, i) => dynamicArgs[i] == null || p.ParameterType.IsInstanceOfType(dynamicArgs[i])).All(ok => ok));
                    args = dynamicArgs;
                    if (method == null)
                    {
                        method = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                        args = new object[0];
                    }
                }
                if (method == null)
                {
                    Debug.LogError("No method " + call.methodName + " on " + call.target);
                    continue;
                }
                Engine.Invoke(method, call.target, args);
            }
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static void Run(Action call)
        {
            try
            {
                call();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        protected static void RunListeners<TDelegate>(List<TDelegate> listeners, Action<TDelegate> invoke)
        {
            foreach (TDelegate listener in listeners.ToList()) Run(() => invoke(listener));
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>
        /// List.Remove drops only the first equal delegate, and the generic events below do the
        /// same. Unity's RemoveListener removes every matching call, so a listener added twice is
        /// gone after one removal there but still fires once here.
        /// </summary>
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            RunListeners(listeners, l => l());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            RunListeners(listeners, l => l(arg0));
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            RunListeners(listeners, l => l(arg0, arg1));
        }
    }
}
