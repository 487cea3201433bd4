/*
 * On a click with no overlay, shows the help window with all its children and calls
 * SetOverlay(true) on every InteractionZone under the objects in objetToDisable.
 */
using UnityEngine;

public class ShowHelp : InteractionZone {

    public GameObject[] objetToDisable;
    public GameObject helpWindow;
    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnClick()
    {
	    if( ! hasOverlay ) {
		    helpWindow.SetActiveRecursively(true);
		    foreach( GameObject go in objetToDisable ) {
				InteractionZone[] iz = go.GetComponentsInChildren<InteractionZone>();
				foreach(InteractionZone i in iz) {
					i.SetOverlay(true);
				}
		    }
		}
    }
}
