using UnityEngine;

/// <summary>
/// This class must be in interaction with the UICamera.
/// Adding this specific class to a panel will tell it to IGNORE all the events of trigger that can pass through it, 
/// especially when an overlay is present. This will enable the player to interact with content at another layer if 
/// the content is covered by a GUI element
/// </summary>
public class InteractionZone : MonoBehaviour {

	/// <summary>
	/// Set through SetOverlay; subclasses read it to ignore clicks while an overlay covers the
	/// zone.
	/// </summary>
	public bool hasOverlay = false;
	
	public void SetOverlay(bool choice) {
		hasOverlay = choice;
	}
}
