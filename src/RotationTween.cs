/*
 * Rotates the transform from startRotation to targetRotation by Slerp. The blend factor is the
 * curve's value at the elapsed time, so the curve sets both the timing and any overshoot.
 */
using UnityEngine;

public class RotationTween : MonoBehaviour
{
    public Vector3 startRotation;
    public bool inheritStartRotation = false;
    public Vector3 targetRotation;
    public AnimationCurve tweenTime;

    public float currentTime = 0;
    public float destroyTime = 0;

    private Quaternion _start;
    private Quaternion _end;

	// Use this for initialization
	void Start () {
        if (inheritStartRotation)
            startRotation = transform.localEulerAngles;
        _start = Quaternion.Euler(startRotation);
        _end = Quaternion.Euler(targetRotation);
	}
	
	// Update is called once per frame
	void Update () {
        currentTime += Time.deltaTime;
        // When destroyTime is positive, the component removes itself once that time has passed;
        // the GameObject stays.
        if (destroyTime > 0 && currentTime > destroyTime)
            Destroy(this);
        transform.localRotation = Quaternion.Slerp(_start, _end, tweenTime.Evaluate(currentTime));
	}
}
