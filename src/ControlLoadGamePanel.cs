/*
 * A saved-game tile. Setup parses the file name for the date, scene id and piece count, and shows
 * them with the scene thumbnail. Delete and select taps go to the LoadMenuPopulator with the full
 * path.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class ControlLoadGamePanel : MonoBehaviour {

	public UITexture ImageTexture;
	public UILabel Label;
	
	string filename;
	DateTime date;	
	
	int SceneId;
	int NumPieces;
	
	LoadMenuPopulator populator;
	
	public void Setup(LoadMenuPopulator populator, string filename)
	{
		this.populator = populator;
		this.filename = filename;
		
		var finfo = new FileInfo(filename);
		
		// The name, minus its four-character extension, splits on '-' into nine fields. The first
		// field is unused; then come year after 2000, month, day, hour, minute and second, then
		// scene id and piece count. A non-numeric field makes int.Parse throw.
		var parts = finfo.Name.Substring(0, finfo.Name.Length - 4).Split('-');
		
		if(parts.Length != 9)
		{
			//Invalid load file
			Debug.Log("Invalid save file!");
			Destroy(gameObject);
			return;
		}		
		
		date = new DateTime(2000 + int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]),
			int.Parse(parts[4]), int.Parse(parts[5]), int.Parse(parts[6]));
		
		SceneId = int.Parse(parts[7]);
		NumPieces = int.Parse(parts[8]);
		
		StartCoroutine(LoadThumbnail(SceneId));
		
		Label.text = NumPieces + " pieces\n" + date.ToString("dd MMM HH:mm");		
	}
	
	public void Delete()
	{
		populator.PromptDelete(filename);
	}
	
	public void Select()
	{
		populator.Load(filename);
	}	
	
	IEnumerator LoadThumbnail(int id)
	{
		Debug.Log("Loading thumbnail: " + id);
		var filePath = Path.Combine(Application.streamingAssetsPath, "thumbs/" + id.ToString() + ".jpg");
		
		if(filePath.Contains("://"))
		{
			var www = new WWW(filePath);
			yield return www;
		
			ImageTexture.mainTexture = www.texture;
		}
		else
		{
			var imageBytes = File.ReadAllBytes(filePath);
			
			var newTex = new Texture2D(256, 256);		
			newTex.LoadImage(imageBytes);
			imageBytes = null;
			
			ImageTexture.mainTexture = newTex;
		}
	}
}
