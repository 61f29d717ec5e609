using UnityEngine;

public class ResetGameReceiver : MonoBehaviour {
	void OnClick() {
		InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation2"),DeleteSave,null,string.Empty,string.Empty);
	}
	
	/// <summary>
	/// Goes back to the title as quitting does (which saves), then deletes that save and its backup, so the next
	/// tap starts a new game.
	/// </summary>
	private void DeleteSave() {
		GameManager.QuitToMainMenu();
		SaveData.DeleteLocalSave();
	}
}
