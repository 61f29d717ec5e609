/*
 * Shows one stash tier for purchase, chosen by an integer rank from 0 to 5. Initialize reads every
 * visible value for that rank from the fixed tables at the bottom of the class: border and title
 * color, secondary icon sprite, title, price string, and the royal coin, bonus coin and gold
 * amounts. InitializeLabels writes the amounts, then places each small icon just to the right of
 * its label. Purchase asks for confirmation with the title and price. ConfirmPurchase then passes
 * the rank to the stored callback and does not touch any balance here.
 */
using UnityEngine;


public class InAppWidget_GoldPurchase : BaseWidget
{
	private const float ICON_OFFSET = 2.0f;
	public UILabel buyLabel;
	public UISprite icon;
	public UISprite secondaryIcon;
	public UISprite mainIconBorder;

	public UILabel royalCoinLabel;
	public UISprite royalCoinIcon;
	public UILabel bonusRoyalCoinLabel;
	public UISprite bonusRoyalCoinIcon;
	public UILabel goldLabel;
	public UISprite goldIcon;

	public UINavigableControl button;

	/// <summary>
	/// Receives the rank of this tier. It may be null, and then confirming does nothing.
	/// </summary>
	private DelegateBank.Void_Int _onPurchase;
	private int _rank;


	public void Initialize( DelegateBank.Void_Int onPurchase, int rank  )
	{
		_rank = rank;
		_onPurchase = onPurchase;

		mainIconBorder.color = GetBorderColor( _rank );

		secondaryIcon.spriteName = GetSecondaryIconName( _rank );
		secondaryIcon.MakePixelPerfect();

		titleLabel.text = GetInAppTitle( _rank );
		titleLabel.color = GetBorderColor( _rank );

		// The price is always green, whatever the player's balance. It is empty for ranks outside
		// 0 to 5.
		buyLabel.text = "[00FF00]" + GetInAppCost( _rank ) + "[-]";

		InitializeLabels();
	}

	private void Purchase()
	{
		InterfaceManager.GetInstance().ShowConfirmationMenu( string.Format( Localization.instance.Get( "confirmation34" ), titleLabel.text, GetInAppCost( _rank ) ), ConfirmPurchase, null );
	}

	private void ConfirmPurchase()
	{
		if( _onPurchase != null )
			_onPurchase( _rank );
	}

	private void InitializeLabels()
	{
		// N0 inserts the current culture's group separators, so rank 5 shows 10,000,000 gold in an
		// English culture.
		royalCoinLabel.text = Localization.instance.Get( "inAppMenu_get" ) + " " + GetRoyalCoinAmount( _rank ).ToString( "N0" );
		bonusRoyalCoinLabel.text = Localization.instance.Get( "inAppMenu_plusBonus" ) + " " + GetRoyalCoinBonusAmount( _rank ).ToString( "N0" );
		goldLabel.text = Localization.instance.Get( "inAppMenu_and" ) + " " + GetGoldAmount( _rank ).ToString( "N0" );

		// Must run after the label texts are set, because each icon's position comes from its
		// label's current relativeSize.
		SetIconPos( royalCoinLabel, royalCoinIcon );
		SetIconPos( bonusRoyalCoinLabel, bonusRoyalCoinIcon );
		SetIconPos( goldLabel, goldIcon );
	}

	private void SetIconPos( UILabel parentLabel, UISprite icon )
	{
		Vector3 position = parentLabel.transform.localPosition;

		// The icon is centered half its localScale.x plus ICON_OFFSET beyond the label's right
		// edge. A left-pivot label at x 0 with relativeSize.x 5 and localScale.x 18 ends at 90, so
		// a 24-wide icon sits at 90 + 12 + 2 = 104. A right-pivot label ends at its own x.
		switch( parentLabel.pivot )
		{
			case UIWidget.Pivot.Left:	{	position.x = parentLabel.transform.localPosition.x + parentLabel.relativeSize.x * parentLabel.transform.localScale.x + icon.transform.localScale.x / 2.0f + ICON_OFFSET;	break;	}
			case UIWidget.Pivot.Right:	{	position.x = parentLabel.transform.localPosition.x + icon.transform.localScale.x / 2.0f + ICON_OFFSET;	break;	}
			default:					{	position.x = parentLabel.transform.localPosition.x + parentLabel.relativeSize.x * parentLabel.transform.localScale.x / 2.0f + icon.transform.localScale.x / 2.0f + ICON_OFFSET;	break;	}
		}

		icon.transform.localPosition = position;
	}

