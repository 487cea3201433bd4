/*
 * Orbits a camera around a target transform from touch gestures: one-finger drags change yaw and
 * pitch, pinches change distance, and two-finger drags shift a pan offset. Gesture handlers write
 * only the ideal values, and the setters clamp distance and pitch. Apply runs from Start and from
 * every LateUpdate, moves the current values toward the ideal ones (smoothly or at once) and
 * rebuilds the camera's rotation and position. Input is ignored below a pixel height and left of a
 * pixel width, both set in Start, and the fullscreen button lifts the width limit.
 */
using UnityEngine;

public class CameraManipulation : InteractionZone {

  	public enum PanMode { Disabled, OneFinger, TwoFingers }

  	public Transform target;

  	public float initialDistance = 10.0f;
  	public float minDistance = 1.0f;
  	public float maxDistance = 20.0f;
  	public float yawSensitivity = 80.0f;
  	public float pitchSensitivity = 80.0f;
	public bool clampPitchAngle = true;
  	public float minPitch = -20.0f;
  	public float maxPitch = 80.0f;
	public bool allowPinchZoom = true;
	public float pinchZoomSensitivity = 2.0f;
	public bool smoothMotion = true;
	public float smoothZoomSpeed = 3.0f;
	public float smoothOrbitSpeed = 10.0f;
	public bool allowPanning = false;
	public bool invertPanningDirections = false;
	public float panningSensitivity = 1.0f;
	public bool smoothPanning = true;
	public float smoothPanningSpeed = 8.0f;
	public Transform panningPlane;
	public ButtonCatalog buttonFullscreen;
	public bool isHD = false;
	public Transform earthOffsetNode;
	/// <summary>
	/// Pixel thresholds set in Start: 331 and 39, doubled when isHD. Gestures compare the mouse
	/// position against them.
	/// </summary>
	private int largueurBandeBleu;
	private int hauteurBandeGrise;
	/// <summary>
	/// Time of the last applied two-finger pan; the one-finger drag handler ignores drags within
	/// 0.25 s of it.
	/// </summary>
	private float lastPanTime;
	
	private float yaw;
	private float pitch;
	
	private float distance = 10.0f;
	/// <summary>
	/// Targets written by gestures and setters; Apply moves yaw, pitch, distance and panOffset
	/// toward them.
	/// </summary>
	private float idealDistance;
	private float idealYaw;
	private float idealPitch;
	private Vector3 idealPanOffset = Vector3.zero;
	private Vector3 panOffset = Vector3.zero;
  	/// <summary>
  	/// Read by Apply only while ManualUpdate is set, to compute a new ideal yaw.
  	/// </summary>
  	public float EarthRelativePosition{get;set;}
	public bool ManualUpdate { get; set; }
	public float Distance
	{
		get { return distance; }
	}
	
	public float IdealDistance
	{
		get { return idealDistance; }
		set
		{
			// With the defaults, setting 25 stores 20 and setting 0.5 stores 1.
			idealDistance = Mathf.Clamp(value, minDistance, maxDistance);
		}
	}
	
	public float Yaw
	{
		get { return yaw; }
	}
	
	public float IdealYaw
	{
		get { return idealYaw; }
		set
		{
			idealYaw = value;
		}
	}
	
	public float Pitch
	{
		get { return pitch; }
	}
	
	public float IdealPitch
	{
		get { return idealPitch; }
		set
		{
			// Clamps only when clampPitchAngle is set; IdealYaw has no limit at all.
			idealPitch = (clampPitchAngle ? ClampAngle(value, minPitch, maxPitch) : value);
		}
	}

	public Vector3 IdealPanOffset
	{
		get { return idealPanOffset; }
		set
		{
			idealPanOffset = value;
		}
	}
	
	public Vector3 PanOffset
	{
		get { return panOffset; }
	}
	
	void  Start ()
	{
		
		largueurBandeBleu = 331;
		hauteurBandeGrise =39; 
		if(isHD)
		{
			largueurBandeBleu = 662;
			hauteurBandeGrise = 78; 
		}
		

		if (!panningPlane)
			panningPlane = transform;
		
		Vector3 e = transform.eulerAngles;
		// An assignment chain passes on the raw value, not the setter's clamped result, so an x
		// angle of 90 leaves pitch at 90 and IdealPitch at 80, and the camera eases to 80.
		distance = IdealDistance = initialDistance;
		yaw = IdealYaw = e.y;
		pitch = IdealPitch = e.x;
		
		if (rigidbody)
			rigidbody.freezeRotation = true;

		this.EarthRelativePosition = 0f;
		this.ManualUpdate = false;

		Apply();
	}
	
	void  OnEnable ()
	{
		// Each subscription needs its matching removal in OnDisable, or the static events keep
		// calling a disabled component.
		FingerGestures.OnDragMove += FingerGestures_OnDragMove;
		FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
		FingerGestures.OnTwoFingerDragMove += FingerGestures_OnTwoFingerDragMove;
	}
	
	void  OnDisable ()
	{
		FingerGestures.OnDragMove -= FingerGestures_OnDragMove;
		FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
		FingerGestures.OnTwoFingerDragMove -= FingerGestures_OnTwoFingerDragMove;
	}
	
