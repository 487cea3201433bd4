using UnityEngine;

public class Scale_Background : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Scales uniformly, only upward: width 1000 on a 2000 screen doubles both axes; the height
        // check then uses the enlarged y.
        if (transform.localScale.x < Screen.width)
        {
            transform.localScale = transform.localScale * (Screen.width / transform.localScale.x);
        }
        if (transform.localScale.y < Screen.height)

        {
            transform.localScale = transform.localScale * (Screen.height / transform.localScale.y);
        }
	}
	
	// Update is called once per frame
	void Update () {
	}
}
