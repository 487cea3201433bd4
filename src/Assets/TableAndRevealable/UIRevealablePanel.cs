using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes by tweening the UIPanel clipRange between CloseState and OpenState.
/// </summary>
[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(TweenVector4Property))]
public class UIRevealablePanel : MonoBehaviour {
	
	UIRevealableTable mTable;
	UIPanel mPanel;

	TweenVector4Property mTweener;
	
	[SerializeField] [HideInInspector]
	bool mIsOpened = false;

	UIPanel Panel {
		get {
			if (mPanel == null) {
				mPanel = gameObject.GetComponent<UIPanel> ();
				// Hard clipping is needed for clipRange to crop the content.
				mPanel.clipping = UIDrawCall.Clipping.HardClip;
			}
			return mPanel;
		}
	}

	public bool IsOpened {
		get { return mIsOpened; }
		set {
			mIsOpened = value;
			
			// Jumps straight to the state without animating.
			Panel.clipRange = mIsOpened ? OpenState : CloseState;
		}
	}

	/// <summary>
	/// Sets the size of the panel when aimed to be opened
	/// </summary>
	/// <value>
	/// x coordinate = center X of the clip range rectangle 
	/// y coordinate = center Y of the clip range rectangle
	/// z coordinate = width of the clip range rectangle
	/// w coordinate = height of the clip range rectangle
	/// </value>
	public Vector4 OpenState {
		get { return mOpen; }
		set {
			mOpen = value;
		}
	}

	/// <summary>
	/// Sets the size of the panel when aimed to be closed
	/// </summary>
	/// <value>
	/// x coordinate = center X of the clip range rectangle 
	/// y coordinate = center Y of the clip range rectangle
	/// z coordinate = width of the clip range rectangle
	/// w coordinate = height of the clip range rectangle
	/// </value>
	public Vector4 CloseState {
		get { return mClose; }
		set {
			mClose = value;
		}
	}

	public Bounds CurrentSize {
		get {
			return new Bounds(new Vector3(Panel.clipRange.x, Panel.clipRange.y, 0f), new Vector3(Panel.clipRange.z, Panel.clipRange.w, 0f));
		}
	}
	[HideInInspector]
	[SerializeField] Vector4 mOpen;
	[SerializeField] [HideInInspector] Vector4 mClose;

	void Awake()
	{
		mPanel = gameObject.GetComponent<UIPanel>();
		mTweener = gameObject.GetComponent<TweenVector4Property>();
	}

	// Use this for initialization
	void Start () {
		 // Expects a parent; if the parent has no UIRevealableTable, the group rules in Open and
		 // Close are skipped.
		 mTable = transform.parent.gameObject.GetComponent<UIRevealableTable>();

		 mPanel.clipping = UIDrawCall.Clipping.HardClip;


		// The tween runs from CloseState to OpenState, so forward play opens and reverse play
		// closes; the parent revealable table lays out again each frame.
		mTweener.enabled = false;
		mTweener.PropertyType = mPanel;
		mTweener.PropertyName = "clipRange";
		mTweener.from = CloseState;
		mTweener.to = OpenState;
		mTweener.updateTable = false;
		mTweener.updateRevealableTable = true;


		if (mIsOpened)
		{
			mTweener.Play(false);
			mTweener.enabled = false;
			mTweener.Reset();
		}


	}

	public void Open()
	{
		mTweener.Play(true);
		mIsOpened = true;



		Debug.Log("Je vais open");
		// With onlyOneOpened, every other open panel is closed after this one starts opening.
		if (mTable != null && mTable.onlyOneOpened)
		{

			Debug.Log ("Je dois être le seul");
			List<UIRevealablePanel> panels = mTable.children;
			foreach (UIRevealablePanel panel in panels)
			{
				if (panel != this && panel.IsOpened)
				{
					panel.Close();
				}
			}
		}
	}
	
	public void Close()
	{
		bool okToClose = true;
		
		// When the table forbids all being closed, this panel closes only if another one is open.
		if (mTable != null && ! mTable.canHaveAllClosed)
		{
            okToClose = false;
            List<UIRevealablePanel> panels = mTable.children;
            foreach (UIRevealablePanel panel in panels)
            {
                if (panel != this && panel.IsOpened)
                {
                    okToClose = true;
                    break;
                }
            }
		}
		if (okToClose)
		{
			mTweener.Play(false);
			// The flag changes as soon as the tween starts, not when it finishes.
			mIsOpened = false;


		}
		
	}
	
	public void RevealOrHide()
	{
		Debug.Log("Revelable click");
		if (mIsOpened)
		{
			Close();
		}else{
			Open();
		}
	}
}
