/*
 * Shows one storage item in the merchant table and handles selling and lock toggling for it.
 * Initialize stores the item and the sell callback, fills the title, level, description, icon and
 * lock sprite, and sets the price through ResetGoldLabel. Selling asks for confirmation unless the
 * item is locked, and confirming hands this widget's transform to the callback at most once.
 */
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Vendor/VendorWidget_Merchant")]
public class VendorWidget_Merchant : VendorWidget_Base
{
  public GameObject colliderObject;
  public UILabel itemLevelLabel;
  public UILabel instructionLabel;
  public UISprite iconBorder;
  public UISprite lockSprite;

  private InvBaseItem _attachedItem;
  private DelegateBank.Void_Transform _onSell;

  private string _itemName;

  public void Initialize(int tableIndex, InvBaseItem item, DelegateBank.Void_Transform onSell)
  {
    _attachedItem = item;
    _onSell = onSell;

    _itemName = item.name;
    titleLabel.text = "[" + NGUITools.EncodeColor(item.color) + "]" + item.name + "[-]";
    if (itemLevelLabel)
      itemLevelLabel.text = "Level " + item.itemLevel.ToString("N0");

    // Cleared first because the text below is built up with appends.
    descriptionLabel.text = string.Empty;
    // Only held items get a hand tag and attack speed; every other item shows just the green
    // description.
    if (item is InvHeldEquipmentItem)
    {
      switch (((InvHeldEquipmentItem)item).heldType)
      {
        case InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD:
        case InvHeldEquipmentItem.HeldItemType.WAND:
        {
          descriptionLabel.text = "[FFFFFF]" + Localization.instance.Get("oneHandedTag");
          break;
        }
        case InvHeldEquipmentItem.HeldItemType.SHIELD:
        {
          descriptionLabel.text = "[FFFFFF]" + Localization.instance.Get("offHandTag");
          break;
        }
        case InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE:
        case InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD:
        case InvHeldEquipmentItem.HeldItemType.STAFF:
        {
          descriptionLabel.text = "[FFFFFF]" + Localization.instance.Get("twoHandedTag");
          break;
        }
      }

      // Only write out the attacks per second if the item is a weapon.
      if (((InvHeldEquipmentItem)item).heldType != InvHeldEquipmentItem.HeldItemType.SHIELD)
        descriptionLabel.text += "\n" + ((InvHeldEquipmentItem)item).attackSpeed.ToString("F1") + " " + Localization.instance.Get("attacksPerSecond");

      // Affix items with at least one affix get an extra line break before the description.
      if (item is InvAffixItem && ((InvAffixItem)item).affixes.Count > 0)
      {
        descriptionLabel.text += "\n";
      }
    }

    descriptionLabel.text += "[00FF00]" + item.Description + "[-]";

    iconSprite.spriteName = item.iconName;
    iconSprite.MakePixelPerfect();
    iconBorder.color = item.color;
    // GUI_padlock1 marks a locked item and GUI_padlock2 an unlocked one; Lock uses the same rule.
    lockSprite.spriteName = _attachedItem.isLocked ? "GUI_padlock1" : "GUI_padlock2";
    lockSprite.MakePixelPerfect();
    ResetGoldLabel(item.SellPrice);

    // The instruction text depends on whether the platform supports a keyboard.
    if (SoldaTia.PlatformSupportsKeyboard())
      instructionLabel.text = Localization.instance.Get("clickToSellLabel");
    else
      instructionLabel.text = Localization.instance.Get("tapToSellLabel");
  }

  private void Sell()
  {
    if (!_attachedItem.isLocked)
      InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation19") + " " + _itemName + "?", ConfirmSell);
    else
      InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative12"));
  }

  private void ConfirmSell()
  {
    // Null check & null this before invocation has been completed to prevent the delegate from
    // being invoked without a caller reference.
    if (_onSell != null)
    {
      // A second ConfirmSell on the same widget finds _onSell null and does nothing.
      DelegateBank.Void_Transform d = _onSell;
      _onSell = null;
      d(transform);
    }
  }

  public InvBaseItem GetAttachedItem()
  {
    return _attachedItem;
  }

  public void Lock()
  {
    // Flips the item's own isLocked flag, which both Sell and the menu's ConfirmSellAll read, then
    // updates the padlock to match.
    _attachedItem.isLocked = !_attachedItem.isLocked;
    lockSprite.spriteName = _attachedItem.isLocked ? "GUI_padlock1" : "GUI_padlock2";
    lockSprite.MakePixelPerfect();
  }
}
