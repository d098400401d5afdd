// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// The loop: the driver (Engine), life-cycle messages, invokes, coroutines, scenes, destruction,
// instantiation and the main-thread SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine;

// The stand-in's driver (not part of the real engine), for the start program and the tests.
public static class Engine
{
    private sealed class Scheduled { public MonoBehaviour target; public string method; public double due; }

    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private static readonly List<GameObject> _all = new List<GameObject>();
    private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
    private static readonly List<GameObject> _pending = new List<GameObject>();
    private static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
    private static readonly List<Scheduled> _invokes = new List<Scheduled>();
    private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
    private static readonly List<Object> _toDestroy = new List<Object>();
    private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
    private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
    private static LoopContext _context = new LoopContext();
    private static int _suspend, _sceneToLoad = -1;
    private static bool _sceneLoadedBefore;
    internal static int frameCount;
    internal static double time;
    internal static float deltaTime;

    // Exceptions thrown by messages, invokes, coroutines and posted callbacks: each is logged
    // and kept here, and the loop goes on, as in the engine.
    public static readonly List<Exception> exceptions = new List<Exception>();

    // Registers a scene; its build index is the order of registration. `build` creates its objects.
    public static void AddScene(string name, Action build) => _scenes.Add((name, build));

    // Makes `go` and its children a prefab: no life-cycle messages, not found by
    // FindObjectsOfType, only an Instantiate original. Build it inactive (or in a scene
    // builder) so that it is never woken.
    public static void MakePrefab(GameObject go)
    {
        foreach (GameObject g in Subtree(go))
        {
            g._prefab = true;
            foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>())
            {
                b._enabledSent = false;
                StopCoroutines(b);
            }
        }
    }

    // Sends OnApplicationFocus(hasFocus) to every live, active and enabled behaviour.
    public static void Focus(bool hasFocus) => Broadcast("OnApplicationFocus", hasFocus);

    // One frame of the loop with this delta time (game time; no sleeping).
    public static void Frame(float dt)
    {
        SynchronizationContext previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(_context);
        try
        {
            frameCount++;
            _context.RunQueued();
            if (_sceneToLoad >= 0)
                LoadPendingScene();
            deltaTime = dt;
            time += dt;
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (b._enabledSent && !b._started)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            SendToStarted("Update");
            RunInvokes();
            RunCoroutines(false);
            SendToStarted("LateUpdate");
            RunCoroutines(true);
            while (_toDestroy.Count > 0)
            {
                Object[] list = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (Object o in list)
                    DestroyNow(o);
            }
            Input.mouseButtonDown = false;
            Input.touchCount = 0;
            Input.heldLastFrame.Clear();
            Input.heldLastFrame.UnionWith(Input.heldKeys);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    // Forgets everything without messages (the objects now equal null), and restores time,
    // input and device defaults; PlayerPrefs are read again on next use.
    public static void Reset()
    {
        foreach (GameObject g in _all)
        {
            g._destroyed = true;
            g._components.ForEach(c => c._destroyed = true);
        }
        _all.Clear(); _behaviours.Clear(); _pending.Clear(); _scenes.Clear();
        _invokes.Clear(); _coroutines.Clear(); _toDestroy.Clear(); exceptions.Clear();
        _context = new LoopContext();
        _suspend = frameCount = 0;
        _sceneToLoad = -1;
        _sceneLoadedBefore = false;
        time = deltaTime = 0;
        Input.heldKeys.Clear();
        Input.heldLastFrame.Clear();
        Input.mouseButtonDown = false;
        Input.touchCount = 0;
        Screen.ResetDefaults();
        SystemInfo.ResetDefaults();
        Application.ResetDefaults();
        AudioListener.volume = 1;
        PlayerPrefs.Forget();
    }

    // ---- objects and the life cycle ----

    internal static void Register(GameObject go)
    {
        _all.Add(go);
        if (_suspend > 0)
            Hold(go);
    }

    internal static void Added(Component c)
    {
        if (c is MonoBehaviour b)
            _behaviours.Add(b);
        if (_suspend > 0)
            Hold(c._gameObject);
        else
            Wake(c);
    }

    private static void Hold(GameObject go)
    {
        if (go._pending)
            return;
        go._pending = true;
        _pending.Add(go);
    }

    private static bool Live(GameObject go) => !go._destroyed && !go._pending && !go._prefab;

    // Runs `make` with messages held back, then wakes what it made, a parent before its children.
    private static void Deferred(Action make)
    {
        int start = _pending.Count;
        _suspend++;
        try { make(); }
        finally { _suspend--; }
        if (_suspend > 0)
            return;
        List<GameObject> made = _pending.GetRange(start, _pending.Count - start);
        _pending.RemoveRange(start, made.Count);
        made.ForEach(g => g._pending = false);
        var set = new HashSet<GameObject>(made, ReferenceEqualityComparer.Instance);
        foreach (GameObject g in made)
            if (g._transform._parent == null || !set.Contains(g._transform._parent._gameObject))
                WakeTree(g);
    }

    // After an activation change: wakes what became active, disables what became inactive.
    internal static void Refresh(GameObject go)
    {
        if (!Live(go))
            return;
        if (go.activeInHierarchy)
            WakeTree(go);
        else
            foreach (GameObject g in Subtree(go))
                foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray())
                    if (b._enabledSent)
                        Disable(b, true);
    }

    private static void WakeTree(GameObject go)
    {
        if (!Live(go) || !go.activeInHierarchy)
            return;
        foreach (Component c in go._components.ToArray())
            Wake(c);
        foreach (Transform t in go._transform._children.ToArray())
            WakeTree(t._gameObject);
    }

    // Awake once, then OnEnable if enabled, for a component of a live, active object.
    private static void Wake(Component c)
    {
        if (!(c is MonoBehaviour b) || b._destroyed || !Live(b._gameObject) || !b._gameObject.activeInHierarchy)
            return;
        if (!b._awoken)
        {
            b._awoken = true;
            Send(b, "Awake");
        }
        if (b.enabled && !b._enabledSent && !b._destroyed && b._gameObject.activeInHierarchy)
        {
            b._enabledSent = true;
            Send(b, "OnEnable");
        }
    }

    private static void Disable(MonoBehaviour b, bool stopCoroutines)
    {
        b._enabledSent = false;
        if (stopCoroutines)
            StopCoroutines(b);
        Send(b, "OnDisable");
    }

    internal static void EnabledChanged(Behaviour behaviour)
    {
        if (!(behaviour is MonoBehaviour b))
            return;
        if (b.enabled)
            Wake(b);
        else if (b._enabledSent)
            Disable(b, false);
    }

    private static List<GameObject> Subtree(GameObject go)
    {
        var list = new List<GameObject> { go };
        for (int i = 0; i < list.Count; i++)
            list.InsertRange(i + 1, list[i]._transform._children.Select(t => t._gameObject));
        return list;
    }

    // The object itself, whatever its active state, then its active descendants, depth-first.
    internal static IEnumerable<T> Descend<T>(GameObject go) =>
        go._components.OfType<T>().Concat(go._transform._children
            .Where(t => t._gameObject.activeInHierarchy).SelectMany(t => Descend<T>(t._gameObject)));

    internal static T[] FindAll<T>() where T : Object =>
        _all.Where(g => Live(g) && g.activeInHierarchy)
            .SelectMany(g => g._components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();

    internal static void KeepOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?._gameObject;
        if (go != null && go._transform._parent != null)
            Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + go.name);
        else if (go != null)
            go._keep = true;
    }

    private static IEnumerable<GameObject> Roots => _all.Where(g => g._transform._parent == null && !g._prefab);

    // ---- messages ----

    // A method by name on the class or else its base classes, any access level; cached.
    internal static MethodInfo FindMethod(Type type, string name, int argCount)
    {
        var key = (type, name, argCount);
        if (_methods.TryGetValue(key, out MethodInfo method))
            return method;
        for (Type t = type; t != null && method == null; t = t.BaseType)
            method = t.GetMethods(Declared).FirstOrDefault(m =>
                m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount);
        return _methods[key] = method;
    }

    // The arguments are passed when the method takes them.
    private static void Send(MonoBehaviour b, string message, params object[] args)
    {
        MethodInfo method = FindMethod(b.GetType(), message, args.Length);
        if (method == null && args.Length > 0)
            method = FindMethod(b.GetType(), message, 0);
        if (method != null)
            Call(b, method, method.GetParameters().Length == 0 ? null : args);
    }

    private static void Call(object target, MethodInfo method, object[] args)
    {
        try { method.Invoke(target, args); }
        catch (TargetInvocationException e) { Report(e.InnerException); }
    }

    internal static void Report(Exception e)
    {
        exceptions.Add(e);
        Debug.LogException(e);
    }

    private static void SendToStarted(string message)
    {
        foreach (MonoBehaviour b in _behaviours.ToArray())
            if (b._enabledSent && b._started)
                Send(b, message);
    }

    private static void Broadcast(string message, params object[] args)
    {
        foreach (MonoBehaviour b in _behaviours.ToArray())
            if (b._enabledSent)
                Send(b, message, args);
    }

    internal static void Quit() => Broadcast("OnApplicationQuit");

    // ---- invokes: fire after game time, also when inactive, not once destroyed ----

    internal static void AddInvoke(MonoBehaviour target, string method, float delay) =>
        _invokes.Add(new Scheduled { target = target, method = method, due = time + delay });

    private static void RunInvokes()
    {
        List<Scheduled> due = _invokes.Where(i => i.due <= time).OrderBy(i => i.due).ToList();
        _invokes.RemoveAll(due.Contains);
        foreach (Scheduled s in due.Where(s => !s.target._destroyed))
        {
            MethodInfo method = FindMethod(s.target.GetType(), s.method, 0);
            if (method != null)
                Call(s.target, method, null);
            else
                Debug.LogError("Trying to Invoke method: " + s.target.GetType().Name + "." + s.method + " couldn't be called.");
        }
    }

    // ---- coroutines ----

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null)
            throw new ArgumentNullException(nameof(routine));
        if (owner._destroyed || !Live(owner._gameObject) || !owner._gameObject.activeInHierarchy)
        {
            Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine(owner, routine);
        _coroutines.Add(co);
        Step(co);
        return co;
    }

    private static void StopCoroutines(MonoBehaviour owner)
    {
        foreach (Coroutine co in _coroutines.Where(co => ReferenceEquals(co._owner, owner)))
            co._done = true;
    }

    // Runs a coroutine to its next yield; a yielded IEnumerator runs nested.
    private static void Step(Coroutine co)
    {
        while (true)
        {
            IEnumerator top = co._stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e)
            {
                Report(e);
                co._done = true;
                return;
            }
            if (!more)
            {
                co._stack.Pop();
                if (co._done = co._stack.Count == 0)
                    return;
            }
            else if (top.Current is IEnumerator nested)
                co._stack.Push(nested);
            else
            {
                co._wait = top.Current;
                co._readyFrame = frameCount + 1;
                if (co._wait is WaitForSeconds w)
                    co._readyTime = time + w._seconds;
                return;
            }
        }
    }

    // Ordinary waits resume from the next frame on; WaitForEndOfFrame at the end of a frame.
    private static void RunCoroutines(bool endOfFrame)
    {
        foreach (Coroutine co in _coroutines.ToArray())
        {
            if (co._done)
                continue;
            if (co._owner._destroyed || !co._owner._gameObject.activeInHierarchy)
                co._done = true;
            else if (endOfFrame ? co._wait is WaitForEndOfFrame : !(co._wait is WaitForEndOfFrame) && frameCount >= co._readyFrame && IsReady(co))
                Step(co);
        }
        _coroutines.RemoveAll(co => co._done);
    }

    private static bool IsReady(Coroutine co)
    {
        try
        {
            switch (co._wait)
            {
                case WaitForSeconds _: return time >= co._readyTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other._done;
                default: return true;
            }
        }
        catch (Exception e)
        {
            Report(e);
            co._done = true;
            return false;
        }
    }

    // ---- destruction ----

    internal static void QueueDestroy(Object obj)
    {
        if (obj != null)
            _toDestroy.Add(obj);
    }

    private static void DestroyNow(Object obj)
    {
        if (obj._destroyed)
            return;
        if (obj is GameObject go)
            DestroyTree(go);
        else if (obj is Transform)
            Debug.LogWarning("Can't destroy a Transform; destroy its game object instead: " + obj.name);
        else if (obj is Component c)
        {
            if (c is MonoBehaviour b)
                DestroyMessages(b);
            c._destroyed = true;
            c._gameObject._components.Remove(c);
            _behaviours.RemoveAll(x => x._destroyed);
        }
        else
            obj._destroyed = true;
    }

    private static void DestroyMessages(MonoBehaviour b)
    {
        if (b._enabledSent)
            Disable(b, true);
        if (b._awoken && !b._destroyed)
            Send(b, "OnDestroy");
        StopCoroutines(b);
    }

    // OnDisable and OnDestroy for the object and its children, which then equal null.
    private static void DestroyTree(GameObject go)
    {
        List<GameObject> nodes = Subtree(go);
        foreach (GameObject g in nodes)
            foreach (MonoBehaviour b in g._components.OfType<MonoBehaviour>().ToArray())
                DestroyMessages(b);
        go._transform._parent?._children.Remove(go._transform);
        go._transform._parent = null;
        foreach (GameObject g in Subtree(go))
        {
            g._destroyed = true;
            g._components.ForEach(c => c._destroyed = true);
        }
        _all.RemoveAll(g => g._destroyed);
        _behaviours.RemoveAll(b => b._destroyed);
    }

    // ---- scenes: loaded at the start of the next frame ----

    internal static void RequestScene(int index)
    {
        if (index >= 0 && index < _scenes.Count)
            _sceneToLoad = index;
        else
            Debug.LogError("Scene " + index + " couldn't be loaded: it is not in the build settings.");
    }

    internal static void RequestScene(string name)
    {
        int index = _scenes.FindIndex(s => s.name == name);
        if (index >= 0)
            _sceneToLoad = index;
        else
            Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the build settings.");
    }


    private static void LoadPendingScene()
    {
        int index = _sceneToLoad;
        _sceneToLoad = -1;
        foreach (GameObject g in Roots.ToArray())
            if (!g._destroyed && !g._keep)
                DestroyTree(g);
        Deferred(_scenes[index].build);
        Debug.Log("Loaded scene " + index + " " + _scenes[index].name);
        // As in the engine, the first scene the program loads gets no OnLevelWasLoaded.
        if (_sceneLoadedBefore)
            Broadcast("OnLevelWasLoaded", index);
        _sceneLoadedBefore = true;
    }

    // ---- instantiation ----

    // Clones the original's game object with its children and components, copying every
    // field as the serializer would; returns the counterpart of `original`.
    internal static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        GameObject source = original as GameObject ?? (original as Component)?._gameObject;
        if (source == null)
            throw new ArgumentException("The object to instantiate is null, or not a game object or component.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        Deferred(() =>
        {
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component c)
                    CopyFields(c, pair.Value, map);
            copy._transform._localPosition = position;
            copy._transform._localRotation = rotation;
        });
        return (T)map[original];
    }

    private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
    {
        var go = new GameObject(source.name, source._transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
        go._activeSelf = source._activeSelf;
        map[source] = go;
        map[source._transform] = go._transform;
        go._transform._parent = parent;
        parent?._children.Add(go._transform);
        foreach (Component c in source._components.Where(c => !(c is Transform)))
            map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        foreach (Transform child in source._transform._children)
            CloneTree(child._gameObject, go._transform, map);
        return go;
    }

    private static void CopyFields(object from, object to, Dictionary<object, object> map)
    {
        Type type = from.GetType();
        if (!_fields.TryGetValue(type, out FieldInfo[] fields))
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                list.AddRange(t.GetFields(Declared).Where(f =>
                    !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            _fields[type] = fields = list.ToArray();
        }
        foreach (FieldInfo f in fields)
            f.SetValue(to, CopyValue(f.GetValue(from), map));
    }

    // Engine objects inside the original become the clone's counterparts, others are kept;
    // arrays, lists and plain class instances are copied deeply.
    private static object CopyValue(object value, Dictionary<object, object> map)
    {
        if (value is Object o)
            return map.TryGetValue(o, out object counterpart) ? counterpart : o;
        if (value == null || value.GetType().IsValueType || value is string || value is Delegate || value is Type)
            return value;
        if (map.TryGetValue(value, out object done))
            return done;
        Type type = value.GetType();
        if (value is Array array && array.Rank == 1)
        {
            Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
            map[value] = copy;
            for (int i = 0; i < array.Length; i++)
                copy.SetValue(CopyValue(array.GetValue(i), map), i);
            return copy;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var copy = (IList)Activator.CreateInstance(type);
            map[value] = copy;
            foreach (object item in (IList)value)
                copy.Add(CopyValue(item, map));
            return copy;
        }
        if (type.IsArray || (type.Namespace ?? "").StartsWith("System"))
            return value;
        object clone = type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        map[value] = clone;
        CopyFields(value, clone, map);
        return clone;
    }

    // ---- the main thread ----

    // Queues callbacks posted from any thread; the loop runs them at the start of a frame.
    private sealed class LoopContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

        // Runs what was queued before this call; later posts wait for the next frame.
        public void RunQueued()
        {
            for (int n = _queue.Count; n > 0 && _queue.TryDequeue(out var item); n--)
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Report(e); }
            }
        }
    }
}

