/*
 * On click, reactivates the main camera's object and turns off the UI camera's audio listener.
 */
using UnityEngine;

public class CloseUIMenuReceiver : MonoBehaviour {
	void OnClick() {
		Constants.Instance.mainCam.gameObject.SetActive(true);
		Constants.Instance.uiCamera.gameObject.GetComponent<AudioListener>().enabled = false;
	}
}
