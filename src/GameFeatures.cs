using UnityEngine;

/// <summary>
/// The switches of this build, read by the menus and the puzzle.
/// </summary>
public class GameFeatures : MonoBehaviour
{
	public static GameFeatures instance;

	public bool ContactForm;
	public bool MenuVerticalCentering;
	public bool ShowTransitions = true;

	void Awake()
	{
		instance = this;
	}
}
