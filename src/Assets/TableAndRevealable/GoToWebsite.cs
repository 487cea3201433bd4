/*
 * Opens a fixed web page on click unless an overlay covers the zone.
 */
using UnityEngine;

public class GoToWebsite : InteractionZone{
	
	
	void Start () {
	}
	
	
	void Update () {
	}

	void OnClick(){
		if (!hasOverlay){
			Application.OpenURL("http://www.satellite-operator.example/");
		}
	}
	
	
}
