/*
 * Cycles the camera through this object's children, switching every two seconds.
 */
using UnityEngine;

public class TestCameraMovement : MonoBehaviour
{
	public Transform CameraTransform;
	public int CurrentIndex = 0;
	
	private float nextSwitch = 2;
	// Update is called once per frame
	void Update(){
		// Moves 5% of the remaining distance and rotation each frame, so the easing runs faster at
		// higher frame rates.
		CameraTransform.position = Vector3.Lerp(CameraTransform.position,
		                                        transform.GetChild(CurrentIndex).transform.position,
		                                        0.05f);
		CameraTransform.rotation = Quaternion.Slerp(CameraTransform.rotation,
		                                        transform.GetChild(CurrentIndex).transform.rotation,
		                                        0.05f);
		
		nextSwitch -= Time.deltaTime;
		
		if (nextSwitch < 0)
		{
			// Adding 2 instead of resetting keeps any overshoot, so switches stay two seconds
			// apart; the index wraps to 0 after the last child.
			nextSwitch += 2;
			CurrentIndex++;
			if (CurrentIndex >= transform.childCount)
				CurrentIndex = 0;
		}
	}
}
