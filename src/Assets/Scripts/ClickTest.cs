using UnityEngine;

public class ClickTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Logs each OnClick message this object receives, to check input routing.
	/// </summary>
	void OnClick() {
		Debug.Log("Click");
	}

	
}
