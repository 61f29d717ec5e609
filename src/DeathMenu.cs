/*
 * Drives the menu shown when the player dies, which offers a revive in place, a return to town and
 * two randomly rolled items for sale in royal coins. Open chooses between two layouts. In town the
 * revive is free and the shop is hidden. Elsewhere Open calls InitializeItems to fill any empty
 * shop slot. Each slot's item stays in _item1 or _item2 until bought; the confirm handler then
 * charges the player, hands over the item, clears the slot and rolls a replacement. Reviving runs
 * ReviveRoutine, a countdown that ends with a respawn on the spot and a timed god-mode buff.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Death/DeathMenu")]
public class DeathMenu : BaseMenu
{
    public enum RespawnLocation
    {
        TOWN, // Town
        WAYPOINT, // Waypoint
        HERE, // Here
    }

    /// <summary>
    /// Length in seconds of the god-mode buff added when ReviveRoutine respawns the player.
    /// </summary>
    const float GOD_MODE_TIME = 6.0f;

    #region Serialize Variables
    public GameObject mainScreenParent;

    public UILabel costLabel;
    public UILabel reviveCountdownLabel;
    public UINavigableControl reviveButton;

    public GameObject backToTownParent;

    public GameObject itemParent1;
    public GameObject itemParent2;

    public CurrentlyEquippedWidget equipment1;
    public CurrentlyEquippedWidget equipment2;

    public InventoryGemWidget gem1;
    public InventoryGemWidget gem2;

    public UILabel item1CostLabel;
    public UILabel item2CostLabel;
    #endregion

    #region Private Variables
    /// <summary>
    /// Items currently offered in the two shop slots. A null slot is rolled anew the next time
    /// InitializeItems runs, so unsold items stay across openings of the menu.
    /// </summary>
    InvBaseItem _item1;
    InvBaseItem _item2;
    #endregion

    /// <summary>
    /// Builds a new array on every read, naming the treasure chest and currency HUD pieces.
    /// </summary>
    public override HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen
    {
        get
        {
            return new HeadsUpDisplay.HudPiece[]
            {
                HeadsUpDisplay.HudPiece.TreasureChests,
                HeadsUpDisplay.HudPiece.Currency
            };
        }
    }

    /// <summary>
    /// Sets up the layout before base.Open runs. Outside town the price comes from
    /// REVIVE_ROYALCOIN_COST, formatted with thousands separators and an "x" suffix, and the shop
    /// is filled. In town the back-to-town option and both item panels are hidden and the price
    /// reads 0, which matches Revive skipping payment there.
    /// </summary>
    public override void Open()
    {
        mainScreenParent.SetActive(true);
        // Hides the countdown label from any earlier revive so only the main screen shows.
        reviveCountdownLabel.gameObject.SetActive(false);

        if (!Constants.IsTownMap())
        {
            costLabel.text = Constants.REVIVE_ROYALCOIN_COST.ToString("N0") + "x";
            backToTownParent.SetActive(true);

            InitializeItems();
        }
        else
        {
            backToTownParent.SetActive(false);
            itemParent1.SetActive(false);
            itemParent2.SetActive(false);
            costLabel.text = "0";
        }

        base.Open();
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Only empty slots are filled, so calling this after a purchase refreshes just the slot that
    /// was cleared. A rolled InvGem goes to the gem widget and an InvEquipmentItem to the equipment
    /// widget. For any other item both widgets are hidden, but the price label is still set.
    /// </summary>
    void InitializeItems()
    {
        if (_item1 == null)
        {
            // Activate the item parent
            itemParent1.SetActive(true);

            _item1 = GetRandomItem();

            item1CostLabel.text = "x " + GetItemRoyalCoinCost(_item1).ToString("N0");

            if (_item1 is InvGem)
            {
                // Activate the gem, deactivate the equipment
                gem1.gameObject.SetActive(true);
                equipment1.gameObject.SetActive(false);

                gem1.Initialize(_item1 as InvGem);
            }
            else if (_item1 is InvEquipmentItem)
            {
                // Activate the equipment, deactivate the gem
                equipment1.gameObject.SetActive(true);
                gem1.gameObject.SetActive(false);

                equipment1.UpdateDisplay(_item1 as InvEquipmentItem);
            }
            else
            {
                equipment1.gameObject.SetActive(false);
                gem1.gameObject.SetActive(false);
            }
        }

        if (_item2 == null)
        {
            // Activate the item parent
            itemParent2.SetActive(true);

            _item2 = GetRandomItem();

            item2CostLabel.text = "x " + GetItemRoyalCoinCost(_item2).ToString("N0");

            if (_item2 is InvGem)
            {
                // Activate the gem, deactivate the equipment
                gem2.gameObject.SetActive(true);
                equipment2.gameObject.SetActive(false);

                gem2.Initialize(_item2 as InvGem);
            }
            else if (_item2 is InvEquipmentItem)
            {
                // Activate the equipment, deactivate the gem
                equipment2.gameObject.SetActive(true);
                gem2.gameObject.SetActive(false);

                equipment2.UpdateDisplay(_item2 as InvEquipmentItem);
            }
            else
            {
                equipment2.gameObject.SetActive(false);
                gem2.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rolls one item for sale. The three weights are equal, so gems, armor and held items are
    /// weighted alike. The returned index 0 gives a gem, 1 gives armor and any other value a held
    /// item.
    /// </summary>
    InvBaseItem GetRandomItem()
    {
        float gemWeight = 1f;
        float armorWeight = 1f;
        float heldItemWeight = 1f;

        int rand = AI.FuzzyLogic.ChooseState(3, new[] { gemWeight, armorWeight, heldItemWeight }, true);

        // The offered level is the player's current level plus INAPP_ITEM_LEVEL_DIFFERENCE, capped
        // at MAX_PLAYER_LEVEL. Near the cap every item comes out at the maximum level.
        int itemLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel + Constants.INAPP_ITEM_LEVEL_DIFFERENCE, Constants.MAX_PLAYER_LEVEL);

        LootManager.ItemQuality rolledQuality = LootManager.RollForQuality_Random_NoCommonOrMagic();

        InvBaseItem item = null;

        if (rand == 0)
        {
            item = LootManager.RollNewGem(itemLevel, rolledQuality, LootManager.SocketType.None);
        }
        else
        {
            if (rand == 1)
            {
                item = LootManager.RollNewArmorItem(itemLevel, rolledQuality);
            }
            else
            {
                item = LootManager.RollNewHeldItem(itemLevel, rolledQuality);
            }
        }

        return item;
    }

    /// <summary>
    /// Prices by quality alone. Magic, Rare, Epic and Legendary each map to their own constant; any
    /// other quality costs 0.
    /// </summary>
    int GetItemRoyalCoinCost(InvBaseItem item)
    {
        switch (item.quality)
        {
            case LootManager.ItemQuality.Magic:
                return Constants.MAGIC_ITEM_COST;
            case LootManager.ItemQuality.Rare:
                return Constants.RARE_ITEM_COST;
            case LootManager.ItemQuality.Epic:
                return Constants.EPIC_ITEM_COST;
            case LootManager.ItemQuality.Legendary:
                return Constants.LEGENDARY_ITEM_COST;
        }

        return 0;
    }

    /// <summary>
    /// Hides the main screen and counts down "3...", "2...", "1...", "GO!", one step per pass of
    /// the outer loop. Each step resets the label to scale 50 and runs a 1.5-second inner loop that
    /// eases scale and alpha every frame. The whole countdown therefore takes about 6 seconds
    /// before the respawn.
    /// </summary>
    IEnumerator ReviveRoutine()
    {
        mainScreenParent.SetActive(false);

        reviveCountdownLabel.gameObject.SetActive(true);
        reviveCountdownLabel.text = string.Empty;

        int i = 3;
        while (i > -1)
        {
            if (i == 0)
            {
                // On "GO!" the same button sound is played with 4 instead of 1 as its fourth
                // argument.
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/all_gui_sfx_buttonPress") as AudioClip, 1f, 4f, 0f);
                reviveCountdownLabel.text = "GO!";
            }
            else
            {
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/all_gui_sfx_buttonPress") as AudioClip, 1f, 1f, 0f);
                reviveCountdownLabel.text = i.ToString() + "...";
            }

            float scaleTime = 1.5f;
            reviveCountdownLabel.transform.localScale = new Vector3(50f, 50f, 1f);

            while (scaleTime > 0f)
            {
                // Elapsed time comes from GameManager.realTimeDelta when a GameManager exists and
                // falls back to Time.fixedDeltaTime otherwise.
                scaleTime -= GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;

                float fuzzyTime = AI.FuzzyLogic.IsItMin(scaleTime, 0f, 1.5f);

                var scale = reviveCountdownLabel.transform.localScale;

                scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 75, 50, fuzzyTime);
                scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 75, 50, fuzzyTime);

                reviveCountdownLabel.transform.localScale = scale;
                reviveCountdownLabel.alpha = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 1, -1, fuzzyTime);

                yield return null;
            }

            i--;
        }

        // The scale is reset and the label hidden before the respawn, so the next revive starts
        // from the same state.
        reviveCountdownLabel.transform.localScale = new Vector3(50f, 50f, 1f);
        reviveCountdownLabel.gameObject.SetActive(false);

        // Respawns the player where they died, then adds the god-mode buff with its particle
        // effect for GOD_MODE_TIME seconds.
        ActorManager.Player.Respawn(DeathMenu.RespawnLocation.HERE);

        StatusEffectManager.GetInstance().AddBuff(ActorManager.Player, Buff.BuffType.GOD_MODE, GOD_MODE_TIME, "Particles/GodMode");
    }

    #region Button Methods
    /// <summary>
    /// Does nothing while a generic menu is already open, so a second confirmation cannot be
    /// stacked. Otherwise it asks for confirmation with two localized lines and calls
    /// ConfirmBackToTown on yes.
    /// </summary>
    void BackToTown()
    {
        if (!InterfaceManager.genericMenuIsOpen)
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation10") + "\n\n" + Localization.instance.Get("confirmation12"), ConfirmBackToTown, null);
        }
    }

    /// <summary>
    /// Clears the input manager's previous button and logs that the revive was refused. It then
    /// discards the player's loot cache and respawns the player in town, in that order.
    /// </summary>
    void ConfirmBackToTown()
    {
        if (InputManager.hasInstance)
        {
            InputManager.Instance.ClearPreviousButton();
        }

        FlurryAndroid.logEvent("player_refused_revive");
        ActorManager.Player.lootCache.Discard();
        ActorManager.Player.Respawn(DeathMenu.RespawnLocation.TOWN);
    }

    /// <summary>
    /// In town the countdown starts without any charge. Elsewhere a player without enough royal
    /// coins is sent to the in-app purchase menu with a death-specific header; otherwise the revive
    /// cost is removed before the countdown starts. The analytics event is logged in both non-town
    /// cases, whether or not the revive went ahead.
    /// </summary>
    void Revive()
    {
        if (Constants.IsTownMap())
        {
            ManagedCoroutine.Create(ReviveRoutine());
        }
        else
        {
            if (!ActorManager.Player.HasEnoughRoyalCoins(Constants.REVIVE_ROYALCOIN_COST))
            {
                InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("deathMenu_inAppHeader");
                InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
            }
            else
            {
                ActorManager.Player.RemoveRoyalCoins(Constants.REVIVE_ROYALCOIN_COST);

                ManagedCoroutine.Create(ReviveRoutine());
            }
            FlurryAndroid.logEvent("player_Revive");
        }
    }

    /// <summary>
    /// Compares the slot's price with the player's royal coins, casting the int price to uint for
    /// the check. With enough coins, a confirmation shows the item's name in its own color and the
    /// formatted price, with ConfirmBuyItem1 as the yes handler. Without enough, the in-app
    /// purchase menu opens instead.
    /// </summary>
    void BuyItem1()
    {
        int itemCost = GetItemRoyalCoinCost(_item1);

        if (ActorManager.Player.HasEnoughRoyalCoins((uint)itemCost))
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("equipmentMenu_inventoryWidgetInApp"), "[" + NGUITools.EncodeColor(_item1.color) + "]" + _item1.name + "[-]", itemCost.ToString("N0")), ConfirmBuyItem1, null);
        }
        else
        {
            InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("deathMenu_inAppHeader");
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
        }
    }

    /// <summary>
    /// Logs the purchase with the item's slot, or its socket type plus "_Gem" for a gem, and its
    /// quality. It then charges the price and gives the item to the player. The price is read
    /// before _item1 is cleared, and clearing it makes InitializeItems roll a new offer for this
    /// slot only.
    /// </summary>
    void ConfirmBuyItem1()
    {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();

        if (_item1 is InvEquipmentItem)
        {
            flurryParams.Add("itemSlot", (_item1 as InvEquipmentItem).Slot.ToString());
        }
        else if (_item1 is InvGem)
        {
            flurryParams.Add("itemSlot", (_item1 as InvGem).socketType.ToString() + "_Gem");
        }

        flurryParams.Add("itemQuality", _item1.quality.ToString());

        FlurryAndroid.logEvent("RC_deathMenu_item_bought", flurryParams);

        ActorManager.Player.RemoveRoyalCoins((uint)GetItemRoyalCoinCost(_item1));
        ActorManager.Player.PickUpItem(_item1, true);
        _item1 = null;

        InitializeItems();
    }

    /// <summary>
    /// Same flow as BuyItem1, using the second slot's item and ConfirmBuyItem2.
    /// </summary>
    void BuyItem2()
    {
        int itemCost = GetItemRoyalCoinCost(_item2);

        if (ActorManager.Player.HasEnoughRoyalCoins((uint)itemCost))
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("equipmentMenu_inventoryWidgetInApp"), "[" + NGUITools.EncodeColor(_item2.color) + "]" + _item2.name + "[-]", itemCost.ToString("N0")), ConfirmBuyItem2, null);
        }
        else
        {
            InterfaceManager.GetInstance().inAppMenu_dynamic.headerLabel.text = Localization.instance.Get("deathMenu_inAppHeader");
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic, null, null);
        }
    }

    /// <summary>
    /// Same as ConfirmBuyItem1 but for _item2; only the second slot is re-rolled and the first
    /// keeps its offer.
    /// </summary>
    void ConfirmBuyItem2()
    {
        Dictionary<string, string> flurryParams = new Dictionary<string, string>();

        if (_item2 is InvEquipmentItem)
        {
            flurryParams.Add("itemSlot", (_item2 as InvEquipmentItem).Slot.ToString());
        }
        else if (_item2 is InvGem)
        {
            flurryParams.Add("itemSlot", (_item2 as InvGem).socketType.ToString() + "_Gem");
        }

        flurryParams.Add("itemQuality", _item2.quality.ToString());

        FlurryAndroid.logEvent("RC_deathMenu_item_bought", flurryParams);

        ActorManager.Player.RemoveRoyalCoins((uint)GetItemRoyalCoinCost(_item2));
        ActorManager.Player.PickUpItem(_item2, true);
        _item2 = null;

        InitializeItems();
    }
    #endregion
}
