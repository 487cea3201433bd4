using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in the editor too, so layout updates while editing.
/// </summary>
[ExecuteInEditMode]
public class UIDropDownListPanel : MonoBehaviour
{

	public bool hideInactive = true;

	/// <summary>
	/// How to pad the edges (row, column).
	/// </summary>
	
	public Vector2 padding = Vector2.zero;
	
	/// <summary>
	/// Whether child widgets will be sorted alphabetically.
	/// </summary>
	
	public bool sorted = false;

	/// <summary>
	/// Whether the panel will reposition on the next LateUpdate.
	/// </summary>
	
	public bool repositionNow = false;

	/// <summary>
	/// The opening frame.
	/// </summary>
	
	public Vector2 mask = Vector2.zero;

	public Transform background;
	UITable mTable;

	bool mStarted = false;
	List<Transform> mChildren = new List<Transform>();

	TweenFloatProperty mTweener;
	[SerializeField] [HideInInspector] bool mIsOpened = false;

	/// <summary>
	/// Animation duration
	/// </summary>
	
	float mTweenDuration = 0.45f;

	/// <summary>
	/// Opening fraction from 0 (closed) to 1 (fully open), animated through Overture by
	/// TweenFloatProperty.
	/// </summary>
	[HideInInspector] [SerializeField] float mOverture = 0f;

	UITable Table {
		get {
			if (mTable == null)
				mTable = NGUITools.FindInParents<UITable> (gameObject);
			return mTable;
		}
	}
	
	public bool IsOpened {
		get { return mIsOpened; }
		set { mIsOpened = value; }
	}
	
	public float Overture {
		get { return mOverture; }
		set {
			// Clamped so no more than every child is revealed; every set triggers a relayout.
			mOverture = Mathf.Clamp01 (value);
			Reposition ();
		}
	}
	
	
	void Awake ()
	{
		mTable = NGUITools.FindInParents<UITable> (gameObject);
	}
	
	void Start ()
	{
		mStarted = true;
		Reposition ();
	}

	public static int SortByName (Transform a, Transform b)
	{
		return string.Compare (a.name, b.name);
	}
	
	public List<Transform> children {
		get {
			// Rescans only when the cache is empty; Reposition clears it to force this. The
			// background transform is never treated as an item.
			if (mChildren.Count == 0) {
				Transform myTrans = transform;
				mChildren.Clear ();
				
				for (int i = 0; i < myTrans.childCount; ++i) {
					Transform child = myTrans.GetChild (i);
					if (child && child != background)
						mChildren.Add (child);
				}
				if (sorted)
					mChildren.Sort (SortByName);
			}
			return mChildren;
		}
	}
	

	/// <summary>
	/// Reposition the childs in the Y axis, depending on their own box colliders
	/// </summary>
	/// <param name="pChildren">children.</param>
	void RepositionVariableSize (List<Transform> pChildren)
	{
		// Each child gets an equal share of Overture: with 4 children, 0.6 / 0.25 = 2.4, so two
		// items are fully open and the third is 40% revealed.
		float totalItemsHeight = 1.0f / pChildren.Count;
		

		float currentOverture = mOverture / totalItemsHeight;
		// fully opened items	
		int nbFullItems = Mathf.FloorToInt (currentOverture);
		currentOverture = currentOverture - nbFullItems;	
		
		float current_position = padding.y;
		
		for (int i = 0; i < nbFullItems; ++i) {
			Vector3 pos = pChildren [i].localPosition;
			pos.y = current_position;
			pChildren [i].localPosition = pos;
			
			// Items stack downward by their BoxCollider height, so every child needs a
			// BoxCollider.
			current_position -= pChildren [i].gameObject.GetComponent<BoxCollider> ().size.y;
			
			if (!pChildren [i].gameObject.active) {
				NGUITools.SetActive (pChildren [i].gameObject, true);
			}
		}
		
		// The partly revealed item is raised by its unrevealed height (height times 1 - fraction),
		// so it slides out from under the one above.
		if (nbFullItems < pChildren.Count) {
			float previous_height = pChildren [nbFullItems].gameObject.GetComponent<BoxCollider> ().size.y;
			current_position -= pChildren [nbFullItems].gameObject.GetComponent<BoxCollider> ().size.y * currentOverture;
			
			Vector3 pos2 = pChildren [nbFullItems].localPosition;
			pos2.y = previous_height + current_position;
			pChildren [nbFullItems].localPosition = pos2;


			if (!pChildren [nbFullItems].gameObject.active) {
				NGUITools.SetActive (pChildren [nbFullItems].gameObject, true);
			}
		}
		
		// Items beyond the partial one are deactivated; at Overture 1 there are none.
		for (int i = nbFullItems + 1; i < pChildren.Count; ++i) {
			if (pChildren [i].gameObject.active) {
				NGUITools.SetActive (pChildren [i].gameObject, false);
			}
		}
		
		// Needs a UITable among the parents.
		Table.Reposition ();
	}
	
	/// <summary>
	/// Expend the drop down panel animation
	/// </summary>
	public void Open ()
	{


			// Ignored while a tween is running, so a click mid-animation does nothing.
			if (mTweener == null || !mTweener.enabled) {
				mTweener = TweenFloatProperty.Begin (gameObject, mTweenDuration, this, "Overture");
				mTweener.onFinished = ChangeMode;
			
				mTweener.from = 0f;
				mTweener.to = 1f;

			
			}
	}

	 
	public void Close ()
	{
		if (mTweener == null || !mTweener.enabled) {
				mTweener = TweenFloatProperty.Begin (gameObject, mTweenDuration, this, "Overture");
				mTweener.onFinished = ChangeMode;

				mTweener.from = 1f;
				mTweener.to = 0f;

		}

	}

	/// <summary>
	/// Flips rather than sets, so IsOpened changes only when a tween completes; RevealOrHide sees
	/// the old state until then.
	/// </summary>
	void ChangeMode (UITweener tween)
	{
		mIsOpened = !mIsOpened;
	}
	
	/// <summary>
	/// Will close the panel if opened and open it if closed
	/// </summary>
	public void RevealOrHide ()
	{
		if (mIsOpened) {
			Close ();
		} else {
			Open ();
		}
	}
	
	/// <summary>
	/// Ensure to Open the panel
	/// </summary>
	public void Reveal ()
	{
		if (mIsOpened == false) {
			Open ();
		}
	}
	
	/// <summary>
	/// Ensure to close the panel
	/// </summary>
	public void Hide ()
	{
		if (mIsOpened) {
			Close ();
		}
	}

	/// <summary>
	/// Recalculate the position of the elements
	/// </summary>
	public void Reposition ()
	{
		
		// Before Start, only schedule a relayout for the next LateUpdate.
		if (mStarted) {
			mChildren.Clear ();

			// reposition position
			List<Transform> ch = children;

			if (ch.Count > 0)
				RepositionVariableSize (ch);

			// Fix the background (if any) to wrap the whole group
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);

					if (background != null && ch.Count > 0)
					{

						// Places the background at the first child's position and sizes it to the
						// bounds of all widgets.
						background.localPosition = transform.localPosition + ch[0].localPosition;

						Vector3 boxScale = b.size;

						background.localScale = boxScale;
					}
					
		} else {
			repositionNow = true;
		}
	}

	// position updates
	void LateUpdate ()
	{
		// Check for table positioning
		if (repositionNow) {
			repositionNow = false;
			Reposition ();
		}

		// Keeps the background on the first child every frame, using the cached child list.
		if (background != null && mChildren.Count > 0)
		{
			background.localPosition = transform.localPosition + mChildren[0].localPosition;
		}
	}
}
