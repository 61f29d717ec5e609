/*
 * Shows one stored gem as a row in the gem menu's inventory list and lets the player pick it for
 * socketing. With mouse or touch, a horizontal drag past a screen-scaled threshold freezes
 * scrolling, selects the gem in the gem menu and shows its icon as the cursor; releasing undoes
 * all three. With a controller, a click selects the gem and moves focus to the first equipped
 * socket row, with a back action that returns to this row. The row can also lock the gem or remove
 * it after a confirmation prompt.
 */
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Gems/StorageGemWidget")]
public class InventoryGemWidget : UINavigableControl {
	
	public UIPanel mainPanel;
	public UIHook mainHook;
	public GameObject colliderObject;
	
	public UISprite gemIcon;
	public UISprite gemBg;
	
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel itemLevelLabel;
	
	public UILabel newItemLabel;
	public UISprite newItemBG;
	
	public UISprite lockIcon;
	
	private InvGem _attachedGem;
	
	private bool _isDragging;
	private float _xPosOnPress;
	/// <summary>
	/// Shared by every row and computed once, on the first Initialize. Example: on a
	/// 1920-pixel-wide screen it is 75 × 1920 / 960 = 150 pixels.
	/// </summary>
	private static float _dragThreshold = -1f;
	
	public void Initialize(InvGem gem)
	{
		if(_dragThreshold < 0f)
		{
			 _dragThreshold = 75f * ((float)UnityEngine.Screen.width/960f);
		}
		_attachedGem = gem;
		if(gem != null)
		{
			// A new gem keeps its badge this time and is marked seen, so the next build of its row
			// hides the badge; without both badge parts the flag is left as it is.
			if(newItemLabel != null && newItemBG != null)
			{
				if(!gem.isNew)
				{
					newItemLabel.enabled = false;
					newItemBG.enabled = false;
				}
				else
				{
					gem.isNew = false;	
				}
			}
			
			if(lockIcon != null)
			{
				lockIcon.spriteName = gem.isLocked ? "GUI_padlock1" : "GUI_padlock2";
			}
			
			nameLabel.text = "[" + NGUITools.EncodeColor(gem.color) + "]" + gem.name + "[-]";
			if(itemLevelLabel != null)
			{
				itemLevelLabel.text = "Level " + gem.itemLevel.ToString("N0");
			}
			gemBg.color = gem.color;
			
			gemIcon.spriteName = gem.iconName;
			gemIcon.MakePixelPerfect();
			// Affix lines are joined with line breaks; a gem with none gets an empty description.
			if(gem.affixes != null && gem.affixes.Count > 0)
			{
				descriptionLabel.text = gem.affixes[0].GetFullAffixLabel();
				for(int i = 1; i < gem.affixes.Count; i++)
				{
					descriptionLabel.text += "\n" + gem.affixes[i].GetFullAffixLabel();
				}
			}
			else
			{
				descriptionLabel.text = string.Empty;
			}
		}
		else
		{
			nameLabel.text = "[FFFFFF]Error Loading Gem[-]";
			descriptionLabel.text = string.Empty;

			gemIcon.enabled = false;
		}
	}
	
	public InvGem GetAttachedGem()
	{
		return _attachedGem;
	}
	
	private void OnPress(bool isDown)
	{
		if(!isDown)
		{
			// A release only undoes state when a drag had actually started; a plain tap leaves the
			// selection and cursor alone.
			if(_isDragging)
			{
				InterfaceManager.GetInstance().gemMenu.FreezeScrollList(false);
				InterfaceManager.GetInstance().gemMenu.SetSelectedGemWidget(null, false);
				UICursor.Clear();
				_isDragging = false;
			}
		}
		else
		{
			_xPosOnPress = UICamera.lastTouchPosition.x;
		}
	}
	
	private void OnDrag(Vector2 delta)
	{
		// Only horizontal distance from the press point counts, so vertical movement is left to
		// the scroll list.
		if(!_isDragging && Mathf.Abs(UICamera.lastTouchPosition.x - _xPosOnPress) >= _dragThreshold)
		{
			_isDragging = true;
			InterfaceManager.GetInstance().gemMenu.FreezeScrollList(true);
			InterfaceManager.GetInstance().gemMenu.SetSelectedGemWidget(this, false);
			UICursor.Set(gemIcon.atlas, gemIcon.spriteName);
		}
	}
	
	#region Controller Input
	private void OnClick()
	{
		{
			InterfaceManager.GetInstance().gemMenu.SetSelectedGemWidget(this, true);
			if(InputManager.hasInstance)
			{
				// Back from the socket list returns focus to this row and resets back to closing
				// the menu; if the inventory list is empty by then, back closes the menu at once.
				InputManager.Instance.menuCloseAction = () => {
					if(InterfaceManager.GetInstance().gemMenu.inventoryTable.children.Count > 0)
					{
						InputManager.Instance.SetCurrentButton(this);
						InputManager.Instance.menuCloseAction = () => {
							InterfaceManager.GetInstance().PopMenu();
						};
					}
					else
					{
						InterfaceManager.GetInstance().PopMenu();
					}
				};
				// Focus jumps to the first row of the equipped socket table.
				InputManager.Instance.SetCurrentButton(InterfaceManager.GetInstance().gemMenu.equippedTable.children[0].GetComponent<EquippedGemWidget>());
			}
		}
	}
	#endregion
	
	private void ToggleLock()
	{
		if(_attachedGem != null)
		{
			_attachedGem.isLocked = !_attachedGem.isLocked;
			lockIcon.spriteName = _attachedGem.isLocked ? "GUI_padlock1" : "GUI_padlock2";
		}
	}
	
	private void Destroy()
	{
		if(_attachedGem != null)
		{
			// Asks through the confirmation menu; only confirming removes the gem, and cancel has
			// no callback.
			InterfaceManager.GetInstance().ShowConfirmationMenu("Are you sure you want to destroy " + _attachedGem.name + "?", ConfirmDestroy, null);
		}
	}
	
	private void ConfirmDestroy()
	{
		// Takes the gem out of storage and then removes this row from the table and clears the
		// menu's selection.
		ActorManager.Player.storage.RemoveGem(_attachedGem);
		InterfaceManager.GetInstance().gemMenu.DestroyInventoryGemWidget(this);
	}
}
