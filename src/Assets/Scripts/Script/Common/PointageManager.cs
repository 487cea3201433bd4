/*
 * Every frame, turns this object into a line stretched from its own screen point toward the main
 * camera's projection of Target.
 */
using UnityEngine;

public class PointageManager : MonoBehaviour {
	
	private Vector3 mTarget;
	private Vector3 mDirection;
	
	public Vector3 Target 
	{ 
		get{ return mTarget; }
		set { 
			mTarget = value; 
			Debug.Log ("New Label pos " + mTarget);
			Vector3 posScreen =Camera.main.WorldToScreenPoint(mTarget);
			Debug.Log ("Button pos " + posScreen);
		}  
	 }
	
	// Use this for initialization
	void Start () {
		mDirection = new Vector3(-1,0,0);
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos1 = Camera.main.WorldToScreenPoint(mTarget);
		Vector3 pos2 = UICamera.currentCamera.WorldToScreenPoint(this.transform.position);
		
		pos1.z = 0;
		pos2.z = 0;
		Vector3 direction = pos1 - pos2;
		// The angle is unsigned, so the sign of cross.z picks the rotation side. Example: a target
		// straight above gives direction (0, d), angle 90 and cross.z = -d, so the z rotation is
		// -90, the x scale is d pixels and the height stays 24.
		float angle = Vector3.Angle(mDirection,direction);
		Vector3 cross = Vector3.Cross(mDirection,direction);
		
		this.transform.localScale = new Vector3(direction.magnitude,24,1);
        this.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sign(cross.z) * angle);
		
	}
}
