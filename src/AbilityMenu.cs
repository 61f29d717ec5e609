/*
 * Builds and drives the ability menu. It fills a scrollable table with ability cards for the
 * chosen stat tab, links those cards for keyboard or controller navigation, and handles unlocking,
 * upgrading, respec and equipping abilities into slots. Initialize runs once to gather the slots
 * and create highlight arrows. Each Open refreshes the labels and selects a tab, which calls
 * OnStatTabChanged, then PopulateAll or PopulatePrimaries, then a coroutine that links navigation
 * one frame later. Equipping takes two steps: StartAssign stores _pendingAbility and flashes the
 * slots, then OnAbilitySlotSelected equips it and calls EndAssign. Most entry points first cancel
 * a pending assignment through EndAssign(true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Abilities/AbilityMenu")]
public class AbilityMenu : BaseMenu
{
	/// <summary>
	/// Selects which ability list the table shows. The shoulder handlers cycle BASE, STR, DEX, INT
	/// and back to BASE.
	/// </summary>
	public enum AbilityTab
	{
		STR = 0,
		DEX = 1,
		INT = 2,
		BASE = 3
	}

	/// <summary>
	/// Gold charged by ConfirmRespec. It is shown through the "N0" format and also passed as the
	/// {0} argument of the confirmation text.
	/// </summary>
	private const uint RESPEC_COST = 500u;

	/// <summary>
	/// Added back into the coin icon's x after the pivot-based placement. Because it is subtracted
	/// as a negative, -7 moves the icon 7 units to the right.
	/// </summary>
	private const float GOLD_ICON_OFFSET_X = -7f;

	/// <summary>
	/// Added to the label's y, so the coin icon sits 3 units lower than the cost text.
	/// </summary>
	private const float GOLD_ICON_OFFSET_Y = -3f;

	public UIPanel abilityPanel;

	public UITable abilityTable;

	public UILabel respecCostLabel;

	public UISprite respecCoinIcon;

	public GameObject activeAbilitySlotsParent;

	public GameObject passiveAbilitySlotsParent;

	public GameObject abilityPointsParent;

	public UICheckbox baseTab;

	public UICheckbox strTab;

	public UICheckbox dexTab;

	public UICheckbox intTab;

	public UILabel strCountLabel;

	public UILabel dexCountLabel;

	public UILabel intCountLabel;

	public UILabel skillPointLabel;

	public GameObject activeButton1;

	public GameObject activeButton2;

	public GameObject activeButton3;

	public GameObject passiveButton1;

	public GameObject passiveButton2;

	public GameObject passiveButton3;

	public GameObject primaryButton;

	public AbilityMenu.AbilityTab currentStatTab;

	public GameObject InfoButton;

	/// <summary>
	/// Card whose assign particle plays when OnAbilitySlotSelected equips into a slot. It is set to
	/// null after the particle plays and in EndAssign.
	/// </summary>
	[HideInInspector]
	public AbilityIcon AbilityCardAssigning;

	private AbilitySlot _selectedAbilitySlot;

	/// <summary>
	/// Filled from child components in Initialize, in hierarchy order. StartAssign's primary path
	/// equips into the first ACTIVE slot in this order.
	/// </summary>
	private AbilitySlot[] _abilitySlots;

	private UIDraggablePanel _abilityDraggablePanel;

	/// <summary>
	/// True only between a non-primary StartAssign and the next EndAssign. While it is true, tab
	/// changes, scrolling, unlocks, upgrades, cancel and close all end the assignment first.
	/// </summary>
	private bool _waitingForAssign;

	/// <summary>
	/// Ability waiting for a slot. Its runtime type, active or passive, decides which slots flash
	/// and which slot type accepts it.
	/// </summary>
	private PlayerAbility _pendingAbility;

	/// <summary>
	/// Shown by CloseMenu when closing is blocked. EnableCloseButton resets it to null.
	/// </summary>
	private string _preventCloseMessage;

	/// <summary>
	/// Holds one arrow per active slot. Initialize writes at most three, and FlashAbilitySlots
	/// calls SetActive on every element, so exactly three slots of each type are expected.
	/// </summary>
	private GameObject[] _activeHighlightArrows;

	private GameObject[] _passiveHighlightArrows;

	/// <summary>
	/// Tab checkbox most recently toggled. GetDefaultControl returns it and falls back to baseTab
	/// while it is null.
	/// </summary>
	private UINavigableControl lastControlSelected;

	private AbilityIcon _selectedCard;

	/// <summary>
	/// Button that had focus when StartAssign moved focus to the slots. OnAbilitySlotSelected puts
	/// focus back on it, then clears it.
	/// </summary>
	private UINavigableControl _controlBeforeAssign;

	/// <summary>
	/// After an upgrade leaves an ability fully upgraded, DelayedSetButton focuses the default
	/// control of this control's Owner.
	/// </summary>
	public UINavigableControl prevCardControl;

	public AbilityIcon SelectedAbilityCard
	{
		get
		{
			return _selectedCard;
		}
	}

	/// <summary>
	/// Looked up through ResourceManager on every access. PopulateAll instantiates one card from it
	/// for each non-primary ability.
	/// </summary>
	private UnityEngine.Object _abilityCardRef
	{
		get
		{
			return ResourceManager.GetResource("GUI/Menus/AbilityMenu/AbilityCard");
		}
	}

	private UnityEngine.Object _primaryCardRef
	{
		get
		{
			return ResourceManager.GetResource("GUI/Menus/AbilityMenu/AbilityCard_Primary");
		}
	}

	/// <summary>
	/// The order matters here: slots are gathered before the arrow loop that needs them.
	/// Subscribing to onPanelDragged makes any scroll cancel a pending assignment. Each arrow is
	/// parented to its slot and offset left by the icon's x scale, so an icon scaled 64 wide puts
	/// the arrow at (-64, 0, -20).
	/// </summary>
	public override void Initialize()
	{
		canCloseMenu = true;
		_abilitySlots = GetComponentsInChildren<AbilitySlot>();
		_abilityDraggablePanel = abilityPanel.GetComponent<UIDraggablePanel>();
		_abilityDraggablePanel.onPanelDragged += OnPanelScrolled;
		currentStatTab = AbilityTab.BASE;
		_activeHighlightArrows = new GameObject[3];
		_passiveHighlightArrows = new GameObject[3];
		int passiveArrowIndex = 0;
		int activeArrowIndex = 0;
		for (int i = 0; i < _abilitySlots.Length; i++)
		{
			if (_abilitySlots[i].abilityType == AbilitySlot.AbilType.ACTIVE)
			{
				_activeHighlightArrows[activeArrowIndex] = (GameObject)UnityEngine.Object.Instantiate(ResourceManager.GetResource("GUI/HighlightArrow"));
				_activeHighlightArrows[activeArrowIndex].transform.parent = _abilitySlots[i].transform;
				_activeHighlightArrows[activeArrowIndex].transform.localScale = Vector3.one;
				_activeHighlightArrows[activeArrowIndex].transform.localPosition = new Vector3(0f - _abilitySlots[i].iconSprite.transform.localScale.x, 0f, -20f);
				_activeHighlightArrows[activeArrowIndex].SetActive(false);
				activeArrowIndex++;
			}
			else if (_abilitySlots[i].abilityType == AbilitySlot.AbilType.PASSIVE)
			{
				_passiveHighlightArrows[passiveArrowIndex] = (GameObject)UnityEngine.Object.Instantiate(ResourceManager.GetResource("GUI/HighlightArrow"));
				_passiveHighlightArrows[passiveArrowIndex].transform.parent = _abilitySlots[i].transform;
				_passiveHighlightArrows[passiveArrowIndex].transform.localScale = Vector3.one;
				_passiveHighlightArrows[passiveArrowIndex].transform.localPosition = new Vector3(0f - _abilitySlots[i].iconSprite.transform.localScale.x, 0f, -20f);
				_passiveHighlightArrows[passiveArrowIndex].SetActive(false);
				passiveArrowIndex++;
			}
		}
		UpdateHooks();
	}

	/// <summary>
	/// Places the coin icon to the left of the cost text, measured from the label's pivot. With
	/// label x = 100, text width (relativeSize.x × scale.x) = 40 and icon width = 20: Right gives
	/// 100 − 40 − 10 + 7 = 57, Left gives 100 − 10 + 7 = 97, and any other pivot gives 100 − 20 −
	/// 10 + 7 = 77.
	/// </summary>
	private void InitializeRespecLabel()
	{
		respecCostLabel.text = RESPEC_COST.ToString("N0");
		Vector3 localPosition = respecCostLabel.transform.localPosition;
		localPosition.y += GOLD_ICON_OFFSET_Y;
		switch (respecCostLabel.pivot)
		{
		case UIWidget.Pivot.Right:
			localPosition.x = respecCostLabel.transform.localPosition.x - respecCostLabel.relativeSize.x * respecCostLabel.transform.localScale.x - respecCoinIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET_X;
			break;
		case UIWidget.Pivot.Left:
			localPosition.x = respecCostLabel.transform.localPosition.x - respecCoinIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET_X;
			break;
		default:
			localPosition.x = respecCostLabel.transform.localPosition.x - respecCostLabel.relativeSize.x * respecCostLabel.transform.localScale.x / 2f - respecCoinIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET_X;
			break;
		}
		respecCoinIcon.transform.localPosition = localPosition;
	}

	/// <summary>
	/// Called again by ConfirmRespec to refresh everything. Close destroyed the cards, so the table
	/// must be rebuilt here.
	/// </summary>
	public override void Open()
	{
		UpdateHooks();
		OnAbilitySlotSelected(null);
		UpdateAbilitySlots();
		InitializeRespecLabel();
		base.Open();
		strCountLabel.text = Localization.instance.Get("statName_STRENGTH") + ": " + ActorManager.Player.Stats.Strength.ToString("N0");
		dexCountLabel.text = Localization.instance.Get("statName_DEXTERITY") + ": " + ActorManager.Player.Stats.Dexterity.ToString("N0");
		intCountLabel.text = Localization.instance.Get("statName_INTELLIGENCE") + ": " + ActorManager.Player.Stats.Intelligence.ToString("N0");
		skillPointLabel.text = ActorManager.Player.PlayerStats.UnspentAbilityPoints.ToString("N0");
		// Each case also calls OnStatTabChanged directly. The checkbox handlers skip the rebuild
		// when currentStatTab already equals their tab, and on reopen it usually does.
		switch (currentStatTab)
		{
		case AbilityTab.STR:
			strTab.isChecked = true;
			OnStatTabChanged(AbilityTab.STR);
			break;
		case AbilityTab.DEX:
			dexTab.isChecked = true;
			OnStatTabChanged(AbilityTab.DEX);
			break;
		case AbilityTab.INT:
			intTab.isChecked = true;
			OnStatTabChanged(AbilityTab.INT);
			break;
		case AbilityTab.BASE:
			baseTab.isChecked = true;
			OnStatTabChanged(AbilityTab.BASE);
			break;
		}
	}

	/// <summary>
	/// Cancels any pending assignment before destroying the cards, so no slot keeps flashing. The
	/// scroll position is reset for the next Open.
	/// </summary>
	public override void Close()
	{
		if (_waitingForAssign)
		{
			EndAssign(true);
		}
		ClearAbilityTable();
		_abilityDraggablePanel.ResetPosition();
		base.Close();
		UICursor.Clear();
	}

	/// <summary>
	/// Pops the menu only when closing is allowed; otherwise it shows the message stored by
	/// DisableCloseButton.
	/// </summary>
	public void CloseMenu()
	{
		if (canCloseMenu)
		{
			InterfaceManager.GetInstance().PopMenu();
		}
		else
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(_preventCloseMessage, null);
		}
	}

	private void Info()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo, 1f);
		InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Abilities_General);
	}

	public override void EnableCloseButton()
	{
		base.EnableCloseButton();
		_preventCloseMessage = null;
	}

	/// <summary>
	/// Stores the message after the base call, so CloseMenu can explain to the player why the menu
	/// stays open.
	/// </summary>
	public void DisableCloseButton(string messageToPlayer)
	{
		DisableCloseButton();
		_preventCloseMessage = messageToPlayer;
	}

	/// <summary>
	/// On check, the table is rebuilt only when the tab actually changes. On uncheck, only the
	/// navigation is relinked, one frame later. The other three tab handlers follow the same
	/// pattern.
	/// </summary>
	private void OnStrengthSelect(bool isChecked)
	{
		if (isChecked)
		{
			if (currentStatTab != AbilityTab.STR)
			{
				OnStatTabChanged(AbilityTab.STR);
			}
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
		}
		lastControlSelected = strTab;
	}

	private void OnDexteritySelect(bool isChecked)
	{
		if (isChecked)
		{
			if (currentStatTab != AbilityTab.DEX)
			{
				OnStatTabChanged(AbilityTab.DEX);
			}
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
		}
		lastControlSelected = dexTab;
	}

	private void OnIntelligenceSelect(bool isChecked)
	{
		if (isChecked)
		{
			if (currentStatTab != AbilityTab.INT)
			{
				OnStatTabChanged(AbilityTab.INT);
			}
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
		}
		lastControlSelected = intTab;
	}

	private void OnBaseSelect(bool isChecked)
	{
		if (isChecked)
		{
			if (currentStatTab != AbilityTab.BASE)
			{
				OnStatTabChanged(AbilityTab.BASE);
			}
		}
		else
		{
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
		}
		lastControlSelected = baseTab;
	}

	/// <summary>
	/// Waits one frame so the cards added this frame are in place. The close action is then
	/// replaced so that closing also cancels an assignment. Cards are chained left to right: a card
	/// whose default control is its center button adds one node, and any other card adds its
	/// default and right buttons as two nodes. Each card gets a drag position of i/(n−1); with 5
	/// cards, card 2 gets 0.5, and a single card gets 0. Primary cards are forced to 0. Focus then
	/// goes to the first card.
	/// </summary>
	private IEnumerator SetTableNavigation(UITable table)
	{
		yield return null;
		if (InputManager.hasInstance)
		{
			InputManager.Instance.menuCloseAction = delegate
			{
				if (_waitingForAssign)
				{
					EndAssign(true);
				}
				InterfaceManager.GetInstance().PopMenu();
			};
			// The last navigable node of the previous card. It is the right button for two-node
			// cards, so the next card links to that button.
			UINavigableControl prevNavigable = null;
			List<Transform> cards = table.children;
			if (cards.Count > 0)
			{
				for (int i = 0; i < cards.Count; i++)
				{
					if (!(cards[i] == null) && !(cards[i].GetComponent<AbilityIcon>() == null))
					{
						UINavigableControl navigable = cards[i].GetComponent<AbilityIcon>().GetDefaultControl();
						if (navigable != null)
						{
							navigable.Initialize(null, _abilityDraggablePanel, true, (cards.Count != 1) ? ((float)i / (float)(cards.Count - 1)) : 0f);
							if (navigable == cards[i].GetComponent<AbilityIcon>().CenterButtonMessenger)
							{
								navigable.OnLeftControl = prevNavigable;
								if (prevNavigable != null)
								{
									prevNavigable.OnRightControl = navigable;
								}
								prevNavigable = navigable;
							}
							else
							{
								UINavigableControl rightNavigable = cards[i].GetComponent<AbilityIcon>().RightButtonMessenger;
								rightNavigable.Initialize(null, _abilityDraggablePanel, true, (cards.Count != 1) ? ((float)i / (float)(cards.Count - 1)) : 0f);
								navigable.OnLeftControl = prevNavigable;
								navigable.OnRightControl = cards[i].GetComponent<AbilityIcon>().RightButtonMessenger;
								cards[i].GetComponent<AbilityIcon>().RightButtonMessenger.OnLeftControl = navigable;
								if (prevNavigable != null)
								{
									prevNavigable.OnRightControl = navigable;
								}
								prevNavigable = rightNavigable;
							}
							if (cards[i].GetComponent<AbilityIcon>().IsPrimary)
							{
								navigable.normalizedDragPos = 0f;
							}
						}
					}
				}
				if (cards[0] != null)
				{
					InputManager.Instance.SetCurrentButton(cards[0].GetComponent<AbilityIcon>().GetDefaultControl());
				}
			}
		}
	}

	public void ResetNavigation()
	{
		ManagedCoroutine.Create(ResetNavigation(abilityTable));
	}

	/// <summary>
	/// Rebuilds the same left-to-right chain as SetTableNavigation without replacing the close
	/// action. When resetButton is false, focus stays put; Upgrade uses this and sets focus itself
	/// through DelayedSetButton.
	/// </summary>
	public IEnumerator ResetNavigation(UITable table, bool resetButton = true)
	{
		yield return null;
		if (InputManager.hasInstance)
		{
			UINavigableControl prevNavigable = null;
			List<Transform> cards = table.children;
			for (int i = 0; i < cards.Count; i++)
			{
				if (!(cards[i] == null) && !(cards[i].GetComponent<AbilityIcon>() == null))
				{
					UINavigableControl navigable = cards[i].GetComponent<AbilityIcon>().GetDefaultControl();
					navigable.Initialize(null, _abilityDraggablePanel, true, (cards.Count != 1) ? ((float)i / (float)(cards.Count - 1)) : 0f);
					if (navigable == cards[i].GetComponent<AbilityIcon>().CenterButtonMessenger)
					{
						navigable.OnLeftControl = prevNavigable;
						if (prevNavigable != null)
						{
							prevNavigable.OnRightControl = navigable;
						}
						prevNavigable = navigable;
					}
					else
					{
						UINavigableControl rightNavigable = cards[i].GetComponent<AbilityIcon>().RightButtonMessenger;
						rightNavigable.Initialize(null, _abilityDraggablePanel, true, (cards.Count != 1) ? ((float)i / (float)(cards.Count - 1)) : 0f);
						navigable.OnLeftControl = prevNavigable;
						navigable.OnRightControl = cards[i].GetComponent<AbilityIcon>().RightButtonMessenger;
						cards[i].GetComponent<AbilityIcon>().RightButtonMessenger.OnLeftControl = navigable;
						if (prevNavigable != null)
						{
							prevNavigable.OnRightControl = navigable;
						}
						prevNavigable = rightNavigable;
					}
					if (cards[i].GetComponent<AbilityIcon>().IsPrimary)
					{
						navigable.normalizedDragPos = 0f;
					}
				}
			}
			// Moves focus to the default control of the card that currently has focus, because
			// that card's default control may have changed.
			if (InputManager.Instance.CurrentlySelectedButton.Owner != null && resetButton)
			{
				InputManager.Instance.SetCurrentButton(InputManager.Instance.CurrentlySelectedButton.Owner.GetDefaultControl());
			}
		}
	}

	/// <summary>
	/// Cancels the assignment before swapping the card list, because the pending card is about to
	/// be destroyed. BASE lists primaries and the stat tabs list the other abilities. Each branch
	/// relinks navigation on the next frame.
	/// </summary>
	private void OnStatTabChanged(AbilityTab tab)
	{
		if (_waitingForAssign)
		{
			EndAssign(true);
		}
		currentStatTab = tab;
		switch (currentStatTab)
		{
		case AbilityTab.BASE:
			PopulatePrimaries(ActorManager.Player.GetAllPrimaryAbilities());
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
			break;
		case AbilityTab.STR:
			PopulateAll(ActorManager.Player.GetAllStrAbilities());
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
			break;
		case AbilityTab.DEX:
			PopulateAll(ActorManager.Player.GetAllDexAbilities());
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
			break;
		case AbilityTab.INT:
			PopulateAll(ActorManager.Player.GetAllIntAbilities());
			ManagedCoroutine.Create(SetTableNavigation(abilityTable));
			break;
		}
	}

	/// <summary>
	/// Only checks the next tab's checkbox: BASE, STR, DEX, INT, then back to BASE. OnLeftShoulder
	/// walks the same cycle in reverse.
	/// </summary>
	private void OnRightShoulder()
	{
		switch (currentStatTab)
		{
		case AbilityTab.BASE:
			strTab.isChecked = true;
			break;
		case AbilityTab.STR:
			dexTab.isChecked = true;
			break;
		case AbilityTab.DEX:
			intTab.isChecked = true;
			break;
		case AbilityTab.INT:
			baseTab.isChecked = true;
			break;
		}
	}

	private void OnLeftShoulder()
	{
		switch (currentStatTab)
		{
		case AbilityTab.BASE:
			intTab.isChecked = true;
			break;
		case AbilityTab.STR:
			baseTab.isChecked = true;
			break;
		case AbilityTab.DEX:
			strTab.isChecked = true;
			break;
		case AbilityTab.INT:
			dexTab.isChecked = true;
			break;
		}
	}

	/// <summary>
	/// Does nothing while a generic menu is open. Otherwise the first press cancels a pending
	/// assignment and the next press closes the menu.
	/// </summary>
	private void OnCancel()
	{
		if (!InterfaceManager.genericMenuIsOpen)
		{
			if (_waitingForAssign)
			{
				EndAssign(true);
			}
			else
			{
				InterfaceManager.GetInstance().PopMenu();
			}
		}
	}

	/// <summary>
	/// Skips primary abilities, since only the BASE tab lists those. Each card is both added to the
	/// table's children list and parented to the table, because ClearAbilityTable and the
	/// navigation code read that list. It is also clipped by abilityPanel and made to drag the
	/// shared scroll panel.
	/// </summary>
	private void PopulateAll(PlayerAbility[] abilities)
	{
		ClearAbilityTable();
		abilityTable.Reposition();
		for (int i = 0; i < abilities.Length; i++)
		{
			if (!(abilities[i] is PlayerAbility_Active_Primary))
			{
				GameObject cardObject = (GameObject)UnityEngine.Object.Instantiate(_abilityCardRef);
				abilityTable.children.Add(cardObject.transform);
				cardObject.transform.parent = abilityTable.transform;
				cardObject.transform.localScale = Vector3.one;
				cardObject.transform.localPosition = Vector3.zero;
				AbilityIcon abilityCard = cardObject.GetComponent<AbilityIcon>();
				abilityCard.Initialize(abilities[i]);
				abilityCard.mainPanel.SetClipRangePartner(abilityPanel);
				abilityCard.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = _abilityDraggablePanel;
			}
		}
		abilityTable.Reposition();
		ManagedCoroutine.Create(ResetDraggable());
		abilityTable.repositionNow = true;
	}

	/// <summary>
	/// Resets the scroll position at once, then after a frame reapplies the UI hooks and
	/// repositions again so the new cards are laid out.
	/// </summary>
	private IEnumerator ResetDraggable()
	{
		_abilityDraggablePanel.ResetPosition();
		yield return null;
		UpdateHooks();
		abilityTable.repositionNow = true;
	}

	private void PopulatePrimaries(PlayerAbility_Active_Primary[] primaries)
	{
		ClearAbilityTable();
		abilityTable.Reposition();
		for (int i = 0; i < primaries.Length; i++)
		{
			GameObject cardObject = (GameObject)UnityEngine.Object.Instantiate(_primaryCardRef);
			abilityTable.children.Add(cardObject.transform);
			cardObject.transform.parent = abilityTable.transform;
			cardObject.transform.localScale = Vector3.one;
			cardObject.transform.localPosition = Vector3.zero;
			AbilityIcon abilityCard = cardObject.GetComponent<AbilityIcon>();
			abilityCard.Initialize(primaries[i]);
			abilityCard.mainPanel.SetClipRangePartner(abilityPanel);
			abilityCard.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = _abilityDraggablePanel;
		}
		abilityTable.Reposition();
		ManagedCoroutine.Create(ResetDraggable());
		abilityTable.repositionNow = true;
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so the list is cleared right away to keep
	/// later code from reading the old cards. The null check uses Unity's object truth test and
	/// skips entries that are already destroyed.
	/// </summary>
	private void ClearAbilityTable()
	{
		if (abilityTable.children.Count > 0)
		{
			for (int i = 0; i < abilityTable.children.Count; i++)
			{
				if (abilityTable.children[i] && abilityTable.children[i].gameObject)
				{
					UnityEngine.Object.Destroy(abilityTable.children[i].gameObject);
				}
			}
			abilityTable.children.Clear();
			abilityTable.Reposition();
		}
	}

	public void UpdateHooks()
	{
		SoldaTia.UpdateUIHooks(base.gameObject);
		SoldaTia.UpdateScaleBetweenTransforms(base.gameObject);
	}

	public void UpdateAbilitySlots()
	{
		for (int i = 0; i < _abilitySlots.Length; i++)
		{
			_abilitySlots[i].UpdateIcon();
		}
	}

	/// <summary>
	/// Chooses slots by the pending ability's type. A null ability selects every slot, an active
	/// ability selects ACTIVE slots, and a passive ability selects PASSIVE slots. The arrows follow
	/// the same choice, but any non-null ability that is not active lights the passive arrows.
	/// </summary>
	private void FlashAbilitySlots(bool startFlash)
	{
		for (int i = 0; i < _abilitySlots.Length; i++)
		{
			if (_pendingAbility == null || (_pendingAbility is PlayerAbility_Active && _abilitySlots[i].abilityType == AbilitySlot.AbilType.ACTIVE) || (_pendingAbility is PlayerAbility_Passive && _abilitySlots[i].abilityType == AbilitySlot.AbilType.PASSIVE))
			{
				if (startFlash)
				{
					_abilitySlots[i].StartFlashing();
				}
				else
				{
					_abilitySlots[i].StopFlashing();
				}
			}
		}
		if (_pendingAbility == null)
		{
			for (int j = 0; j < _activeHighlightArrows.Length; j++)
			{
				_activeHighlightArrows[j].SetActive(startFlash);
			}
			for (int k = 0; k < _passiveHighlightArrows.Length; k++)
			{
				_passiveHighlightArrows[k].SetActive(startFlash);
			}
		}
		else if (_pendingAbility is PlayerAbility_Active)
		{
			for (int l = 0; l < _activeHighlightArrows.Length; l++)
			{
				_activeHighlightArrows[l].SetActive(startFlash);
			}
		}
		else
		{
			for (int m = 0; m < _passiveHighlightArrows.Length; m++)
			{
				_passiveHighlightArrows[m].SetActive(startFlash);
			}
		}
	}

	private void OnPanelScrolled()
	{
		if (_waitingForAssign)
		{
			EndAssign(true);
		}
	}

	/// <summary>
	/// Acts only on stat tabs with keyboard or controller input. It records the focused card, which
	/// StartAssign uses to return focus, and scrolls the table to center that card.
	/// </summary>
	public void OnSelected(GameObject selected)
	{
		if (currentStatTab != AbilityTab.BASE && Constants.UseKeyboardOrController)
		{
			_selectedCard = selected.GetComponent<AbilityIcon>();
			abilityTable.GetComponent<UICenterOnChild>().Recenter(selected);
		}
	}

	/// <summary>
	/// Checks in a fixed order. When no points are spent, informative15 is shown and no gold is
	/// checked. Otherwise the cost is confirmed when gold is enough, and informative7 is shown when
	/// it is not.
	/// </summary>
	private void Respec()
	{
		if (ActorManager.Player.PlayerStats.UnspentAbilityPoints == ActorManager.Player.PlayerStats.TotalAbilityPoints)
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative15"), null);
		}
		else if (ActorManager.Player.HasEnoughGold(RESPEC_COST))
		{
			InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("confirmation15"), RESPEC_COST), ConfirmRespec, null);
		}
		else
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative7"), null);
		}
	}

	/// <summary>
	/// Takes the gold before calling RespecAbilities, then calls Open to refresh the labels, slots
	/// and table.
	/// </summary>
	private void ConfirmRespec()
	{
		ActorManager.Player.RemoveGold(RESPEC_COST);
		ActorManager.Player.RespecAbilities();
		Open();
	}

	/// <summary>
	/// Primary abilities skip the two-step flow: they go straight into the first ACTIVE slot and
	/// set no pending state. Other abilities become pending, the matching slots flash, and focus
	/// jumps to the "Active1" or "Passive1" slot.
	/// </summary>
	public void StartAssign(PlayerAbility ability)
	{
		if (ability is PlayerAbility_Active_Primary)
		{
			for (int i = 0; i < _abilitySlots.Length; i++)
			{
				if (_abilitySlots[i].abilityType == AbilitySlot.AbilType.ACTIVE)
				{
					ActorManager.Player.EquipActiveAbility(_abilitySlots[i].slotNumber, (PlayerAbility_Active)ability);
					_abilitySlots[i].UpdateIcon();
					break;
				}
			}
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_blurRun_01"));
			return;
		}
		_waitingForAssign = true;
		_pendingAbility = ability;
		FlashAbilitySlots(true);
		if (InputManager.hasInstance)
		{
			_controlBeforeAssign = InputManager.Instance.CurrentlySelectedButton;
			if (ability is PlayerAbility_Active)
			{
				InputManager.Instance.SetCurrentButton(activeAbilitySlotsParent.transform.FindChild("Active1").GetComponent<UINavigableControl>());
			}
			else if (ability is PlayerAbility_Passive)
			{
				InputManager.Instance.SetCurrentButton(passiveAbilitySlotsParent.transform.FindChild("Passive1").GetComponent<UINavigableControl>());
			}
			if (_selectedCard != null && Constants.UseKeyboardOrController)
			{
				// When clicked, each slot button sends focus back to the card: to its right button
				// when the ability is unlocked and not fully upgraded, otherwise to its center
				// button.
				UIButtonKeys returnFocusKeys = ((!ability.IsUnlocked || ability.IsFullyUpgraded) ? _selectedCard.centerButton.GetComponent<UIButtonKeys>() : _selectedCard.rightButton.GetComponent<UIButtonKeys>());
				activeButton1.GetComponent<UIButtonKeys>().selectOnClick = returnFocusKeys;
				activeButton2.GetComponent<UIButtonKeys>().selectOnClick = returnFocusKeys;
				activeButton3.GetComponent<UIButtonKeys>().selectOnClick = returnFocusKeys;
				passiveButton1.GetComponent<UIButtonKeys>().selectOnClick = returnFocusKeys;
				passiveButton2.GetComponent<UIButtonKeys>().selectOnClick = returnFocusKeys;
				passiveButton3.GetComponent<UIButtonKeys>().selectOnClick = returnFocusKeys;
			}
		}
	}

	/// <summary>
	/// Clears _pendingAbility before calling FlashAbilitySlots(false). With a null ability, that
	/// call stops every slot and hides both arrow sets, whatever type was pending.
	/// </summary>
	private void EndAssign(bool cancelled)
	{
		AbilityCardAssigning = null;
		_waitingForAssign = false;
		_pendingAbility = null;
		FlashAbilitySlots(false);
	}

	public bool Unlock(PlayerAbility abil)
	{
		if (_waitingForAssign)
		{
			EndAssign(true);
		}
		// Passive abilities are refused until the quest objective is past 25. At objective 25 the
		// player sees informative2, with the two color tags filling its placeholders.
		if (abil is PlayerAbility_Passive && (int)QuestManager.currentQuestObjective <= 25)
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(string.Format(Localization.instance.Get("informative2"), "[00FF00]", "[-]"), null);
			return false;
		}
		// Needs at least one unspent point. It logs an "ability_Unlock" event with the ability key
		// and refreshes the point label after the unlock.
		if (ActorManager.Player.PlayerStats.UnspentAbilityPoints >= 1)
		{
			Dictionary<string, string> flurryParams = new Dictionary<string, string>();
			flurryParams.Add("abilityName", abil.Key);
			FlurryAndroid.logEvent("ability_Unlock", flurryParams);
			abil.Unlock();
			skillPointLabel.text = ActorManager.Player.PlayerStats.UnspentAbilityPoints.ToString("N0");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits a frame so it runs after the ResetNavigation coroutine that Upgrade starts just before
	/// it.
	/// </summary>
	private IEnumerator DelayedSetButton()
	{
		yield return null;
		if (InputManager.hasInstance)
		{
			InputManager.Instance.SetCurrentButton(prevCardControl.Owner.GetDefaultControl());
		}
	}

	/// <summary>
	/// Returns false when the player's upgrade fails. When the ability ends up fully upgraded, the
	/// navigation is relinked without moving focus, and focus then goes to prevCardControl's owner.
	/// Both of those steps happen on the next frame.
	/// </summary>
	public bool Upgrade(PlayerAbility abil)
	{
		if (_waitingForAssign)
		{
			EndAssign(true);
		}
		if (ActorManager.Player.UpgradeAbility(abil))
		{
			if (abil.IsFullyUpgraded && prevCardControl != null && prevCardControl.Owner != null)
			{
				ManagedCoroutine.Create(ResetNavigation(abilityTable, false));
				ManagedCoroutine.Create(DelayedSetButton());
			}
			skillPointLabel.text = ActorManager.Player.PlayerStats.UnspentAbilityPoints.ToString("N0");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ignored unless an assignment is pending on a stat tab. Focus is restored and closing goes
	/// back to a plain pop before the slot type is checked.
	/// </summary>
	public void OnAbilitySlotSelected(AbilitySlot slot)
	{
		if (!_waitingForAssign || currentStatTab == AbilityTab.BASE)
		{
			return;
		}
		// The primary slot takes no assignment (primaries are equipped by StartAssign itself).
		if (slot != null && slot.abilityType == AbilitySlot.AbilType.PRIMARY)
		{
			return;
		}
		if (InputManager.hasInstance)
		{
			InputManager.Instance.SetCurrentButton(_controlBeforeAssign);
			_controlBeforeAssign = null;
			InputManager.Instance.menuCloseAction = delegate
			{
				InterfaceManager.GetInstance().PopMenu();
			};
		}
		Dictionary<string, string> flurryParams = new Dictionary<string, string>();
		flurryParams.Add("abilityName", _pendingAbility.Key);
		FlurryAndroid.logEvent("ability_Assign", flurryParams);
		if (AbilityCardAssigning != null && slot != null)
		{
			// Plays the card's particle at the slot, 0.1 units back on z.
			AbilityCardAssigning.PlayAssignParticle(slot.transform.position + Vector3.forward * -0.1f);
			AbilityCardAssigning = null;
		}
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_blurRun_01"));
		if (_pendingAbility is PlayerAbility_Active)
		{
			// A slot of the wrong type equips nothing, and the assignment stays pending.
			if (slot.abilityType == AbilitySlot.AbilType.ACTIVE)
			{
				ActorManager.Player.EquipActiveAbility(slot.slotNumber, (PlayerAbility_Active)_pendingAbility);
				UpdateAbilitySlots();
				EndAssign(false);
			}
		}
		else if (_pendingAbility is PlayerAbility_Passive && slot.abilityType == AbilitySlot.AbilType.PASSIVE)
		{
			ActorManager.Player.EquipPassiveAbility(slot.slotNumber, (PlayerAbility_Passive)_pendingAbility);
			UpdateAbilitySlots();
			EndAssign(false);
		}
	}

	/// <summary>
	/// Returns the last toggled tab, or baseTab when no tab has been toggled yet.
	/// </summary>
	public UINavigableControl GetDefaultControl()
	{
		return (!(lastControlSelected != null)) ? baseTab : lastControlSelected;
	}
}
