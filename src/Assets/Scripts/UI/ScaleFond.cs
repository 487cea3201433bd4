using UnityEngine;

public class ScaleFond : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Fills the screen below a 44-unit band, refreshed each frame.
        transform.localPosition = new Vector3(Screen.width / 2, -44, 0);
        transform.localScale = new Vector3(Screen.width, Screen.height - 44, 1);
	}
}
