using UnityEngine;

public class CenterCadreCharact : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame to follow screen resizes. Integer division drops the half pixel on odd
		// sizes.
		transform.localPosition = new Vector3(Screen.width/2,Screen.height/2, 0);
	}
}
