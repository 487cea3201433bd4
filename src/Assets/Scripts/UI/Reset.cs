using UnityEngine;

public class Reset : InteractionZone {

    public GameObject scrollZone;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
		if( !hasOverlay )
		{
			// Order matters: Deplier false, then Cache, then Deplier true; children without these
			// handlers are ignored.
			scrollZone.BroadcastMessage("Deplier",false,SendMessageOptions.DontRequireReceiver);
			scrollZone.BroadcastMessage("Cache",SendMessageOptions.DontRequireReceiver);
			scrollZone.BroadcastMessage("Deplier",true,SendMessageOptions.DontRequireReceiver);
		}
    }
}
