using UnityEngine;

public class TestImpulse : MonoBehaviour
{
	public Vector2 impulse;

	// Use this for initialization
	void Start ()
	{
		rigidbody2D.AddForce(impulse);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Force is added every frame, on top of the push given in Start.
		rigidbody2D.AddForce(impulse);
		Debug.Log("My velocity is: " + rigidbody2D.velocity.magnitude);
	}
}
