/*
 * Displays one equipment item as a row in the equipment menu's inventory scroll list. Initialize
 * fills the row's name, level, description, icon, socket icons, lock and trash state from the
 * item. A horizontal drag past a screen-scaled threshold turns a press into an item drag: the
 * scroll list freezes, the row becomes the selected item, and the cursor shows the item's icon
 * until release. A click equips the item. The lock and trash controls toggle the lock flag or
 * remove the item after a confirmation.
 */
using UnityEngine;

/// <summary>
/// Storage equipment widget.
/// </summary>
[AddComponentMenu("Pylon/UI/Menus/Equipment/StorageEquipmentWidget")]
public class InventoryEquipmentWidget : UINavigableControl, UIInventoryWidget
{
    public UIPanel mainPanel;
    public UIHook mainHook;
    public UILabel itemNameLabel;
	public UILabel itemDescriptionLabel;
	public UILabel itemLevelLabel;
	public UISprite icon;
    public GameObject colliderObject;
	public UILabel newItemLabel;
	public UISprite newItemBG;
	public UISprite lockIcon;
	public UISprite trashIcon;
	public Collider trashCollider;
	public UISprite colorWedge;
    public UISprite socket1_icon;
    public UISprite socket2_icon;
    public UISprite socket3_icon;
    public UISprite socket4_icon;

	/// <summary>
	/// Null until Initialize receives an item. Most members check it before use.
	/// </summary>
	protected InvEquipmentItem _attachedItem;

	/// <summary>
	/// For when the equipment item is being dragged
	/// </summary>
	protected bool _isDragging;
    /// <summary>
    /// Touch x at press time. OnDrag compares the current touch x against it to decide when a drag
    /// starts.
    /// </summary>
    protected float _xPosOnPress;
    /// <summary>
    /// Static, so every widget shares one value. The -1 sentinel makes the first Initialize compute
    /// it.
    /// </summary>
    protected static float _dragThreshold = -1f; //Threshold before a press turns into a drag



