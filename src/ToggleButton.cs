/*
 * On click, flips the global boolean setting named GlobalBool.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {
	public string GlobalBool = string.Empty;

	void OnMouseUpAsButton() {
		GlobalSettings.toggleBool(GlobalBool);
	}
}
