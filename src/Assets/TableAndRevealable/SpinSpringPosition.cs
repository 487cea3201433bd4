using UnityEngine;


/// <summary>
/// Springs UIPieMenu.AbsoluteDeltaStart toward target, then snaps onto it, notifies listeners and
/// disables itself.
/// </summary>
public class SpinSpringPosition : IgnoreTimeScale
{
	public UIPieMenu PieMenu;

	/// <summary>
	/// The speed of the spring. Higher value means faster motion.
	/// </summary>
	
	public float strength = 10f;
	
	/// <summary>
	/// Target position towards which the object will tween.
	/// </summary>
	
	public float target = 0f;
	
	/// <summary>
	/// Whether this spring will ignore the time scale.
	/// </summary>
	
	public bool ignoreTimeScale = false;
	
	/// <summary>
	/// Who to inform when the spring finishes.
	/// </summary>
	
	public GameObject eventReceiver;
	
	/// <summary>
	/// Function to call when the spring finishes.
	/// </summary>
	
	public string callWhenFinished;
	
	public delegate void OnFinished (SpinSpringPosition spin);
	public OnFinished onFinished;
	float mThreshold = 0f;

	void Start () { }
	
	/// <summary>
	/// Advance toward the specified target.
	/// </summary>
	
	void Update ()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta(): Time.deltaTime;
		
		// Zero marks a fresh run: the stop threshold becomes 0.1% of the starting distance, so 50
		// degrees to go gives 0.05.
		if (mThreshold == 0f) mThreshold = (target - PieMenu.AbsoluteDeltaStart) * 0.001f;

		PieMenu.AbsoluteDeltaStart = NGUIMath.SpringLerp (PieMenu.AbsoluteDeltaStart, target, strength, delta);

		// Once within the threshold, snap exactly onto target so the spring ends instead of
		// creeping forever.
		if (Mathf.Abs(mThreshold) >= Mathf.Abs(target - PieMenu.AbsoluteDeltaStart))
		{
			PieMenu.AbsoluteDeltaStart = target;
			
			if (onFinished != null)
                onFinished(this);
			
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);

			// Disabling stops Update; Begin re-enables the component and clears the threshold.
			enabled = false;
		}
	}
	
	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	
	static public SpinSpringPosition Begin (GameObject go, float pos, float strength)
	{
		SpinSpringPosition comp = go.GetComponent<SpinSpringPosition>();
		if (comp == null) comp = go.AddComponent<SpinSpringPosition>();
		comp.PieMenu = go.GetComponent<UIPieMenu>();
		comp.target = pos;
		comp.strength = strength;
		// Clears any earlier callback, so callers must assign onFinished after Begin returns.
		comp.onFinished = null;

		// A running spring keeps its threshold, so retargeting mid-run still measures against the
		// first distance.
		if (!comp.enabled)
		{
			comp.mThreshold = 0f;
			comp.enabled = true;
		}
		return comp;
	}

}
