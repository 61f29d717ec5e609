/*
 * Runs the merchant menu, where the player sells items from storage through two tabs, equipment
 * and gems. _currentTab records which tab is shown and decides what SellAll, ConfirmSellAll and
 * OnShoulder act on. Each tab switch clears the table and creates one merchant widget per non-null
 * storage slot, passing OnItemSold as the sell callback. Selling one item, or every unlocked item
 * at once, credits the player, removes the items from storage, and refreshes the gold label and
 * the colour-coded storage counters.
 */
using UnityEngine;
using System;

[AddComponentMenu("Pylon/UI/Menus/Vendor/Merchant")]
public class VendorMenu_Merchant : VendorMenu_Base
{
  private enum Tabs
  {
    None,
    Equipment,
    Gems
  }
  /// <summary>
  /// Holds None until Open selects Equipment.
  /// </summary>
  private Tabs _currentTab;

  public UISprite equipmentTabBG;
  public UISprite gemsTabBG;
  public UILabel sellAllLabel;
  public UILabel equipmentCountLabel;
  public UILabel gemCountLabel;
  public UINavigableControl equipmentTab;
  public UINavigableControl gemTab;

  private UnityEngine.Object _widgetResource
  {
    get { return ResourceManager.GetResource("GUI/Menus/VendorMenu/Merchant/MerchantWidget_Equipment"); }
  }

  public override void Initialize()
  {
    panelHook.Tick();
    _draggablePanels = this.gameObject.GetComponentsInChildren<UIDraggablePanel>();
    SoldaTia.UpdateUIHooks(this.gameObject);
  }

  public override void Open()
  {
    // The counters are refreshed before base.Open, and the equipment tab is built after it, so
    // every open lands on equipment.
    UpdateEquipmentCount();
    UpdateGemCount();
    base.Open();
    Equipment(true);
  }

  public override void Close()
  {
    base.Close();
    ClearTable();
  }

  private void CloseMenu()
  {
    InterfaceManager.GetInstance().PopMenu();
  }

