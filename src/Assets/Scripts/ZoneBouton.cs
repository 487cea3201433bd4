/*
 * Holds an on/off state that starts true in Start and flips on each click.
 */
using UnityEngine;

public class ZoneBouton : MonoBehaviour {

	public bool currentState;

	void Start () {
		currentState = true;
	}

	void OnClick() {
		currentState = !currentState;
	}
}
