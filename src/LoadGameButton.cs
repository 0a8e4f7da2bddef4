using UnityEngine;
using System.IO;

/// <summary>
/// The 3D menu's continue button: opens the autosave, has the saved picture selected, then starts
/// the puzzle once SingleMenuLogic reports the picture ready.
/// </summary>
public class LoadGameButton : MonoBehaviour
{
	private const uint MAGIC = 0x75256533;
	private const int SAVE_VERSION = 2;

	public SingleMenuLogic MenuLogic;

	bool continueLoading;

	void OnMouseUpAsButton()
	{
		var file = Application.persistentDataPath + "/autosave.ljs";
		if (!File.Exists(file))
			return;
		GameSettings.loadingStream = File.OpenRead(file);
		var reader = new BinaryReader(GameSettings.loadingStream);
		if (reader.ReadUInt32() != MAGIC)
		{
			Debug.LogError("Invalid save file");
			GameSettings.loadingStream.Close();
			return;
		}
		var version = reader.ReadInt32();
		if (version > SAVE_VERSION)
		{
			Debug.LogError("Save version too high!");
			GameSettings.loadingStream.Close();
			return;
		}
		GameSettings.Load(reader, version);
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
