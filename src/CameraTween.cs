/*
 * Eases this object toward one of two transforms after each frame's updates, using targetAlt while
 * the right mouse button is held and target otherwise.
 */
using UnityEngine;

public class CameraTween : MonoBehaviour {

	public Transform target;
	public Transform targetAlt;
	public float transitionSpeed = 0.1f;

	// Use this for initialization
	void Start () {
		
	}
	
	void LateUpdate () {
		if(Input.GetMouseButton(1))
		{
			// Each frame closes a transitionSpeed fraction of the remaining gap.
			transform.position = Vector3.Lerp(transform.position, targetAlt.transform.position, transitionSpeed);
			transform.rotation = Quaternion.Slerp(transform.rotation, targetAlt.transform.rotation, transitionSpeed);
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, target.transform.position, transitionSpeed);
			transform.rotation = Quaternion.Slerp(transform.rotation, target.transform.rotation, transitionSpeed);
		}
	}
}
