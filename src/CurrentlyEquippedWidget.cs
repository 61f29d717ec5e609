/*
 * Fills one equipment panel from an InvEquipmentItem, or shows an empty-slot state when given
 * null. UpdateDisplay stores the item in _attachedItem first, because InitializeSockets reads that
 * field rather than a parameter when it toggles the four socket marker sprites. It then builds the
 * name, the level and a multi-line description with NGUI color markup, and sets the icon.
 * GetAttachedItem returns whatever item was last passed in, including null.
 */
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Equipment/CurrentlyEquippedWidget")]
public class CurrentlyEquippedWidget : MonoBehaviour
{
	#region Serialize Variables
    public UILabel itemNameLabel;
    public UILabel descriptionLabel;
    public UILabel itemLevelLabel;

    public UISprite icon;
    public UISprite colorWedge;

    public UISprite socket1_icon;
    public UISprite socket2_icon;
    public UISprite socket3_icon;
    public UISprite socket4_icon;
	#endregion
	
	#region Private Variables
    /// <summary>
    /// Last item given to UpdateDisplay, possibly null. It must be assigned before
    /// InitializeSockets runs, since that method reads the sockets from here.
    /// </summary>
    InvEquipmentItem _attachedItem;
	#endregion
	
	#region Public Functions
    /// <summary>
    /// Rebuilds every label and sprite on each call. The description is built by appending to
    /// descriptionLabel.text, so each section depends on the text having been cleared first.
    /// </summary>
    public void UpdateDisplay(InvEquipmentItem item)
    {
        _attachedItem = item;

        if (item != null)
        {
            InitializeSockets();

            colorWedge.color = _attachedItem.color;
			
			// Wraps the name in an NGUI color tag taken from the item's color and closes it with
			// [-], so only the name takes that color.
			itemNameLabel.text = "[" + NGUITools.EncodeColor(item.color) + "]" + item.name + "[-]";

            // The level label is optional. An unassigned reference is skipped rather than
            // dereferenced.
            if (itemLevelLabel)
            {
                itemLevelLabel.text = "Level " + item.itemLevel.ToString("N0");
            }

            // Cleared here because every later section appends to it, and the affix block checks
            // whether it is still empty.
            descriptionLabel.text = string.Empty;

            // Held items start the description with a white handedness tag. A held type not listed
            // in the switch gets no tag but can still get the attack speed line.
            if (item is InvHeldEquipmentItem)
            {
                switch ((item as InvHeldEquipmentItem).heldType)
                {
                    case InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD:
                    case InvHeldEquipmentItem.HeldItemType.WAND:

                        descriptionLabel.text = "[FFFFFF] " + Localization.instance.Get("oneHandedTag") + " [-]";

                        break;
                    case InvHeldEquipmentItem.HeldItemType.SHIELD:

                        descriptionLabel.text = "[FFFFFF] " + Localization.instance.Get("offHandTag") + " [-]";

                        break;
                    case InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE:
                    case InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD:
                    case InvHeldEquipmentItem.HeldItemType.STAFF:

                        descriptionLabel.text = "[FFFFFF] " + Localization.instance.Get("twoHandedTag") + " [-]";

                        break;
                }

                // Every held type except SHIELD gets a speed line. For example, an attackSpeed of
                // 2 gives "2.0 Attacks Per Second" on its own line under the tag.
                if ((item as InvHeldEquipmentItem).heldType != InvHeldEquipmentItem.HeldItemType.SHIELD)
                {
                    descriptionLabel.text += "\n" + (item as InvHeldEquipmentItem).attackSpeed.ToString("F1") + " Attacks Per Second";
                }
            }

            if (item.affixes != null && item.affixes.Count > 0)
            {
                // If nothing has been written yet, the first affix opens the text without a
                // leading newline. Otherwise every affix, the first included, goes on a new line
                // after the existing text. In both cases the affixes share one green tag, which is
                // closed by the [-] below.
                if (string.IsNullOrEmpty(descriptionLabel.text))
                {
                    descriptionLabel.text = "[00FF00]" + item.affixes[0].GetFullAffixLabel();

                    for (int i = 1; i < item.affixes.Count; i++)
                    {
                        descriptionLabel.text += "\n" + item.affixes[i].GetFullAffixLabel();
                    }
                }
                else
                {
                    descriptionLabel.text += "[00FF00]";

                    for (int i = 0; i < item.affixes.Count; i++)
                    {
                        descriptionLabel.text += "\n" + item.affixes[i].GetFullAffixLabel();
                    }
                }

                descriptionLabel.text += "[-]";
            }
			
			// The socket summary is written only for non-held items outside the Neck and Ring
			// slots. Held items, necks and rings still get their socket icons from
			// InitializeSockets.
			if (item is InvEquipmentItem && !(item is InvHeldEquipmentItem) && item.Slot != LootManager.ItemSlot.Neck && item.Slot != LootManager.ItemSlot.Ring)
            {
                // Counts non-null sockets by type; null entries and other types are not counted.
                // For example, sockets Stat, null, Offensive, Stat give "+2 Blue Sockets" and "+1
                // Red Sockets", and no Green line.
                if (item.sockets != null && item.sockets.Length > 0)
                {
                    int statSock = 0;
                    int offSock = 0;
                    int defSock = 0;

                    for (int i = 0; i < item.sockets.Length; i++)
                    {
                        if (item.sockets[i] != null)
                        {
                            switch (item.sockets[i].socketType)
                            {
                                case LootManager.SocketType.Stat:

                                    statSock++;

                                    break;
                                case LootManager.SocketType.Offensive:

                                    offSock++;

                                    break;
                                case LootManager.SocketType.Defensive:

                                    defSock++;

                                    break;
                            }
                        }
                    }

                    if (statSock > 0)
                    {
                        descriptionLabel.text += "\n[00FF00]+" + statSock.ToString() + " Blue Sockets";
                    }

                    if (offSock > 0)
                    {
                        descriptionLabel.text += "\n[00FF00]+" + offSock.ToString() + " Red Sockets";
                    }

                    if (defSock > 0)
                    {
                        descriptionLabel.text += "\n[00FF00]+" + defSock.ToString() + " Green Sockets";
                    }
                }
                else
                {
                    // An eligible item with a null or empty socket array gets an explicit line
                    // instead of a blank summary.
                    descriptionLabel.text += "\n[00FF00]No Gem Sockets[-]";
                }
            }

            // An empty icon name hides the icon so the sprite of a previous item is not left
            // showing. The enabled flag is only written when it actually changes.
            if (!string.IsNullOrEmpty(item.iconName))
            {
                icon.spriteName = item.iconName;
                icon.MakePixelPerfect();

                if (!icon.enabled)
                {
                    icon.enabled = true;
                }
            }
            else
            {
                if (icon.enabled)
                {
                    icon.enabled = false;
                }
            }
        }
        else
        {
            // Null item: clear the name, show the localized empty-slot text, hide the icon and all
            // four socket markers, and reset the color wedge to white.
            itemNameLabel.text = string.Empty;
            descriptionLabel.text = Localization.instance.Get("noItemEquipped");

            if (icon.enabled)
            {
                icon.enabled = false;
            }

            colorWedge.color = Color.white;

            socket1_icon.enabled = false;
            socket2_icon.enabled = false;
            socket3_icon.enabled = false;
            socket4_icon.enabled = false;
        }
    }

