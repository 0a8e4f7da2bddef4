// Stand-in for the analytics plug-in (not the plug-in itself): it logs the screens and events.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;

	void Awake()
	{
		instance = this;
	}

	public void LogScreen(string title)
	{
		Debug.Log("[Analytics] screen " + title);
	}

	public void LogEvent(string action, int value, string label)
	{
		Debug.Log("[Analytics] event " + action + " " + value + " " + label);
	}
}
