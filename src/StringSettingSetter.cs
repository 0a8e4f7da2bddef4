/*
 * On click, stores OnClickValue in the global string setting named GlobalString.
 */
using UnityEngine;


public class StringSettingSetter : MonoBehaviour {
	public string GlobalString = string.Empty;
	public string OnClickValue = string.Empty;
	
	void OnMouseUpAsButton () {
		GlobalSettings.setString(GlobalString, OnClickValue);
	}
}
