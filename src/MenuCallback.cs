/*
 * Logs a fixed message whenever ButtonClicked is invoked.
 */
using UnityEngine;

public class MenuCallback : MonoBehaviour {

	public void ButtonClicked() {
		Debug.Log("Clicked");
	}
}