    public virtual void Initialize(InvEquipmentItem item)
	{
        if(_dragThreshold < 0)
        {
            // Scales 75 pixels at a 960-wide screen, so a 1920-wide screen gives 150.
            _dragThreshold = 75f * (Screen.width / 960f);
        }

        // The drag-panel component is added only when absent, so re-initializing a row does not
        // stack duplicates. It points at the inventory scroll list, which lets a drag on the row
        // scroll that list.
        if (!gameObject.GetComponent<UIDragPanelContents>())
        {
            gameObject.AddComponent<UIDragPanelContents>().draggablePanel = InterfaceManager.GetInstance().equipmentMenu.inventoryScrollList;
        }

		_attachedItem = item;

        if (_attachedItem != null)
        {
            if (newItemBG && newItemLabel)
            {
                // The "new" marker stays visible only on the first Initialize after the item is
                // flagged new. Clearing the flag hides the marker on the next refresh. When the
                // item is new, both elements keep whatever state they already had.
                if (!item.isNew)
                {
                    newItemLabel.enabled = false;
                    newItemBG.enabled = false;
                }
                else
                {
                    item.isNew = false;
                }
            }

			//Lock/Delete
			if (lockIcon)
			{
				lockIcon.spriteName = _attachedItem.isLocked ? "GUI_padlock1" : "GUI_padlock2";
			}

			//Prevent destroying equipment if the player hasn't picked up the first weapon on the mission
			if (trashIcon && QuestManager.currentQuestObjective < QuestManager.QuestObjective.TALK_TO_NEZNARF_03)
			{
				trashIcon.color = Color.gray;
				trashCollider.enabled = false;
			}
			else if (trashIcon)
			{
				trashIcon.color = Color.white;
				trashCollider.enabled = true;
			}

            //Display box color of item
            InitializeSockets();
            colorWedge.color = item.color;
			// NGUI colour markup wraps the name: the encoded colour opens a coloured span and
			// "[-]" closes it.
			itemNameLabel.text = "[" + NGUITools.EncodeColor(item.color) + "]" + item.name + "[-]";
            if(itemLevelLabel)
            {
                itemLevelLabel.text = "Level " + item.itemLevel.ToString("N0");
            }
			// The description is cleared here. Every later step appends to it, so the order of the
			// blocks below is the order of the lines.
			itemDescriptionLabel.text = string.Empty;

	        //Equipment type flavor
			if (item is InvHeldEquipmentItem)
			{
				InvHeldEquipmentItem heldEquipment = (InvHeldEquipmentItem)item;
				// Held types not listed here add no handedness tag.
				switch (heldEquipment.heldType)
				{
					case InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD:
                    case InvHeldEquipmentItem.HeldItemType.WAND:
                        itemDescriptionLabel.text += "[FFFFFF]" + Localization.instance.Get("oneHandedTag");
						break;
					case InvHeldEquipmentItem.HeldItemType.SHIELD:
						itemDescriptionLabel.text += "[FFFFFF]" + Localization.instance.Get("offHandTag");
						break;
                    case InvHeldEquipmentItem.HeldItemType.STAFF:
                    case InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE:
                    case InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD:
                        itemDescriptionLabel.text += "[FFFFFF]" + Localization.instance.Get("twoHandedTag");
						break;
				}

                // Shields get no speed line. Other held items add "F1" formatted attacks per
                // second, so 1.333 shows as "1.3".
                if (heldEquipment.heldType != InvHeldEquipmentItem.HeldItemType.SHIELD)
                {
                    itemDescriptionLabel.text +=
                        '\n' +
                        heldEquipment.attackSpeed.ToString("F1") +
                        ' ' + Localization.instance.Get("attacksPerSecond");
                }
			}

			//Update affixes
			if (item.affixes != null && item.affixes.Count > 0)
			{
				// For items with no handedness or speed text, the first affix starts the
				// description without a leading newline. Otherwise every affix goes on its own new
				// line.
				if (string.IsNullOrEmpty(itemDescriptionLabel.text)) //Update description to first affix
				{
					itemDescriptionLabel.text = item.affixes[0].GetFullAffixLabel();
					for (int i = 1; i < item.affixes.Count; i++)
					{
						itemDescriptionLabel.text += '\n' + item.affixes[i].GetFullAffixLabel();
					}
				}
				else
				{
					for (int i = 0; i < item.affixes.Count; i++)
					{
						itemDescriptionLabel.text += '\n' + item.affixes[i].GetFullAffixLabel();
					}
				}
			}

            // The socket summary covers only non-held equipment outside the neck and ring slots.
            if (item is InvEquipmentItem && !(item is InvHeldEquipmentItem) && item.Slot != LootManager.ItemSlot.Neck && item.Slot != LootManager.ItemSlot.Ring)
            {
                //Add Sockets
                if (item.sockets != null && item.sockets.Length > 0)
                {
                    // Non-null sockets are counted per type, and null entries are skipped. For
                    // example, [Stat, null, Defensive] yields "+1 Blue Sockets" and "+1 Green
                    // Sockets".
                    int stat = 0;
                    int offense = 0;
                    int defense = 0;
                    for (int s = 0; s < item.sockets.Length; s++)
                    {
                        if (item.sockets[s] != null)
                        {
                            switch (item.sockets[s].socketType)
                            {
                                case LootManager.SocketType.Stat:
                                    stat++;
                                    break;
                                case LootManager.SocketType.Offensive:
                                    offense++;
                                    break;
                                case LootManager.SocketType.Defensive:
                                    defense++;
                                    break;
                            }

                        }
                    }
                    if (stat > 0)
                    {
                        itemDescriptionLabel.text += "\n[00FF00]+" + stat + " Blue Sockets";
                    }
                    if (offense > 0)
                    {
                        itemDescriptionLabel.text += "\n[00FF00]+" + offense + " Red Sockets";
                    }
                    if (defense > 0)
                    {
                        itemDescriptionLabel.text += "\n[00FF00]+" + defense + " Green Sockets";
                    }
                } 
                else
                {
                        // A null or empty socket array shows this line instead.
                        itemDescriptionLabel.text += "\n[00FF00]No Gem Sockets[-]";
                }
            }				

			//Update Icon
			if (!string.IsNullOrEmpty(item.iconName))
			{
				icon.spriteName = item.iconName;
				// MakePixelPerfect resizes the sprite to the new icon's native size. An item with
				// no icon name hides the icon.
				icon.MakePixelPerfect();
				if (!icon.enabled)
                    icon.enabled = true;
			}
			else if (icon.enabled)
				icon.enabled = false;
		}
	}

	public InvEquipmentItem GetAttachedItem()
	{
		return _attachedItem;
	}

	/// <summary>
	/// Equips the item onto the player, unequipping the currently equipped one
	/// </summary>
	public void EquipAttached()
	{
        if (_attachedItem != null)
        {
            InterfaceManager.GetInstance().equipmentMenu.EquipOnPlayer(_attachedItem);
        }
	}


	protected void OnPress (bool isDown)
	{
		// A release ends a drag by unfreezing the list, clearing the selection and the cursor. A
		// release without a drag does nothing here. A press only records its x position.
		if (!isDown && _isDragging)
		{
			//Unfreeze scroll list
			InterfaceManager.GetInstance().equipmentMenu.FreezeScrollList(false);

			//Reset the selected item
			InterfaceManager.GetInstance().equipmentMenu.SetSelectedInventoryItem(null);

			UICursor.Clear();
			_isDragging = false;
		}
        else if(isDown)
        {
            _xPosOnPress = UICamera.lastTouchPosition.x;
        }
	}

    protected void OnDrag(Vector2 delta)
    {
        // Only horizontal travel since the press counts. Once _isDragging is set, later calls do
        // nothing until the release resets it.
        if (!_isDragging && Mathf.Abs(UICamera.lastTouchPosition.x - _xPosOnPress) >= _dragThreshold)
        {
            _isDragging = true;

            //Freeze the scroll list
            InterfaceManager.GetInstance().equipmentMenu.FreezeScrollList(true);

            //Set the selected item
            InterfaceManager.GetInstance().equipmentMenu.SetSelectedInventoryItem(this);

            // The drag cursor reuses the row icon's atlas and sprite.
            UICursor.Set(icon.atlas, icon.spriteName);
        }
    }

