using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This script will automatically position its child objects using the specified arrangement.
/// </summary>

[ExecuteInEditMode]
public class UIRevealableTable : MonoBehaviour
{
	/// <summary>
	/// Down stacks rows toward negative local y and Up toward positive y.
	/// </summary>
	public enum Direction
	{
		Down,
		Up
	}

    public delegate void OnReposition();

	public int columns = 0;				// 0 means endless
	public Direction direction = Direction.Down;
    public bool sorted = false;
    public bool repositionNow = false;
    public bool keepWithinPanel = false;

	/// <summary>
	/// Padding around each object. If objects have equal size (for example name labels), try padding of 0.1 to make it look nicer.
	/// </summary>

	public Vector2 padding = Vector2.zero;

	/// <summary>
	/// By default the table component will hide inactive children when positioning its child objects.
	/// </summary>

	public bool hideInactive = true;

	/// <summary>
	/// Cached child panels. The children getter rebuilds the list only when it is empty, and
	/// Reposition clears it first.
	/// </summary>
	List<UIRevealablePanel> mChildren = new List<UIRevealablePanel>();
	UIPanel mPanel;
	UIDraggablePanel mDrag;
	bool mStarted = false;

    public bool onlyOneOpened = false;
    public bool canHaveAllClosed = false;
    public OnReposition onReposition;

    public static int SortByName(UIRevealablePanel a, UIRevealablePanel b) { return string.Compare(a.name, b.name); }

	/// <summary>
	/// Get a sorted list of children.
	/// </summary>

	public List<UIRevealablePanel> children
	{
		get
		{
			// Refills only on an empty cache, so children added later are missed until the list is
			// cleared.
			if (mChildren.Count == 0) 
            {
				Transform myTrans = transform;
				mChildren.Clear();
                for (int i = 0; i < myTrans.childCount; ++i)
                {
                    Transform child = myTrans.GetChild(i);
                    UIRevealablePanel panel = child.gameObject.GetComponent<UIRevealablePanel>();

                    if (child && (!hideInactive || child.gameObject.active))
                    {
                        // A child without a UIRevealablePanel gets wrapped in a new "-parent"
                        // object. Being added last under this transform, the wrapper is reached
                        // later in the loop.
                        if (panel == null)
                        {
                            GameObject go = new GameObject(child.name + "-parent");
                            go.transform.parent = transform;
                            panel = go.AddComponent<UIRevealablePanel>();

                            // Reparenting takes the child out of this transform, so the next
                            // sibling moves into index i.
                            child.parent = go.transform;
                            --i; continue; // the wrapper, now last, is listed when the loop reaches it
                        }

						mChildren.Add(panel);
					}
				}
                // Sorts by GameObject name, so wrappers sort by their "-parent" names.
                if (sorted)
                    mChildren.Sort(SortByName);
			}
			return mChildren;
		}
	}

	/// <summary>
	/// Position the widgets according to their individual sizes.
	/// </summary>

	void RepositionVariableSize ( List<UIRevealablePanel> children)
	{
		float start_x = 0f, start_y = 0f;
		// With columns = 0 everything goes in one line. Example: 5 children and columns = 2 gives
		// cols = 3 and rows = 2.
		int cols = (columns > 0) ? children.Count / columns + 1 : 1;
		int rows = (columns > 0) ? columns : children.Count;

		Bounds[,] bounds = new Bounds[cols, rows];
		Bounds[] boundsForRows = new Bounds[rows];
		Bounds[] boundsForCols = new Bounds[cols];

		int x = 0;
		int y = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			UIRevealablePanel t = children[i];
            Bounds b = t.CurrentSize;
            Vector3 scale = t.transform.localScale;
			
			// Bounds are scaled by the child's local scale so spacing follows its scaled size.
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[y, x] = b;
			// The first pass only collects per-line extents. The second pass places each item
			// against them.
			boundsForRows[x].Encapsulate(b);
			boundsForCols[y].Encapsulate(b);

			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}

		x = 0;
		y = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i].transform;
			Bounds b = bounds[y, x];
			Bounds br = boundsForRows[x];
            Bounds bc = boundsForCols[y];
			Vector3 pos = t.localPosition;
			// extents.x - center.x is -b.min.x, so pos.x works out to start_x - br.min.x +
			// padding.x. Example: start_x 0, br.min.x -10 and padding 5 give 15.
			pos.x = start_x + b.extents.x - b.center.x;
			pos.x += b.min.x - br.min.x + padding.x;
			
            switch (direction)
            {
                case Direction.Down: pos.y = -start_y - b.extents.y - b.center.y; pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f; break;
                case Direction.Up: pos.y = start_y + b.extents.y - b.center.y; pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y; break;
            }

			start_x += br.max.x - br.min.x + padding.x * 2f;
			t.localPosition = pos;

			// Wrapping never happens when columns is 0. Otherwise x restarts and y advances by the
			// line height plus padding on both sides.
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
				start_x = 0f;
				start_y += bc.size.y + padding.y * 2f;
			}
		}
	}

	/// <summary>
	/// Reposition the children.
	/// </summary>

	public void Reposition ()
	{
		// Before Start only the flag is set; LateUpdate performs the reposition later.
		if (mStarted)
		{
			Transform myTrans = transform;

			// Force 'hideInactive' to always refresh everything
			mChildren.Clear();
			List<UIRevealablePanel> ch = children;

			if (ch.Count > 0)
				RepositionVariableSize(ch);

			// Panel constraint applies only without a draggable panel. With one, its scrollbars
			// are refreshed instead.
			if (mPanel != null && mDrag == null)
				mPanel.ConstrainTargetToBounds(myTrans, true);

			if (mDrag != null)
				mDrag.UpdateScrollbars(true);
		}
		else repositionNow = true;
	}

	/// <summary>
	/// Position the grid's contents when the script starts.
	/// </summary>

	void Start ()
	{
		mStarted = true;
		// Both stay null unless keepWithinPanel is set, and then Reposition skips both steps.
		if (keepWithinPanel) { mPanel = NGUITools.FindInParents<UIPanel>(gameObject); mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject); }
		Reposition();
	}

	void LateUpdate ()
	{
		// onReposition fires only for flag-driven repositions, never for direct Reposition calls.
		if (repositionNow)
        { 
                repositionNow = false;
                Reposition();

                if (onReposition != null)
                    onReposition();
            
        }
	}
}
