using UnityEngine;

public class FondNoirScale : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Reapplied every frame so the scale follows resolution changes; z stays zero.
        this.transform.localScale = new Vector3(Screen.width, Screen.height, 0);

	}
}
