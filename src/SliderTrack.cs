/*
 * Forwards a mouse press on the track to the button, starting a drag.
 */
using UnityEngine;

public class SliderTrack : MonoBehaviour {
	public SliderButton button;
	
	void OnMouseDown() {
		button.OnMouseDown();
	}
}
