/*
 * Shows an end-of-level panel: when the player's loot cache holds items it lists them by rarity
 * and offers identification, otherwise it shows the next level's name and stamina travel cost.
 * Initialize must run before Open, because the second screen and Continue use the stored level id
 * and travel callback.
 */
using UnityEngine;

public class LevelCompleteMenu : BaseMenu
{
	private const float BUTTON_LABEL_DEFAULT_X_POS = -67.13f;

	public GameObject screen1Parent;
	public GameObject screen2Parent;

	public UISprite buttonSprite;
	public UILabel buttonLabel;

	public UILabel headerLabel_screen1;
	public UILabel titleLabel_screen1;
	public UILabel subTitleLabel_screen1;

    public UILabel headerLabel_screen2;
    public UILabel titleLabel_screen2;
	public UILabel subTitleLabel_screen2;

	public GameObject staminaParent;
	public UILabel travelCostLabel;

    public UILabel legendaryLabel;
    public UILabel epicLabel;
    public UILabel rareLabel;
    public UILabel magicLabel;

    public override HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen
    {
        // A new array is built on every read.
        get { return new HeadsUpDisplay.HudPiece[2] { HeadsUpDisplay.HudPiece.TreasureChests, HeadsUpDisplay.HudPiece.Currency }; }
    }

    private int _levelId;
    private DelegateBank.Void_NoParam _confirmTravel;

	public void Initialize(int nextLevelId, DelegateBank.Void_NoParam onConfirmTravel)
	{
		_levelId = nextLevelId;
		_confirmTravel = onConfirmTravel;
	}

	public override void Open()
	{
		// Loot takes precedence; the travel screen appears only when the cache is empty.
		if(ActorManager.Player.lootCache.numItemsInCache > 0)
		{
			OpenScreen1();
		}
		else
		{
			OpenScreen2();
		}

		base.Open();
	}

	void OpenScreen1()
	{
		screen1Parent.SetActive(true);
        screen2Parent.SetActive(false);

        headerLabel_screen1.text = Localization.instance.Get("levelComplete_screen1_header");
        titleLabel_screen1.text = Localization.instance.Get("levelComplete_screen1_title");
        subTitleLabel_screen1.text = "[00FF00]" + Constants.GetLevelName(Application.loadedLevel) + "[-]";

		// "D2" pads counts to two digits, so 3 items shows as "x 03"; the colour tag wraps only
		// the rarity name.
		legendaryLabel.text = "x " + ActorManager.Player.lootCache.numLegendaryItems.ToString("D2") + "[" + NGUITools.EncodeColor(ColorBank.Orange) + "] Legendary Treasure[-]";
		epicLabel.text = "x " + ActorManager.Player.lootCache.numEpicItems.ToString("D2") + "[" + NGUITools.EncodeColor(ColorBank.LightPurple) + "] Epic Treasure[-]";
        rareLabel.text = "x " + ActorManager.Player.lootCache.numRareItems.ToString("D2") + "[" + NGUITools.EncodeColor(Color.yellow) + "] Rare Treasure[-]";
        magicLabel.text = "x " + ActorManager.Player.lootCache.numMagicItems.ToString("D2") + "[" + NGUITools.EncodeColor(ColorBank.LightBlue) + "] Magic Treasure[-]";
	}

	void OpenScreen2()
	{
		screen2Parent.SetActive(true);
		screen1Parent.SetActive(false);

		// Without stamina the label is centred at x 0 and the cost is hidden; otherwise it returns
		// to BUTTON_LABEL_DEFAULT_X_POS beside the stamina cost.
		if(Constants.STAMINA_DISABLED)
		{
			buttonSprite.spriteName = "GUI_ReviveButton_noBlack";
			
			Vector3 lp = buttonLabel.transform.localPosition;
			lp.x = 0f;
			buttonLabel.transform.localPosition = lp;
			
			staminaParent.SetActive(false);
		}
		else
		{
			buttonSprite.spriteName = "GUI_ReviveButton";
			
			Vector3 lp = buttonLabel.transform.localPosition;
			lp.x = BUTTON_LABEL_DEFAULT_X_POS;
			buttonLabel.transform.localPosition = lp;
			
			staminaParent.SetActive(true);
		}

        headerLabel_screen2.text = Localization.instance.Get("levelComplete_screen2_header");
        titleLabel_screen2.text = Localization.instance.Get("levelComplete_screen2_title");
        subTitleLabel_screen2.text = Constants.GetLevelName(_levelId);

		travelCostLabel.text = "x " + Constants.GetStaminaCost(_levelId).ToString("N0");
	}

    void IdentifyLoot()
    {
        InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.ClaimLootCache, null, null);
    }

    void Continue()
    {
		// Travel happens only if remaining stamina covers GetStaminaCost for the stored level, and
		// the menu stack is cleared before the callback runs; otherwise the refill stamina menu
		// opens on top.
		if(ActorManager.Player.staminaRemaining >= Constants.GetStaminaCost(_levelId))
		{
			InterfaceManager.GetInstance().ClearMenuStack();
		
			if(_confirmTravel != null)
			{
				_confirmTravel();
			}
		}
		else
		{
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.RefillStamina, null, null);
		}
    }

    void BackToTown()
    {
        // The spawn point is set before loading so the town scene uses the waypoint.
        ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;

        InterfaceManager.GetInstance().ClearMenuStack();
        LevelLoader.LoadLevel(Constants.TOWN_SCENE, false);
    }

    void CancelTravel()
    {
        InterfaceManager.GetInstance().ClearMenuStack();
    }
}
