/*
 * Runs the Gypsy vendor screen, where the player spends gold to raise the rank of each of twelve
 * rechargeable potion buffs. Opening the menu refreshes the labels showing what the equipped
 * potion grants now, rebuilds the upgrade table and refreshes the gold label. The table holds one
 * widget per buff, each given a localized title and description, a heading listing the buff's
 * values at ranks 1 to 6 with the current rank in green, and the gold price of the next rank. When
 * a widget reports a purchase, OnPotionUpgradePurchased logs it, removes the gold, upgrades the
 * buff and rebuilds the table so prices and highlights follow the new rank.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Pylon/UI/Menus/Vendor/Gypsy")]
public class VendorMenu_Gypsy : VendorMenu_Base
{
	/// <summary>
	/// One label per buff shows its current value, or stays blank while that buff is at rank 0.
	/// </summary>
	public UILabel currentlyEquippedHealText;
	public UILabel currentlyEquippedSprintText;
	public UILabel currentlyEquippedBolsterText;
	public UILabel currentlyEquippedEvadeText;
	public UILabel currentlyEquippedCritText;
	public UILabel currentlyEquippedAoeText;
	public UILabel currentlyEquippedStunText;
	public UILabel currentlyEquippedEnergyText;
	public UILabel currentlyEquippedCooldownText;
	public UILabel currentlyEquippedStrText;
	public UILabel currentlyEquippedDexText;
	public UILabel currentlyEquippedIntText;

	/// <summary>
	/// Loads the prefab through ResourceManager on every access, so the table-building loop fetches
	/// it once per row.
	/// </summary>
	protected Object _potionUpgradeWidgetResource { get { return ResourceManager.GetResource( "GUI/Menus/VendorMenu/Gypsy/GypsyWidget_PotionUpgrade" ); } }
	#region Initialization

	public override void Initialize()
	{
		// The panel hook is updated first. Then the inherited _draggablePanels are gathered from
		// this menu's children, and the UI hooks of the whole hierarchy are refreshed.
		panelHook.Tick();

		_draggablePanels = gameObject.GetComponentsInChildren<UIDraggablePanel>();

		SoldaTia.UpdateUIHooks( gameObject );
	}

	public override void Open()
	{
		base.Open();

		UpdateCurrentlyEquipped();
		PotionTab();
		// Removing zero gold changes no balance, so this call only refreshes the gold label.
		OnPurchase( 0 );
	}

	public override void Close()
	{
		base.Close();

		// Table rows are cleared on close, and Open builds them again through PotionTab.
		ClearTable();
	}

	private void CloseMenu()	{	InterfaceManager.GetInstance().PopMenu();	}

	private void Info()
	{
		// The cut-scene HUD is shown and set to wait for input with HideInfo as its callback while
		// the potion-buff overlay is displayed.
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput( HideInfo, 1.0f, false );
		InterfaceManager.GetInstance().DisplayOverlayScreen( InterfaceManager.TutorialOverlay.Alchemist_PotionBuffs );
	}
	#endregion

	/// <summary>
	/// Every gold removal on this screen goes through here so the gold label is refreshed right
	/// after.
	/// </summary>
	public void OnPurchase( uint amount )
	{
		ActorManager.Player.RemoveGold( amount );
		ResetGoldLabel();
	}

	protected void UpdateCurrentlyEquipped()
	{
		InvRechargeablePotion potionInstance = ActorManager.Player.GetPotionInstance();
		// Values come in two scales. AoE, Heal, Strength, Dexterity and Intelligence are fractions
		// multiplied by 100, so 0.25 shows as 25%. Armor, Crit, Evade and Sprint are shown as
		// numbers that are already percentages. Cooldown and Stun use one decimal and Energy a
		// whole number, all three without a percent sign.
		currentlyEquippedAoeText.text =			(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.AoE ) > 0)?			( potionInstance.GetAoeDamage() * 100.0f ).ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedBolsterText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Armor ) > 0)?			potionInstance.GetArmorAmount().ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedCooldownText.text =	(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Cooldown ) > 0)?		potionInstance.GetCooldownReduction().ToString( "F1" ) : string.Empty;
		currentlyEquippedCritText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Crit ) > 0)?			potionInstance.GetCritAmount().ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedEnergyText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Energy ) > 0)?		potionInstance.GetEnergyAmount().ToString( "N0" ) : string.Empty;
		currentlyEquippedEvadeText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Evade ) > 0)?			potionInstance.GetEvadeAmount().ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedHealText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Heal ) > 0)?			( potionInstance.GetHealAmount() * 100.0f ).ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedSprintText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Sprint ) > 0)?		potionInstance.GetSprintAmount().ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedStunText.text =		(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Stun ) > 0)?			potionInstance.GetStunDuration().ToString( "F1" ) : string.Empty;
		currentlyEquippedStrText.text =			(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Strength ) > 0)?		( potionInstance.GetStrAmount() * 100.0f ).ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedDexText.text =			(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Dexterity ) > 0)?		( potionInstance.GetDexAmount() * 100.0f ).ToString( "N0" ) + "%" : string.Empty;
		currentlyEquippedIntText.text =			(potionInstance.GetBuffRank( InvRechargeablePotion.PotionBuff.Intelligence ) > 0)?	( potionInstance.GetIntAmount() * 100.0f ).ToString( "N0" ) + "%" : string.Empty;
	}


	#region Potion Tab
	/// <summary>
	/// The table is cleared before it is filled, so new rows are not added onto existing ones.
	/// </summary>
	public void PotionTab()
	{
		ClearTable();
		PopulateVendorTable_Potions();
	}

	public void OnPotionUpgradePurchased( InvRechargeablePotion.PotionBuff buff, uint cost )
	{
		// The analytics event is logged before any state changes.
		Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
		flurryParameters.Add( "buffName", buff.ToString() );
		FlurryAndroid.logEvent( "potion_Upgrade", flurryParameters );
		// Gold is removed before the upgrade, using the cost the widget passed in. This method
		// does not check the balance itself.
		OnPurchase( cost );
		ActorManager.Player.GetPotionInstance().UpgradeBuff( buff );
		// Stats and table are refreshed after UpgradeBuff so the rebuilt rows read the new rank.
		// This rebuild passes false for repositioning.
		UpdateCurrentlyEquipped();
		ClearTable();
		PopulateVendorTable_Potions( false );
	}

	public void PopulateVendorTable_Potions( bool reposition = true )
	{
		InvRechargeablePotion potionInstance = ActorManager.Player.GetPotionInstance();
		// The loop index is cast straight to PotionBuff, so each integer from 0 to 11 must be a
		// buff. Rows appear in the enum's numeric order, not in the order of the label fields
		// above.
		for( int i = 0; i < 12; i++ )
		{
			GameObject go = (GameObject)Object.Instantiate( _potionUpgradeWidgetResource );
			// Each row is added to the table's child list and parented under it. Position and
			// scale are reset so every row starts at the table origin at unit scale.
			vendorTable.children.Add( go.transform );
			go.transform.parent = vendorTable.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			// The prefab must carry a GypsyWidget_PotionUpgrade component, or potionWidget is null
			// and the next call fails.
			GypsyWidget_PotionUpgrade potionWidget = go.GetComponent<GypsyWidget_PotionUpgrade>();
			InvRechargeablePotion.PotionBuff buff = (InvRechargeablePotion.PotionBuff)i;
			string title = GetBuffTitle( buff );
			string description = GetBuffDescription( buff );
			string heading = GetBuffHeading( buff, potionInstance );
			// The price of going from the current rank to the next one.
			uint cost = GetBuffUpgradeCost( buff, potionInstance.GetBuffRank( buff ) );

			potionWidget.Initialize( buff, title, description, heading, cost );

			// Each row is clipped with this menu's main panel and hooked to BG, then its hooks are
			// refreshed.
			potionWidget.mainPanel.SetClipRangePartner( mainPanel );
			potionWidget.mainHook.hookTo = BG;
			potionWidget.mainHook.Tick();
			SoldaTia.UpdateUIHooks( go );
		}

		// Both start as managed coroutines once all twelve rows exist. The reposition flag is
		// passed through unchanged.
		ManagedCoroutine.Create( RepositionTable( reposition ) );	
		ManagedCoroutine.Create( SetTableNavigation<GypsyWidget_PotionUpgrade>( vendorTable ) );
	}

	private string GetBuffTitle( InvRechargeablePotion.PotionBuff potionBuff )
	{
		switch( potionBuff )
		{
			// Key numbers follow the alphabetical order of the buff names, from AoE as 0 to Stun
			// as 11. An unknown buff gets an empty title.
			case InvRechargeablePotion.PotionBuff.AoE:			{	return Localization.instance.Get( "potionBuff0_title" );		}
			case InvRechargeablePotion.PotionBuff.Armor:		{	return Localization.instance.Get( "potionBuff1_title" );		}
			case InvRechargeablePotion.PotionBuff.Cooldown:		{	return Localization.instance.Get( "potionBuff2_title" );		}
			case InvRechargeablePotion.PotionBuff.Crit:			{	return Localization.instance.Get( "potionBuff3_title" );		}
			case InvRechargeablePotion.PotionBuff.Dexterity:	{	return Localization.instance.Get( "potionBuff4_title" );		}
			case InvRechargeablePotion.PotionBuff.Energy:		{	return Localization.instance.Get( "potionBuff5_title" );		}
			case InvRechargeablePotion.PotionBuff.Evade:		{	return Localization.instance.Get( "potionBuff6_title" );		}
			case InvRechargeablePotion.PotionBuff.Heal:			{	return Localization.instance.Get( "potionBuff7_title" );		}
			case InvRechargeablePotion.PotionBuff.Intelligence:	{	return Localization.instance.Get( "potionBuff8_title" );		}
			case InvRechargeablePotion.PotionBuff.Sprint:		{	return Localization.instance.Get( "potionBuff9_title" );		}
			case InvRechargeablePotion.PotionBuff.Strength:		{	return Localization.instance.Get( "potionBuff10_title" );		}
			case InvRechargeablePotion.PotionBuff.Stun:			{	return Localization.instance.Get( "potionBuff11_title" );		}
			default:			{	return string.Empty;	}
		}
	}

	private string GetBuffDescription( InvRechargeablePotion.PotionBuff potionBuff )
	{
		switch( potionBuff )
		{
			// Uses the same key numbering as GetBuffTitle.
			case InvRechargeablePotion.PotionBuff.AoE:			{	return Localization.instance.Get( "potionBuff0_desc" );			}
			case InvRechargeablePotion.PotionBuff.Armor:		{	return Localization.instance.Get( "potionBuff1_desc" );			}
			case InvRechargeablePotion.PotionBuff.Cooldown:		{	return Localization.instance.Get( "potionBuff2_desc" );			}
			case InvRechargeablePotion.PotionBuff.Crit:			{	return Localization.instance.Get( "potionBuff3_desc" );			}
			case InvRechargeablePotion.PotionBuff.Dexterity:	{	return Localization.instance.Get( "potionBuff4_desc" );			}
			case InvRechargeablePotion.PotionBuff.Energy:		{	return Localization.instance.Get( "potionBuff5_desc" );			}
			case InvRechargeablePotion.PotionBuff.Evade:		{	return Localization.instance.Get( "potionBuff6_desc" );			}
			case InvRechargeablePotion.PotionBuff.Heal:			{	return Localization.instance.Get( "potionBuff7_desc" );			}
			case InvRechargeablePotion.PotionBuff.Intelligence:	{	return Localization.instance.Get( "potionBuff8_desc" );			}
			case InvRechargeablePotion.PotionBuff.Sprint:		{	return Localization.instance.Get( "potionBuff9_desc" );			}
			case InvRechargeablePotion.PotionBuff.Strength:		{	return Localization.instance.Get( "potionBuff10_desc" );		}
			case InvRechargeablePotion.PotionBuff.Stun:			{	return Localization.instance.Get( "potionBuff11_desc" );		}
			default:			{	return string.Empty;	}
		}
	}

	/// <summary>
	/// Builds the localized heading followed by "v1 / v2 / v3 / v4 / v5 / v6", the potion's value
	/// at each rank from 1 to 6, with the current rank's value wrapped in green markup. At rank 0
	/// nothing is highlighted. For Crit at rank 2, with values 5 and 10 for ranks 1 and 2, the text
	/// continues "5% / [00FF00]10%[-] / ". Percent scaling matches UpdateCurrentlyEquipped, and an
	/// unknown buff returns an empty string.
	/// </summary>
	public string GetBuffHeading( InvRechargeablePotion.PotionBuff potionBuff, InvRechargeablePotion potionInstance )
	{
		string result = string.Empty;

		int rank = potionInstance.GetBuffRank( potionBuff );
		switch( potionBuff )
		{
			case InvRechargeablePotion.PotionBuff.AoE:
			{
				result += Localization.instance.Get( "potionBuff0_heading" ) + " ";
				// i runs from 1 to 6, and the separator follows every value except the sixth.
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + ( potionInstance.GetAoeDamage( i ) * 100.0f ).ToString( "N0" ) + "%[-]" : ( potionInstance.GetAoeDamage( i ) * 100.0f ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Armor:
			{
				result += Localization.instance.Get( "potionBuff1_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + potionInstance.GetArmorAmount( i ).ToString( "N0" ) + "%[-]" : potionInstance.GetArmorAmount( i ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Cooldown:
			{
				result += Localization.instance.Get( "potionBuff2_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					// Cooldown values here are rounded to whole numbers, unlike the one-decimal
					// currently-equipped label.
					result += ( i == rank )? "[00FF00]" + potionInstance.GetCooldownReduction( i ).ToString( "N0" ) + "[-]" : potionInstance.GetCooldownReduction( i ).ToString( "N0" );
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Crit:
			{
				result += Localization.instance.Get( "potionBuff3_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + potionInstance.GetCritAmount( i ).ToString( "N0" ) + "%[-]" : potionInstance.GetCritAmount( i ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Dexterity:
			{
				result += Localization.instance.Get( "potionBuff4_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + ( potionInstance.GetDexAmount( i ) * 100.0f ).ToString( "N0" ) + "%[-]" : ( potionInstance.GetDexAmount( i ) * 100.0f ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Energy:
			{
				result += Localization.instance.Get( "potionBuff5_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + potionInstance.GetEnergyAmount( i ).ToString( "N0" ) + "[-]" : potionInstance.GetEnergyAmount( i ).ToString( "N0" );
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Evade:
			{
				result += Localization.instance.Get( "potionBuff6_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + potionInstance.GetEvadeAmount( i ).ToString( "N0" ) + "%[-]" : potionInstance.GetEvadeAmount( i ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}

				break;
			}
			case InvRechargeablePotion.PotionBuff.Heal:
			{
				result += Localization.instance.Get( "potionBuff7_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + ( potionInstance.GetHealAmount( i ) * 100.0f ).ToString( "N0" ) + "%[-]" : ( potionInstance.GetHealAmount( i ) * 100.0f ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Intelligence:
			{
				result += Localization.instance.Get( "potionBuff8_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + ( potionInstance.GetIntAmount( i ) * 100.0f ).ToString( "N0" ) + "%[-]" : ( potionInstance.GetIntAmount( i ) * 100.0f ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Sprint:
			{
				result += Localization.instance.Get( "potionBuff9_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + potionInstance.GetSprintAmount( i ).ToString( "N0" ) + "%[-]" : potionInstance.GetSprintAmount( i ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Strength:
			{
				result += Localization.instance.Get( "potionBuff10_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					result += ( i == rank )? "[00FF00]" + ( potionInstance.GetStrAmount( i ) * 100.0f ).ToString( "N0" ) + "%[-]" : ( potionInstance.GetStrAmount( i) * 100.0f ).ToString( "N0" ) + "%";
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Stun:
			{
				result += Localization.instance.Get( "potionBuff11_heading" ) + " ";
				for( int i = 1; i < 7; i++ )
				{
					// Stun keeps one decimal, the same as its currently-equipped label.
					result += ( i == rank )? "[00FF00]" + potionInstance.GetStunDuration( i ).ToString( "F1" ) + "[-]" : potionInstance.GetStunDuration(i).ToString("F1");
					result += ( i < 6 )? " / " : string.Empty;
				}
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the gold price of upgrading from currentRank to the next rank. Heal's first rank
	/// costs 0 and later ranks climb to 500000. Every other buff starts at 5000 and reaches 250000,
	/// so Crit at rank 3 costs 50000. Ranks outside 0 to 5 and unknown buffs fall through to 0.
	/// </summary>
	public uint GetBuffUpgradeCost( InvRechargeablePotion.PotionBuff potionBuff, int currentRank )
	{
		switch( potionBuff )
		{
			case InvRechargeablePotion.PotionBuff.Heal:
			{
				switch( currentRank )
				{
					case 0:		return 0;
					case 1:		return 10000;
					case 2:		return 20000;
					case 3:		return 50000;
					case 4:		return 200000;
					case 5:		return 500000;
				}
				break;
			}
			case InvRechargeablePotion.PotionBuff.Sprint:
			case InvRechargeablePotion.PotionBuff.Armor:
			case InvRechargeablePotion.PotionBuff.Evade:
			case InvRechargeablePotion.PotionBuff.Crit:
			case InvRechargeablePotion.PotionBuff.AoE:
			case InvRechargeablePotion.PotionBuff.Stun:
			case InvRechargeablePotion.PotionBuff.Energy:
			case InvRechargeablePotion.PotionBuff.Cooldown:
			case InvRechargeablePotion.PotionBuff.Strength:
			case InvRechargeablePotion.PotionBuff.Dexterity:
			case InvRechargeablePotion.PotionBuff.Intelligence:
			{
				switch( currentRank )
				{
					case 0:		return 5000;
					case 1:		return 10000;
					case 2:		return 20000;
					case 3:		return 50000;
					case 4:		return 100000;
					case 5:		return 250000;
				}
				break;
			}
			default:		{	break;	}
		}

		return 0;
	}
	#endregion

	/// <summary>
	/// Always returns null. Unlike the purchase widgets, it doesn't search its children for a
	/// control.
	/// </summary>
	public UINavigableControl GetDefaultControl()
	{
		return null;
	}

	#region Custom Classes

	private enum TabType
	{
		POTION,
		IN_APP,
		RESPEC,
	}

	/// <summary>
	/// A plain holder for a purchase callback, title and description colors, name, description,
	/// icon sprite name and cost. The constructor copies each argument into the field with the same
	/// name.
	/// </summary>
	public class GypsyWidgetContainer
	{
		public DelegateBank.Void_Transform onPurchase;
		public Color titleColor;
		public Color descriptionColor;
		public string name;
		public string description;
		public string iconSpriteName;
		public int cost;

		public GypsyWidgetContainer( DelegateBank.Void_Transform onPurchase, Color titleColor, Color descriptionColor, string name, string description, string iconSpriteName, int cost )
		{
			this.onPurchase = onPurchase;
			this.titleColor = titleColor;
			this.descriptionColor = descriptionColor;
			this.name = name;
			this.description = description;
			this.iconSpriteName = iconSpriteName;
			this.cost = cost;
		}
	}
	#endregion
}
