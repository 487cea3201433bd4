using UnityEngine;

public class PositionTitre : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Integer division, recomputed each frame: a 1025-pixel width puts the title at x = 512.
        transform.localPosition = new Vector3(Screen.width / 2, -11, 0);
	}
}
