using UnityEngine;

public class PositionBoutonDone : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Re-pinned every frame at (Screen.width - 8, -8), so it follows resolution changes.
		this.transform.localPosition = new Vector3(Screen.width-8,-8,0);
	}
}
