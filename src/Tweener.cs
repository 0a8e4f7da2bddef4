/*
 * On click, moves ObjectToMove from where it is at that moment to FinalPosition over
 * TweenTimeSeconds with a cubic ease-out, in local or world space, yielding once per frame and
 * snapping to the end.
 */
using UnityEngine;
using System.Collections;
using TinyTween;

public class Tweener : MonoBehaviour {
	public Transform ObjectToMove;
	public Vector3 FinalPosition;
	public bool LocalPosition = true;

	public float TweenTimeSeconds = 1f;

	IEnumerator OnMouseUpAsButton() {
		Vector3 start = LocalPosition ? ObjectToMove.localPosition : ObjectToMove.position;

		float multiplier = 1f / TweenTimeSeconds;

		// Progress grows by frame time divided by the duration. Example: a 0.5 s tween at 60 fps
		// advances about 0.033 a frame.
		for(float i = 0; i < 1; i += Time.deltaTime * multiplier) {
			if(LocalPosition) {
				ObjectToMove.localPosition = Vector3.Lerp(start, FinalPosition, ScaleFuncs.CubicEaseOut(i));
			} else {
				ObjectToMove.position = Vector3.Lerp(start, FinalPosition, ScaleFuncs.CubicEaseOut(i));
			}
			yield return new WaitForEndOfFrame();
		}
		// The loop stops short of 1, so the final position is set directly.
		if(LocalPosition) {
			ObjectToMove.localPosition = FinalPosition;
		} else {
			ObjectToMove.position = FinalPosition;
		}
	}
}
