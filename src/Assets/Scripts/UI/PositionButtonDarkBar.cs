using UnityEngine;

public class PositionButtonDarkBar : MonoBehaviour {

    public GameObject darkBar;
    public GameObject catalogButton;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        float tmp = darkBar.transform.localPosition.x;
        float tmp2 = darkBar.transform.localScale.x;
        catalogButton.transform.localPosition = new Vector3(tmp - 8f, catalogButton.transform.localPosition.y, 0);
	}
}
