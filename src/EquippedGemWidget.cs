/*
 * Shows one equipment socket in the gem menu, either the socketed gem's icon, coloured name, level
 * and affix lines, or an empty-socket label with an icon chosen by socket type. Initialize stores
 * the item, socket and gem and fills the widgets. The getters hand those back to the gem menu,
 * which is told about both clicks and drops by being passed this widget.
 */
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Gems/EquippedGemWidget")]
public class EquippedGemWidget : UINavigableControl 
{

	public UIHook mainHook;
	public GameObject colliderObject;
	public UISprite gemIcon;
	public UISprite gemIconBorder;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel itemLevelLabel;
	
	/// <summary>
	/// Set only by Initialize. The gem is read from the socket at that moment, so a later change to
	/// the socket is not shown until Initialize runs again.
	/// </summary>
	private InvEquipmentItem _attachedItem;
	private InvEquipmentItem.Socket _attachedSocket;
	private InvGem _attachedGem;



	public void Initialize(InvEquipmentItem item, InvEquipmentItem.Socket socket)
	{
		_attachedItem = item;
		_attachedSocket = socket;
		_attachedGem = socket != null ? socket.socketedGem : null;
		
		// With a null item nothing on screen is touched, so the widgets keep what they showed
		// before.
		if (_attachedItem != null )
		{
			if (_attachedGem != null)
			{
				gemIcon.enabled=true;
				gemIcon.spriteName = _attachedGem.iconName;
				gemIcon.MakePixelPerfect();
				
				// NGUI colour markup: a red gem named Ruby becomes "[FF0000]Ruby[-]", and [-] ends
				// the colour.
				nameLabel.text = "[" + NGUITools.EncodeColor(_attachedGem.color) + "]" + _attachedGem.name + "[-]";
				
				if (itemLevelLabel)
				{
					// N0 drops decimals and adds culture group separators, so 1234 shows as "Level
					// 1,234".
					itemLevelLabel.text = "Level " + _attachedGem.itemLevel.ToString("N0");
				}
				
				gemIconBorder.color = _attachedGem.color;
				
				if (_attachedGem.affixes != null && _attachedGem.affixes.Count >0)
				{
					// Affix labels go one per line, so three affixes give "A\nB\nC"; a null or
					// empty list clears the text.
					descriptionLabel.text = _attachedGem.affixes[0].GetFullAffixLabel();
					for (int i=1;i<_attachedGem.affixes.Count;i++)
					{
						descriptionLabel.text += "\n" + _attachedGem.affixes[i].GetFullAffixLabel();
					}
				}
				else
				{
					descriptionLabel.text = string.Empty;
				}
			}
			else
			{
				nameLabel.text = "[FFFFFF]" + Localization.instance.Get("emptySocket") + "[-]";
				// As in the gem branch, itemLevelLabel is optional and is checked before use.
				if (itemLevelLabel)
				{
					itemLevelLabel.text = string.Empty;
				}
				descriptionLabel.text = string.Empty;
				gemIconBorder.color = Color.white;
				
				if (_attachedSocket != null)
				{
					// A socket type not listed here leaves the icon on its previous sprite.
					switch (_attachedSocket.socketType)
					{
					case LootManager.SocketType.Stat:
						gemIcon.spriteName = "blueSocket";
						break;
							
					case LootManager.SocketType.Offensive:
						gemIcon.spriteName = "redSocket";
						break;
							
					case LootManager.SocketType.Defensive:
						gemIcon.spriteName = "greenSocket";
						break;
					}
					
					gemIcon.MakePixelPerfect();
				}
			}
		}
	}
	
	public InvGem GetAttachedGem()
	{
		return _attachedGem;
	}
	
	public InvEquipmentItem.Socket GetAttachedSocket()
	{
		return _attachedSocket;
	}
	
	public InvEquipmentItem GetAttachedItem()
	{
		return _attachedItem;
	}
	
	
	/// <summary>
	/// Passes this socket to the gem menu, then puts controller focus on the first gem widget in
	/// the inventory table, or clears focus if the table is empty, and finally resets table
	/// navigation.
	/// </summary>
	void OnClick()
	{
		InterfaceManager.GetInstance().gemMenu.OnEquipmentDrop(this);
		
		if (InputManager.hasInstance)
		{
			if (InterfaceManager.GetInstance().gemMenu.inventoryTable.children.Count > 0)
			{
				InputManager.Instance.SetCurrentButton(InterfaceManager.GetInstance().gemMenu.inventoryTable.children[0].GetComponent<InventoryGemWidget>() );
			}
			else
			{
				InputManager.Instance.SetCurrentButton(null);
			}
		}
		InterfaceManager.GetInstance().gemMenu.ResetTableNavigation();
	}
	
	
	void OnDrop(GameObject drag)
	{
		InterfaceManager.GetInstance().gemMenu.OnEquipmentDrop(this);
	}
	
}
