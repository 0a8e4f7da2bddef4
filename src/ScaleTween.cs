/*
 * Each frame, sets a uniform local scale from the curve, evaluated at the elapsed time.
 */
using UnityEngine;

public class ScaleTween : MonoBehaviour
{
    public AnimationCurve localScale;

    public float currentTime = 0;

    void Update ()
    {
        currentTime += Time.deltaTime;
        float scale = localScale.Evaluate(currentTime);
        transform.localScale = new Vector3(scale,scale,scale);
	}
}
