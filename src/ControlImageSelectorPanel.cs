/*
 * One thumbnail tile of the image grid. Setup records the owning selector and scene id, starts the
 * thumbnail load, sizes the texture and shows either the earned stars or the unlock price. Select
 * hands the stored id back to the selector.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Globalization;

public class ControlImageSelectorPanel : MonoBehaviour {

	public UISprite Star1;
	public UISprite Star2;
	public UISprite Star3;
	public GameObject[] StarBackgrounds;
	
	public UILabel UnlockLabel;
	
	public UITexture ImageTexture;
	ControlImageSelector selector;
	int sceneId;
	
	public void Setup(ControlImageSelector parentSelector, int ThumbnailId, float aspect)
	{
		selector = parentSelector;	
		sceneId = ThumbnailId;
		StartCoroutine(LoadThumbnail(ThumbnailId));
		// aspect is height over width, and the longer side is fixed at 128: 2.0 gives 64 by 128,
		// and 0.75 gives 128 by 96.
		if(aspect > 1.0f)
		{
			ImageTexture.width = Mathf.RoundToInt(128.0f / aspect);
			ImageTexture.height = 128;
			
		}
		else
		{
			ImageTexture.width = 128;
			ImageTexture.height = Mathf.RoundToInt(128.0f * aspect);
		}
		
		var key = "unlocked" + sceneId;
		
		if(PlayerPrefs.HasKey(key) || sceneId == 0)
		{
			UnlockLabel.enabled = false;
			var bestKey = "best" + sceneId;
			var best = 0;
			if(PlayerPrefs.HasKey(bestKey))
				best = PlayerPrefs.GetInt(bestKey);
			
			// Stars light at a best value above 0, above 100 and above 300.
			if(best > 0)
				Star1.gameObject.SetActive(true);
			
			if(best > 100)
				Star2.gameObject.SetActive(true);
			
			if(best > 300)
				Star3.gameObject.SetActive(true);
			
		}
		else
		{			
			var cost = 5000+((sceneId-1)*10000);
			
			UnlockLabel.text = cost.ToString("N0", CultureInfo.InvariantCulture) + " coins to unlock";
						
			// A price above the current coins greys the label's gradient.
			if(cost > PlayerPrefs.GetInt("coins"))
			{
				UnlockLabel.gradientTop = Color.white;
				UnlockLabel.gradientBottom = Color.gray;	
			}
			
			foreach(var go in StarBackgrounds)
			{
				go.SetActive(false);			
			}
		}
	}
	
	public void Select()
	{
		selector.Selected(sceneId);
	}
	
	// Each panel made its own thumbnail texture, so it goes with the panel.
	void OnDestroy()
	{
		Destroy(ImageTexture.mainTexture);
	}
	
	IEnumerator LoadThumbnail(int id)
	{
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