  private void Info()
  {
    // Shows the cut-scene HUD waiting for input with HideInfo as its callback, then shows the
    // merchant tutorial overlay.
    InterfaceManager.GetInstance().cutSceneHUD.Show();
    InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo, 1f);
    InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Merchant);
  }

  /// <summary>
  /// Each widget keeps its own slot index even when earlier null slots were skipped, so the indices
  /// can have gaps. Initialize runs before clipping and hooking, and the hook is ticked at once.
  /// </summary>
  private void PopulateVendorTable(InvBaseItem[] items)
  {
    bool alive = false;
    for (int i = 0; i < items.Length; ++i)
    {
      if (items[i] == null)
        continue;

      GameObject widgetObj = (GameObject)GameObject.Instantiate(_widgetResource);
      vendorTable.children.Add(widgetObj.transform);
      widgetObj.transform.parent = vendorTable.transform;
      widgetObj.transform.localPosition = Vector3.zero;
      widgetObj.transform.localScale = Vector3.one;

      VendorWidget_Merchant widget = widgetObj.GetComponent<VendorWidget_Merchant>();
      widget.Initialize(i, items[i], OnItemSold);
      widget.mainPanel.SetClipRangePartner(mainPanel);
      widget.mainHook.hookTo = this.BG;
      widget.mainHook.Tick();
      if (!alive)
        alive = true;

      SoldaTia.UpdateUIHooks(widgetObj);
    }
    ManagedCoroutine.Create(RepositionTable());
    ManagedCoroutine.Create(SetTableNavigation<VendorWidget_Merchant>(vendorTable));
  }

  /// <summary>
  /// The counter is green below half of capacity, yellow from half up, and red when full or over.
  /// For example, with a maximum of 40, counts 20 to 39 are yellow and 40 is red; with a maximum of
  /// 0, every count is red.
  /// </summary>
  private void UpdateEquipmentCount()
  {
    int currentSize = ActorManager.Player.storage.GetEquipmentCount();
    int maxSize = ActorManager.Player.storage.EquipmentStorageSize;

    Color color = Color.green;
    if (currentSize >= maxSize)
      color = Color.red;
    else if (currentSize >= maxSize * 0.5f)
      color = Color.yellow;

    // The label reads the localised prefix, then count/max in the chosen colour, both with
    // thousands separators.
    equipmentCountLabel.text = Localization.instance.Get("merchant_equipment") + ": [" + NGUITools.EncodeColor(color) + "]" + currentSize.ToString("N0") + "/" + maxSize.ToString("N0");
  }

  /// <summary>
  /// Uses the same thresholds as UpdateEquipmentCount, applied to gem storage.
  /// </summary>
  private void UpdateGemCount()
  {
    int currentSize = ActorManager.Player.storage.GetGemCount();
    int maxSize = ActorManager.Player.storage.GemStorageSize;

    Color color = Color.green;
    if (currentSize >= maxSize)
      color = Color.red;
    else if (currentSize >= maxSize * 0.5f)
      color = Color.yellow;
    
    gemCountLabel.text = Localization.instance.Get("merchant_gems") + ": [" + NGUITools.EncodeColor(color) + "]" + currentSize.ToString("N0") + "/" + maxSize.ToString("N0");
  }

  private void EquipmentClick()
  {
    Equipment(true);
  }

  private void Equipment(bool isDown)
  {
    // Acts only on the press, when isDown is true.
    if (!isDown)
      return;

    // The tab is recorded before the table is rebuilt, so later sell actions target equipment; the
    // sell-all text is switched to match.
    _currentTab = Tabs.Equipment;
    ClearTable();
    gemsTabBG.color = ColorBank.DarkDarkGray;
    equipmentTabBG.color = ColorBank.DarkGreen;
    sellAllLabel.text = Localization.instance.Get("sellAllEquip");
    PopulateVendorTable(ActorManager.Player.storage.GetEquipmentStorage());
  }

  private void GemsClick()
  {
    Gems(true);
  }

  private void Gems(bool isDown)
  {
    // Mirrors Equipment for gem storage, recording Gems as the current tab.
    if (!isDown)
      return;

    _currentTab = Tabs.Gems;
    ClearTable();
    equipmentTabBG.color = ColorBank.DarkDarkGray;
    gemsTabBG.color = ColorBank.DarkGreen;
    sellAllLabel.text = Localization.instance.Get("sellAllGems");
    PopulateVendorTable(ActorManager.Player.storage.GetGemStorage());
  }

  public void SellAll()
  {
    // Asks for confirmation only when the current tab's storage holds items, otherwise shows a
    // tab-specific notice; with the tab at None nothing happens.
    if (_currentTab == Tabs.Equipment)
    {
      if (ActorManager.Player.storage.GetEquipmentCount() > 0)
        InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation17"), ConfirmSellAll);
      else
        InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative9"));
    }
    else if (_currentTab == Tabs.Gems)
    {
      if (ActorManager.Player.storage.GetGemCount() > 0)
        InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation17"), ConfirmSellAll);
      else
        InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative10"));
    }
  }

  public void ConfirmSellAll()
  {
    int itemsSold = 0;
    uint totalSellPrice = 0u;

    // Construct a cache of items to destroy so we don't modify (destroy) the item list while looping through it.
    InvBaseItem[] items = null;
    // With the tab at None, items stays null and nothing below runs.
    switch (_currentTab)
    {
      case Tabs.Equipment:
      {
        items = ActorManager.Player.storage.GetEquipmentStorage();
        break;
      }
      case Tabs.Gems:
      {
        items = ActorManager.Player.storage.GetGemStorage();
        break;
      }
    }

    if (items != null && items.Length > 0)
    {
      for (int i = 0; i < items.Length; ++i)
      {
        // Empty slots and locked items are skipped. Each sold item's price is added to the total
        // and passed to the player's OnItemSold before the item is removed.
        if (items[i] != null && !items[i].isLocked)
        {
          ++itemsSold;
          totalSellPrice += items[i].SellPrice;

          ActorManager.Player.OnItemSold(items[i].SellPrice);
          if (_currentTab == Tabs.Equipment)
          {
            ActorManager.Player.storage.RemoveEquipment((InvEquipmentItem)items[i]);
          }
          else if (_currentTab == Tabs.Gems)
          {
            ActorManager.Player.storage.RemoveGem((InvGem)items[i]);
          }
        }
      }
      // After the loop, the labels, counters and table are rebuilt from storage, so the table then
      // shows only what remained, such as the locked items.
      ResetGoldLabel();
      UpdateEquipmentCount();
      UpdateGemCount();
      ClearTable();
      if (_currentTab == Tabs.Equipment)
        PopulateVendorTable(ActorManager.Player.storage.GetEquipmentStorage());
      else if (_currentTab == Tabs.Gems)
        PopulateVendorTable(ActorManager.Player.storage.GetGemStorage());
      // Reports how many items were sold and their summed price; this still runs when every item
      // was locked and the count is zero.
      InterfaceManager.GetInstance().ShowInformativeMenu(string.Format(Localization.instance.Get("informative11"), itemsSold, totalSellPrice));
    }
  }

  public void OnItemSold(Transform widgetTransform)
  {
    // Called from a widget's ConfirmSell with that widget's transform; a transform without a
    // VendorWidget_Merchant is ignored.
    VendorWidget_Merchant widget = widgetTransform.GetComponent<VendorWidget_Merchant>();
    if (widget != null)
    {
      AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ((AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_itemSell")), 1f, 1f, 0f);
      ActorManager.Player.OnItemSold(widget.GetAttachedItem().SellPrice);

      // The item is removed from whichever storage matches its runtime type; an item of neither
      // type is credited but not removed.
      if (widget.GetAttachedItem() is InvEquipmentItem)
      {
        ActorManager.Player.storage.RemoveEquipment((InvEquipmentItem)widget.GetAttachedItem());
      }
      else if (widget.GetAttachedItem() is InvGem)
      {
        ActorManager.Player.storage.RemoveGem((InvGem)widget.GetAttachedItem());
      }

      playerGoldLabel.text = ActorManager.Player.GetGold().ToString("N0");
      // The widget is dropped from the table and navigation is rebuilt, then both counters are
      // refreshed, since the tab shown need not match the item's storage.
      RemoveWidgetFromTable(widgetTransform);
      ManagedCoroutine.Create(SetTableNavigation<VendorWidget_Merchant>(vendorTable));

      UpdateEquipmentCount();
      UpdateGemCount();
    }
  }

  private void OnCancel()
  {
    // Clears the whole menu stack only when no generic menu is open, so a cancel while a
    // confirmation is up leaves the stack alone.
    if (!InterfaceManager.genericMenuIsOpen)
      InterfaceManager.GetInstance().ClearMenuStack();
  }

  private void OnShoulder()
  {
    // Shoulder input switches between the two tabs; from None it goes to equipment.
    switch (_currentTab)
    {
    case Tabs.Equipment:
      Gems(true);
      break;
    case Tabs.Gems:
      Equipment(true);
      break;
    default:
      Equipment(true);
      break;
    }
  }

  public UINavigableControl GetDefaultControl()
  {
    return equipmentTab;
  }
}
