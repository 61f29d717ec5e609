/*
 * Fills a store screen whose rows show currency amounts and prices, choosing between a
 * first-purchase layout with a sale badge and a regular layout from Constants.HAS_MADE_PURCHASE.
 * The top button is pointed by method name at Purchase_0 or Purchase_1, and each Purchase_ wrapper
 * passes a rank into Purchase, which indexes Constants.PRODUCT_IDS on devices and grants the
 * matching currency directly in the editor.
 */
using UnityEngine;

public class InAppMenu_Dynamic : BaseMenu
{
    private const float GOD_MODE_TIME = 3f;
    private const float ICON_OFFSET = 2f;

    public UINavigableControl defaultButton;

	public UILabel headerLabel;
	public UILabel titleLabel_1;
    public UILabel subTitleLabel_1;

    public UILabel saleLabel;
    public UISprite saleSprite;

    public UIButtonMessenger button_1;

    public UILabel screen2_royalCoinLabel_1;
    public UILabel screen2_bonusRoyalCoinLabel_1;
    public UILabel screen2_goldLabel_1;
    public UILabel screen2_costLabel_1;

    public UILabel screen2_royalCoinLabel_2;
    public UILabel screen2_bonusRoyalCoinLabel_2;
    public UILabel screen2_goldLabel_2;
    public UILabel screen2_costLabel_2;

    public UILabel screen2_royalCoinLabel_3;
    public UILabel screen2_bonusRoyalCoinLabel_3;
    public UILabel screen2_goldLabel_3;
    public UILabel screen2_costLabel_3;

    GameObject _prevSelected;

	public override void Open()
	{
        if(!Constants.HAS_MADE_PURCHASE)
        {
            InitializeScreen1();
        }
        else
        {
            InitializeScreen2();
        }

		base.Open();

    }

	public override void Close()
	{
		base.Close();
    }

    /// <summary>
    /// Only the titles, the sale badge and row one differ between the two screens; here row one
    /// offers 1 plus 3 bonus royal coins and 50,000 gold at the rank 0 price, while rows two and
    /// three match the other screen.
    /// </summary>
    void InitializeScreen1()
    {
		titleLabel_1.text = Localization.instance.Get("inAppMenu_screen1_title");
        subTitleLabel_1.text = Localization.instance.Get("inAppMenu_screen1_subTitle");

        saleLabel.enabled = true;
        saleSprite.enabled = true;

        // The button is given a method name rather than a delegate, which is why the Purchase_
        // wrappers take no arguments.
        button_1.onClickMethod = "Purchase_0";

        // "N0" adds group separators and no decimals, so 50000 shows as "50,000" under a culture
        // that uses commas.
        screen2_royalCoinLabel_1.text = "x " + 1.ToString("N0");
        screen2_bonusRoyalCoinLabel_1.text = "x " + 3.ToString("N0");
        screen2_goldLabel_1.text = "x " + 50000.ToString("N0");
        screen2_costLabel_1.text = Constants.INAPP_RANK0_COST;

        screen2_royalCoinLabel_2.text = "x " + 15.ToString("N0");
        screen2_bonusRoyalCoinLabel_2.text = "x " + 20.ToString("N0");
        screen2_goldLabel_2.text = "x " + 750000.ToString("N0");
        screen2_costLabel_2.text = Constants.INAPP_RANK2_COST;

        screen2_royalCoinLabel_3.text = "x " + 50.ToString("N0");
        screen2_bonusRoyalCoinLabel_3.text = "x " + 100.ToString("N0");
        screen2_goldLabel_3.text = "x " + 4000000.ToString("N0");
        screen2_costLabel_3.text = Constants.INAPP_RANK4_COST;
	}

	void InitializeScreen2()
	{
        titleLabel_1.text = Localization.instance.Get("inAppMenu_screen2_title1");
        subTitleLabel_1.text = Localization.instance.Get("inAppMenu_screen2_subtitle1");

        saleLabel.enabled = false;
        saleSprite.enabled = false;

        button_1.onClickMethod = "Purchase_1";

        screen2_royalCoinLabel_1.text = "x " + 3.ToString("N0");
        screen2_bonusRoyalCoinLabel_1.text = "x " + 3.ToString("N0");
        screen2_goldLabel_1.text = "x " + 100000.ToString("N0");
        screen2_costLabel_1.text = Constants.INAPP_RANK1_COST;

        screen2_royalCoinLabel_2.text = "x " + 15.ToString("N0");
        screen2_bonusRoyalCoinLabel_2.text = "x " + 20.ToString("N0");
        screen2_goldLabel_2.text = "x " + 750000.ToString("N0");
        screen2_costLabel_2.text = Constants.INAPP_RANK2_COST;

        screen2_royalCoinLabel_3.text = "x " + 50.ToString("N0");
        screen2_bonusRoyalCoinLabel_3.text = "x " + 100.ToString("N0");
        screen2_goldLabel_3.text = "x " + 4000000.ToString("N0");
        screen2_costLabel_3.text = Constants.INAPP_RANK4_COST;
	}

    /// <summary>
    /// purchaseRank indexes Constants.PRODUCT_IDS on device builds, so it must lie within that
    /// array's range.
    /// </summary>
    void Purchase(int purchaseRank)
    {
        // Clears the input manager's remembered button before the purchase flow starts.
        if(InputManager.hasInstance)
        {
            InputManager.Instance.ClearPreviousButton();
        }

		if(!Application.isEditor)
		{
			InAppManager.MakePurchase(Constants.PRODUCT_IDS[purchaseRank]);
		}
		else
		{
			// In the editor no store is called and currency is added here instead; a rank with no
			// case grants 0 of each.
			int roy = 0;
			int gold = 0;

			switch(purchaseRank)
			{
				case 0:
					// Rank 0 grants 4 royal coins, the 1 plus 3 bonus shown on the first screen,
					// and sets HAS_MADE_PURCHASE so the next opening shows the regular screen.
					roy = 4;
                    gold = 50000;
                    Constants.HAS_MADE_PURCHASE = true;
					break;
				case 1:
                    roy = 6;
                    gold = 100000;
					break;
				case 2:
                    roy = 35;
                    gold = 750000;
					break;
				case 3:
                    roy = 85;
                    gold = 2000000;
					break;
				case 4:
                    roy = 150;
                    gold = 4000000;
					break;
				case 5:
                    roy = 400;
                    gold = 10000000;
					break;
			}

			ActorManager.Player.AddRoyalCoins((uint)roy);
            ActorManager.Player.AddGold((uint)gold);

            // The store is popped before the result message appears.
            InterfaceManager.GetInstance().PopMenu();

            InterfaceManager.GetInstance().ShowInformativeMenu
            (
                "Purchase Successful!\n\nYou Gained:\n[00FF00]+" + roy.ToString("N0") + " Royal Coins\n+" + gold.ToString("N0") + " Gold"
            );

            // Set for every rank, so any editor purchase switches the store to its second screen.
            Constants.HAS_MADE_PURCHASE = true;
		}
    }

    private void Purchase_0()
    {
        Purchase(0);
    }

    private void Purchase_1()
    {
        Purchase(1);
    }

    private void Purchase_2()
    {
        Purchase(2);
    }

    private void Purchase_4()
    {
        Purchase(4);
    }

    void CancelPurchase()
    {
		InterfaceManager.GetInstance().PopMenu();
    }
}
