using UnityEngine;
using System.IO;

/// <summary>
/// The load menu: one panel per saved game (.ljs) in persistentDataPath, and the prompt that
/// confirms a delete.
/// </summary>
public class LoadMenuPopulator : MonoBehaviour
{
	public GameObject PanelPrefab;
	public GameObject PanelParent;
	public UITable Table;
	public TweenPosition DeletePrompt;

	string fileToDelete;

	void Start()
	{
		Populate();
	}

	public void Populate()
	{
		for (var i = 0; i < PanelParent.transform.childCount; i++)
		{
			Destroy(PanelParent.transform.GetChild(i).gameObject);
		}

		foreach (var file in Directory.GetFiles(Application.persistentDataPath, "*.ljs"))
		{
			var panel = NGUITools.AddChild(PanelParent, PanelPrefab);
			panel.GetComponent<ControlLoadGamePanel>().Setup(this, file);
		}

		if (Table != null)
			Table.Reposition();
	}

	public void Load(string file)
	{
		MenuSceneLogic.CurrentInstance.LoadGame(file);
	}

	public void PromptDelete(string file)
	{
		fileToDelete = file;
		DeletePrompt.Toggle();
	}

	/// <summary>The prompt's confirmation: the file goes and the list is filled again.</summary>
	public void ConfirmDelete()
	{
		File.Delete(fileToDelete);
		fileToDelete = null;
		DeletePrompt.Toggle();
		Populate();
	}
}
