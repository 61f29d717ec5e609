/*
 * A purchasable variant of the inventory widget. Its price in royal coins depends on item quality.
 * Purchase opens a confirmation when the player can afford the item, and otherwise opens the
 * in-app store menu. ConfirmPurchase deducts the coins, hands the item to the player and refreshes
 * the equipment menu.
 */
using UnityEngine;

public class InventoryEquipment_InApp : InventoryEquipmentWidget
{
    public UILabel costLabel;

    public override void Initialize(InvEquipmentItem item)
    {
        base.Initialize(item);
        // The price label is set after the base fill, so _attachedItem is in place when
        // GetPurchaseCost reads it.
        costLabel.text = "x " + GetPurchaseCost().ToString("N0");
    }

    private void Purchase()
    {
        if (ActorManager.Player.HasEnoughRoyalCoins(GetPurchaseCost()))
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("equipmentMenu_inventoryWidgetInApp"), "[" + NGUITools.EncodeColor(_attachedItem.color) + "]" + _attachedItem.name + "[-]", GetPurchaseCost().ToString("N0")), ConfirmPurchase, null, string.Empty, string.Empty);
        }
        else
        {
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
        }
    }

    private void ConfirmPurchase()
    {
        // Coins are removed before the item is given.
        ActorManager.Player.RemoveRoyalCoins(GetPurchaseCost());
        ActorManager.Player.PickUpItem(_attachedItem, true);

        // Resets the menu's in-app item before refreshing.
        InterfaceManager.GetInstance().equipmentMenu.ResetInAppItem();
        InterfaceManager.GetInstance().equipmentMenu.RefreshMenu();
    }

    private uint GetPurchaseCost()
    {
        switch (_attachedItem.quality)
        {
            case LootManager.ItemQuality.Magic:
                return Constants.MAGIC_ITEM_COST;
            case LootManager.ItemQuality.Rare:
                return Constants.RARE_ITEM_COST;
            case LootManager.ItemQuality.Epic:
                return Constants.EPIC_ITEM_COST;
            case LootManager.ItemQuality.Legendary:
                return Constants.LEGENDARY_ITEM_COST;
            default:
                // Any quality not listed costs 0.
                return 0;
        }
    }
}
