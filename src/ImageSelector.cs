/*
 * Shows a row of thumbnail quads built from raw image bytes, lets the player step through them by
 * clicking a quad or with the "ScrollRaw" axis, and reports the chosen image name. setThumbs must
 * run before Update, because Update indexes Selectors; it leaves currentSelector at -1 so the
 * first Update picks index 0, fades in its text and refreshes the arrows and counters. Every frame
 * each quad eases toward a slot relative to the selection and turns toward the main camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageSelector : MonoBehaviour {
	public TextMesh[] ImageCounter;

	public Renderer ArrowLeft;
	public Renderer ArrowRight;

	public Material ArrowEnabled;
	public Material ArrowDisabled;


	public Transform QuadPrefab;

	public string[] Images;
	public int currentSelector;

	List<Transform> Selectors;

	/// <summary>
	/// Images is indexed by carousel position, so it must be at least as long as the thumbnail
	/// array given to setThumbs.
	/// </summary>
	public string getCurrentImage() {
		return Images[currentSelector];
	}

	// Use this for initialization
	void Start () {
	}

	public void setThumbs(byte[][] thumbnails) {
		Selectors = new List<Transform>();
		
		int offset = 0;
		
		foreach(byte[] thumb in thumbnails) {
			Transform g = (Transform)GameObject.Instantiate(QuadPrefab);
            Vector3 originalLocalScale = g.localScale;
            g.parent = transform;
            g.localScale = originalLocalScale;
			// Initial spots only: index 0 at x=20, index 1 at x=25. Update then eases each quad
			// toward its real slot.
			g.localPosition = new Vector3((offset + 4) * 5, 0);
			SelectorQuad q = g.GetComponent<SelectorQuad>();
			q.SetRaw(thumb, string.Empty, string.Empty);
			q.index = offset;
			q.onClick(onImageClick);
			
			Selectors.Add(g);
			
			offset ++;
		}
		currentSelector = -1; //gets set to 0 in update.
	}

	void onImageClick(int index) {
		// The old selection fades out before the index changes. Clicking the already-selected quad
		// fades its text out and straight back in.
		Selectors[currentSelector].GetComponent<SelectorQuad>().HideText();
		if(currentSelector != index)
			currentSelector = index;
		Selectors[currentSelector].GetComponent<SelectorQuad>().ShowText();
		CheckArrows();
	}

	void CheckArrows() {
		if(currentSelector == 0) {
			ArrowLeft.material = ArrowDisabled;
		} else {
			ArrowLeft.material = ArrowEnabled;
		}
		
		if(currentSelector == Selectors.Count - 1) {
			ArrowRight.material = ArrowDisabled;
		} else {
			ArrowRight.material = ArrowEnabled;
		}

		foreach(TextMesh t in ImageCounter)
			t.text = "Image #" + (currentSelector + 1) + " of " + Selectors.Count;
	}

	// Update is called once per frame
	void Update () {
		if(currentSelector == -1) {
			currentSelector = 0;
			Selectors[currentSelector].GetComponent<SelectorQuad>().ShowText();
			CheckArrows();
		}

		if(Input.GetAxis("ScrollRaw") != 0) {
			Selectors[currentSelector].GetComponent<SelectorQuad>().HideText();
			// The raw axis value is cast to int, which truncates toward zero. The result is
			// clamped to 0..Count-1.
			currentSelector += (int)Input.GetAxisRaw("ScrollRaw");
			if(currentSelector < 0)
				currentSelector = 0;
			if(currentSelector >= Selectors.Count)
				currentSelector = Selectors.Count - 1;
			Selectors[currentSelector].GetComponent<SelectorQuad>().ShowText();
			CheckArrows();
		}

		int i = 0;
		foreach(Transform t in Selectors) {
			// With selection 2, quad 0 targets (-10, 0, 4): 5 units apart on x, and 2 units deeper
			// in z per step away from the selection.
			Vector3 targetPos = new Vector3((i - currentSelector) * 5, 0, Mathf.Abs(i - currentSelector) * 2);
			t.transform.localPosition = Vector3.Lerp(t.transform.localPosition, targetPos, 0.1f);

			if(Camera.main != null)
				t.LookAt(Camera.main.transform, Vector3.up);
            // The half turn about Y after LookAt puts the quad's -Z side toward the camera.
            t.Rotate(new Vector3(0, 180, 0));

			i += 1;
		}
	}

}
