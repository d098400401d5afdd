// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// Events and the inspector's serialized (persistent) listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events;

public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

// A listener as the inspector stores it: a method name on a target object.
public class PersistentCall
{
    public Object target;
    public string methodName;
}

public abstract class UnityEventBase
{
    private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

    // The inspector's serialized listener: Invoke calls the named method (any access level) on
    // target, with the event's arguments when it takes them, none otherwise. Instantiate
    // points the target at the clone's counterpart.
    public void AddPersistentListener(Object target, string methodName) =>
        _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

    protected void InvokePersistent(params object[] args)
    {
        foreach (PersistentCall call in _persistentCalls.ToArray())
        {
            if (call.target == null)
                continue;
            object[] pass = args;
            Type type = call.target.GetType();
            MethodInfo method = Engine.FindMethod(type, call.methodName, pass.Length) ?? Engine.FindMethod(type, call.methodName, 0);
            if (method == null)
            {
                Debug.LogWarning("Persistent listener: no method " + type.Name + "." + call.methodName);
                continue;
            }
            try
            {
                method.Invoke(call.target, method.GetParameters().Length == 0 ? null : pass);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

public class UnityEvent<T0> : UnityEventBase
{
    [NonSerialized] private readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

    public void AddListener(UnityAction<T0> call) => _calls.Add(call);

    public void Invoke(T0 arg0)
    {
        InvokePersistent(arg0);
        foreach (UnityAction<T0> call in _calls.ToArray())
            call(arg0);
    }
}

public class UnityEvent<T0, T1> : UnityEventBase
{
    [NonSerialized] private readonly List<UnityAction<T0, T1>> _calls = new List<UnityAction<T0, T1>>();

    public void AddListener(UnityAction<T0, T1> call) => _calls.Add(call);

    public void Invoke(T0 arg0, T1 arg1)
    {
        InvokePersistent(arg0, arg1);
        foreach (UnityAction<T0, T1> call in _calls.ToArray())
            call(arg0, arg1);
    }
}
