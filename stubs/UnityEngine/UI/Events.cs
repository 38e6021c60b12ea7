// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and inspector-set (persistent) calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public class ArgumentCache
    {
        public Object m_ObjectArgument;
        public int m_IntArgument;
        public float m_FloatArgument;
        public string m_StringArgument;
        public bool m_BoolArgument;
    }

    // One call set in the inspector: a method (by name) on a target object. A GameObject target
    // names the component by m_TargetAssemblyTypeName, or else the first component with the method.
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_TargetAssemblyTypeName;
        public string m_MethodName;
        public PersistentListenerMode m_Mode = PersistentListenerMode.Void;
        public ArgumentCache m_Arguments = new ArgumentCache();

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            object target = m_Target;
            if (m_Target is GameObject go)
            {
                target = null;
                string typeName = m_TargetAssemblyTypeName == null ? null : m_TargetAssemblyTypeName.Split(',')[0].Trim();
                foreach (Component c in go.GetComponents<Component>())
                    if (c != null && (typeName == null ? Find(c.GetType(), eventArgs) != null : c.GetType().FullName == typeName || c.GetType().Name == typeName))
                    { target = c; break; }
                if (target == null && Find(typeof(GameObject), eventArgs) != null) target = go;
                if (target == null) { Debug.LogWarning("Persistent call: no " + m_MethodName + " on " + go.name); return; }
            }
            MethodInfo m = Find(target.GetType(), eventArgs);
            if (m == null) { Debug.LogWarning("Persistent call: no " + m_MethodName + " on " + target.GetType().Name); return; }
            try { m.Invoke(target, Args(eventArgs)); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        object[] Args(object[] eventArgs)
        {
            switch (m_Mode)
            {
                case PersistentListenerMode.Void: return new object[0];
                case PersistentListenerMode.Object: return new object[] { m_Arguments.m_ObjectArgument };
                case PersistentListenerMode.Int: return new object[] { m_Arguments.m_IntArgument };
                case PersistentListenerMode.Float: return new object[] { m_Arguments.m_FloatArgument };
                case PersistentListenerMode.String: return new object[] { m_Arguments.m_StringArgument };
                case PersistentListenerMode.Bool: return new object[] { m_Arguments.m_BoolArgument };
                default: return eventArgs;
            }
        }

        MethodInfo Find(Type t, object[] eventArgs)
        {
            int n = m_Mode == PersistentListenerMode.Void ? 0 : m_Mode == PersistentListenerMode.EventDefined ? eventArgs.Length : 1;
            // Only the number of parameters is matched, so among overloads the first one found
            // with that count is taken, unlike Unity, whose lookup also checks the parameter
            // types.
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name == m_MethodName && m.GetParameters().Length == n) return m;
            PropertyInfo p = n == 1 ? t.GetProperty(m_MethodName.StartsWith("set_") ? m_MethodName.Substring(4) : m_MethodName) : null;
            return p != null ? p.GetSetMethod() : null;
        }
    }

    [Serializable]
    public class PersistentCallGroup
    {
        public List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }

        protected Delegate[] Prepare(params object[] args)
        {
            if (m_PersistentCalls != null && m_PersistentCalls.m_Calls != null)
                foreach (PersistentCall c in m_PersistentCalls.m_Calls.ToArray()) c.Invoke(args);
            return listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void Invoke() { foreach (Delegate d in Prepare()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Prepare(arg0)) ((UnityAction<T0>)d)(arg0); }
    }
}
