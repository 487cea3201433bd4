using UnityEngine;

public class SetPositionDropDownButton : MonoBehaviour {

    public UIPanel PreviousPanel;
    public float offset;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        // Follows the previous panel's y in its parent's space, minus its clip height, plus
        // offset, refreshed each frame.
        transform.localPosition = new Vector3(transform.localPosition.x, PreviousPanel.transform.localPosition.y + PreviousPanel.transform.parent.localPosition.y - PreviousPanel.clipRange.w + offset, transform.localPosition.z);
    }
}
