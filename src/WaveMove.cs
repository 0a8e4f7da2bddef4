/*
 * Sways the object along local X and Z with independent sine waves; speeds are radians per second,
 * amounts are peak offsets, and Y stays 0.
 */
using UnityEngine;

public class WaveMove : MonoBehaviour
{
	public float speedX = 0f;
	public float speedY = 0f;
	public float xAmount = 0f;
	public float yAmount = 0f;
	
	private float curX = 0f;
	private float curY = 0f;

	// Update is called once per frame
	void Update ()
	{
		curX += speedX * Time.deltaTime;
		curY += speedY * Time.deltaTime;
		transform.localPosition = new Vector3(Mathf.Sin(curX) * xAmount,
		                                      0,
		                                      Mathf.Sin(curY) * yAmount);
	}
}