	void  FingerGestures_OnDragMove ( Vector2 fingerPos , Vector2 delta  )
	{
		// Orbiting needs the pointer right of the width threshold or fullscreen, above the height
		// threshold, and no overlay.
		if  (Input.mousePosition.x > largueurBandeBleu || buttonFullscreen.isFullScreen  == true){

			if(Input.mousePosition.y > hauteurBandeGrise && hasOverlay == false){
				// Workaround: prevent the earth from moving after a panning gesture
				if (Time.time - lastPanTime < 0.25f)
						return;
				
				if (target){
					// A 10-pixel horizontal drag at sensitivity 80 adds 10 × 80 × 0.02 = 16 to the
					// ideal yaw. Pitch is subtracted, so an upward drag lowers it.
					IdealYaw += delta.x * yawSensitivity * 0.02f;
					IdealPitch -= delta.y * pitchSensitivity * 0.02f;
				}
			}
		
		}
	}
	
	void  FingerGestures_OnPinchMove ( Vector2 fingerPos1 , Vector2 fingerPos2 , float delta  )
	{
		if(hasOverlay == false){
			if (Input.mousePosition.x > largueurBandeBleu && Input.mousePosition.y > hauteurBandeGrise){
				if (allowPinchZoom){
							// A pinch delta of 2 at sensitivity 2 brings the ideal distance 4
							// closer, and the setter stops it at minDistance.
							IdealDistance -= delta * pinchZoomSensitivity;
						}
			}else{
				// Left of the width threshold, zoom works only in fullscreen.
				if(Input.mousePosition.y > hauteurBandeGrise && buttonFullscreen.isFullScreen == true && allowPinchZoom == true){
					IdealDistance -= delta * pinchZoomSensitivity;
				}
			}
		}
	}
	
	void  FingerGestures_OnTwoFingerDragMove ( Vector2 fingerPos , Vector2 delta  )
	{
		if(hasOverlay == false){
			if (Input.mousePosition.x > largueurBandeBleu ){

				if(Input.mousePosition.y > hauteurBandeGrise  ){
									if (allowPanning){
										// The negative factor moves the offset against the finger
										// direction along the panning plane's axes;
										// invertPanningDirections flips it.
										Vector3 panning = -0.02f * panningSensitivity * (panningPlane.right * delta.x + panningPlane.up * delta.y);

										if (invertPanningDirections)
											IdealPanOffset -= panning ;
										else
											IdealPanOffset += panning ;
					
										// Starts the 0.25 s window in which one-finger drags are
										// ignored.
										lastPanTime = Time.time;
									}
				}
			}else{
				if(Input.mousePosition.y > hauteurBandeGrise && buttonFullscreen.isFullScreen == true && allowPanning == true){
					Vector3 panning = -0.02f * panningSensitivity * (panningPlane.right * delta.x + panningPlane.up * delta.y);
					
					if (invertPanningDirections)
						IdealPanOffset -= panning ;
					else
						IdealPanOffset += panning ;
					
					lastPanTime = Time.time;

				}
			}
		}
	}
	
	/// <summary>
	/// Immediately updates camera position and rotation. Useful if you need up-to-date values straight after scripted changes to orbit properties.
	/// </summary>
	private void Apply()
	{
		if (smoothMotion)
		{
			// The lerp factor is frame time times speed. At 60 fps with a zoom speed of 3 it is
			// 0.05, which closes 5% of the remaining gap each frame. Mathf.Lerp caps the factor at
			// 1 on long frames.
			distance = Mathf.Lerp(distance, IdealDistance, Time.deltaTime * smoothZoomSpeed);
			yaw = Mathf.Lerp(yaw, IdealYaw, Time.deltaTime * smoothOrbitSpeed);
			pitch = Mathf.Lerp(pitch, IdealPitch, Time.deltaTime * smoothOrbitSpeed);
		}
		else
		{
			distance = IdealDistance;
			yaw = IdealYaw;
			pitch = IdealPitch;
		}

		if (smoothPanning)
			panOffset = Vector3.Lerp(panOffset, idealPanOffset, Time.deltaTime * smoothPanningSpeed);
		else
			panOffset = idealPanOffset;

		// manual update after a click
		if(this.ManualUpdate)
		{
			// This runs after the lerp, so the new ideal yaw moves the current yaw only from the
			// next call. Clearing the flag makes it happen once per request.
			this.IdealYaw = - EarthRelativePosition + (earthOffsetNode.localEulerAngles.y - 90);
			this.IdealPitch = 0f;
			this.ManualUpdate = false;
		}

		// Rotation is set first because the position uses the new forward vector to step back
		// distance units from target plus pan offset.
		transform.rotation = Quaternion.Euler(pitch, yaw, 0);

		transform.position = target.position + panOffset - distance * transform.forward;
	}
	
	void  LateUpdate ()
	{
		Apply();
	}
	
	/// <summary>
	/// Wraps by 360 once and then clamps. With the defaults, 370 becomes 10 and stays 10, while
	/// -400 becomes -40 and clamps to -20.
	/// </summary>
	static float ClampAngle ( float angle , float min , float max  )
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		
		
		return Mathf.Clamp(angle, min, max);
	}
	
	public void ResetPanning()
	{
		// Resets the ideal offset, so with smoothPanning the camera glides back rather than
		// jumping.
		IdealPanOffset = Vector3.zero;
	}

}
