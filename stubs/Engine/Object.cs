// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// Objects, game objects, components, behaviours, the transform hierarchy and the engine's
// data-only components (canvas group, text mesh, renderers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Imitates the engine's object model in plain C# with a small subset of its members. A destroyed
/// object compares equal to null. Each game object keeps its transform as its first component.
/// Adding components, activation, enabling, parenting, destruction and cloning are handed to the
/// Engine class. Canvas, canvas group, text mesh and renderer components only hold values and draw
/// nothing.
/// </summary>
public class Object
{
    [NonSerialized] internal bool _destroyed;
    [NonSerialized] private string _name;

    public virtual string name { get => _name; set => _name = value; }

    // A destroyed object equals null, as in the engine.
    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object o) => o is Object other ? this == other : o == null && _destroyed;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name + " (" + GetType().FullName + ")";

    // Destroyed at the end of the current frame.
    public static void Destroy(Object obj) => Engine.QueueDestroy(obj);
    public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll<T>();
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        Engine.Clone(original, position, rotation);
}

public sealed class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> _components = new List<Component>();
    [NonSerialized] internal Transform _transform;
    [NonSerialized] internal bool _activeSelf = true, _pending, _prefab, _keep;

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
        _transform._gameObject = this;
        _components.Add(_transform);
        Engine.Register(this);
        foreach (Type type in components)
            if (!typeof(Transform).IsAssignableFrom(type))
                AddComponent(type);
    }

    public Transform transform => _transform;
    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy =>
        _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (_activeSelf == value)
            return;
        _activeSelf = value;
        Engine.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type))
            return type.IsInstanceOfType(_transform) ? _transform
                : throw new InvalidOperationException("Make a RectTransform with new GameObject(name, typeof(RectTransform)).");
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(required.requiredComponent) == null)
                AddComponent(required.requiredComponent);
        return Attach((Component)Activator.CreateInstance(type, true));
    }

    internal Component Attach(Component component)
    {
        component._gameObject = this;
        _components.Add(component);
        Engine.Added(component);
        return component;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in _components)
            if (c is T found)
                return found;
        return default;
    }

    public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponentInChildren<T>() => Engine.Descend<T>(this).FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => Engine.Descend<T>(this).ToArray();
}

public class Component : Object
{
    [NonSerialized] internal GameObject _gameObject;

    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject?._transform;
    public override string name
    {
        get => _gameObject?.name;
        set { if (!ReferenceEquals(_gameObject, null)) _gameObject.name = value; }
    }

    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    // Itself and its active descendants, depth-first, a parent before its children.
    public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
}

public class Behaviour : Component
{
    private bool _enabled = true;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value)
                return;
            _enabled = value;
            Engine.EnabledChanged(this);
        }
    }

    public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    // Awake sent; OnEnable sent without a later OnDisable (active and enabled); Start sent.
    [NonSerialized] internal bool _awoken, _enabledSent, _started;

    // Calls the named method (any access level) after `time` seconds of game time.
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public Coroutine StartCoroutine(string methodName)
    {
        var method = Engine.FindMethod(GetType(), methodName, 0);
        if (method == null)
            throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started: no such method.");
        return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null));
    }
}

public class Transform : Component
{
    [NonSerialized] internal Transform _parent;
    [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
    internal Vector3 _localPosition;
    internal Quaternion _localRotation = Quaternion.identity;
    internal Vector3 _localScale = Vector3.one;

    public Transform parent => _parent;
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];

    /// <summary>
    /// Unlike the engine's Transform, local rotation has no public property here; callers can only
    /// read or set it through rotation.
    /// </summary>
    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
    public Vector3 localScale { get => _localScale; set => _localScale = value; }

    public Vector3 position
    {
        get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
        set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
        set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
        return _parent == null ? p : _parent.TransformPoint(p);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        Vector3 p = Quaternion.Inverse(_localRotation) * ((_parent == null ? point : _parent.InverseTransformPoint(point)) - _localPosition);
        return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
    }

    private static float Divide(float a, float b) => b == 0 ? 0 : a / b;

    // Keeps the world position, rotation and scale, as the engine does by default.
    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (ReferenceEquals(parent, _parent))
            return;
        for (Transform t = parent; t != null; t = t._parent)
            if (ReferenceEquals(t, this))
                throw new InvalidOperationException("A transform cannot be parented under itself.");
        Vector3 worldPosition = position, worldScale = lossyScale;
        Quaternion worldRotation = rotation;
        _parent?._children.Remove(this);
        _parent = parent;
        parent?._children.Add(this);
        if (worldPositionStays)
        {
            position = worldPosition;
            rotation = worldRotation;
            Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
            _localScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
        }
        Engine.Refresh(_gameObject);
    }

    // A direct child by name; 'a/b' goes down one child per part.
    public Transform Find(string path)
    {
        Transform current = this;
        foreach (string part in path.Split('/'))
        {
            current = current._children.FirstOrDefault(c => c.name == part);
            if (current == null)
                return null;
        }
        return current;
    }

    public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : 0;

    public void SetAsLastSibling()
    {
        if (_parent == null)
            return;
        _parent._children.Remove(this);
        _parent._children.Add(this);
    }
}

public class RectTransform : Transform
{
    private Vector2 _sizeDelta = new Vector2(100, 100);

    public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

    // The x and y of localPosition itself (no anchors here).
    public Vector2 anchoredPosition
    {
        get => new Vector2(_localPosition.x, _localPosition.y);
        set => _localPosition = new Vector3(value.x, value.y, _localPosition.z);
    }

    // Centred on the pivot; its size is sizeDelta.
    public Rect rect => new Rect(-_sizeDelta.x * 0.5f, -_sizeDelta.y * 0.5f, _sizeDelta.x, _sizeDelta.y);
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public readonly Type requiredComponent;
    public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute
{
    public AddComponentMenu(string menuName, int order) { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

public enum TextAnchor
{
    UpperLeft, UpperCenter, UpperRight,
    MiddleLeft, MiddleCenter, MiddleRight,
    LowerLeft, LowerCenter, LowerRight
}

public class CanvasGroup : Behaviour
{
    public float alpha { get; set; } = 1;
    public bool interactable { get; set; } = true;
    public bool blocksRaycasts { get; set; } = true;
}

public class Canvas : Behaviour
{
    /// <summary>
    /// Does nothing in this stub, unlike the engine, where this call brings the layout of every
    /// canvas up to date; no layout runs here at all.
    /// </summary>
    public static void ForceUpdateCanvases() { }
}

public class TextMesh : Component
{
    public string text { get; set; } = "";
}

public class MeshRenderer : Component
{
    // Set by the driver (nothing is drawn here).
    public bool isVisible { get; set; } = true;
}

public class SpriteRenderer : Component
{
    public Color color { get; set; } = Color.white;
}
