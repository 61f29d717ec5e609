using UnityEngine;

public class ResetGameReceiver : MonoBehaviour {
	void OnClick() {
		InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation2"),DeleteSave,null,string.Empty,string.Empty);
	}
	
	/// <summary>
	/// Confirming currently does nothing.
	/// </summary>
	private void DeleteSave() {
		
	}
}
