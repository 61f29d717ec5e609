/*
 * On click, shows a localized confirmation menu; confirming wipes the player's equipment storage,
 * refreshes main-menu stats and pushes the equipment menu again.
 */
using UnityEngine;

public class DeleteEquipmentReceiver : MonoBehaviour {
	void OnClick() {
		InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation0"),DeleteEquipment,null,string.Empty,string.Empty);
	}
		
	public void DeleteEquipment() {
		ActorManager.Player.storage.DeleteEquipmentStorage();
		InterfaceManager.GetInstance().UpdateMainMenuStats();
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Equipment,null,null);
	}
}
