/*
 * Builds the grid of image panels and handles a tap on one. Free or unlocked images go to the
 * setup menu. Locked ones open an unlock prompt when the player has enough coins, and fire the
 * coin offer otherwise. Selected stores the chosen id in GameSettings.selectedID and DoUnlock
 * reads it from there, so DoUnlock only acts after a Selected call. Unlocks are PlayerPrefs keys
 * "unlocked" plus the id, and the balance is kept under "coins".
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class ControlImageSelector : MonoBehaviour 
{
	public GameObject ImageSelectorPanelPrefab;
	public UITable Table;
	
	public TweenPosition SelectorMenu;
	public TweenPosition SetupMenu;
	public TweenPosition UnlockMenu;
	public UILabel UnlockCoinsLabel;
	
	public EventDelegate onCoinOfferInvoke;

	void Start()
	{	
	}
	
	public void DoUnlock()
	{
		var key = "unlocked" + GameSettings.selectedID;
	
		if(PlayerPrefs.HasKey(key) || GameSettings.selectedID == 0)
			return;
		
		// Image 0 is free. Id 1 costs 5000 and each later id costs 10000 more, so id 3 costs
		// 25000; Selected and the panel use the same formula.
		var cost = 5000+((GameSettings.selectedID-1)*10000);
		
		if(cost > PlayerPrefs.GetInt("coins"))
		{
			if(onCoinOfferInvoke != null)
			{
				//invoke 
				onCoinOfferInvoke.Execute();
			}
			
			return;
		}
		PlayerPrefs.SetInt(key, 1);
		
		var balance = PlayerPrefs.GetInt("coins") - cost;
		
		PlayerPrefs.SetInt("coins", balance);
		
		MenuSceneLogic.CurrentInstance.UpdateCoins();
		
		SetupPanels();
	}
	
	public void Selected(int sceneId)
	{
		GameSettings.selectedID = sceneId;
		var key = "unlocked" + sceneId;
		
		if(PlayerPrefs.HasKey(key) || sceneId == 0)
		{
			MenuSceneLogic.CurrentInstance.SelectGameImage(sceneId);
			SetupMenu.Toggle();
		}
		else
		{
			var cost = 5000+((sceneId-1)*10000);
			
			if(cost > PlayerPrefs.GetInt("coins"))
			{
				if(onCoinOfferInvoke != null)
				{
					//invoke 
					onCoinOfferInvoke.Execute();
				}
				
				return;
			}
			
			UnlockCoinsLabel.text = cost.ToString("N0", CultureInfo.InvariantCulture);				
			UnlockMenu.Toggle();
		}
			
		SelectorMenu.Toggle();
	}
		
	[ContextMenu("Setup Panels")]
	public void SetupPanels ()
	{
		StartCoroutine(DoPanelSetup());	
	}
	
	IEnumerator DoPanelSetup ()
	{
		for(var i=0; i < transform.childCount; i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		
		// Destroy only takes effect at the end of the frame, so waiting lets the old panels go
		// before the table lays out the new ones.
		yield return new WaitForEndOfFrame();
		
		var sceneCount = JigsawLoader.SceneDimensions.Length;
		
		for(var i=0; i < sceneCount; i++)
		{			
			var go = NGUITools.AddChild(gameObject, ImageSelectorPanelPrefab);
			go.GetComponent<ControlImageSelectorPanel>().Setup(this, i, JigsawLoader.SceneDimensions[i].y / JigsawLoader.SceneDimensions[i].x);
		}
		
		Table.enabled = true;
		Table.Reposition();
	}
}
