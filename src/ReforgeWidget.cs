/*
 * Shows one item as a reforge option (name, level, description, icon, gold cost and equipped
 * marker) and runs the confirm-then-reforge flow for it. Initialize fills the display from the
 * item plus a tier, slot and held type, which can differ from the item's own. Gems go through a
 * confirmation straight to the blacksmith's gem reforge. Equipment first opens the option menu,
 * whose rows ask for confirmation and then call the blacksmith's weapon or armor reforge with the
 * row's held type or tier. The cost depends on item kind, slot, quality, level, tier and weapon
 * type.
 */
using UnityEngine;
using System;

public class ReforgeWidget : BaseWidget
{
    /// <summary>
    /// Gap, in the label's local units, kept between the gold icon and the cost text.
    /// </summary>
    private const float GOLD_ICON_OFFSET = 2.0f;

    public UILabel itemLevelLabel;
    public UISprite iconSprite;
    public UILabel goldLabel;
    public UISprite goldIcon;
    public GameObject colliderObject;
    public UISprite iconBorder;
    public UILabel equippedLabel;
    public UILabel instructionLabel;
    public UINavigableControl button;

    protected InvAffixItem _item;
    /// <summary>
    /// Tier used for the shown name, icon and description and for the cost.
    /// </summary>
    protected int _itemTier;
    protected LootManager.ItemSlot _slot;
    protected InvHeldEquipmentItem.HeldItemType _heldType;
    protected string _iconName;

    public InvAffixItem Item
    {
        get { return _item; }
    }

