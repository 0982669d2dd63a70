// Stand-in for UnityEngine.Events (UnityAction delegates, UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // One listener wired as a scene wires it: a target object and the name of a method on it.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Copied by Instantiate (the target is remapped to the copy when it lies inside the copied hierarchy).
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Runtime listeners are not serialized, so a copy made by Instantiate starts without them.
        [NonSerialized] private List<Delegate> m_RuntimeCalls;

        // Not a Unity member: lets a host wire a listener the way a scene's inspector does.
        public void AddPersistentListener(Object target, string methodName)
        {
            if (m_PersistentCalls == null)
            {
                m_PersistentCalls = new List<PersistentCall>();
            }
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].methodName;
        }

        public void RemoveAllListeners()
        {
            if (m_RuntimeCalls != null)
            {
                m_RuntimeCalls.Clear();
            }
        }

        protected void AddCall(Delegate call)
        {
            if (m_RuntimeCalls == null)
            {
                m_RuntimeCalls = new List<Delegate>();
            }
            m_RuntimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (m_RuntimeCalls != null)
            {
                // Removes only the first equal delegate, so a listener added twice still runs
                // once. Unity removes every runtime call with the same target and method.
                m_RuntimeCalls.Remove(call);
            }
        }

        // Persistent calls first, then runtime listeners, on a snapshot taken before any runs.
        protected void InvokeAll(object[] args)
        {
            List<PersistentCall> persistent = m_PersistentCalls == null ? new List<PersistentCall>() : new List<PersistentCall>(m_PersistentCalls);
            List<Delegate> runtime = m_RuntimeCalls == null ? new List<Delegate>() : new List<Delegate>(m_RuntimeCalls);
            foreach (PersistentCall call in persistent)
            {
                InvokePersistent(call, args);
            }
            foreach (Delegate call in runtime)
            {
                if (call is UnityAction action)
                {
                    action();
                    continue;
                }
                try
                {
                    call.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private static void InvokePersistent(PersistentCall call, object[] args)
        {
            if (call.target == null || string.IsNullOrEmpty(call.methodName))
            {
                return;
            }
            MethodInfo method = FindMethod(call.target.GetType(), call.methodName, args);
            if (method == null)
            {
                throw new InvalidOperationException("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name);
            }
            try
            {
                method.Invoke(call.target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // A method taking the event's arguments is preferred; a method without parameters also fits.
        private static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo noArgs = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == args.Length && ps.Length > 0 && ArgsFit(ps, args))
                    {
                        return m;
                    }
                    if (ps.Length == 0 && noArgs == null)
                    {
                        noArgs = m;
                    }
                }
            }
            return noArgs;
        }

        private static bool ArgsFit(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            InvokeAll(new object[0]);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeAll(new object[] { arg0 });
        }
    }
}
