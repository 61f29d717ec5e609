/*
 * Runs the in-app shop menu, which has two tabs. The royal coin tab fills the vendor table with
 * five gold purchase widgets. The treasure chest tab fills it with four chest widgets, ordered
 * from the highest quality value down. Each tab switch recolours both tab backgrounds, clears the
 * table, instantiates the widgets, ties each one to this menu's panel and background, and starts
 * coroutines that reposition the table and rebuild navigation. Gold widgets report back through
 * OnInAppPurchased with a rank, and chest widgets through OnPurchaseTreasureChest with a quality.
 * Outside the editor a purchase goes to InAppManager; in the editor fixed coin and gold amounts
 * are granted directly and shown in a message.
 */
using UnityEngine;
using System;

public class VendorMenu_InApp : VendorMenu_Base
{
  public UILabel royalCoinLabel;
  public UISprite royalCoinIcon;
  public UISprite royalCoinTabBG;
  public UISprite treasureChestTabBG;

  /// <summary>
  /// Looked up through ResourceManager on every access, so each widget instantiation makes its own
  /// lookup.
  /// </summary>
  protected UnityEngine.Object _royalCoinWidgetResource
  {
    get { return ResourceManager.GetResource("GUI/Menus/VendorMenu/InApp/InAppWidget_GoldPurchase"); }
  }

  protected UnityEngine.Object _treasureChestWidgetResource
  {
    get { return ResourceManager.GetResource("GUI/Menus/VendorMenu/InApp/InAppWidget_ChestPurchase"); }
  }

  public override void Open()
  {
    // The coin readout is refreshed before the royal coin tab is built, so the header matches the
    // player's balance; the royal coin tab is always the one shown on opening.
    SoldaTia.UpdateUIHooks(this.gameObject);
    ResetRoyalCoinLabel();
    RoyalCoins();
    base.Open();
  }

  public override void Close()
  {
    base.Close();
    // The table is emptied after the base close, so the next Open rebuilds it from nothing.
    ClearTable();
  }

  private void CloseMenu()
  {
    InterfaceManager.GetInstance().PopMenu();
  }

  private void RoyalCoins()
  {
    royalCoinTabBG.color = Color.green;
    treasureChestTabBG.color = ColorBank.DarkDarkGray;
    // Clearing before populating keeps widgets from the other tab out of the table.
    ClearTable();
    PopulateVendorTable_RoyalCoins(true);
  }

  private void TreasureChests()
  {
    treasureChestTabBG.color = Color.green;
    royalCoinTabBG.color = ColorBank.DarkDarkGray;
    ClearTable();
    PopulateVendorTable_TreasureChests(true);
  }

  public void PopulateVendorTable_RoyalCoins(bool reposition)
  {
    // Five widgets are made with ranks 1 through 5, because the loop stops before 6.
    for (int i = 1; i < 6; ++i)
    {
      GameObject widgetObj = (GameObject)GameObject.Instantiate(_royalCoinWidgetResource);
      // The transform is both registered in vendorTable.children and parented under the table;
      // zero position and unit scale then undo any offset from instantiation before the table lays
      // it out.
      vendorTable.children.Add(widgetObj.transform);
      widgetObj.transform.parent = vendorTable.transform;
      widgetObj.transform.localPosition = Vector3.zero;
      widgetObj.transform.localScale = Vector3.one;

      InAppWidget_GoldPurchase widget = widgetObj.GetComponent<InAppWidget_GoldPurchase>();
      // Clipping is paired with this menu's panel and the hook is pointed at this menu's
      // background, before the hooks are updated and the widget is given the purchase callback.
      widget.mainPanel.SetClipRangePartner(mainPanel);
      widget.mainHook.hookTo = this.BG;
      SoldaTia.UpdateUIHooks(widgetObj);
      widget.Initialize(OnInAppPurchased, i);
    }
    // Layout and navigation run as coroutines only after every widget exists.
    ManagedCoroutine.Create(RepositionTable());
    ManagedCoroutine.Create(SetTableNavigation<InAppWidget_GoldPurchase>(vendorTable));
  }

  /// <summary>
  /// Writes the balance with thousands separators, then places the icon left of the text by pivot.
  /// Take label x=100, relativeSize.x=2, scale.x=30 and icon scale 20: a left pivot gives
  /// 100-10-2=88, a right pivot subtracts the full width first (100-60-10-2=28), and any other
  /// pivot subtracts half the width (100-30-10-2=58).
  /// </summary>
  public void ResetRoyalCoinLabel()
  {
    royalCoinLabel.text = ActorManager.Player.GetRoyalCoins().ToString("N0");

    Vector3 iconPosition = royalCoinLabel.transform.localPosition;
    switch (royalCoinLabel.pivot)
    {
      case UIWidget.Pivot.Left:
      {
        iconPosition.x = royalCoinLabel.transform.localPosition.x - royalCoinIcon.transform.localScale.x / 2f - 2f;
        break;
      }
      case UIWidget.Pivot.Right:
      {
        float x = royalCoinLabel.transform.localPosition.x - royalCoinLabel.relativeSize.x * royalCoinLabel.transform.localScale.x;
        iconPosition.x = x - royalCoinIcon.transform.localScale.x / 2f - 2f;
        break;
      }
      default:
      {
        iconPosition.x = royalCoinLabel.transform.localPosition.x - royalCoinLabel.relativeSize.x * royalCoinLabel.transform.localScale.x / 2f - royalCoinIcon.transform.localScale.x / 2f - 2f;
        break;
      }
    }

    royalCoinIcon.transform.localPosition = iconPosition;
  }

