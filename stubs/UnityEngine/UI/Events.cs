// Stand-in for Unity's UnityEngine.Events (UnityEventBase, UnityEvent, UnityAction): listeners kept in a list and really invoked; the
// persistent calls that a scene or prefab file holds (set through UnityEditor.Events.UnityEventTools) go first and follow an instantiated copy.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        List<UnityAction> persistentCalls = new List<UnityAction>();
        internal void AddPersistent(UnityAction call) { persistentCalls.Add(call); }
        protected void InvokePersistent() { foreach (var c in persistentCalls.ToArray()) c(); }

        // The copy in an instantiated object: a call on an object of the original goes to that object's copy.
        internal UnityEventBase Copy(Func<Object, Object> copyOf)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var c in persistentCalls)
                copy.persistentCalls.Add(c.Target is Object target ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), copyOf(target), c.Method) : c);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { InvokePersistent(); foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (var c in calls.ToArray()) c(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { calls.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(); foreach (var c in calls.ToArray()) c(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    // The editor's way to set a persistent call, as the scene file keeps it (a method without arguments, for any event).
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction call) { unityEvent.AddPersistent(call); }
    }
}
