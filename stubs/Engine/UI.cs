// Stand-in for the game engine (UnityEngine): plain, no rendering; written for this project.
// UI data components (no drawing, layout or raycasting).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Graphic : UIBehaviour
{
    public virtual Color color { get; set; } = Color.white;
    public virtual void SetVerticesDirty() { }
}

public class Image : Graphic
{
    private float _fillAmount = 1;

    public Sprite sprite { get; set; }
    public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    public bool fillClockwise { get; set; } = true;
}

public class Text : Graphic
{
    public virtual string text { get; set; } = "";
    public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    public int fontSize { get; set; } = 14;
}

public class Selectable : UIBehaviour
{
    public bool interactable { get; set; } = true;

    protected virtual void Awake() { }
}

public class Button : Selectable
{
}

public class Scrollbar : Selectable
{
    private float _value;

    // Kept within 0..1, as in the engine.
    public float value { get => _value; set => _value = Mathf.Clamp01(value); }
}

// Moves the content by its velocity along x each frame, slowing it down, and stops it at the
// content's ends: content.localPosition.x runs from 0 down to -(content width - viewport
// width), which horizontalNormalizedPosition maps to 0..1.
public class ScrollRect : UIBehaviour
{
    public RectTransform content { get; set; }
    public RectTransform viewport { get; set; }
    public Vector2 velocity { get; set; }
    public float verticalNormalizedPosition { get; set; }

    private float Range
    {
        get
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            return Math.Max(0, content.rect.width - (view != null ? view.rect.width : 0));
        }
    }

    public float horizontalNormalizedPosition
    {
        get => content == null || Range <= 0 ? 0 : -content.localPosition.x / Range;
        set
        {
            if (content == null)
                return;
            Vector3 p = content.localPosition;
            p.x = -value * Range;
            content.localPosition = p;
        }
    }

    protected virtual void LateUpdate()
    {
        if (content == null || velocity == Vector2.zero)
            return;
        float dt = Time.deltaTime;
        Vector3 p = content.localPosition;
        p.x += velocity.x * dt;
        if (p.x > 0 || p.x < -Range)
        {
            p.x = p.x > 0 ? 0 : -Range;
            velocity = Vector2.zero;
        }
        else
            velocity *= Mathf.Pow(0.135f, dt);
        content.localPosition = p;
    }
}

public class GridLayoutGroup : UIBehaviour
{
    public Vector2 cellSize { get; set; } = new Vector2(100, 100);
    public Vector2 spacing { get; set; }
}

public abstract class BaseMeshEffect : UIBehaviour
{
    public Graphic graphic => GetComponent<Graphic>();
    public abstract void ModifyMesh(VertexHelper vh);
}

public struct UIVertex
{
    public Vector3 position;
}

// The vertex stream of a mesh, six vertices per character; fill it with
// AddUIVertexTriangleStream.
public class VertexHelper
{
    private readonly List<UIVertex> _stream = new List<UIVertex>();

    public void GetUIVertexStream(List<UIVertex> stream)
    {
        stream.Clear();
        stream.AddRange(_stream);
    }

    public void Clear() => _stream.Clear();
    public void AddUIVertexTriangleStream(List<UIVertex> verts) => _stream.AddRange(verts);
}
