// Stand-in for NGUI 2's widgets (UIWidget, UISprite, UISlicedSprite, UILabel), panels (UIPanel, UIDrawCall), layout
// (UITable, UIDraggablePanel, UIDragObject) and UICamera's event state. Nothing is drawn: a widget keeps its values
// and has a box (the unit square around its position; a label's box grows with its text).
using UnityEngine;

[assembly: StandIn]

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    /// <summary>Drawing only.</summary>
    public void MakePixelPerfect() { }

    /// <summary>The widget's box in its own space.</summary>
    internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); } }
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName;
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UISlicedSprite : UISprite { }

public class UILabel : UIWidget
{
    [SerializeField] string mText = string.Empty;
    public string text { get { return mText; } set { mText = value ?? string.Empty; } }

    /// <summary>Starts at the position: half a unit wide per character of the longest line, a unit high per line.</summary>
    internal override Bounds LocalBox
    {
        get
        {
            string[] lines = mText.Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            Bounds b = new Bounds();
            b.SetMinMax(new Vector3(0f, -lines.Length * 0.5f, 0f), new Vector3(longest * 0.5f, lines.Length * 0.5f, 0f));
            return b;
        }
    }
}

public class UIDrawCall
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
    public Transform cachedTransform { get { return transform; } }

    /// <summary>The panel on the transform or its nearest parent.</summary>
    public static UIPanel Find(Transform trans, bool createIfMissing)
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            UIPanel p = t.GetComponent<UIPanel>();
            if (p != null) return p;
        }
        return createIfMissing ? trans.gameObject.AddComponent<UIPanel>() : null;
    }

    /// <summary>Moves the target so that its widgets lie inside the clip range (top left first when larger).</summary>
    public void ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
        Vector2 min = new Vector2(mClipRange.x - mClipRange.z * 0.5f, mClipRange.y - mClipRange.w * 0.5f);
        Vector2 max = new Vector2(mClipRange.x + mClipRange.z * 0.5f, mClipRange.y + mClipRange.w * 0.5f);
        Vector3 offset = Vector3.zero;
        if (b.size.x > max.x - min.x || b.min.x < min.x) offset.x = min.x - b.min.x;
        else if (b.max.x > max.x) offset.x = max.x - b.max.x;
        if (b.size.y > max.y - min.y || b.max.y > max.y) offset.y = max.y - b.max.y;
        else if (b.min.y < min.y) offset.y = min.y - b.min.y;
        target.localPosition += offset;
    }
}

public class UITable : MonoBehaviour
{
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public bool repositionNow = false;
    bool mStarted;

    void Start() { mStarted = true; Reposition(); }

    void LateUpdate()
    {
        if (repositionNow) { repositionNow = false; Reposition(); }
    }

    /// <summary>Stacks the active children downwards by their widget boxes.</summary>
    public void Reposition()
    {
        if (!mStarted) { repositionNow = true; return; }
        float y = 0f;
        foreach (Transform child in transform)
        {
            if (hideInactive && !child.gameObject.activeInHierarchy) continue;
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
            b.min = Vector3.Scale(b.min, child.localScale);
            b.max = Vector3.Scale(b.max, child.localScale);
            Vector3 pos = child.localPosition;
            pos.x = padding.x - b.min.x;
            pos.y = -y - padding.y - b.max.y;
            child.localPosition = pos;
            y += b.size.y + padding.y * 2f;
        }
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    Vector3 mStart;
    bool mStartSet;

    void Start() { if (!mStartSet) { mStart = transform.localPosition; mStartSet = true; } }

    /// <summary>Back to where it started.</summary>
    public void ResetPosition()
    {
        Start();
        transform.localPosition = mStart;
    }

    /// <summary>Drawing only.</summary>
    public void UpdateScrollbars(bool recalculateBounds) { }
}

public class UIDragObject : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }

    public Transform target;
    public Vector3 scale = Vector3.one;
    public bool restrictWithinPanel = false;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    /// <summary>Moves the target by the delta times the scale.</summary>
    void OnDrag(Vector2 delta)
    {
        if (enabled && target != null) target.localPosition += Vector3.Scale(delta, scale);
    }
}

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    /// <summary>Host side: the object the pointer is over.</summary>
    public static GameObject hoveredObject;

    public static bool IsHighlighted(GameObject go) { return hoveredObject != null && hoveredObject == go; }
}
