/*
 * Two gypsy vendor rows. The potion upgrade row reads the buff's current rank from the player's
 * potion and shows rank pips and a buff icon, plus either a fully-upgraded note with no cost or an
 * input-specific instruction and a price. Upgrade rechecks upgradability and gold before opening a
 * confirmation, and confirming reports the buff and cost to the gypsy vendor menu. The respec row
 * shows a price and, on Purchase, either a confirmation or a not-enough-gold message. Both rows
 * place the gold icon left of the price by the same pivot rule.
 */
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Vendor/VendorWidget_Gypsy")]
public class GypsyWidget_PotionUpgrade : BaseWidget
{
	/// <summary>
	/// Gap in UI units between the gold icon's right edge and the price text.
	/// </summary>
	private const float GOLD_ICON_OFFSET = 2f;

	public GameObject colliderObject;

	public UILabel headingLabel;

	public UILabel instructionLabel;

	public UILabel goldLabel;

	public UISprite goldIcon;

	public UISprite buffIcon;

	public UISprite rankSprite1;

	public UISprite rankSprite2;

	public UISprite rankSprite3;

	public UISprite rankSprite4;

	public UISprite rankSprite5;

	public UISprite rankSprite6;

	public GameObject upgradeButtonParent;

	public UINavigableControl button;

	private uint _cost;

	private string _itemName;

	private InvRechargeablePotion.PotionBuff _buff;

	private int _currentRank;

	public void Initialize(InvRechargeablePotion.PotionBuff potionBuff, string title, string description, string heading, uint costToUpgrade)
	{
		_buff = potionBuff;
		_itemName = title;
		InvRechargeablePotion potionInstance = ActorManager.Player.GetPotionInstance();
		_currentRank = potionInstance.GetBuffRank(potionBuff);
		// Format arguments are the title, an opening green color tag, the rank and a closing tag.
		titleLabel.text = string.Format(Localization.instance.Get("potionUpgradeRank"), title, "[00FF00]", _currentRank, "[-]");
		descriptionLabel.text = description;
		headingLabel.text = heading;
		UpdateBuffIcon();
		UpdateRankSprites(_currentRank);
		// At max rank, the cost is zeroed and the gold display hidden, so GetCost returns 0 for
		// this row.
		if (!potionInstance.CanUpgrade(potionBuff))
		{
			instructionLabel.text = Localization.instance.Get("potionUpgradeFullyUpgraded");
			_cost = 0u;
			goldLabel.text = string.Empty;
			goldIcon.enabled = false;
			return;
		}
		// Keyboard platforms get "select" wording and touch platforms get "tap" wording.
		if (SoldaTia.PlatformSupportsKeyboard())
		{
			instructionLabel.text = Localization.instance.Get("potionUpgradeSelect");
		}
		else
		{
			instructionLabel.text = Localization.instance.Get("potionUpgradeTap");
		}
		_cost = costToUpgrade;
		ResetGoldLabel(_cost);
	}

