/*
 * Keeps this object's TextMesh showing a named global string. Start shows the current value and
 * registers for changes, and OnDestroy unregisters a delegate for the same handler.
 */
using UnityEngine;

public class TextSetter : MonoBehaviour {
	public string GlobalString = string.Empty;
	
	// Use this for initialization
	void Start () {
		GlobalSettings.addCallback(GlobalString, new GlobalSettings.OnStringChange(onSettingChange));
		onSettingChange(GlobalSettings.getString(GlobalString));
	}

	void onSettingChange(string newSetting) {
		GetComponent<TextMesh>().text = newSetting;
	}

	void OnDestroy() {
		GlobalSettings.removeCallback(GlobalString, new GlobalSettings.OnStringChange(onSettingChange));
	}
}
