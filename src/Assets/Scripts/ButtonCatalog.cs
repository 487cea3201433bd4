/*
 * Flips isFullScreen on each click, unless the inherited hasOverlay is true.
 */
using UnityEngine;

public class ButtonCatalog : InteractionZone {

	public bool isFullScreen = false;

	void OnClick() {
		if (!hasOverlay) {
			isFullScreen = !isFullScreen;
		}
	}
}
