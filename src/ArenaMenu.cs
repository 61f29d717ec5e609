/*
 * Drives the arena menu's three tabs. Arenas fills a table with wave-start widgets, Reward fills
 * it with chest widgets bought with arena points, and Rank only highlights its tab. Open hides the
 * player and joystick, refreshes the gold and points labels and shows the Arenas tab. Close
 * empties the table, restores the player and joystick and eases the camera back to the player.
 * Widgets are instantiated from resources into the table and clipped to listPanel. Reward widgets
 * call back into BuyReward, which spends points and grants a gem.
 */
using UnityEngine;

public class ArenaMenu : BaseMenu
{
    protected const float GOLD_ICON_OFFSET = 5f;    //distance between the gold icon and the gold label
    public UIPanel listPanel;
    public UITable table;
    public UILabel pointsLabel;
    public UISprite trophyIcon;
    public UISprite goldIcon;
    public UILabel goldLabel;
    public UISprite arenasTabBG;
    public UISprite rewardTabBG;
    public UISprite rankTabBG;

    enum Tabs
    {
        None,
        Arenas,
        Reward,
        Rank,
    }

    /// <summary>
    /// Collected once in Initialize; reset to their start position whenever the table is
    /// repositioned with resetPanelPos true.
    /// </summary>
    private UIDraggablePanel[] _draggablePanels;

    #region Resource Paths
    /// <summary>
    /// Each access asks ResourceManager for the prefab again; nothing is cached on this menu.
    /// </summary>
    private Object _arenasWidgetResource 
    { 
        get 
        {
            return ResourceManager.GetResource("GUI/Menus/ArenaMenu/ArenaWidget_Arena");
        } 
    }
    private Object _rewardWidgetResource 
    { 
        get 
        {
            return ResourceManager.GetResource("GUI/Menus/ArenaMenu/ArenaWidget_Reward");
        }
    }
    #endregion

    public override void Initialize()
    {
        _draggablePanels = gameObject.GetComponentsInChildren<UIDraggablePanel>();
        SoldaTia.UpdateUIHooks(gameObject);
    }

    public override void Open()
    {
        base.Open();
        ActorManager.Player.SetInvisible();
        InterfaceManager.GetInstance().HUD.DisableJoystick();
        ResetGoldLabel();
        ResetPointsLabel();
        // Passing true imitates a press-down, so the Arenas tab is the one shown on every open.
        Arenas(true);
    }

    public override void Close()
    {
        base.Close();
        ClearTable();
        ActorManager.Player.SetVisible();
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        CameraManager.GetInstance().SetTarget(ActorManager.Player.transform, 0.2f);
        CameraManager.GetInstance().SetZoomDistance(1, 0.2f);
        CameraManager.GetInstance().SetTargetRotation(Quaternion.identity, 0.2f);
    }

    private void PopulateVendorTable_Reward()
    {
        RepositionTable(true);
        // The loop runs from -2 to 3 and skips -1, so it builds five widgets whose integers -2, 0,
        // 1, 2, 3 are cast straight to ItemQuality.
        for (int i = -2; i < 4; i++)
        {
            if (i == -1) continue;  //skip empty

            GameObject rewardWidgetObj =  (GameObject)Instantiate(_rewardWidgetResource);
            table.children.Add(rewardWidgetObj.transform);
            rewardWidgetObj.transform.parent = table.transform;
            rewardWidgetObj.transform.localPosition = Vector3.zero;
            rewardWidgetObj.transform.localScale = Vector3.one;
            ArenaMenuWidget_Reward rewardWidget = rewardWidgetObj.GetComponent<ArenaMenuWidget_Reward>();
            rewardWidget.Initialize((LootManager.ItemQuality)i);
            rewardWidget.mainPanel.SetClipRangePartner(listPanel);
            rewardWidget.mainHook.Tick();
            SoldaTia.UpdateUIHooks(rewardWidgetObj);
        }
        // The table is repositioned again after filling so the new children are laid out and the
        // scroll panels start at their reset position.
        RepositionTable(true);
    }
    private void PopulateVendorTable_Arena()
    {
        RepositionTable(true);
        // Example: highestArenaWave 37 gives 3.7, which floors to 3, plus 1 is 4 widgets for waves
        // 1, 10, 20 and 30. Values of 90 or more are capped, giving at most 10 widgets.
        int numWaves = Mathf.FloorToInt(Mathf.Min(ActorManager.Player.highestArenaWave, 90) / 10f) + 1;   //[1/10/20/30/40/50/60/70/80/90]
        for (int i = 0; i < numWaves; i++)
        {
             GameObject arenaWidgetObj =  (GameObject)Instantiate(_arenasWidgetResource);
            table.children.Add(arenaWidgetObj.transform);
			arenaWidgetObj.transform.parent = table.transform;
			arenaWidgetObj.transform.localPosition = Vector3.zero;
			arenaWidgetObj.transform.localScale = Vector3.one;
            ArenaMenuWidget_Level arenaWidget = arenaWidgetObj.GetComponent<ArenaMenuWidget_Level>();
            // The first entry starts at wave 1 rather than 0; entry i otherwise starts at wave
            // i*10.
            if (i == 0)
            {
                arenaWidget.Initialize(1);
            }
            else
            {
                arenaWidget.Initialize((i * 10));
            }
            // Links each widget's panel to listPanel's clip range, so the widget is clipped along
            // with the scrolling list.
            arenaWidget.mainPanel.SetClipRangePartner(listPanel);
            arenaWidget.mainHook.Tick();
            SoldaTia.UpdateUIHooks(arenaWidgetObj);
        }
        RepositionTable(true);
    }
 
