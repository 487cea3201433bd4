using UnityEngine;

public class PositionButtonDarkBar : MonoBehaviour {

    public GameObject darkBar;
    public GameObject catalogButton;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        float darkBarX = darkBar.transform.localPosition.x;
        catalogButton.transform.localPosition = new Vector3(darkBarX - 8f, catalogButton.transform.localPosition.y, 0);
	}
}