  public void OnInAppPurchased(int rank)
  {
    // Outside the editor the rank indexes Constants.PRODUCT_IDS and nothing is granted here. In
    // the editor the rank picks fixed amounts; a rank outside 0 to 5 leaves both amounts at zero,
    // but they are still added and the message is still shown.
    if (!Application.isEditor)
      InAppManager.MakePurchase(Constants.PRODUCT_IDS[rank]);
    else
    {
      int royalCoins = 0;
      int gold = 0;

      switch (rank)
      {
        case 0:
        {
          royalCoins = 4;
          gold = 50000;
          // Only rank 0 sets HAS_MADE_PURCHASE on this path.
          Constants.HAS_MADE_PURCHASE = true;
          break;
        }
        case 1:
        {
          royalCoins = 6;
          gold = 100000;
          break;
        }
        case 2:
        {
          royalCoins = 35;
          gold = 750000;
          break;
        }
        case 3:
        {
          royalCoins = 85;
          gold = 2000000;
          break;
        }
        case 4:
        {
          royalCoins = 150;
          gold = 4000000;
          break;
        }
        case 5:
        {
          royalCoins = 400;
          gold = 10000000;
          break;
        }
      }
      // The amounts are cast to uint for the add calls, and both labels are refreshed before the
      // result message appears.
      ActorManager.Player.AddRoyalCoins((uint)royalCoins);
      ActorManager.Player.AddGold((uint)gold);
      ResetGoldLabel();
      ResetRoyalCoinLabel();
      InterfaceManager.GetInstance().ShowInformativeMenu(
        "Purchase Successful!" + "\n\n" +
        "You Gained:" + "\n" +
        "[00FF00]" + "+" + royalCoins + " Royal Coins" + "\n" +
        "\n" +
        "+" + gold + " Gold",
        null,
        string.Empty,
        1f
      );
    }
  }

  public void PopulateVendorTable_TreasureChests(bool reposition)
  {
    // Four widgets are created with quality values 3, 2, 1 and 0 in that order, so the highest
    // cast quality is added first; each widget gets its cost from GetTreasureChestCost.
    for (int i = 3; i >= 0; --i)
    {
      GameObject widgetObj = (GameObject)GameObject.Instantiate(_treasureChestWidgetResource);
      vendorTable.children.Add(widgetObj.transform);
      widgetObj.transform.parent = vendorTable.transform;
      widgetObj.transform.localPosition = Vector3.zero;
      widgetObj.transform.localScale = Vector3.one;

      InAppWidget_ChestPurchase widget = widgetObj.GetComponent<InAppWidget_ChestPurchase>();
      widget.mainPanel.SetClipRangePartner(mainPanel);
      widget.mainHook.hookTo = this.BG;
      SoldaTia.UpdateUIHooks(widgetObj);
      widget.Initialize(OnPurchaseTreasureChest, (LootManager.ItemQuality)i, GetTreasureChestCost((LootManager.ItemQuality)i));
    }
    ManagedCoroutine.Create(RepositionTable());
    ManagedCoroutine.Create(SetTableNavigation<InAppWidget_ChestPurchase>(vendorTable));
  }

  private void OnPurchaseTreasureChest(LootManager.ItemQuality quality)
  {
    float heldItemChance = 1f;
    float armorChance = 1f;
    float gemChance = 1f;

    // The three weights are passed in gem, armor, held-item order. Index 0 rolls a gem, 1 rolls
    // armor, and any other result rolls a held item, each at the player's current level and the
    // chest's quality.
    int itemType = AI.FuzzyLogic.ChooseState(3, new float[] { gemChance, armorChance, heldItemChance }, true);
    InvBaseItem item = null;
    if (itemType == 0)
    {
      item = LootManager.RollNewGem(ActorManager.Player.Stats.CurrentLevel, quality);
    }
    else if (itemType == 1)
    {
      item = LootManager.RollNewArmorItem(ActorManager.Player.Stats.CurrentLevel, quality);
    }
    else
    {
      item = LootManager.RollNewHeldItem(ActorManager.Player.Stats.CurrentLevel, quality);
    }

    // The rolled item goes into the loot cache, and then the claim menu is pushed so the player
    // can collect it.
    ActorManager.Player.lootCache.AddItem(item);
    InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.ClaimLootCache);
  }

  private int GetTreasureChestCost(LootManager.ItemQuality quality)
  {
    // Maps the four chest qualities to their cost constants; any other quality falls through to a
    // cost of 1.
    switch (quality)
    {
      case LootManager.ItemQuality.Magic:
        return Constants.MAGIC_CHEST_COST;
      case LootManager.ItemQuality.Rare:
        return Constants.RARE_CHEST_COST;
      case LootManager.ItemQuality.Epic:
        return Constants.EPIC_CHEST_COST;
      case LootManager.ItemQuality.Legendary:
        return Constants.LEGENDARY_CHEST_COST;
    }

    return 1;
  }
}