    /// <summary>
    /// Returns the item from the last UpdateDisplay call. This is null before any call or after
    /// null was passed.
    /// </summary>
    public InvEquipmentItem GetAttachedItem()
    {
        return _attachedItem;
    }

    /// <summary>
    /// Maps sockets onto four marker sprites. The first Stat, Offensive and Defensive socket take
    /// slots 1, 2 and 3, with a diamond, circle and square marker. Any repeat of a type goes to
    /// slot 4 with that type's marker, so a later repeat overwrites an earlier one there.
    /// </summary>
    void InitializeSockets()
    {
        if (_attachedItem.sockets != null && _attachedItem.sockets.Length > 0)
        {
            bool hasSocket1 = false; // stat socket
            bool hasSocket2 = false; // offensive socket
            bool hasSocket3 = false; // defensive socket

            // Example: for sockets Stat, Offensive, Stat, the first Stat lights slot 1, Offensive
            // lights slot 2 and the second Stat lights slot 4 as a diamond. The array length is 3,
            // so slot 4 is hidden again below, and slot 3 is hidden because no Defensive socket
            // was seen.
            for (int i = 0; i < _attachedItem.sockets.Length; i++)
            {
                if (_attachedItem.sockets[i] != null)
                {
                    switch (_attachedItem.sockets[i].socketType)
                    {
                        case LootManager.SocketType.Stat:

                            if (!hasSocket1)
                            {
                                socket1_icon.enabled = true;
                                socket1_icon.spriteName = "GUI_equipPage_diamondMarker";

                                hasSocket1 = true;
                            }
                            else
                            {
                                socket4_icon.enabled = true;
                                socket4_icon.spriteName = "GUI_equipPage_diamondMarker";
                            }

                            break;
                        case LootManager.SocketType.Offensive:

                            if (!hasSocket2)
                            {
                                socket2_icon.enabled = true;
                                socket2_icon.spriteName = "GUI_equipPage_circleMarker";

                                hasSocket2 = true;
                            }
                            else
                            {
                                socket4_icon.enabled = true;
                                socket4_icon.spriteName = "GUI_equipPage_circleMarker";
                            }

                            break;
                        case LootManager.SocketType.Defensive:

                            if (!hasSocket3)
                            {
                                socket3_icon.enabled = true;
                                socket3_icon.spriteName = "GUI_equipPage_squareMarker";

                                hasSocket3 = true;
                            }
                            else
                            {
                                socket4_icon.enabled = true;
                                socket4_icon.spriteName = "GUI_equipPage_squareMarker";
                            }

                            break;
                    }
                }
            }

            // No socket 4
            if (_attachedItem.sockets.Length < 4)
            {
                // Slot 4 is hidden whenever the array has fewer than four entries, even if a
                // repeated type enabled it in the loop.
                socket4_icon.enabled = false;
            }

            // Slots whose type never appeared are switched off, since an item shown earlier may
            // have left them enabled.
            if (!hasSocket1)
            {
                socket1_icon.enabled = false;
            }

            if (!hasSocket2)
            {
                socket2_icon.enabled = false; 
            }

            if (!hasSocket3)
            {
                socket3_icon.enabled = false;
            }
        }
        else
        {
            // This item has NO sockets, turn them all off
            socket1_icon.enabled = false;
            socket2_icon.enabled = false;
            socket3_icon.enabled = false;
            socket4_icon.enabled = false;
        }
    }
	#endregion
}
