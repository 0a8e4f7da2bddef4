/*
 * Shows one thumbnail on its renderer with title and subtitle text meshes, and passes its index to
 * a registered callback when clicked. Text starts hidden. ShowText and HideText either set alpha
 * at once or run a 16-step fade coroutine, stopping any running fade first so only one fade is
 * active. Content comes from raw bytes through SetRaw, or from a pack file whose YAML supplies the
 * name and image count through SetPack.
 */
using UnityEngine;
using System.Collections;

public class SelectorQuad : MonoBehaviour {
	public TextMesh[] title;
	public TextMesh[] subtitle;

	/// <summary>
	/// Set by the owner; this value is what the click callback receives.
	/// </summary>
	public int index;

	public delegate void onSelect(int index);
	private onSelect selectedCallback;

	// Use this for initialization
	void Start () {
		HideText(true);
	}

	public void SetPack(JigsawPackFile pack) {
		// LoadImage resizes the texture to the decoded image, so 512x1024 is only the starting
		// size.
		Texture2D thumb = new Texture2D(512, 1024);
		thumb.LoadImage(pack.getThumbBytes());
		renderer.material.mainTexture = thumb;

		SimpleYaml yaml = new SimpleYaml(pack.getYaml());

		foreach (TextMesh t in title)
			t.text = yaml.values["name"];

		foreach (TextMesh t in subtitle)
			t.text = yaml.values["image_count"] + " Images";
	}

	public void SetRaw(byte[] thumbBytes, string title, string subtitle) {
		Texture2D thumb = new Texture2D(512, 1024);
		thumb.LoadImage(thumbBytes);
		renderer.material.mainTexture = thumb;

		foreach (TextMesh t in this.title)
			t.text = title;

		foreach (TextMesh t in this.subtitle)
			t.text = subtitle;
	}

	public void onClick(onSelect callback) {
		selectedCallback = callback;
	}

	/// <summary>
	/// A faded hide keeps the renderers on so the fade can be seen; fadeText turns them off once
	/// the fade finishes.
	/// </summary>
	public void HideText(bool instant = false) {
		if(instant) {
			foreach(TextMesh t in title) {
				t.renderer.enabled = false;
				t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, 0);
			}
			foreach(TextMesh t in subtitle) {
				t.renderer.enabled = false;
				t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, 0);
			}
		} else {
			foreach(TextMesh t in title)
				t.renderer.enabled = true;
			foreach(TextMesh t in subtitle)
				t.renderer.enabled = true;

			// Fades are started by name, which is what lets these string-based stops cancel them.
			StopCoroutine("fadeTextIn");
			StopCoroutine("fadeTextOut");
			StartCoroutine("fadeTextOut");
		}
	}

	public void ShowText(bool instant = false) {
		if(instant) { 
			foreach(TextMesh t in title) {
				t.renderer.enabled = true;
				t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, 1);
			}
			foreach(TextMesh t in subtitle) {
				t.renderer.enabled = true;
				t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, 1);
			}
		} else {
			foreach(TextMesh t in title)
				t.renderer.enabled = true;
			foreach(TextMesh t in subtitle)
				t.renderer.enabled = true;

			StopCoroutine("fadeTextIn");
			StopCoroutine("fadeTextOut");
			StartCoroutine("fadeTextIn");
		}
	}

	IEnumerator fadeTextOut() {
		return fadeText(1, 0, 16, false);
	}

	IEnumerator fadeTextIn() {
		return fadeText(0, 1, 16, true);
	}

	IEnumerator fadeText(float from, float to, int steps, bool enabledOnComplete) {
		// Step is ±1/16 = 0.0625, one step per frame. Float sums may miss the end value, so the
		// last step is snapped after the loop.
		float step = (to - from) / steps;

		if(from < to) {
			for(float f = from; f <= to; f += step) {		
				foreach(TextMesh t in title)
					t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, Mathf.Max(t.renderer.material.color.a, f));
				foreach(TextMesh t in subtitle)
					t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, Mathf.Max(t.renderer.material.color.a, f));
				yield return new WaitForEndOfFrame();
			}
		} else {
			for(float f = from; f >= to; f += step) {		
				foreach(TextMesh t in title)
					t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, Mathf.Min(t.renderer.material.color.a, f));
				foreach(TextMesh t in subtitle)
					t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, Mathf.Min(t.renderer.material.color.a, f));
				yield return new WaitForEndOfFrame();
			}
		}

		// Snap to the exact end alpha, then set renderer visibility for that end state.
		foreach(TextMesh t in title) {
			t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, to);
			t.renderer.enabled = enabledOnComplete;
		}
		foreach(TextMesh t in subtitle) {
			t.renderer.material.color = new Color(t.renderer.material.color.r, t.renderer.material.color.g, t.renderer.material.color.b, to);
			t.renderer.enabled = enabledOnComplete;
		}
	}	

	/// <summary>
	/// Unity sends this when the mouse is released over the same collider it was pressed on.
	/// Nothing happens until onClick has set a callback.
	/// </summary>
	void OnMouseUpAsButton() {
		if(selectedCallback != null)
			selectedCallback(index);
	}
}
