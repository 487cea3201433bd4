using UnityEngine;

[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]
public class CameraZoneScale : MonoBehaviour {
	
	public Transform LeftMenu;
	public Transform BottomMenu;
	public bool RescaleNow = false;
	public bool ContinuousRescale = false;
	// Use this for initialization
	void Start () {
		this.Rescale ();
	}
	
	/// <summary>
	/// Fits the camera viewport, as screen fractions, to the area right of the left menu and above
	/// the bottom menu. The menu width is forced to 332.
	/// </summary>
	void Rescale ()
	{
		// Obtention des dimensions du menu de gauche
		Bounds boundsMenu = NGUIMath.CalculateRelativeWidgetBounds(this.LeftMenu);
		boundsMenu.size = new Vector3(332f,boundsMenu.size.y,boundsMenu.size.z);
		// Obtention des dimensions du menu du bas
		Bounds boundsBottomMenu = NGUIMath.CalculateRelativeWidgetBounds(this.BottomMenu);
		// Calcul du facteur X de scal
		float scaleX = (boundsMenu.size.x - this.LeftMenu.transform.localPosition.x)/Screen.width;
		float scaleY = boundsBottomMenu.size.y/Screen.height;
		// Correction du rect de la camera
		this.camera.rect = new Rect(scaleX,scaleY,1f-scaleX,1-scaleY);
	}
	
	
	// Update is called once per frame
	void LateUpdate () {
		if(RescaleNow)
		{
			// RescaleNow resets after one rescale unless ContinuousRescale keeps it set.
			RescaleNow = this.ContinuousRescale;
			this.Rescale ();
		}
	}
}
