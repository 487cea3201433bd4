/*
 * Slides a tabbed panel along one axis inside its clipping UIPanel, between an open edge and a
 * closed edge. Pages are the direct children carrying UITabPage, and OrderPages shows only the
 * current one. ToggleTabPanel, called with a header's object, opens on that page, closes when the
 * current header is clicked again, or switches pages while staying open. Dragging goes through
 * UIDragObject limited to the chosen axis, and a release after a drag snaps to an edge with a
 * tween.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIDragObject))]
public class UITabPanel : MonoBehaviour
{
    public enum DragMode
    {
        HORIZONTAL,
        VERTICAL,
        NONE
    }

    /// <summary>
    /// Serialized but hidden; change it through DraggableMode so the drag component is
    /// reconfigured.
    /// </summary>
    [HideInInspector][SerializeField]private DragMode mDragMode = DragMode.HORIZONTAL;
    [SerializeField][HideInInspector]private bool mOpened = false;

    public bool reorderNow;
    public bool sorted = false;
    private bool hasDragged = false;

    #region Property
    public DragMode DraggableMode { get { return mDragMode; } set { mDragMode = value; UpdateDragMode(); } }
    /// <summary>
    /// Setting opened jumps to the matching edge without animation.
    /// </summary>
    public bool opened { get { return mOpened; } set { mOpened = value; UpdateState(false); } }
    #endregion

    private UIPanel Panel { get { if (mPanel == null) mPanel = UIPanel.Find(transform, false); return mPanel; } }
    private UIDragObject Drag { get { if (mDrag == null) mDrag = GetComponent<UIDragObject>(); return mDrag; } }
    private UIPanel mPanel;
    private UIDragObject mDrag;

    private bool mStarted = false;
    private UITabPage mCurrentPage;

    public static int SortByName(Component a, Component b) { return string.Compare(a.name, b.name); }

    private List<UITabPage> mPages = new List<UITabPage>();

    /// <summary>
    /// Get a sorted list of pages.
    /// </summary>
    public List<UITabPage> Pages
    {
        get
        {
            // The cache is rebuilt only when empty; OrderPages clears it first so added or removed
            // children are picked up.
            if (mPages.Count == 0)
            {
                Transform myTrans = transform;
                mPages.Clear();
                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform child = myTrans.GetChild(i);
                    UITabPage p = child.gameObject.GetComponent<UITabPage>();

                    if (p != null)
                    {
                        mPages.Add(p);
                    }
                }
                if (sorted) mPages.Sort(SortByName);
            }
            return mPages;
        }
    }

    void OnPress(bool isPressed)
    {
        // The panel's own collider is off for the whole press and back on at release.
        if (collider != null)
            collider.enabled = !isPressed;
        // Only a release that followed at least one OnDrag snaps the panel; a plain click leaves
        // it in place.
        if (!isPressed && hasDragged)
        {
            UpdatePosition();
            hasDragged = false;
        }
    }

    void OnDrag(Vector2 delta)
    {
        hasDragged = true;
    }

    /// <summary>
    /// Worked horizontal example with clipRange x = 0 and z = 400: wid = 200. If the content spans
    /// -230 to 100, dx1 = -200 + 230 = 30 (align left edges) and dx2 = 200 - 100 = 100 (align right
    /// edges). The panel was closed and |30| &lt; 100, so it opens, moving 30 in 30 / 200 * 0.5 =
    /// 0.075 s. A panel that was open always goes to the closed edge here.
    /// </summary>
    private void UpdatePosition()
    {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(Panel.cachedTransform, transform);

        TweenPosition tweener = null;
        float duration = 0.5f;

        switch (mDragMode)
        {
            case DragMode.HORIZONTAL:
                float wid = Panel.clipRange.z * 0.5f;
                float dx1 = Panel.clipRange.x - wid - b.min.x;
                float dx2 = Panel.clipRange.x + wid - b.max.x;
                mOpened = (!mOpened && Mathf.Abs(dx1) < dx2);
                float dto = mOpened ? dx1 : dx2;
                float strength2 = Mathf.Abs(dto) / wid;

                tweener = TweenPosition.Begin(gameObject, (duration * strength2), transform.localPosition + new Vector3(dto, 0f, 0f));
                break;

            case DragMode.VERTICAL:
                float hgt = Panel.clipRange.w * 0.5f;
                float dy1 = Panel.clipRange.y - hgt - b.min.y;
                float dy2 = Panel.clipRange.y + hgt - b.max.y;
                mOpened = (!mOpened && Mathf.Abs(dy1) < dy2);
                float dyo = mOpened ? dy1 : dy2;
                float strength1 = Mathf.Abs(dyo) / hgt;

                tweener = TweenPosition.Begin(gameObject, (duration * strength1), transform.localPosition + new Vector3(0f, dyo, 0f));
                break;
        }
        // EaseInOut is set right after Begin, so the snap starts and ends gently.
        if (tweener != null) tweener.method = UITweener.Method.EaseInOut;
    }


    /// <summary>
    /// Moves to the edge for the current mOpened: open aligns the content's min edge with the
    /// clip's min edge, and closed aligns its max edge with the clip's max edge. Animated moves
    /// take 1 s per half-width of distance; otherwise the offset is added at once. NONE leaves the
    /// position unchanged.
    /// </summary>
    public void UpdateState(bool pWithAnimation)
    {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(Panel.cachedTransform, transform);

        TweenPosition tweener = null;
        float duration = 1f;

        switch (mDragMode)
        {
            case DragMode.HORIZONTAL:
                float wid = Panel.clipRange.z * 0.5f;
                float dx1 = 0;
                if (mOpened) dx1 = Panel.clipRange.x - wid - b.min.x;
                else dx1 = Panel.clipRange.x + wid - b.max.x;

                if (pWithAnimation)
                {
                    float strength2 = Mathf.Abs(dx1) / wid;

                    tweener = TweenPosition.Begin(gameObject, (duration * strength2), transform.localPosition + new Vector3(dx1, 0f, 0f));
                }
                else
                    transform.localPosition += new Vector3(dx1, 0f, 0f);
                break;

            case DragMode.VERTICAL:
                float hgt = Panel.clipRange.w * 0.5f;
                float dy1 = 0;
                if (mOpened) dy1 = Panel.clipRange.y - hgt - b.min.y;
                else dy1 = Panel.clipRange.y + hgt - b.max.y;

                if (pWithAnimation)
                {
                    float strength1 = Mathf.Abs(dy1) / hgt;
                    tweener = TweenPosition.Begin(gameObject, (duration * strength1), transform.localPosition + new Vector3(0f, dy1, 0f));
                }
                else
                    transform.localPosition += new Vector3(0f, dy1, 0f);
                break;
            case DragMode.NONE:
                break;
        }
        if (tweener != null) tweener.method = UITweener.Method.EaseInOut;
    }

    /// <summary>
    /// scale limits drag movement to one axis, restrictWithinPanel keeps the content inside the
    /// clip, and DragEffect.None adds no effect after release.
    /// </summary>
    public void UpdateDragMode()
    {
        switch (mDragMode)
        {
            case DragMode.HORIZONTAL:
                Drag.enabled = true;
                Drag.scale = new Vector3(1f, 0f, 0f);
                break;

            case DragMode.VERTICAL:
                Drag.enabled = true;
                Drag.scale = new Vector3(0f, 1f, 0f);
                break;
            case DragMode.NONE:
                Drag.enabled = false;
                break;
        }
        Drag.restrictWithinPanel = true;
        Drag.dragEffect = UIDragObject.DragEffect.None;
    }

    /// <summary>
    /// Before Start it only sets reorderNow, so LateUpdate runs it later. Pages are deactivated and
    /// given z 10, 20, 30 and so on in list order; the current page is then reactivated and set to
    /// z 0, apart from the rest in depth.
    /// </summary>
    private void OrderPages()
    {
        if (mStarted)
        {
            mPages.Clear();
            List<UITabPage> ch = Pages;
            float depth = 10f;

            foreach (UITabPage item in ch)
            {
                item.ActivatedPage = false;
                item.transform.localPosition = Vector3.Scale(item.transform.localPosition, new Vector3(1, 1, 0));
                item.transform.localPosition += new Vector3(0, 0, depth);
                depth += 10;
            }
            mCurrentPage.ActivatedPage = true;
            mCurrentPage.transform.localPosition = Vector3.Scale(mCurrentPage.transform.localPosition, new Vector3(1, 1, 0));
        }
        else reorderNow = true;
    }


    /// <summary>
    /// pOnglet must carry a UITabHeader whose Page link already exists, which OrderPages sets up at
    /// Start.
    /// </summary>
    public void ToggleTabPanel(GameObject pOnglet)
    {
        UITabHeader t = pOnglet.GetComponent<UITabHeader>();
        if (!mOpened)
        {
            mCurrentPage = t.Page;
            OrderPages();
            mOpened = true;
            UpdateState(true);
        }
        else
        {
            // Clicking the same header while open closes the panel; another header swaps pages
            // without moving it.
            if (mCurrentPage.Header == t)
            {
                mOpened = false;
                UpdateState(true);
            }
            else
            {
                mCurrentPage = t.Page;
                OrderPages();
            }
        }
    }



    void Start()
    {
        mStarted = true;
        List<UITabPage> pages = Pages;
        
        // Requires at least one child UITabPage; the first one, after any sorting, starts as
        // current.
        mCurrentPage = pages[0];
        OrderPages();
    }

    void LateUpdate()
    {
        if (reorderNow)
        {
            reorderNow = false;
            OrderPages();
        }
    }
}
