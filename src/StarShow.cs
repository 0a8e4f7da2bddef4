/*
 * Grows the object once from MinScale to MaxScale, shaped by ScaleCurve; AnimationTime rises by
 * Speed per second, so a Speed of 2 finishes in half a second.
 */
using UnityEngine;

public class StarShow : MonoBehaviour
{
	public float AnimationTime;
	public float MinScale = 0.001f;
	public float MaxScale = 0.26f;
	public float Speed = 2f;
	public AnimationCurve ScaleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	
	void Start ()
	{
		transform.localScale = new Vector3(MinScale, MinScale, MinScale);
	}
	
	void Update ()
	{
		if (AnimationTime >= 1f)
			return;
		
		AnimationTime += Time.deltaTime * Speed;
		
		var scale = Mathf.Lerp(MinScale, MaxScale, ScaleCurve.Evaluate(AnimationTime));
		
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
