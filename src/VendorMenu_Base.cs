/*
 * Runs a vendor menu built on a UITable of item rows. Opening hides the player and joystick and
 * refreshes the gold display, and closing restores them and moves the camera back to the player.
 * Removing or clearing rows destroys their objects, drops them from the table's children list and
 * then asks the table to reposition. RepositionTable resets the draggable panels cached by
 * Initialize, and skips that step if Initialize has not run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class VendorMenu_Base : BaseMenu
{
    public override void Initialize()
    {
        this._draggablePanels = base.GetComponentsInChildren<UIDraggablePanel>();
    }

    /// <summary>
    /// Waits one frame, then links each row's default control into a vertical chain whose up and
    /// down links point to the neighbouring rows. It then gives input focus to the first row.
    /// </summary>
    protected System.Collections.IEnumerator SetTableNavigation<T>(UITable table, UINavigableControl backControl = null) where T : BaseWidget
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
                    // Each control gets a scroll fraction i/(n-1), so with 5 rows, row 2 gets 0.5.
                    // A single row gets 0, which avoids dividing by zero.
                    currentNavigable.Initialize(null, mainPanel.GetComponent<UIDraggablePanel>(), false, (cards.Count != 1) ? (i / (float)(cards.Count - 1)) : 0f);
                    currentNavigable.OnUpControl = prevNavigable;
                    if (prevNavigable != null)
                    {
                        prevNavigable.OnDownControl = currentNavigable;
                    }

                    prevNavigable = currentNavigable;
                }

                InputManager.Instance.SetCurrentButton(cards[0].GetComponent<T>().GetDefaultControl());
            }

            // This checks vendorTable rather than the table passed in, and clears focus when
            // vendorTable has no rows.
            if (vendorTable.children.Count == 0)
            {
                InputManager.Instance.SetCurrentButton(null);
            }
        }
    }

    /// <summary>
    /// Waits one frame, repositions vendorTable and optionally resets each cached draggable panel.
    /// It then sets repositionNow so the table repositions again on a later update.
    /// </summary>
    protected System.Collections.IEnumerator RepositionTable(bool resetPanelPos = true)
    {
        yield return null;
        vendorTable.Reposition();
        if (resetPanelPos && this._draggablePanels != null && this._draggablePanels.Length > 0)
        {
            for (int i = 0; i < this._draggablePanels.Length; i++)
            {
                this._draggablePanels[i].ResetPosition();
            }
        }

        vendorTable.repositionNow = true;
    }

    public override void Open()
    {
        ActorManager.Player.SetInvisible();
        InterfaceManager.GetInstance().HUD.DisableJoystick();
        this.ResetGoldLabel();
        // Puts the menu at its parent's origin.
        this.transform.localPosition = Vector3.zero;
    }

    public override void Close()
    {
        base.Close();
        ActorManager.Player.SetVisible();
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        // Over 0.2 seconds, the camera goes back to following the player at zoom 1 with no
        // rotation.
        CameraManager.GetInstance().SetTarget(ActorManager.Player.transform, 0.2f);
        CameraManager.GetInstance().SetZoomDistance(1f, 0.2f);
        CameraManager.GetInstance().SetTargetRotation(Quaternion.identity, 0.2f);
    }

    protected void RemoveWidgetFromTable(int idx)
    {
        // An index past the end of the list is ignored.
        if (vendorTable.children.Count > 0 && idx < vendorTable.children.Count)
        {
            UnityEngine.Object.Destroy(vendorTable.children[idx].gameObject);
            vendorTable.children.RemoveAt(idx);
            // Passing false keeps the scroll position of the panels.
            ManagedCoroutine.Create(RepositionTable(false));
        }
    }

    /// <summary>
    /// Sets repositionNow directly instead of starting the delayed coroutine, so panel positions
    /// stay unchanged.
    /// </summary>
    protected void RemoveWidgetFromTable(Transform t)
    {
        if (vendorTable.children.Count > 0)
        {
            vendorTable.children.Remove(t);
            Destroy(t.gameObject);
            vendorTable.repositionNow = true;
        }
    }

    /// <summary>
    /// Works as a membership test: it returns t if t is a row and null otherwise.
    /// </summary>
    protected Transform GetItemFromTable(Transform t)
    {
        if (vendorTable.children.Count > 0)
        {
            for (int i = 0; i < vendorTable.children.Count; i++)
            {
                if (vendorTable.children[i] == t)
                {
                    return t;
                }
            }
        }

        return null;
    }

    protected void ClearTable()
    {
        if (vendorTable.children.Count > 0)
        {
            for (int i = 0; i < vendorTable.children.Count; i++)
            {
                // Skips entries that are already null or destroyed.
                if (vendorTable.children[i] != null && vendorTable.children[i].gameObject != null)
                {
                    UnityEngine.Object.Destroy(vendorTable.children[i].gameObject);
                }
            }

            vendorTable.children.Clear();
            ManagedCoroutine.Create(RepositionTable(false));
        }
    }

    public void ResetGoldLabel()
    {
        // Formats gold with group separators, so 12345 becomes "12,345" under an English culture.
        this.playerGoldLabel.text = ActorManager.Player.GetGold().ToString("N0");
        Vector3 localPosition = playerGoldLabel.transform.localPosition;
        // Places the icon left of the text's left edge. For a centered label at x=0 with
        // relativeSize.x 5, scale 20 and icon scale 10, x = 0 - 50 - 5 - 2 = -57.
        switch (this.playerGoldLabel.pivot)
        {
            case UIWidget.Pivot.Left:
                localPosition.x = playerGoldLabel.transform.localPosition.x - this.goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
                break;

            case UIWidget.Pivot.Right:
                localPosition.x = playerGoldLabel.transform.localPosition.x - this.playerGoldLabel.relativeSize.x * this.playerGoldLabel.transform.localScale.x - this.goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
                break;

            default:
                localPosition.x = playerGoldLabel.transform.localPosition.x - this.playerGoldLabel.relativeSize.x * this.playerGoldLabel.transform.localScale.x / 2f - this.goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
                break;
        };

        this.goldIcon.transform.localPosition = localPosition;
    }

    protected const float GOLD_ICON_OFFSET = 2f;
    public Transform BG;
    public UITable vendorTable;
    public UILabel playerGoldLabel;
    public UISprite goldIcon;
    public UIPanel mainPanel;
    public UIHook panelHook;
    protected UIDraggablePanel[] _draggablePanels;
}
