/*
 * On click, sets the linked menu logic's CurrentMenu to targetMenu.
 */
using UnityEngine;

public class SetCurrentMenuButton : MonoBehaviour {
	public SingleMenuLogic logic;
	public Transform targetMenu;

	void OnMouseUpAsButton() {
		logic.CurrentMenu = targetMenu;
	}
}