    protected void ClearTable()
    {
        // Destroys every child object still alive, skips entries already destroyed, then empties
        // the list. It repositions without resetting the scroll panels. An empty table is left
        // untouched.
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
            RepositionTable(false);
        }
    }

    /// <summary>
    /// When resetPanelPos is true, also resets every draggable panel found in Initialize. Setting
    /// repositionNow asks the NGUI table to lay itself out again on its next update.
    /// </summary>
    protected void RepositionTable(bool resetPanelPos)
    {
        table.Reposition();
        if (resetPanelPos && _draggablePanels != null)
        {
            for (int i = 0; i < _draggablePanels.Length; i++)
            {
                _draggablePanels[i].ResetPosition();
            }
        }
        table.repositionNow = true;
    }

    /// <summary>
    /// Each tab handler ignores the release event. On press it clears the table, greys the other
    /// two tab backgrounds, turns its own green, then fills the table.
    /// </summary>
    private void Arenas(bool isDown)
    {
        if (!isDown) return;

        ClearTable();
        rewardTabBG.color = ColorBank.DarkDarkGray;
        rankTabBG.color = ColorBank.DarkDarkGray;
        arenasTabBG.color = Color.green;
        PopulateVendorTable_Arena();
    }

    private void Reward(bool isDown)
    {
        if (!isDown) return;

        ClearTable();
        arenasTabBG.color = ColorBank.DarkDarkGray;
        rankTabBG.color = ColorBank.DarkDarkGray;
        rewardTabBG.color = Color.green;
        PopulateVendorTable_Reward();
    }

    private void Rank(bool isDown)
    {
        if (!isDown) return;

        ClearTable();
        rewardTabBG.color = ColorBank.DarkDarkGray;
        arenasTabBG.color = ColorBank.DarkDarkGray;
        // The Rank tab adds no widgets, so the table stays empty.
        rankTabBG.color = Color.green;
    }

    /// <summary>
    /// Called by reward widgets after the player confirms; the widget has already checked that the
    /// points are enough. If gem storage has room, it removes the points and then rolls a gem at
    /// the player's current level with no socket. The gem is stored, announced as combat text in
    /// its colour, and the points label is refreshed. Without room, nothing is spent and an
    /// informative menu is shown.
    /// </summary>
    public void BuyReward(LootManager.ItemQuality quality, uint cost)
    {
        if (ActorManager.Player.storage.HasRoomInGemStorage())
        {
            ActorManager.Player.RemoveArenaPoints(cost);
            InvGem gem = LootManager.RollNewGem(ActorManager.Player.Stats.CurrentLevel, quality, LootManager.SocketType.None);
            ActorManager.Player.storage.AddGem(gem, false);
            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, gem.color, "+" + gem.name);
            ResetPointsLabel();
        }
        else
        {
            InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative3"));
        }
    }


    /// <summary>
    /// Writes the player's gold with thousands separators, then places the icon to the left of the
    /// text according to the label's pivot. Left subtracts only half the icon width, Right
    /// subtracts the whole text width, and Centre subtracts half of it. Example, Centre: label x
    /// 100, text width 0.5*40 = 20, icon scale 24 gives 100 - 10 - 12 - 5 = 73.
    /// </summary>
    private void ResetGoldLabel()
    {
        goldLabel.text = ActorManager.Player.GetGold().ToString("N0");
        Vector3 newLocalPos = goldLabel.transform.localPosition;
        switch (goldLabel.pivot)
        {
            case UIWidget.Pivot.Left:
                newLocalPos.x = goldLabel.transform.localPosition.x - goldIcon.transform.localScale.x / 2 - GOLD_ICON_OFFSET;
                break;
            case UIWidget.Pivot.Right:
                newLocalPos.x = goldLabel.transform.localPosition.x - (goldLabel.relativeSize.x * goldLabel.transform.localScale.x) - goldIcon.transform.localScale.x / 2 - GOLD_ICON_OFFSET;
                break;
            default:
                newLocalPos.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x / 2 - goldIcon.transform.localScale.x / 2 - GOLD_ICON_OFFSET;
                break;
        }
        goldIcon.transform.localPosition = newLocalPos;
    }
    /// <summary>
    /// Same placement as ResetGoldLabel, applied to the arena points label and trophy icon, and it
    /// reuses GOLD_ICON_OFFSET for the gap.
    /// </summary>
    private void ResetPointsLabel()
    {
        pointsLabel.text = ActorManager.Player.GetArenaPoints().ToString("N0");
        Vector3 newLocalPos = pointsLabel.transform.localPosition;
        switch (pointsLabel.pivot)
        {
            case UIWidget.Pivot.Left:
                newLocalPos.x = pointsLabel.transform.localPosition.x - trophyIcon.transform.localScale.x / 2 - GOLD_ICON_OFFSET;
                break;
            case UIWidget.Pivot.Right:
                newLocalPos.x = pointsLabel.transform.localPosition.x - (pointsLabel.relativeSize.x * pointsLabel.transform.localScale.x) - trophyIcon.transform.localScale.x / 2 - GOLD_ICON_OFFSET;
                break;
            default:
                newLocalPos.x = pointsLabel.transform.localPosition.x - pointsLabel.relativeSize.x * pointsLabel.transform.localScale.x / 2 - trophyIcon.transform.localScale.x / 2 - GOLD_ICON_OFFSET;
                break;
        }
        trophyIcon.transform.localPosition = newLocalPos;
    }
}
