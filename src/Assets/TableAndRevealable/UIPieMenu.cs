using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIPieMenu : IgnoreTimeScale
{
    /// <summary>
    /// Values are angles in degrees, counter-clockwise from East.
    /// </summary>
    public enum StartPosition {
		North = 90,
		East = 0,
		South = -90,
		West = 180
	}
	public enum WheelingMode { LOOP, CLAMP }
	
	/// <summary>
	/// Where to start displaying the first children
	/// </summary>
	public StartPosition StartPos = StartPosition.North;
	/// <summary>
	/// Max arc to cover all the items of the pie menu
	/// </summary>
	public float ArcMax = 360f;
	/// <summary>
	/// Min arc to cover all the items of the pie menu
	/// </summary>
	public float ArcMin;
	/// <summary>
	/// Distance between the center of the pie menu and the center of one item
	/// </summary>
	public float Size;
	/// <summary>
	/// Number of items to be displayed. The rest will be hidden
	/// </summary>
	public int NbVisibleItem;
	/// <summary>
	/// How to fell when reach the borders.
	/// </summary>
	public WheelingMode Mode;
	/// <summary>
	/// Minimum distance between the center of two visible items. The size of the item
	/// plus the minimum distance will be used to determine how many visible items you can 
	/// have given the Size of the pie menu.
	/// </summary>
	public float MinRadiusItem = 18;
	
	/// <summary>
	/// Whether to ensure the stop result to always finish in a specific position
	/// </summary>
	public bool ForceStep = false;
	/// <summary>
	/// The momentum amount applied when the wheeling ends. The higher the value, the greater the distance travelled.
	/// </summary>
	public float momentumAmount = 35f;
	
	/// <summary>
	/// Whether child widgets will be sorted alphabetically.
	/// </summary>
	
	public bool Sorted = false;

    /// <summary>
    ///  Optional delegate called when the menu is re-positioned.
    /// </summary>
	
	public delegate void OnReposition ();

    public OnReposition onReposition;
    
    /// <summary>
	/// Whether to hide or not inactive children
	/// </summary>
	
	public bool HideInactive = true;
	
	/// <summary>
	/// Whether the pie menu will reposition since the next LateUpdate
	/// </summary>
	public bool RepositionNow = false;
	
	List<UIPieMenuItem> mChildren = new List<UIPieMenuItem>();
	
	Plane mPlane;
	
	bool mStarted;
	
	Vector3 mMomentum = Vector3.zero;
	
	bool mPressed = false;
	
	float mStepPie;

    float mDeltaStart;

    float mAbsoluteDeltaStart;

	bool mFirstStep;
	
	int mItemStart;

	int mNbVisible;

    private float mArc;

	Vector3 mLast;

    private float mTweenDuration;
	
	/// <summary>
	/// Offset within one step, kept in the range 0 to mStepPie; crossing an edge moves mItemStart
	/// by one item and wraps the offset. With a 30° step, -5 becomes 25 and the next item leads.
	/// </summary>
	public float DeltaStart
	{
		get{ return mDeltaStart; }
		set
		{
			if (mFirstStep)
			{
				if (value < 0)
					mDeltaStart = mStepPie + value;
				
				mFirstStep = false;
			}
			else
			{
				if (value < 0)
				{								
					++mItemStart;
					// Max(1, …) avoids a modulo by zero when there are no children.
					mItemStart = mItemStart % Mathf.Max(1, children.Count);
					mDeltaStart = mStepPie + value;
				}
				else if (value > mStepPie)
				{
					--mItemStart;
					mItemStart = mItemStart % Mathf.Max(1, children.Count);
					mDeltaStart = value - mStepPie;
				}
				else 
				{
					mDeltaStart = value;
				}
			}
			
			Reposition ();
		}
	}
	
	/// <summary>
	/// Unwrapped total rotation; setting it forwards only the difference to DeltaStart, so
	/// SpinSpringPosition can spring a continuous value.
	/// </summary>
	public float AbsoluteDeltaStart
	{
		get { return mAbsoluteDeltaStart; }
		set
		{
			float delta = value - mAbsoluteDeltaStart;
			mAbsoluteDeltaStart = value;
			
			DeltaStart += delta;
		}
	}
	
	/// <summary>
	/// Compares two items by name.
	/// </summary>
	/// <returns>The result of the string comparison of the two names.</returns>
	/// <param name="a">The first item.</param>
	/// <param name="b">The second item.</param>
	public static int SortByName(UIPieMenuItem a, UIPieMenuItem b) { return string.Compare(a.name, b.name); }
	
	/// <summary>
	/// Update the widget position given a distance and a angle
	/// </summary>
	/// <param name="pWidget">The UIWidget to Update the position</param>
	/// <param name="pDistance">Distance from the center of the pie menu to the center of the item UIWidget</param>
	/// <param name="pAngle">Angle to set the position.</param>
	public static void updateWidget(UIPieMenuItem pWidget, float pDistance, float pAngle)
	{
		// Angle in degrees: 0 points along +x, 90 along +y.
		pWidget.transform.localPosition = new Vector3(Mathf.Cos(Mathf.Deg2Rad * pAngle),
		                                                       Mathf.Sin(Mathf.Deg2Rad * pAngle),
		                                                       0f) * pDistance;
	}
	
	/// <summary>
	/// Gets all children UIPieMenuItem of the pie and fills the list of elements
	/// </summary>
	/// <value>The list of children UIPieMenuItem</value>
	public List<UIPieMenuItem> children
	{
		get {
			// Rescans only when the cache is empty; with HideInactive, inactive children are
			// skipped, and children without UIPieMenuItem are never listed.
			if (mChildren.Count == 0)
			{
				Transform myTrans = transform;
				mChildren.Clear();
				
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform child = myTrans.GetChild(i);
					UIPieMenuItem item = child.gameObject.GetComponent<UIPieMenuItem>();
					if (child)
					{
						if (! HideInactive || child.gameObject.active)
						{
                        	if (item != null) mChildren.Add(item);
						}
					}
				}
				if (Sorted) mChildren.Sort(SortByName);
			}
			return mChildren;
		}
	}
	
    /// <summary>
    ///  calculate the step of the radial menu (depending on the number of visible items and the angle of the menu)
    /// </summary>
	void updateStep()
    {
        // Each item spans 2·asin(MinRadiusItem / Size): 18 and 36 give 60°, so a 360° arc fits 6.
        // Size must be at least MinRadiusItem or Asin returns NaN.
        mArc = ArcMax - ArcMin;
        // Calculate the angle that the widget take in the hoop
		float AngleItem = 2f * Mathf.Asin(MinRadiusItem / Size) * Mathf.Rad2Deg;

		// Calculate what's the max of item we can have given the Radius of each item
		int nbItemMax = Mathf.FloorToInt(Mathf.Abs(mArc) / AngleItem);

		mNbVisible = Mathf.Min(NbVisibleItem, nbItemMax);
		mNbVisible = Mathf.Min(mNbVisible, children.Count);
		mNbVisible = Mathf.Max(1, mNbVisible);

        // n visible items span n-1 steps, so 5 items over 180° are 45° apart; Max(1, …) keeps a
        // single item from dividing by zero.
        mStepPie = mArc / Mathf.Max(1, mNbVisible - 1);
    }
	
	void RepositionVariableSize (List<UIPieMenuItem> children)
	{
		//first angle
		float delta_angle = ArcMin + mDeltaStart - mStepPie;
		
		foreach (UIPieMenuItem child in children)
		{
			child.HideItem();
		}

		int current_index = mItemStart - 1;
		for (int i = 0; i < mNbVisible + 1; ++i)
		{
			// Adding the count before the modulo keeps the index non-negative when mItemStart has
			// gone below zero.
			current_index += children.Count;
			current_index %= children.Count;

			children[current_index].ShowItem();

            updateWidget(children[current_index], Size, delta_angle);

            delta_angle += mStepPie;
            ++current_index;
		}
	}
	
	
	public void Reposition ()
	{


		// Before Start, only schedule a relayout for the next LateUpdate.
		if (mStarted)
		{
			mChildren.Clear();
			List<UIPieMenuItem> ch = children;

			// update step based on the visible items
			updateStep();

			if (ch.Count > 0) RepositionVariableSize(ch);
		}
		else 
		{
			RepositionNow = true;
		}
	}
	
	
	void OnPress (bool pressed)
	{
		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			
			// Stores the drag anchor where the ray hits this object's collider; the menu needs a
			// collider to be dragged.
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			RaycastHit hit;
			
			if (collider.Raycast(ray, out hit, Mathf.Infinity))
			{
				mLast = hit.point;
			}
		}
	}
	
	void OnDrag (Vector2 delta)
	{
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            RaycastHit hit;
            if (collider.Raycast(ray, out hit, Mathf.Infinity))
            {
                Vector3 now = mLast - transform.position;
                Vector3 then = hit.point - transform.position;

                // Vector3.Angle is unsigned; the z of the normalized cross product gives the turn
                // direction, positive for counter-clockwise in the XY plane.
                float delta_angle = Vector3.Angle(now, then);
                Vector3 cross = Vector3.Cross(now, then);
                cross.Normalize();
                delta_angle *= cross.z;

                // Momentum builds from each drag angle, scaled by momentumAmount (35 gives 0.35
                // per degree), and is released in LateUpdate once the press ends.
                mMomentum = Vector3.Lerp(mMomentum, mMomentum + Vector3.one * delta_angle * (0.01f * momentumAmount), 0.67f);

                RollPie(delta_angle);

                mLast = hit.point;
            }

	}
	
	public bool RestrictWithinBounds(bool instant)
	{
        // If the offset exceeds mItemStart steps by more than 0.001, springs AbsoluteDeltaStart
        // back by that amount, or with instant only stops the momentum. Returns whether a
        // correction was needed.
        float nbrad = DeltaStart - mItemStart*mStepPie;
        if (nbrad > 0.001f)
        {
            if (!instant)
            {
                // Begin clears onFinished, so the callback is assigned afterwards.
                SpinSpringPosition sp = SpinSpringPosition.Begin(gameObject, mAbsoluteDeltaStart - nbrad, 13f);
                sp.onFinished = InitSpinSpring;
            }
            else mMomentum = Vector3.zero;

            return true;
        }
	

		return false;
	}

    private void InitSpinSpring(SpinSpringPosition spin)
    {
        Debug.Log("Init spinspring");
        // Writes the field directly so the baseline resets without moving DeltaStart.
        mAbsoluteDeltaStart = 0f;
        mMomentum = Vector3.zero;
            
    }

    void RollPie(float pDeltaAngle)
	{
        DeltaStart += pDeltaAngle;
	}
	
	void Start()
	{
		mStarted = true;
		mDeltaStart = 0f;
		mAbsoluteDeltaStart = 0f;
		mFirstStep = false;
		mItemStart = 0;
		mTweenDuration = 0.8f;
		Reposition();
	}
	
	
	
	void LateUpdate ()
	{
		// Check for table positioning
		if (RepositionNow)
		{
			RepositionNow = false;
			Reposition();

			if (onReposition != null) onReposition();
		}
		
		// Real-time delta, so momentum still decays when the time scale is zero.
		float delta = this.UpdateRealTimeDelta();
		if (! mPressed)
		{
			if (mMomentum.magnitude > 0.0001f)
			{

                // SpringDampen shrinks momentum with strength 9 and returns this frame's travel;
                // its x drives the rotation.
                Vector3 off = NGUIMath.SpringDampen(ref mMomentum, 9f, delta);

                RollPie(off.x);
				RestrictWithinBounds(false);
				// Returning skips the second dampen below, so momentum is not dampened twice in
				// one frame.
				return;
			}
			else mMomentum = Vector3.zero;
		}
			
		// Momentum also decays while pressed, so holding the menu still bleeds off speed.
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
	}
}