/// <summary>
/// Offers only deltaTime and frameCount, both set by the driver. deltaTime is exactly the dt passed
/// to Engine.Frame, unlike Unity, which caps it at Time.maximumDeltaTime.
/// </summary>
public static class Time
{
    public static float deltaTime => Engine.deltaTime;
    public static int frameCount => Engine.frameCount;
}

public class YieldInstruction { }

/// <summary>
/// Waits on the game time summed from Engine.Frame's dt, with no time scale, unlike Unity, where
/// WaitForSeconds follows Time.timeScale.
/// </summary>
public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float _seconds;
    public WaitForSeconds(float seconds) { _seconds = seconds; }
}

/// <summary>
/// With nothing rendered, these resume after LateUpdate and the frame's other coroutines, whereas
/// Unity resumes them after the frame has been rendered.
/// </summary>
public sealed class WaitForEndOfFrame : YieldInstruction { }

/// <summary>
/// Unity's CustomYieldInstruction implements IEnumerator; this one does not. The loop polls
/// keepWaiting from the next frame on instead of running it as a nested enumerator.
/// </summary>
public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    private readonly Func<bool> _predicate;
    public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
    public override bool keepWaiting => !_predicate();
}

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour _owner;
    internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
    internal object _wait;
    internal int _readyFrame;
    internal double _readyTime;
    internal bool _done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        _owner = owner;
        _stack.Push(routine);
    }
}
