/*
 * On click, shows a localized confirmation menu; confirming wipes the player's gem storage,
 * refreshes main-menu stats and pushes the gems menu again.
 */
using UnityEngine;

public class DeleteGemsReceiver : MonoBehaviour {
	void OnClick() {
		InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation1"),DeleteGems,null,string.Empty,string.Empty);
	}
		
	private void DeleteGems() {
		ActorManager.Player.storage.DeleteGemStorage();
		InterfaceManager.GetInstance().UpdateMainMenuStats();
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Gems,null,null);
	}
}