	public override UINavigableControl GetDefaultControl()
	{
		if (button == null) {
			button = GetComponentInChildren<UINavigableControl>();
		}
		return button;
	}

	private Color GetBorderColor( int rank )
	{
		switch( rank )
		{
			// Ranks 0 and 1 share white, the same as the fallback for unknown ranks. Ranks 2 to 5
			// use the same colors as the Magic to Legendary chest titles.
			case 0:		{	return Color.white;	}
			case 1:		{	return Color.white;	}
			case 2:		{	return ColorBank.LightBlue;	}
			case 3:		{	return Color.yellow;	}
			case 4:		{	return ColorBank.LightPurple;	}
			case 5:		{	return ColorBank.Orange;	}
		}

		return Color.white;
	}

	private string GetInAppTitle( int rank )
	{
		switch( rank )
		{
			// Ranks 0 and 1 are both titled Common Stash. Any other rank outside 0 to 5 gets
			// "Unknown".
			case 0:		{	return "Common Stash";		}
			case 1:		{	return "Common Stash";		}
			case 2:		{	return "Magic Stash";		}
			case 3:		{	return "Rare Stash";		}
			case 4:		{	return "Epic Stash";		}
			case 5:		{	return "Legendary Stash";	}
		}

		return "Unknown";
	}

	private string GetSecondaryIconName( int rank )
	{
		// Rank 0 and unknown ranks get string.Empty instead of a named sprite.
		switch( rank )
		{
			case 1:		{	return "GUI_goldPile";		}
			case 2:		{	return "GUI_goldBag";	}
			case 3:		{	return "GUI_goldSack";	}
			case 4:		{	return "GUI_goldBox";		}
			case 5:		{	return "GUI_goldChest";		}
		}

		return string.Empty;
	}

	private string GetInAppCost( int rank )
	{
		switch( rank )
		{
			case 0:		{	return Constants.INAPP_RANK0_COST;		}
			case 1:		{	return Constants.INAPP_RANK1_COST;		}
			case 2:		{	return Constants.INAPP_RANK2_COST;	}
			case 3:		{	return Constants.INAPP_RANK3_COST;	}
			case 4:		{	return Constants.INAPP_RANK4_COST;		}
			case 5:		{	return Constants.INAPP_RANK5_COST;		}
		}

		return string.Empty;
	}

	private int GetRoyalCoinAmount( int rank )
	{
		// Base royal coins per rank. The next table's bonus is shown on its own label, so rank 3
		// shows 35 and a bonus of 50.
		switch( rank )
		{
			case 0:		{	return 1;		}
			case 1:		{	return 3;		}
			case 2:		{	return 15;	}
			case 3:		{	return 35;	}
			case 4:		{	return 50;		}
			case 5:		{	return 100;		}
		}

		return 0;
	}

	private int GetRoyalCoinBonusAmount( int rank )
	{
		switch( rank )
		{
			case 0:		{	return 3;		}
			case 1:		{	return 3;		}
			case 2:		{	return 20;	}
			case 3:		{	return 50;	}
			case 4:		{	return 100;		}
			case 5:		{	return 300;		}
		}

		return 0;
	}

	private int GetGoldAmount( int rank )
	{
		// Like the coin tables, unknown ranks give 0.
		switch( rank )
		{
			case 0:		{	return 50000;		}
			case 1:		{	return 100000;		}
			case 2:		{	return 750000;		}
			case 3:		{	return 2000000;		}
			case 4:		{	return 4000000;		}
			case 5:		{	return 10000000;	}
		}

		return 0;
	}
}
