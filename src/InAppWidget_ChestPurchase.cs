/*
 * Shows one treasure chest of a given item quality that the player can buy with royal coins.
 * Initialize stores the quality, cost and purchase callback, fills the title, color, description
 * and icon from the quality, then prices the coin label and aligns the coin icon beside it.
 * Purchase opens a confirmation dialog. Its accept path, ConfirmPurchase, checks the player's
 * royal coin balance again, logs an analytics event, removes the coins and only then hands the
 * quality to the callback. A chest the player can't afford shows an informative message instead.
 */
using UnityEngine;

using System.Collections.Generic;

public class InAppWidget_ChestPurchase : BaseWidget
{
	private const float ROYAL_COIN_ICON_OFFSET = 2.0f;
	public UILabel buyLabel;
	public UISprite icon;

	public UILabel royalCoinLabel;
	public UISprite royalCoinIcon;

	public UINavigableControl button;

	/// <summary>
	/// Called with the chest quality only after the coins have been removed. It may be null, and
	/// the coins are still spent in that case.
	/// </summary>
	private DelegateBank.Void_ItemQuality _onPurchase;
	private LootManager.ItemQuality _chestQuality;
	private int _cost;


	public void Initialize( DelegateBank.Void_ItemQuality onPurchase, LootManager.ItemQuality chestQuality, int cost )
	{
		_chestQuality = chestQuality;
		_onPurchase = onPurchase;
		_cost = cost;

		titleLabel.text = GetChestTitle( _chestQuality );
		titleLabel.color = GetTitleColor( _chestQuality );
		descriptionLabel.text = GetChestDescription( _chestQuality );

		icon.spriteName = GetChestIconName( _chestQuality );
		icon.MakePixelPerfect();

		ResetRoyalCoinLabel( cost );
	}

	private void Purchase()
	{
		// The coin label text goes into the message as it is, including its green or red color
		// markup.
		InterfaceManager.GetInstance().ShowConfirmationMenu( string.Format( Localization.instance.Get( "confirmation33" ), titleLabel.text, royalCoinLabel.text ), ConfirmPurchase, null );
	}

	private void ConfirmPurchase()
	{
		// The balance is checked again at confirm time, not taken from the label color. _cost must
		// be non-negative, because it is cast to uint here and when removing coins.
		if( ActorManager.Player.HasEnoughRoyalCoins( (uint)_cost ) )
		{
			Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
			flurryParameters.Add( "quality", _chestQuality.ToString() );
			FlurryAndroid.logEvent( "purchase_mysterychest", flurryParameters );
			ActorManager.Player.RemoveRoyalCoins( (uint)_cost );

			if( _onPurchase != null )
				_onPurchase( _chestQuality );
		}
		else
		{
			InterfaceManager.GetInstance().ShowInformativeMenu( string.Format( Localization.instance.Get( "informative14" ), titleLabel.text ) );
		}
	}

	protected void ResetRoyalCoinLabel( int cost )
	{
		// The label is green when the player can afford the cost and red otherwise. N0 adds digit
		// grouping, and "[-]" closes the color tag.
		royalCoinLabel.text = ActorManager.Player.HasEnoughRoyalCoins( (uint)cost )? "[00FF00]" + cost.ToString( "N0" ) + "[-]" : "[FF0000]" + cost.ToString( "N0" ) + "[-]";

		Vector3 position = royalCoinLabel.transform.localPosition;

		// Places the coin icon just left of the label's left edge, using the icon's localScale.x
		// as its width. A centered label at x 100 with relativeSize.x 3 and localScale.x 20 spans
		// 60 units, so its left edge is 70, and a 16-wide icon is centered at 70 - 8 - 2 = 60.
		switch( royalCoinLabel.pivot )
		{
			case UIWidget.Pivot.Left:	{	position.x = royalCoinLabel.transform.localPosition.x - royalCoinIcon.transform.localScale.x / 2.0f - ROYAL_COIN_ICON_OFFSET;	break;	}
			case UIWidget.Pivot.Right:	{	position.x = royalCoinLabel.transform.localPosition.x - royalCoinLabel.relativeSize.x * royalCoinLabel.transform.localScale.x - royalCoinIcon.transform.localScale.x / 2.0f - ROYAL_COIN_ICON_OFFSET;	break;	}
			default:					{	position.x = royalCoinLabel.transform.localPosition.x - royalCoinLabel.relativeSize.x * royalCoinLabel.transform.localScale.x / 2.0f - royalCoinIcon.transform.localScale.x / 2.0f - ROYAL_COIN_ICON_OFFSET;	break;	}
		}

		royalCoinIcon.transform.localPosition = position;
	}

	private string GetChestTitle( LootManager.ItemQuality quality )
	{
		return quality.ToString() + " Treasure Chest";
	}

	private Color GetTitleColor( LootManager.ItemQuality quality )
	{
		// Common, and any quality not listed, falls back to white.
		switch( quality )
		{
			case LootManager.ItemQuality.Magic:			{	return ColorBank.LightBlue;	}
			case LootManager.ItemQuality.Rare:			{	return Color.yellow;	}
			case LootManager.ItemQuality.Epic:			{	return ColorBank.LightPurple;	}
			case LootManager.ItemQuality.Legendary:		{	return ColorBank.Orange;	}
		}

		return Color.white;
	}

	private string GetChestDescription( LootManager.ItemQuality quality )
	{
		return "Guaranteed " + quality.ToString() + " Item Inside!\nWeapon, Armor, Gem, Ring, or Amulet";
	}

	private string GetChestIconName( LootManager.ItemQuality quality )
	{
		// Uses the lower-cased quality name, so Epic gives "revealChest_epic".
		return "revealChest_" + quality.ToString().ToLower();
	}

	public override UINavigableControl GetDefaultControl()
	{
		// When no button was assigned, the first UINavigableControl under this widget is used and
		// cached for later calls.
		if (button == null) {
			button = GetComponentInChildren<UINavigableControl>();
		}
		return button;
	}

}
