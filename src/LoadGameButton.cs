using UnityEngine;
using System.IO;

/// <summary>
/// The 3D menu's continue button: opens the autosave, has the saved picture selected, then starts
/// the puzzle once SingleMenuLogic reports the picture ready.
/// </summary>
public class LoadGameButton : MonoBehaviour
{
	public SingleMenuLogic MenuLogic;

	bool continueLoading;

	void OnMouseUpAsButton()
	{
		var file = Application.persistentDataPath + "/autosave.ljs";
		if (!File.Exists(file) || !MenuSceneLogic.OpenSave(file))
			return;
		continueLoading = true;
		MenuLogic.SelectGameImage(GameSettings.selectedID);
	}

	/// <summary>Called after every picture load; starts the puzzle only when a continue asked for it.</summary>
	public void ReadyToContinueLoading()
	{
		if (!continueLoading)
			return;
		continueLoading = false;
		Application.LoadLevel(1);
	}
}
