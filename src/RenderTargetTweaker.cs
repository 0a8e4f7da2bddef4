/*
 * Sets this object's camera to a fixed aspect ratio of 0.728 when it starts.
 */
using UnityEngine;

public class RenderTargetTweaker : MonoBehaviour
{
	void Start ()
    {
        camera.aspect = 0.728f;
	}
	
	void Update ()
    {
	
	}
}
