using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Reads the picture list from StreamingAssets/pictures.txt, one line a picture: its pixel width
/// and height, then the name of its live effect for a live picture. Once it is read, the level's
/// picture grid or thumbnail wall is laid out.
/// </summary>
public class JigsawLoader : MonoBehaviour
{
	public static Vector2[] SceneDimensions;
	public static string[] LiveDefinitions;

	public ControlImageSelector ImageSelector;
	public SceneSelector SceneSelector;

	void Start()
	{
		StartCoroutine(LoadList());
	}

	IEnumerator LoadList()
	{
		var filePath = Path.Combine(Application.streamingAssetsPath, "pictures.txt");
		string text;
		if (filePath.Contains("://"))
		{
			var www = new WWW(filePath);
			yield return www;
			text = System.Text.Encoding.UTF8.GetString(www.bytes);
		}
		else
		{
			text = File.ReadAllText(filePath);
		}

		var dimensions = new List<Vector2>();
		var live = new List<string>();
		foreach (var line in text.Split('\n'))
		{
			var parts = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2)
				continue;
			dimensions.Add(new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture)));
			live.Add(parts.Length > 2 ? parts[2] : string.Empty);
		}
		SceneDimensions = dimensions.ToArray();
		LiveDefinitions = live.ToArray();

		if (ImageSelector != null)
			ImageSelector.SetupPanels();
		if (SceneSelector != null)
			SceneSelector.SetupThumbs();
	}
}
