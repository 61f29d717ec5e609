/*
 * Shows a confirmation prompt for travelling to a destination level, along with that level's name
 * and stamina cost. Initialize must run first, because it stores the level id and the two
 * callbacks that the later methods read. On confirm, ConfirmTravel may first warn about unclaimed
 * loot and then hands off to ConfirmAbandon. ConfirmAbandon either closes the menu and runs the
 * confirm callback, or opens the stamina refill menu when the player is short.
 */
using UnityEngine;

public class ExitLevelMenu : BaseMenu
{
    private const float BUTTON_LABEL_DEFAULT_X_POS = -67.13f;

	public UILabel headerLabel;
	public UILabel subTitleLabel;
    public UISprite buttonSprite;
    public UILabel buttonLabel;
    public GameObject staminaParent;
    public UILabel costLabel;
    private int _levelId;
	
	private DelegateBank.Void_NoParam _confirmTravel;
	private DelegateBank.Void_NoParam _cancelTravel;

    /// <summary>
    /// A new array is built on every read. The town map shows only currency, and any other map also
    /// shows treasure chests.
    /// </summary>
    public override HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen
    {
        get
        {
            if(Constants.IsTownMap())
            {
                return new HeadsUpDisplay.HudPiece[] { HeadsUpDisplay.HudPiece.Currency };
            }
            else
            {
                return new HeadsUpDisplay.HudPiece[] { HeadsUpDisplay.HudPiece.TreasureChests, HeadsUpDisplay.HudPiece.Currency };
            }
        }
    }

    /// <summary>
    /// onCancelTravel may be left null. The method ends by calling the parameterless Initialize
    /// overload once every label has been set.
    /// </summary>
    public void Initialize(int destinationLevelId, DelegateBank.Void_NoParam onConfirmTravel, DelegateBank.Void_NoParam onCancelTravel = null)
	{
		_levelId = destinationLevelId;
		_confirmTravel = onConfirmTravel;
		_cancelTravel = onCancelTravel;

		//Update menu description
		if (Application.loadedLevel == Constants.TOWN_SCENE)
			headerLabel.text = Localization.instance.Get("exitLevel_header2");
		else
			headerLabel.text = Localization.instance.Get("exitLevel_header");

        subTitleLabel.text = Constants.GetLevelName(_levelId);
        // "N0" adds digit grouping, so a cost of 1200 shows as "x 1,200" under a culture that uses
        // commas.
        costLabel.text = "x " + Constants.GetStaminaCost(_levelId).ToString("N0");

        // With stamina disabled, the cost group is hidden and the label is centred at x = 0.
        // Otherwise the label returns to the fixed offset beside the visible stamina group.
        if (Constants.STAMINA_DISABLED)
        {
            buttonSprite.spriteName = "GUI_ReviveButton_noBlack";
            Vector3 pos = buttonLabel.transform.localPosition;
            pos.x = 0;
            buttonLabel.transform.localPosition = pos;
            staminaParent.SetActive(false);
        }
        else
        {
            buttonSprite.spriteName = "GUI_ReviveButton";
            Vector3 pos = buttonLabel.transform.localPosition;
            pos.x = BUTTON_LABEL_DEFAULT_X_POS;
            buttonLabel.transform.localPosition = pos;
            staminaParent.SetActive(true);
        }

		Initialize();
	}

	void CancelTravel()
	{
		// The menu is popped before the callback runs, so the callback sees this menu already
		// removed.
		InterfaceManager.GetInstance().PopMenu();
		
		if (_cancelTravel != null)
			_cancelTravel();
	}

	void ConfirmTravel()
	{
        //If player chooses to leave the dungeon without taking the loot, warn them
        if (!Constants.IsTownMap() && ActorManager.Player.lootCache.numItemsInCache > 0)
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation35") + "\n\n" + Localization.instance.Get("confirmation12"), ConfirmAbandon, null, string.Empty, string.Empty);
        }
        else
        {
            ConfirmAbandon();
        }
	}

	void ConfirmAbandon()
	{
        //Cost to enter
        if (ActorManager.Player.staminaRemaining >= Constants.GetStaminaCost(_levelId))
        {
            //Exit
            InterfaceManager.GetInstance().PopMenu();

            if (_confirmTravel != null)
                _confirmTravel();
        }
        else
        {
            //Not enough stamina left to enter level. Prompt to buy
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.RefillStamina, null, null);
        }
	}
}
