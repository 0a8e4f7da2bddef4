/*
 * Every LateUpdate sets the local position to the target's world position times Multiplier plus
 * Offset.
 */
using UnityEngine;

public class LocalFollowTransform : MonoBehaviour 
{
	public Transform GlobalTarget;	
	
	public Vector3 Offset;
	public float Multiplier;
	
	void LateUpdate () 
	{
		transform.localPosition = GlobalTarget.transform.position * Multiplier + Offset;
	}
}
