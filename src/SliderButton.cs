/*
 * Lets a slider knob be dragged along its parent's local x between minX and maxX, and maps its
 * position each frame to currentPercent and to currentValue between min and max. A press turns
 * stageCollider on for the length of the drag; releasing the mouse button turns it off. Clamping
 * and mapping run every frame, even without a drag.
 */
using UnityEngine;


public class SliderButton : MonoBehaviour {
	public float maxX;
	public float minX;
	public float currentPercent;

	public float min;
	public float max;
	public float currentValue;

	public Camera cam;
	public GameObject stageCollider;

	public bool dragging = false;
	// Use this for initialization
	void Start () {
	
	}

	public void OnMouseDown() {
		if(dragging)
			return;
		stageCollider.SetActive(true);
		dragging = true;
	}


	// Update is called once per frame
	void Update () {
		Vector3 pos = transform.localPosition;
		if(dragging) {
			Ray camRay = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit camHit;
			if (Physics.Raycast (camRay, out camHit, 100.0f)) {
				Debug.DrawLine(camHit.point, camRay.origin, Color.red);
				// Only the x of the hit point, converted into the parent's local space, is used.
				pos.x = transform.parent.worldToLocalMatrix.MultiplyPoint(camHit.point).x;
			}
			if(!Input.GetMouseButton(0)) {
				dragging = false;
				stageCollider.SetActive(false);
			}
		} 
		if(pos.x < minX)
			pos.x = minX;
		if(pos.x > maxX)
			pos.x = maxX;

		// Example: minX -1, maxX 1 and x 0 give 0.5; with min 10 and max 20 that gives 15.
		currentPercent = (pos.x - minX) / (maxX - minX);
		currentValue = min + currentPercent * (max - min);

		transform.localPosition = pos;
	}
}
