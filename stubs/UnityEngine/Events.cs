// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that hold their listeners
// and call them in order when invoked, after the calls set in the editor (m_PersistentCalls, as Unity
// serializes them: a target object, a method and its argument by m_Mode, Void or Bool).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Runtime listeners are kept in a list and called from a snapshot, after the persistent calls
    /// stored in m_PersistentCalls.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> Listeners = new List<Delegate>();
        [SerializeField] private PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        protected void InvokePersistentCalls()
        {
            foreach (var call in m_PersistentCalls.m_Calls)
            {
                call.Invoke();
            }
        }
    }

    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    [Serializable]
    internal class PersistentCallGroup
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();
    }

    [Serializable]
    internal class ArgumentCache
    {
        [SerializeField] internal bool m_BoolArgument;
    }

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal ArgumentCache m_Arguments = new ArgumentCache();

        internal void Invoke()
        {
            // A Void call takes no argument; the shipped views name no Int, Float, String or Object call.
            var arguments = m_Mode == PersistentListenerMode.Bool ? new object[] { m_Arguments.m_BoolArgument } : new object[0];
            // Unity skips a persistent call whose target or method is missing; here that lookup
            // throws instead.
            m_Target.GetType().GetMethod(m_MethodName, Array.ConvertAll(arguments, a => a.GetType())).Invoke(m_Target, arguments);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Listeners.Add(call);
        public void RemoveListener(UnityAction call) => Listeners.Remove(call);

        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (var listener in Listeners.ToArray())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls();
            foreach (var listener in Listeners.ToArray())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Listeners.Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistentCalls();
            foreach (var listener in Listeners.ToArray())
            {
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
            }
        }
    }
}
