using UnityEngine;

/// <summary>
/// Pinch zoom: two touches change Camera.main's field of view, between MinFOV and MaxFOV.
/// </summary>
public class CameraMovement : MonoBehaviour
{
	public float MinFOV = 15f;
	public float MaxFOV = 60f;

	bool pinching;
	float startDistance, startFOV;

	/// <summary>True from the second touch until every finger is lifted.</summary>
	public bool isHandlingInput() {
		return pinching;
	}

	void Update() {
		var touches = Input.touches;
		if (touches.Length < 2) {
			if (touches.Length == 0 && !Input.GetMouseButton(0)) {
				pinching = false;
			}
			return;
		}
		var distance = Vector2.Distance(touches[0].position, touches[1].position);
		if (!pinching) {
			pinching = true;
			startDistance = distance;
			startFOV = Camera.main.fieldOfView;
			return;
		}
		// Fingers spreading apart zoom in: twice the distance halves the field of view.
		Camera.main.fieldOfView = Mathf.Clamp(startFOV * startDistance / Mathf.Max(distance, 1f), MinFOV, MaxFOV);
	}
}