    public void Initialize(InvAffixItem item, int itemTier, LootManager.ItemSlot itemSlot, InvHeldEquipmentItem.HeldItemType heldType = InvHeldEquipmentItem.HeldItemType.NONE)
    {
        _item = item;
        _itemTier = itemTier;
        _slot = itemSlot;

        //fetch the held item type from the item if one was not supplied.
        if (heldType == InvHeldEquipmentItem.HeldItemType.NONE && item is InvHeldEquipmentItem)
        {
            // An explicit held type wins; only NONE falls back to the item's own type, and items
            // that aren't held keep NONE.
            heldType = ((InvHeldEquipmentItem)item).heldType;
        }
        _heldType = heldType;

        //Get the appropriate icon name.
        if (itemSlot == LootManager.ItemSlot.None)
        {
            // Slot None uses the item's own icon. Weapon slots look up the icon by held type and
            // tier, and every other slot by armor slot and tier.
            _iconName = item.iconName;
        }
        else if (itemSlot == LootManager.ItemSlot.HeldItem ||
                 itemSlot == LootManager.ItemSlot.MainHand ||
                 itemSlot == LootManager.ItemSlot.OffHand)
        {
            _iconName = LootManager.GetIconName_Weapon(heldType, itemTier);
        }
        else
        {
            _iconName = LootManager.GetIconName_Armor(itemSlot, itemTier);
        }

        if (!(item is InvHeldEquipmentItem_Legendary))
            titleLabel.text = "[" + NGUITools.EncodeColor(item.color) + "]" + GetItemName(itemSlot) + "[-]";
        else titleLabel.text = "[" + NGUITools.EncodeColor(item.color) + "]" + _item.name + "[-]";

        if (itemLevelLabel)
        {
            itemLevelLabel.text = "Level " + _item.itemLevel.ToString("N0");
        }

        descriptionLabel.text = "[00FF00]" + GetItemDescription(itemSlot) + "[-]";
        iconBorder.color = item.color;
        iconSprite.spriteName = _iconName;
        iconSprite.MakePixelPerfect();
        ResetGoldLabel(GetReforgeCost());

        // Held items are tested before InvEquipmentItem because they are also InvEquipmentItem,
        // and the held check looks at both hands. The label is only ever switched off here, never
        // on.
        if (_item is InvHeldEquipmentItem)
        {
            if (ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.MainHand) != _item && ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.OffHand) != _item)
            {
                equippedLabel.enabled = false;
            }
        }
        else if (_item is InvEquipmentItem)
        {
            if (ActorManager.Player.equipment.GetItemFromSlot(((InvEquipmentItem)_item).Slot) != _item)
            {
                equippedLabel.enabled = false;
            }
        }
        else if (_item is InvGem)
        {
            if (!ActorManager.Player.equipment.IsGemEquipped(_item as InvGem))
            {
                equippedLabel.enabled = false;
            }
        }

        instructionLabel.text = SoldaTia.PlatformSupportsKeyboard() ? Localization.instance.Get("reforgeButtonClick") : Localization.instance.Get("reforgeButtonTap");
    }

    /// <summary>
    /// Gems are confirmed here directly; anything else passes this widget to the blacksmith's
    /// option menu.
    /// </summary>
    void Reforge()
    {
        if (_item is InvGem)
        {
            Reforge_Gem();
        }
        else
        {
            Reforge_Equipment();
        }
    }

    void Reforge_Gem()
    {
        InterfaceManager.GetInstance().ShowConfirmationMenu(String.Format(Localization.instance.Get("confirmation22"), _item.name) + "\n\n" + Localization.instance.Get("confirmation23"), ConfirmReforge_Gem, null, string.Empty, string.Empty);
    }

    public void ConfirmReforge_Gem()
    {
        InterfaceManager.GetInstance().vendorMenu_Blacksmith.OnReforge_Gem((InvGem)_item, GetReforgeCost());
        // The cost is worked out again and recoloured red or white against the player's gold after
        // the reforge call.
        ResetGoldLabel(GetReforgeCost());
    }

    void Reforge_Equipment()
    {
        InterfaceManager.GetInstance().vendorMenu_Blacksmith.ShowReforgeOptionMenu(this);
    }

    /// <summary>
    /// Reached from option rows, whose click method name the confirmation menu sets to this one;
    /// the price quoted uses this row's own tier and held type.
    /// </summary>
    void ChooseOption_Equipment()
    {
        InterfaceManager.GetInstance().ShowConfirmationMenu("Are you sure you wish to reforge this item for " + GetReforgeCost().ToString("N0") + " gold?", ConfirmReforge_Equipment, null, string.Empty, string.Empty);
    }

    void ConfirmReforge_Equipment()
    {
        // The row's held type or tier becomes the reforge target; held items are checked first
        // since they are also InvEquipmentItem.
        if (_item is InvHeldEquipmentItem)
        {
            InterfaceManager.GetInstance().vendorMenu_Blacksmith.OnReforge_Weapon((InvHeldEquipmentItem)_item, GetReforgeCost(), _heldType);
        }
        else
        {
            InterfaceManager.GetInstance().vendorMenu_Blacksmith.OnReforge_Armor((InvEquipmentItem)_item, GetReforgeCost(), _itemTier);
        }
    }

    /// <summary>
    /// The cost is base × quality modifier × item level × (tier + 1) × held modifier, truncated to
    /// uint. Base is 150, or 75 for non-held equipment outside the Neck and Ring slots. Two-hand
    /// maces, two-hand swords and staves double it. Quality multiplies it by 1.2 for Magic up to
    /// 2.0 for Legendary, and by 1.0 otherwise. Example: a Magic two-hand sword at level 10 and
    /// tier 2 costs 150 × 1.2 × 10 × 3 × 2 = 10800.
    /// </summary>
    uint GetReforgeCost()
    {
        float qualityModifier = 1.0f;
        float heldItemModifier = 1.0f;
        float baseCost = 150.0f;

        if (_item is InvHeldEquipmentItem)
        {
            InvHeldEquipmentItem.HeldItemType heldType = _heldType;
            if (heldType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE ||
                heldType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD ||
                heldType == InvHeldEquipmentItem.HeldItemType.STAFF)
            {
                heldItemModifier = 2.0f;
            }
        }
        else if (_item is InvEquipmentItem)
        {
            LootManager.ItemSlot slot = ((InvEquipmentItem)_item).Slot;
            if (slot != LootManager.ItemSlot.Neck && slot != LootManager.ItemSlot.Ring)
            {
                baseCost = 75.0f;
            }
        }

        switch (_item.quality)
        {
            case LootManager.ItemQuality.Magic:
            {
                qualityModifier = 1.2f;
            }
            break;
            case LootManager.ItemQuality.Rare:
            {
                qualityModifier = 1.4f;
            }
            break;
            case LootManager.ItemQuality.Epic:
            {
                qualityModifier = 1.6f;
            }
            break;
            case LootManager.ItemQuality.Legendary:
            {
                qualityModifier = 2.0f;
            }
            break;
        }

        return (uint)(baseCost * qualityModifier * _item.itemLevel * (_itemTier + 1) * heldItemModifier);
    }

    /// <summary>
    /// Weapon slots build the name from the quality prefix, held type and tier, and other real
    /// slots from the quality prefix, slot and tier. Slot None keeps the item's own name.
    /// </summary>
    protected string GetItemName(LootManager.ItemSlot slot)
    {
        //Handle weapons.
        if (slot == LootManager.ItemSlot.MainHand || slot == LootManager.ItemSlot.OffHand || slot == LootManager.ItemSlot.HeldItem)
        {
            return LootManager.GetEquipmentPrefix(_item.quality) + " " + LootManager.GetWeaponName(_heldType, _itemTier);
        }

        //Handle armor.
        if (slot != LootManager.ItemSlot.None)
        {
            return LootManager.GetEquipmentPrefix(_item.quality) + " " + LootManager.GetArmorName(slot, _itemTier);
        }

        return _item.name;
    }

    protected string GetItemDescription(LootManager.ItemSlot slot)
    {
        //Handle weapons.
        if (slot == LootManager.ItemSlot.MainHand || slot == LootManager.ItemSlot.OffHand || slot == LootManager.ItemSlot.HeldItem)
        {
            return LootManager.GetWeaponDescription(_itemTier);
        }

        //Handle armor.
        if (slot != LootManager.ItemSlot.None)
        {
            return LootManager.GetArmorDescription(_itemTier);
        }

        // With slot None, gems use their own description and anything else gets an empty one.
        if (_item is InvGem)
        {
            return ((InvGem)_item).Description;
        }

        return string.Empty;
    }

    /// <summary>
    /// Places the gold icon to the left of the text. Depending on pivot, the label's x is its left
    /// edge, right edge or centre, so none, all or half of the scaled text width is subtracted,
    /// then half the icon's width and the offset. A cost of 0 hides both the icon and the text.
    /// </summary>
    protected void ResetGoldLabel(uint cost)
    {
        //handle the gold label.
        if (cost > 0)
        {
            goldLabel.text = cost.ToString("N0");

            if (ActorManager.Player.HasEnoughGold(cost))
            {
                goldLabel.color = Color.white;
            }
            else
            {
                goldLabel.color = Color.red;
            }

            Vector3 newPos = goldLabel.transform.localPosition;
            switch (goldLabel.pivot)
            {
                case UIWidget.Pivot.Left:
                {
                    newPos.x = goldLabel.transform.localPosition.x - goldIcon.transform.localScale.x / 2.0f - GOLD_ICON_OFFSET;
                }
                break;
                case UIWidget.Pivot.Right:
                {
                    newPos.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x - goldIcon.transform.localScale.x / 2.0f - GOLD_ICON_OFFSET;
                }
                break;
                default:
                {
                    newPos.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x / 2.0f - goldIcon.transform.localScale.x / 2.0f - GOLD_ICON_OFFSET;
                }
                break;
            }

            goldIcon.transform.localPosition = newPos;
        }
        else
        {
            goldIcon.enabled = false;
            goldLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Finds the first navigable control among the children once and keeps it in button for later
    /// calls.
    /// </summary>
    public override UINavigableControl GetDefaultControl()
    {
        if (button == null)
        {
            button = GetComponentInChildren<UINavigableControl>();
        }
        return button;
    }
}
