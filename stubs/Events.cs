// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent (Button.onClick, EventManager).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Persistent calls (wired in a layout, as Unity's inspector does) run first, then runtime listeners;
    /// RemoveAllListeners removes the runtime ones only, as in Unity.
    /// </summary>
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> persistent = new List<Delegate>();
        private readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        protected void AddCall(Delegate call, bool isPersistent) { (isPersistent ? persistent : listeners).Add(call); }
        protected void RemoveCall(Delegate call) { listeners.RemoveAll(d => d.Equals(call)); }

        /// <summary>A copy, so listeners may change the event while it runs.</summary>
        protected List<Delegate> Calls()
        {
            List<Delegate> calls = new List<Delegate>(persistent);
            calls.AddRange(listeners);
            return calls;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call, false); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        /// <summary>Host function (Unity's editor-only UnityEventTools.AddPersistentListener): a layout-wired call.</summary>
        public void AddPersistentListener(UnityAction call) { AddCall(call, true); }
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call, false); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls()) call(arg0, arg1); }
    }
}