	private void Upgrade()
	{
		// Upgradability and gold are checked again at press time rather than relying on the state
		// read in Initialize.
		if (ActorManager.Player.GetPotionInstance() != null && ActorManager.Player.GetPotionInstance().CanUpgrade(_buff))
		{
			if (ActorManager.Player.HasEnoughGold(_cost))
			{
				InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("confirmation14"), _itemName, _cost), ConfirmPurchase);
			}
			else
			{
				InterfaceManager.GetInstance().ShowInformativeMenu(string.Format(Localization.instance.Get("informative6"), _itemName), null, string.Empty, 2f);
			}
		}
	}

	private void ConfirmPurchase()
	{
		InterfaceManager.GetInstance().vendorMenu_Gypsy.OnPotionUpgradePurchased(_buff, _cost);
	}

	public uint GetCost()
	{
		return _cost;
	}

	/// <summary>
	/// Updates the price and redraws it, including affordability color and icon position.
	/// </summary>
	public void SetCost(uint cost)
	{
		_cost = cost;
		ResetGoldLabel(cost);
	}

	private void ResetGoldLabel(uint cost)
	{
		// Places the icon left of the text. With the label at x 0, width 4 at scale 10 (40 units)
		// and icon scale 20, a center pivot gives 0-20-10-2 = -32, a left pivot gives -12 and a
		// right pivot gives -52.
		if (cost > 0)
		{
			goldLabel.text = cost.ToString("N0");
			// Red means unaffordable; the color is only recomputed when this runs.
			goldLabel.color = ((!ActorManager.Player.HasEnoughGold(cost)) ? Color.red : Color.white);
			Vector3 localPosition = goldLabel.transform.localPosition;
			switch (goldLabel.pivot)
			{
			default:
				localPosition.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x / 2f - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
				break;
			case UIWidget.Pivot.Left:
				localPosition.x = goldLabel.transform.localPosition.x - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
				break;
			case UIWidget.Pivot.Right:
				localPosition.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
				break;
			}
			goldIcon.transform.localPosition = localPosition;
		}
		else
		{
			// A zero cost hides the icon and clears the text.
			goldIcon.enabled = false;
			goldLabel.text = string.Empty;
		}
	}

	public void SetHeaderText(string text)
	{
		headingLabel.text = text;
	}

	public InvRechargeablePotion.PotionBuff GetBuff()
	{
		return _buff;
	}

	private void UpdateRankSprites(int currentRank)
	{
		// Rank 3 shows pips 1 to 3. The sixth pip needs exactly 6.
		rankSprite1.enabled = currentRank >= 1;
		rankSprite2.enabled = currentRank >= 2;
		rankSprite3.enabled = currentRank >= 3;
		rankSprite4.enabled = currentRank >= 4;
		rankSprite5.enabled = currentRank >= 5;
		rankSprite6.enabled = currentRank == 6;
	}

	private void UpdateBuffIcon()
	{
		// A buff with no case here leaves the sprite name null.
		string spriteName = null;
		switch (_buff)
		{
		case InvRechargeablePotion.PotionBuff.AoE:
			spriteName = "AoE_DeBuff";
			break;
		case InvRechargeablePotion.PotionBuff.Armor:
			spriteName = "Armor_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Cooldown:
			spriteName = "Cooldown_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Crit:
			spriteName = "CriticalHit_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Dexterity:
			spriteName = "DEX";
			break;
		case InvRechargeablePotion.PotionBuff.Energy:
			spriteName = "EnergyReduction_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Evade:
			spriteName = "Dodge_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Heal:
			spriteName = "HoT_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Intelligence:
			spriteName = "INT";
			break;
		case InvRechargeablePotion.PotionBuff.Sprint:
			spriteName = "Sprint_Buff";
			break;
		case InvRechargeablePotion.PotionBuff.Strength:
			spriteName = "STR";
			break;
		case InvRechargeablePotion.PotionBuff.Stun:
			spriteName = "Stun_Debuff";
			break;
		}
		buffIcon.spriteName = spriteName;
	}

	private void OnSelect(bool selected)
	{
		if (selected)
		{
			// Selecting the row recenters the gypsy vendor table on it.
			InterfaceManager.GetInstance().vendorMenu_Gypsy.vendorTable.GetComponent<UICenterOnChild>().Recenter(base.gameObject);
		}
	}

	public override UINavigableControl GetDefaultControl()
	{
		if (button == null)
		{
			button = GetComponentInChildren<UINavigableControl>();
		}
		return button;
	}
}
public class GypsyWidget_Respec : BaseWidget
{
	private const float GOLD_ICON_OFFSET = 2f;

	public GameObject colliderObject;

	public UILabel instructionLabel;

	public UILabel goldLabel;

	public UISprite goldIcon;

	private uint _cost;

	private string _itemName;

	public UINavigableControl button;

	public void Initialize(uint cost)
	{
		_cost = cost;
		// _cost is assigned first because ResetGoldLabel's color check reads the field.
		ResetGoldLabel(_cost);
		instructionLabel.text = Localization.instance.Get("respecTap");
	}

	private void Purchase()
	{
		if (ActorManager.Player.HasEnoughGold(_cost))
		{
			InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("confirmation15"), _cost), ConfirmPurchase);
		}
		else
		{
			InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative7"));
		}
	}

	private void ConfirmPurchase()
	{
	}

	private void ResetGoldLabel(uint cost)
	{
		if (cost > 0)
		{
			goldLabel.text = cost.ToString("N0");
			// Reads _cost rather than the cost parameter, so callers must assign _cost first.
			goldLabel.color = ((!ActorManager.Player.HasEnoughGold(_cost)) ? Color.red : Color.white);
			Vector3 localPosition = goldLabel.transform.localPosition;
			switch (goldLabel.pivot)
			{
			default:
				localPosition.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x / 2f - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
				break;
			case UIWidget.Pivot.Left:
				localPosition.x = goldLabel.transform.localPosition.x - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
				break;
			case UIWidget.Pivot.Right:
				localPosition.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
				break;
			}
			goldIcon.transform.localPosition = localPosition;
		}
		else
		{
			goldIcon.enabled = false;
			goldLabel.text = string.Empty;
		}
	}

	public override UINavigableControl GetDefaultControl()
	{
		if (button == null)
		{
			button = GetComponentInChildren<UINavigableControl>();
		}
		return button;
	}
}
