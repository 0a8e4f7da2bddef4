/*
 * Shows a web-loaded image on a quad seen by LiveCamera and chooses which Live child effect of
 * that camera is active. Start loads ImagePath if it is set and applies Effect. LoadImage(path)
 * uses the stored ImageWidth and ImageHeight, so SetWidth and SetHeight must come first.
 */
using UnityEngine;
using System.Collections;

public class WebPreviewer : MonoBehaviour
{
	public Camera LiveCamera;
	public Renderer LiveQuad;
	public string Effect;
	public string ImagePath;
	public float ImageWidth;
	public float ImageHeight;
	
	// Use this for initialization
	void Start() {
		if (ImagePath != string.Empty)
			StartCoroutine(LoadImage(ImagePath, ImageWidth, ImageHeight));
		
		SetLiveEffect(Effect);
	}

	public void SetWidth(float width)
	{
		ImageWidth = width;
	}

	public void SetHeight(float height)
	{
		ImageHeight = height;
	}

	public void LoadImage(string path)
	{
		ImagePath = path;
		StartCoroutine(LoadImage(ImagePath, ImageWidth, ImageHeight));
	}

	/// <summary>
	/// Returns a comma-joined list of child names starting with "Live", or an empty string when there
	/// is none.
	/// </summary>
	public string getEffects()
	{
		string r = string.Empty;
		for (var i = 0; i < LiveCamera.transform.childCount; i++)
		{
			var child = LiveCamera.transform.GetChild(i).gameObject;
			if (child.name.StartsWith("Live"))
				r += child.name + ",";
		}
		// Drops the trailing comma; an empty result is returned as is, so Substring never gets a
		// length of -1.
		return r.Length == 0 ? r : r.Substring(0, r.Length - 1);
	}

	public IEnumerator LoadImage(string path, float width, float height)
	{
		WWW www = new WWW(path);
		yield return www;
		LiveQuad.material.mainTexture =  www.texture;
		LiveCamera.gameObject.SetActive(true);
		// With 1600 by 900, the aspect is about 1.78, so the quad and this object are scaled to
		// about 17.8 by 10.
		LiveCamera.aspect = width / height;
		var iScale = new Vector3(10f * LiveCamera.aspect, 10f, 10f);
		LiveQuad.transform.localScale = iScale;
		transform.localScale = iScale;
	}

	public void SetLiveEffect(string definition)
	{
		for (var i = 0; i < LiveCamera.transform.childCount; i++)
		{
			var child = LiveCamera.transform.GetChild(i).gameObject;
			// An exact name match is switched on even without the Live prefix; other Live children
			// are switched off, and the rest are left alone.
			if (child.name == definition)
				child.SetActive(true);
			else if (child.name.StartsWith("Live"))
				child.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