	/// <summary>
	/// Toggles the locked state of the equipment, if it is not already equipped
	/// </summary>
	protected void ToggleLock()
	{
		if (_attachedItem != null)
		{
			// Flips the flag and refreshes the padlock with the same sprite mapping that
			// Initialize uses.
			_attachedItem.isLocked = !_attachedItem.isLocked;

			if (lockIcon)
				lockIcon.spriteName = _attachedItem.isLocked ? "GUI_padlock1" : "GUI_padlock2";
		}
	}

	/// <summary>
	/// Destroys the equipment item.
	/// </summary>
	protected void Destroy()
	{
		// Nothing is removed until the confirmation's accept action runs ConfirmDestroy.
		if (_attachedItem != null)
            InterfaceManager.GetInstance().ShowConfirmationMenu("Are you sure you want to destroy " + _attachedItem.name + "?", ConfirmDestroy, null, string.Empty, string.Empty);
	}

	protected void ConfirmDestroy()
	{
        // Removes the item from the player's storage, then refreshes the menu so the list reflects
        // the removal.
        ActorManager.Player.storage.RemoveEquipment(_attachedItem);

		//Refresh the inventory list
        InterfaceManager.GetInstance().equipmentMenu.RefreshMenu();
	}

	protected void OnClick()
	{
		EquipAttached();
	}

    /// <summary>
    /// socket1, socket2 and socket3 show the first stat, offensive and defensive socket, each as
    /// its gem's icon or a type marker when empty. Any further socket of any type is written to
    /// socket4, so a later extra one overwrites an earlier one.
    /// </summary>
    protected void InitializeSockets()
    {
        if (_attachedItem.sockets != null && _attachedItem.sockets.Length > 0)
        {
            bool statSocketActive = false;
            bool offenseSocketActive = false;
            bool defenseSocketActive = false;

            socket1_icon.enabled = true;
            socket2_icon.enabled = true;
            socket3_icon.enabled = true;
            socket4_icon.enabled = true;

            for (int s = 0; s < _attachedItem.sockets.Length; s++)
            {
                if (_attachedItem.sockets[s] != null)
                {
                    switch (_attachedItem.sockets[s].socketType)
                    {
                        case LootManager.SocketType.Stat:
                            if(!statSocketActive)
                            {
                                socket1_icon.spriteName = (_attachedItem.sockets[s].socketedGem != null) ? _attachedItem.sockets[s].socketedGem.iconName : "GUI_equipPage_diamondMarker";
                                statSocketActive = true;
                            }
                            else
                            {
                                socket4_icon.spriteName = (_attachedItem.sockets[s].socketedGem != null) ? _attachedItem.sockets[s].socketedGem.iconName : "GUI_equipPage_diamondMarker";
                            }
                            
                            break;
                        case LootManager.SocketType.Offensive:
                            if(!offenseSocketActive)
                            {
                                socket2_icon.spriteName = (_attachedItem.sockets[s].socketedGem != null) ? _attachedItem.sockets[s].socketedGem.iconName : "GUI_equipPage_circleMarker";
                                offenseSocketActive = true;
                            }
                            else
                            {
                                socket4_icon.spriteName = (_attachedItem.sockets[s].socketedGem != null) ? _attachedItem.sockets[s].socketedGem.iconName : "GUI_equipPage_circleMarker";
                            }
                            break;
                        case LootManager.SocketType.Defensive:
                            if (!defenseSocketActive)
                            {
                                socket3_icon.spriteName = (_attachedItem.sockets[s].socketedGem != null) ? _attachedItem.sockets[s].socketedGem.iconName : "GUI_equipPage_squareMarker";
                                defenseSocketActive = true;
                            }
                            else
                            {
                                socket4_icon.spriteName = (_attachedItem.sockets[s].socketedGem != null) ? _attachedItem.sockets[s].socketedGem.iconName : "GUI_equipPage_squareMarker";
                            }
                            
                            break;
                    }
                }
            }

            // With four or more sockets, all four icons stay enabled even if a type is absent.
            // With fewer than four, socket4 and the icons of absent types are hidden. For example,
            // [Stat, Stat] sets socket4 but then hides it, leaving only socket1 visible.
            if(_attachedItem.sockets.Length < 4)
            {
                socket4_icon.enabled = false;
                if(!statSocketActive)
                {
                    socket1_icon.enabled = false;
                }
                if (!offenseSocketActive)
                {
                    socket2_icon.enabled = false;
                }
                if (!defenseSocketActive)
                {
                    socket3_icon.enabled = false;
                }
            }
      
        }
        else
        {
            socket1_icon.enabled = false;
            socket2_icon.enabled = false;
            socket3_icon.enabled = false;
            socket4_icon.enabled = false;
        }
    }
}
