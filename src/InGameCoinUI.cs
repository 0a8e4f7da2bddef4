/*
 * Shows coins earned in the current level as "+N coins" on child TextMeshes. Start treats the
 * placed position as visible and parks the panel one unit up; each Refresh restarts a coroutine
 * that slides it in if hidden, eases the number to GameSettings.currentLevelCoins, waits three
 * seconds and slides it out.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class InGameCoinUI : MonoBehaviour
{
	int numCoins = 0;
	bool shown = false;
	
	Vector3 VisiblePosition;
	Vector3 InvisiblePosition;
	
	void Start()
	{
		VisiblePosition = transform.localPosition;
		InvisiblePosition = VisiblePosition + Vector3.up;
		transform.localPosition = InvisiblePosition;
		
		shown = false;
		
		foreach(TextMesh mesh in GetComponentsInChildren<TextMesh>())
		{
			mesh.text = "+" + numCoins.ToString("N0", CultureInfo.InvariantCulture) + " coins";
		}
	}
	
	public void Refresh()
	{
		int finalValue = GameSettings.currentLevelCoins;
		// -1 in currentLevelCoins means there is no value to show, so the panel stays as is.
		if (finalValue == -1) return;
		if (finalValue == numCoins) return;
		// Stopping the running tween lets a new total restart from the value shown so far, since
		// numCoins is updated each frame.
		StopAllCoroutines();
		StartCoroutine(TweenCoins(finalValue));
	}
	
	IEnumerator TweenCoins(int finalValue)
	{
		// The local copy keeps the start value fixed while this.numCoins changes each frame.
		int numCoins = this.numCoins;
		if (!shown)
		{
			for (float t = 0; t < 1; t += Time.deltaTime)
			{
				float t0 = t - 1f;
				float curValue = t0 * t0 * t0 + 1f;
				transform.localPosition = Vector3.Lerp(InvisiblePosition, VisiblePosition, curValue);
				yield return new WaitForEndOfFrame();
			}
			
			shown = true;
		}
		
		TextMesh[] meshes = GetComponentsInChildren<TextMesh>();
		
		float delta = finalValue - numCoins;
		for (float t = 0; t < 1; t += Time.deltaTime)
		{
			float t0 = t - 1f;
			float curValue = delta * (t0 * t0 * t0 + 1f) + numCoins;
			foreach(var mesh in meshes)
			{
				mesh.text = "+" + curValue.ToString("N0", CultureInfo.InvariantCulture) + " coins";
			}
			this.numCoins = (int)curValue;
			yield return new WaitForEndOfFrame();
		}
		this.numCoins = finalValue;
		foreach(var mesh in meshes)
		{
			mesh.text = "+" + this.numCoins.ToString("N0", CultureInfo.InvariantCulture) + " coins";
		}
		
		// wait 3 seconds and hide
		yield return new WaitForSeconds(3);
		
		shown = false;
		for (float t = 0; t < 1; t += Time.deltaTime)
		{
			float t0 = t - 1f;
			float curValue = t0 * t0 * t0 + 1f;
			transform.localPosition = Vector3.Lerp(VisiblePosition, InvisiblePosition, curValue);
			yield return new WaitForEndOfFrame();
		}
	}
}
