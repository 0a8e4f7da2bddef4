using UnityEngine;

/// <summary>
/// Removes the Animation component once it stops playing; after that the null check returns early.
/// </summary>
public class DisableAnimationOnComplete : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if(animation == null) return;
		Debug.Log(animation.clip.name);
		if(!animation.isPlaying)
		{
			Debug.Log ("Destroying animation");
			Destroy(animation);
		}
	}
}
