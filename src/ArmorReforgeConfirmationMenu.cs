/*
 * Shows the reforge choices for one equipment item as a scrollable row of ReforgeWidget entries. A
 * caller sets reportWidget before Open. Open reads that widget's item, lists every other armor
 * tier or weapon type the player has seen drop for it, and builds one row per option. Layout and
 * left, right and down navigation are set up a frame later by coroutines. While open, the menu
 * listens for selection changes so that the close button's up link leads back to the last row.
 * Close hands selection back to reportWidget's button, destroys the rows and clears reportWidget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Pylon/UI/Menus/Generic/ConfirmationMenu")]
public class ArmorReforgeConfirmationMenu : BaseMenu
{
    public UITable table;
    public UIDraggablePanel draggablePanel;
    public UIPanel mainPanel;
    public UILabel noItemsLabel;
    public UINavigableControl closeButton;

    /// <summary>
    /// Must be set by the caller before Open and stay set while the menu is open: Open reads its
    /// Item, and Close hands selection back to its button before nulling it.
    /// </summary>
    [HideInInspector]
    public ReforgeWidget reportWidget;

    public override void Initialize()
    {
        GetComponent<UIPanel>().Refresh();
        SoldaTia.UpdateUIHooks(gameObject);
    }

    public override void Open()
    {
        base.Open();
        // The cast needs an InvEquipmentItem, held weapons included since they derive from it; any
        // other item type makes the cast throw.
        PopulateTable((InvEquipmentItem)reportWidget.Item);

        if (InputManager.hasInstance)
        {
            // Added here and removed in Close, so each Open needs a matching Close or the handler
            // ends up subscribed twice.
            InputManager.Instance.onSelectedButtonChanged += OnSelectedButtonChanged;
        }
    }

    public override void Close()
    {
        if (InputManager.hasInstance)
        {
            InputManager.Instance.onSelectedButtonChanged -= OnSelectedButtonChanged;
            // This runs before reportWidget is nulled below and gives controller focus back to the
            // widget that opened this menu.
            InputManager.Instance.SetCurrentButton(reportWidget.button);
        }

        base.Close();

        ClearTable();
        reportWidget = null;
    }

    void PopulateTable(InvEquipmentItem equippedItem)
    {
        // Clearing first keeps rows from an earlier opening from piling up under the new ones.
        ClearTable();
        List<VendorMenu_Blacksmith.ReforgeWidgetContainer> reforgeList = GetReforgeList(equippedItem);
        if (reforgeList.Count > 0)
        {
            noItemsLabel.enabled = false;
            VendorMenu_Blacksmith.ReforgeWidgetContainer[] reforgeArray = reforgeList.ToArray();
            if (reforgeArray != null && reforgeArray.Length > 0)
            {
                for (int i = 0; i < reforgeArray.Length; i++)
                {
                    // One prefab instance per option; every row shows the same item but a
                    // different target tier or held type.
                    GameObject cGO = (GameObject)Instantiate(ResourceManager.GetResource("GUI/Menus/VendorMenu/Blacksmith/ReforgeWidget"));
                    // The row is added to table.children by hand as well as parented, because
                    // ClearTable and SetTableNavigation both walk that list.
                    table.children.Add(cGO.transform);
                    cGO.transform.parent = table.transform;
                    cGO.transform.localPosition = Vector3.zero;
                    cGO.transform.localScale = Vector3.one;
                    ReforgeWidget cRW = cGO.GetComponent<ReforgeWidget>();
                    cRW.mainPanel.SetClipRangePartner(mainPanel);
                    cRW.Initialize(reforgeArray[i].item, reforgeArray[i].tier, reforgeArray[i].slot, reforgeArray[i].heldType);
                    // Clicking a row then runs ReforgeWidget.ChooseOption_Equipment, which asks to
                    // confirm that row's option.
                    cRW.GetComponentInChildren<UIButtonMessenger>().onClickMethod = "ChooseOption_Equipment";
                    SoldaTia.UpdateUIHooks(cGO);
                }
                table.repositionNow = true;
            }

            // Both coroutines wait one frame, so the new rows are in place before layout and
            // navigation links are built.
            ManagedCoroutine.Create(RepositionTable(true));
            ManagedCoroutine.Create(SetTableNavigation<ReforgeWidget>(table));
        }
        else
        {
            // With an empty list no rows are built and no navigation is set, so only this label
            // shows.
            noItemsLabel.enabled = true;
        }
    }

    void ClearTable()
    {
        if (table.children.Count > 0)
        {
            for (int i = 0; i < table.children.Count; i++)
            {
                if (table.children[i] != null && table.children[i].gameObject != null)
                {
                    Destroy(table.children[i].gameObject);
                }
            }
            table.children.Clear();

            // Unity defers Destroy to the end of the frame, so the layout pass is left to the
            // coroutine a frame later, once the old rows are gone.
            ManagedCoroutine.Create(RepositionTable(false));
        }
    }

    protected IEnumerator RepositionTable(bool resetPanelPos)
    {
        yield return null;

        table.Reposition();

        if (resetPanelPos && draggablePanel != null)
        {
            // x is zeroed on both sides of ResetPosition, so the panel ends at a horizontal offset
            // of 0 whatever ResetPosition moves.
            draggablePanel.transform.localPosition = new Vector3(0.0f, draggablePanel.transform.localPosition.y, draggablePanel.transform.localPosition.z);
            draggablePanel.ResetPosition();
            draggablePanel.transform.localPosition = new Vector3(0.0f, draggablePanel.transform.localPosition.y, draggablePanel.transform.localPosition.z);
        }

        table.repositionNow = true;
    }

    /// <summary>
    /// For armor, the list holds every tier from 0 to 7 except the current one whose loot record
    /// has seen a drop in this slot. For held items, it holds every weapon type except the current
    /// one that has been seen at the item's tier. Example: a tier 2 armor piece whose slot has
    /// drops seen only in t1GearRef and t3GearRef gives one option, tier 0, because t3GearRef maps
    /// to tier 2, the item's own tier.
    /// </summary>
    List<VendorMenu_Blacksmith.ReforgeWidgetContainer> GetReforgeList(InvEquipmentItem equippedItem)
    {
        List<VendorMenu_Blacksmith.ReforgeWidgetContainer> reforgeList = new List<VendorMenu_Blacksmith.ReforgeWidgetContainer>();

        // Non-held equipment keeps its slot and varies its tier; each tier N is checked against
        // the record one number higher, so tier 0 reads t1GearRef and tier 7 reads t8GearRef.
        if (!(equippedItem is InvHeldEquipmentItem))
        {
            //tier 0.
            if (equippedItem.tier != 0 && LootManager.t1GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 0, equippedItem.Slot));
            }

            //tier 1.
            if (equippedItem.tier != 1 && LootManager.t2GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 1, equippedItem.Slot));
            }

            //tier 2.
            if (equippedItem.tier != 2 && LootManager.t3GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 2, equippedItem.Slot));
            }

            //tier 3.
            if (equippedItem.tier != 3 && LootManager.t4GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 3, equippedItem.Slot));
            }

            //tier 4.
            if (equippedItem.tier != 4 && LootManager.t5GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 4, equippedItem.Slot));
            }

            //tier 5.
            if (equippedItem.tier != 5 && LootManager.t6GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 5, equippedItem.Slot));
            }

            //tier 6.
            if (equippedItem.tier != 6 && LootManager.t7GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 6, equippedItem.Slot));
            }

            //tier 7.
            if (equippedItem.tier != 7 && LootManager.t8GearRef.HasSeenDrop(equippedItem.Slot))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(equippedItem, 7, equippedItem.Slot));
            }
        }
        else
        {
            // Held items keep their tier and vary the weapon type across the six listed, skipping
            // their own.
            InvHeldEquipmentItem heldEquippedItem = (InvHeldEquipmentItem)equippedItem;
            InvHeldEquipmentItem.HeldItemType heldType = heldEquippedItem.heldType;

            if (heldType != InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD && LootManager.oneHandSwords.HasSeenDrop(heldEquippedItem.tier))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(heldEquippedItem, InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD));
            }

            if (heldType != InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD && LootManager.twoHandSwords.HasSeenDrop(heldEquippedItem.tier))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(heldEquippedItem, InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD));
            }

            if (heldType != InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE && LootManager.twoHandMaces.HasSeenDrop(heldEquippedItem.tier))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(heldEquippedItem, InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE));
            }

            if (heldType != InvHeldEquipmentItem.HeldItemType.SHIELD && LootManager.shields.HasSeenDrop(heldEquippedItem.tier))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(heldEquippedItem, InvHeldEquipmentItem.HeldItemType.SHIELD));
            }

            if (heldType != InvHeldEquipmentItem.HeldItemType.WAND && LootManager.wands.HasSeenDrop(heldEquippedItem.tier))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(heldEquippedItem, InvHeldEquipmentItem.HeldItemType.WAND));
            }

            if (heldType != InvHeldEquipmentItem.HeldItemType.STAFF && LootManager.staves.HasSeenDrop(heldEquippedItem.tier))
            {
                reforgeList.Add(new VendorMenu_Blacksmith.ReforgeWidgetContainer(heldEquippedItem, InvHeldEquipmentItem.HeldItemType.STAFF));
            }
        }

        return reforgeList;
    }

    /// <summary>
    /// Example: moving from row 3 down to the close button sets its up link to row 3, so pressing
    /// up returns there; moving anywhere else clears the link.
    /// </summary>
    void OnSelectedButtonChanged(UINavigableControl previous, UINavigableControl current)
    {
        if (closeButton == current)
        {
            closeButton.OnUpControl = previous;
        }
        else
        {
            closeButton.OnUpControl = null;
        }
    }

    /// <summary>
    /// Chains the rows left to right, points each row's down link at the close button, then selects
    /// the first row.
    /// </summary>
    protected IEnumerator SetTableNavigation<T>(UITable table) where T : BaseWidget
    {
        yield return null;

        if (InputManager.hasInstance)
        {
            if (table.children.Count > 0)
            {
                UINavigableControl prevNavigable = null;
                List<Transform> cards = table.children;
                for (int i = 0; i < cards.Count; i++)
                {
                    UINavigableControl currentNavigable = cards[i].GetComponent<T>().GetDefaultControl();
                    // The last argument spreads the rows evenly from 0 to 1 by index, e.g. 0, 0.5
                    // and 1 for three rows; a single row gets 0, which keeps the divisor from
                    // being zero.
                    currentNavigable.Initialize(null, mainPanel.GetComponent<UIDraggablePanel>(), true, cards.Count == 1 ? 0.0f : (float)i / (float)(cards.Count - 1));
                    currentNavigable.OnLeftControl = prevNavigable;
                    currentNavigable.OnDownControl = closeButton;

                    if (prevNavigable != null)
                    {
                        // This completes the two-way link: the previous row's right points here
                        // while this row's left points back.
                        prevNavigable.OnRightControl = currentNavigable;
                    }

                    prevNavigable = currentNavigable;
                }

                InputManager.Instance.SetCurrentButton(cards[0].GetComponent<T>().GetDefaultControl());
            }

            if (table.children.Count == 0)
            {
                InputManager.Instance.SetCurrentButton(null);
            }
        }
    }
}
