/*
 * Clicking pushes the configured menu onto the interface stack. MenuType.None clears the whole
 * stack instead.
 */
using UnityEngine;

public class MenuButtonReceiver: MonoBehaviour {
	public InterfaceManager.MenuType menuToOpen;
	public bool useKey = false;


	void OnClick() {
		if (menuToOpen == InterfaceManager.MenuType.None) {
			InterfaceManager.GetInstance ().ClearMenuStack ();
		}
		else {
			InterfaceManager.GetInstance ().PushMenu (menuToOpen);
		}
	}
}
