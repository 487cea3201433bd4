/*
 * On a click with no overlay, shows the credit window with all its children and calls
 * SetOverlay(true) on every InteractionZone under the objects in objetToDisable.
 */
using UnityEngine;

public class ShowCredit : InteractionZone {

    public GameObject[] objetToDisable;

    public GameObject creditWindow;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
		    
	}
    
    void OnClick() 
    {
    	if( ! hasOverlay ) {
			creditWindow.SetActiveRecursively(true);
			foreach(GameObject go in objetToDisable) {
				InteractionZone[] iz = go.GetComponentsInChildren<InteractionZone>();
				foreach(InteractionZone i in iz) {
					i.SetOverlay(true);
				}
			}
		}
    }
}
