/*
 * Hides itself in Awake when no autosave file exists; otherwise Load hands that file to
 * MenuSceneLogic.LoadGame.
 */
using UnityEngine;
using System.IO;

public class LoadLatestAutosaveButton : MonoBehaviour {

	void Awake()
	{
		if(!File.Exists(Application.persistentDataPath + "/autosave.ljs"))
		{
			gameObject.SetActive(false);
		}
	}
	
	public void Load()
	{
		MenuSceneLogic.CurrentInstance.LoadGame(Application.persistentDataPath + "/autosave.ljs");
		
	}
}
