/*
 * Runs the in-game heads-up display. It places HUD groups against screen anchors, shows or hides
 * each piece according to quest-objective unlocks, eases bar sliders toward stored targets, pools
 * status-effect icons for the player and the boss, and runs coroutines for fades, slides, pulses
 * and timers. Initialize must run before anything else, because it creates the icon lists, caches
 * the joystick, the ability buttons and the consume slider and label, and starts the stamina and
 * daily-reward coroutines. The value setters only record a target, and Tick moves each slider
 * toward it. Show, ShowPieces, EnableAll and DisableAll control visibility, while ShowHighlight
 * and HideHighlight limit which colliders accept taps during guided steps.
 */
using UnityEngine;
using System.Collections;

public class HeadsUpDisplay : MonoBehaviour
{
    #region Objects Visible in Inspector
    // Store references to required game objects and components, relative to the in-game GUI.
    // Components
    public GameObject virtualJoystick = null;
    public GameObject abilitiesParent = null;
    public GameObject characterStatusParent = null;
    public GameObject potionParent = null;
    public GameObject consumeButtonParent = null;
    public GameObject consumeMeterParent = null;
    public GameObject minimapParent = null;
    public GameObject currencyPositionParent = null;

    /// <summary>
    /// The health, energy, XP, potion and boss sliders are not written directly by their setters.
    /// Each setter stores a target in a private field, and Tick eases the slider toward that target
    /// every call.
    /// </summary>
    public UISlider healthBar = null;
    public UILabel healthBarText = null;

    public UISlider energyBar = null;
    public UILabel energyBarText = null;

    public UILabel goldLabel = null;
    public UILabel royalCoinLabel = null;
    public UILabel staminaLabel = null;
    public UILabel staminaTimerLabel = null;

    public UITable playerStatusEffectIconsTable = null;
    public UITable bossStatusEffectIconsTable = null;

    /// <summary>
    /// The cast bar is never deactivated. ShowCastBar and HideCastBar change the alpha of these
    /// three sprites and the label text, and SetCastBarValue writes the slider immediately with no
    /// easing.
    /// </summary>
    public UISlider castBar = null;
    public UILabel castBarLabel = null;
    public UISprite castBarForeground = null;
    public UISprite castBarBorder = null;
    public UISprite castBarBackground = null;

    /// <summary>
    /// Boss bar visibility is tracked through bossHealthBarLabel.alpha. ShowBossHealthBar,
    /// HideBossHealthBar and FadeBossHealthBarRoutine read that alpha to decide whether to act, and
    /// they write the same value to all five boss widgets.
    /// </summary>
    public UISlider bossHealthBar = null;
    public UILabel bossHealthBarLabel = null;
    public UILabel bossDetailsLabel = null;
    public UISprite bossHealthBarForeground = null;
    public UISprite bossHealthBarBorder = null;
    public UISprite bossHealthBarBackground = null;

    public UISlider xpBar = null;

    public UILabel minimapLabel = null;
    public UISprite minimapPlate = null;

    public UISprite minimapBG = null;
    /// <summary>
    /// When Constants.USE_RENDER_TEXTURE is false and a minimap camera exists, Initialize destroys
    /// this render target and the fastener sprite. Any later use of them must allow for destroyed
    /// objects.
    /// </summary>
    public GameObject minimapRenderTarget = null;

    public UISprite minimapFastener = null;

    /// <summary>
    /// Initialize shifts this object 20 units right and 10 units down only in the
    /// non-render-texture minimap layout.
    /// </summary>
    public GameObject townPortalPosition = null;
    public UISprite townPortalRing = null;
    public UISprite townPortalIcon = null;

    public UISlider potionSlider = null;
    public UILabel lvlLabel = null;

    public GameObject consumeSliderParent = null;
    public GameObject consumeTextParent = null;

    /// <summary>
    /// FlashMiniQuestIconRoutine pulses the color of this sprite, and OnEndFlashMiniQuest restores
    /// it to a dim gray. ShowHighlight also uses its position as the anchor point for the
    /// TaskButton arrow.
    /// </summary>
    public UISprite miniQuestBG = null;
    public GameObject miniQuestNewParent = null;


    // treasure box stuff
    public UILabel lootCache_magicItemsLabel = null;
    /// <summary>
    /// AnimateLootCacheText picks one of these labels by item quality. UpdateLootCacheCount enables
    /// or disables each label together with its matching background sprite below.
    /// </summary>
    public UILabel lootCache_rareItemsLabel = null;
    public UILabel lootCache_epicItemsLabel = null;
    public UILabel lootCache_legendaryItemsLabel = null;

    public UISprite lootCache_magicBG = null;
    public UISprite lootCache_rareBG = null;
    public UISprite lootCache_epicBG = null;
    public UISprite lootCache_legendaryBG = null;

    public UILabel dailyRewardTimerLabel = null;

    // Parents
    // Previously, we've determined the object positions based on the children. We have
    // to deliberately set the parents now so we can discretely manage the visibility of the children.
    public GameObject basicAttackParent = null;
    /// <summary>
    /// These parents are the objects that EnableAll, DisableAll and ShowPieces switch on and off
    /// with SetActive. Every one of them must be assigned, because those methods do not check for
    /// null.
    /// </summary>
    public GameObject ability1Parent = null;
    public GameObject ability2Parent = null;
    public GameObject ability3Parent = null;
    public GameObject townPortalParent = null;
    public GameObject miniQuestParent = null;
    public GameObject goldParent = null;
    public GameObject royalCoinParent = null;
    public GameObject staminaParent = null;
    public GameObject dailyRewardParent = null;
    public GameObject treasureCacheParent = null;
    public GameObject buyFullGameParent = null;
    public GameObject skipTutorialParent = null;

    // Colliders
    public Collider basicAttackCollider = null;
    /// <summary>
    /// ShowHighlight uses these twelve colliders to leave only the highlighted target tappable.
    /// HideHighlight turns all twelve back on, and EnableAbilityIcons and DisableAbilityIcons touch
    /// only the first four.
    /// </summary>
    public Collider ability1Collider = null;
    public Collider ability2Collider = null;
    public Collider ability3Collider = null;
    public Collider potionCollider = null;
    public Collider characterPortraitCollider = null;
    public Collider consumeCollider = null;
    public Collider miniQuestCollider = null;
    public Collider minimapCollider = null;
    public Collider townPortalCollider = null;
    public Collider currencyCollider = null;
    public Collider treasureCollider = null;

    /// <summary>
    /// Optional. Initialize disables it only when it is assigned.
    /// </summary>
    public UILabel debugLabel;
    #endregion

    /// <summary>
    /// ShowPieces and ShowHighlight take these values. ShowHighlight has no arrow placement for
    /// Currency or TreasureChests and logs an error for them instead.
    /// </summary>
    public enum HudPiece
    {
        // General
        CharacterPortrait, TaskButton, BossHealthBar, Minimap, TownPortal, CastBar,

        // BottomLeftAnchor
        Joystick,

        // BottomRightAnchor
        ConsumeButton,

        // BottomAnchor
        PotionButton,

        // BottomLeft & BottomRightAnchor
        BasicAttackButton, Ability1, Ability2, Ability3,

        // other
        Currency, TreasureChests

    };

    /// <summary>
    /// Order matters here. The lists must exist before Tick or any icon method runs. Anchoring runs
    /// once before the child components are looked up and again afterward, and the coroutines start
    /// only once the labels they write are known.
    /// </summary>
    public void Initialize()
    {
        // Explicitly define the status effect icon sprite lists.
        _statusEffectIconPool_buffs = new System.Collections.Generic.List<StatusEffectIcon_Buff>();
        _statusEffectIconPool_debuffs = new System.Collections.Generic.List<StatusEffectIcon_Debuff>();
        _playerStatusEffectIcons = new System.Collections.Generic.List<StatusEffectIcon>();
        _bossStatusEffectIcons = new System.Collections.Generic.List<StatusEffectIcon>();

        // Sets local position, rotation, and scaling.
        transform.parent = Constants.Instance.uiCamera.transform;
        // Position and scale are reset after the HUD is re-parented under the UI camera, so it
        // sits at the camera's origin at unit scale no matter where it was before.
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        // Tells any associated widget to perform anchoring as this script requests
        UpdateAnchoring();

        // Tells UITable (or whatever it's called now) to readjust the positions based on
        // new anchoring.
        SoldaTia.UpdateScaleBetweenTransforms(gameObject);

        // Set up the GameObjects & components specific to the GUI.
        _joystickReceiver = virtualJoystick.GetComponent<VirtualJoystick>();
        // Without an InputManager, the joystick object is assigned as
        // UICamera.genericEventHandler, so it receives the UI camera's generic events.
        if (!InputManager.hasInstance)
            UICamera.genericEventHandler = _joystickReceiver.gameObject;

        // Index 0 is the basic attack and indices 1 to 3 are the three abilities.
        // GetAbilityButton, UpdateAllAbilityIcons and ResetAbilityInput all depend on this order
        // and on the length of four.
        _abilButtons = new AbilityButton[4] { basicAttackParent.GetComponent<AbilityButton>(),
                                              ability1Parent.GetComponent<AbilityButton>(),
                                              ability2Parent.GetComponent<AbilityButton>(),
                                              ability3Parent.GetComponent<AbilityButton>() };

        // These are found among the children. ShowConsumeText and SetConsumeSliderValue
        // dereference them, so calling those methods before Initialize would throw.
        _consumeSlider = consumeSliderParent.GetComponentInChildren<UISlider>();
        _consumeText = consumeTextParent.GetComponentInChildren<UILabel>();

        // The "new" label is hidden when the quest manager is not ready or nothing is waiting to
        // be claimed. Otherwise the icon starts pulsing, and the label is left in whatever state
        // the scene set up.
        if (!MiniQuestManager.Initialized || !MiniQuestManager.AnyMiniQuestsCompletedAndNotClaimed())
            HideMiniQuestNewLabel();
        else
            FlashMiniQuestIcon(true);

        // We call this method twice in Initialize() because certain calcuations are dependent
        // on the state of certain game objects.
        UpdateAnchoring();
        SoldaTia.UpdateScaleBetweenTransforms(gameObject);

        // The level label is filled once here. Later level changes reach it only through
        // SetLevelText.
        SetLevelText(ActorManager.Player.PlayerStats.CurrentLevel);
        // UpdateStaminaBars writes the labels right away and resets the countdown to one second,
        // so the coroutine started just above waits about a second before its first refresh.
        if (!Constants.STAMINA_DISABLED)
        {
            ManagedCoroutine.Create(UpdateStaminaRoutine());
            UpdateStaminaBars();
        }

        // update daily reward timer
        ManagedCoroutine.Create(DailyRewardTimerRoutine());

        if (debugLabel)
            debugLabel.enabled = false;

        // Destroy the old task panel.
        Transform potentialTaskPanel = transform.FindChild("CharacterStatus").FindChild("LootButton");
        // A LootButton child under CharacterStatus is destroyed if it exists. The lookup chains
        // through CharacterStatus, so that child has to be present.
        if (potentialTaskPanel)
            Destroy(potentialTaskPanel.gameObject);

        // With a minimap camera present, the layout depends on the render-texture flag. The
        // square-border version is unrotated at scale 172, nudges the portal marker and drops the
        // render target and fastener. The ring version is rotated and scaled to 146.
        if (Constants.Instance.minimapCam != null)
        {
            if (!Constants.USE_RENDER_TEXTURE)
            {
                minimapBG.spriteName = "GUI_squareBorder_04";
                minimapBG.transform.localRotation = Quaternion.identity;
                minimapBG.transform.localScale = new Vector3(172f, 172f, 1f);

                Vector3 tempP = townPortalPosition.transform.localPosition;
                tempP.x += 20f;
                tempP.y -= 10f;
                townPortalPosition.transform.localPosition = tempP;

                Destroy(minimapRenderTarget);
                Destroy(minimapFastener.gameObject);
            }
            else
            {
                minimapBG.spriteName = "GUI_dPad_ring";
                minimapBG.transform.localRotation = Quaternion.Euler(0f, 0f, 88.27084f);
                minimapBG.transform.localScale = new Vector3(146f, 146f, 1f);
            }
        }

        // Destroyed whenever it is assigned, so no other code path should rely on this object
        // existing after Initialize.
        if (buyFullGameParent)
            Destroy(buyFullGameParent);
    }

    /// <summary>
    /// Updates the anchoring.
    /// </summary>
    public void UpdateAnchoring()
    {
        // Tells UIAnchors to update their widgets (all of which are parents of this GameObject)
        // to size themselves in relation to camera space.

        // Update positioning of self.
        transform.parent = Constants.Instance.uiCamera.transform;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;


        // Update positioning of child GameObjects (that have previously been attached to parent Game Objects).

        // BottomLeftAnchor
        virtualJoystick.transform.parent = Constants.Instance.bottomLeftAnchor.transform;
        // Every group follows the same three steps: parent it to an anchor, set its position and
        // scale in that anchor's space, then parent it back to the HUD. Setting Transform.parent
        // keeps the world position, so the piece keeps its anchor-relative placement while staying
        // a child that EnableAll and DisableAll can toggle.
        virtualJoystick.transform.localPosition = new Vector3(121.793f, 144.6797f, 0.0f);
        virtualJoystick.transform.localScale = Vector3.one;
        virtualJoystick.transform.parent = transform;

        // BottomRightAnchor
        abilitiesParent.transform.parent = Constants.Instance.bottomRightAnchor.transform;
        abilitiesParent.transform.localPosition = Vector3.zero;
        abilitiesParent.transform.localScale = Vector3.one;
        abilitiesParent.transform.parent = transform;

        // The consume button is placed against the bottom-left anchor at the anchor's origin.
        consumeButtonParent.transform.parent = Constants.Instance.bottomLeftAnchor.transform;
        consumeButtonParent.transform.localPosition = Vector3.zero;
        consumeButtonParent.transform.localScale = Vector3.one;
        consumeButtonParent.transform.parent = transform;

        // BottomAnchor
        consumeMeterParent.transform.parent = Constants.Instance.bottomAnchor.transform;
        consumeMeterParent.transform.localPosition = Vector3.zero;
        consumeMeterParent.transform.localScale = Vector3.one;
        consumeMeterParent.transform.parent = transform;

        // TopLeftAnchor
        characterStatusParent.transform.parent = Constants.Instance.topLeftAnchor.transform;
        characterStatusParent.transform.localPosition = Vector3.zero;
        // On iPad the character status group is scaled to 0.75 in X and Y. Everywhere else it
        // stays at unit scale.
        characterStatusParent.transform.localScale = GameManager.DeviceIsIpad ? new Vector3(0.75f, 0.75f, 1f) : Vector3.one;
        characterStatusParent.transform.parent = transform;

        // BottomAnchor
        castBar.transform.parent = Constants.Instance.bottomAnchor.transform;
        castBar.transform.localPosition = Vector3.zero;
        castBar.transform.localScale = Vector3.one;
        castBar.transform.parent = transform;

        // TopAnchor
        bossHealthBar.transform.parent = Constants.Instance.topAnchor.transform;
        bossHealthBar.transform.localPosition = Vector3.zero;
        bossHealthBar.transform.localScale = Vector3.one;
        bossHealthBar.transform.parent = transform;

        // TopRightAnchor
        minimapParent.transform.parent = Constants.Instance.topRightAnchor.transform;
        // The minimap gets a small offset of 2 by 1 units from the top-right anchor, unlike the
        // other groups, which sit at the anchor's origin.
        minimapParent.transform.localPosition = new Vector3(2, 1, 0);
        minimapParent.transform.localScale = Vector3.one;
        minimapParent.transform.parent = transform;

        // BottomLeftAnchor
        skipTutorialParent.transform.parent = Constants.Instance.bottomLeftAnchor.transform;
        skipTutorialParent.transform.localPosition = Vector3.zero;
        skipTutorialParent.transform.localScale = Vector3.one;
        skipTutorialParent.transform.parent = transform;

		// reposition the currency tracking icons depending on if stamina is disabled
		if(Constants.STAMINA_DISABLED)
		{
			// This group is not re-parented. Only its local X changes, to the constant that
			// matches whether the stamina counter takes up space on the HUD.
			currencyPositionParent.transform.localPosition = new Vector3(CURRENY_POS_NO_STAMINA, 0.0f, 0.0f);
		}
		else
		{
			currencyPositionParent.transform.localPosition = new Vector3(CURRENCY_POS_STAMINA, 0.0f, 0.0f);
		}

        // The daily reward panel is ticked and refreshed first and only then marked as having
        // static widgets, so it is laid out with the new anchoring before it is treated as fixed.
        dailyRewardParent.GetComponent<UIHook>().Tick();
        dailyRewardParent.GetComponent<UIPanel>().Refresh();
        dailyRewardParent.GetComponent<UIPanel>().widgetsAreStatic = true;

        // We have to offset the HUD memebers to fit the device window properly. This has
        // more to do with managing the device screen positioning rather than "fixing" a bug.
        transform.localPosition = (Vector3.forward * 0.5f);
    }

    /// <summary>
    /// Shows the hud and all its associated pieces.
    /// </summary>
    /// <param name='tf'>
    /// Pass true to show, false to hide.
    /// </param>
    public void Show(bool tf)
    {
        // The show path enables pieces by their unlock gates, refreshes the minimap title and
        // plate, refreshes the currency labels, tints the portal marker, resets the HUD offset and
        // refreshes the ability icons. It then hides the cast bar and boss bar so neither appears
        // until combat code asks for it.
        if (tf)
        {
            // Perform a rough layout of the hud's pieces.
            EnableAll();

            if (minimapLabel)
                minimapLabel.text = Constants.GetLevelName();

            // The plate is sized from the label's rendered size plus padding. For example, with
            // relativeSize (4, 1) and label scale 20, the plate becomes 4*20*2+48 = 208 wide and
            // 1*20*2+10 = 50 tall.
            if (minimapPlate)
                minimapPlate.transform.localScale = new Vector3(minimapLabel.relativeSize.x * minimapLabel.transform.localScale.x * 2.0f + 48f, minimapLabel.relativeSize.y * minimapLabel.transform.localScale.y * 2.0f + 10f, 1f);

            UpdateGoldLabel();
            UpdateRoyalCoinLabel();

            // The minimap camera is switched here only in the non-render-texture mode. In
            // render-texture mode this method leaves it alone.
            if (!Constants.USE_RENDER_TEXTURE && MinimapCamera.GetInstance() != null)
                MinimapCamera.GetInstance().cachedCamera.enabled = true;

            // gray out the town pointer on the minimap if we are in the
            // village or church
            if (Constants.IsTownMap())
            {
                townPortalIcon.color = Color.gray;
                townPortalRing.color = Color.gray;
            }
            else
            {
                townPortalIcon.color = Color.white;
                townPortalRing.color = Color.white;
            }

            // This resets the HUD to the origin, replacing the 0.5 forward offset that
            // UpdateAnchoring applies.
            transform.localPosition = Vector3.zero;
            UpdateAllAbilityIcons();

            HideCastBar();
            HideBossHealthBar(true);
        }
        else   // Hide everything
        {
            // Disable the GameObjects containing the HUD pieces and perform their respecitive cleanup.
            DisableAll();

            // When hiding, the minimap camera stays on only if the pending menu is the map,
            // because that menu still needs the camera's output.
            if (!Constants.USE_RENDER_TEXTURE && MinimapCamera.GetInstance() != null)
                MinimapCamera.GetInstance().cachedCamera.enabled =
                    InterfaceManager.GetInstance().pendingMenuType == InterfaceManager.MenuType.Map;
        }
    }


    /// <summary>
    /// Shows the HUD's components after the pages have been taped through transitions.
    /// </summary>
    /// <returns>The routine.</returns>
    /// <param name="show">If set to <c>true</c>, we show the HUD's parent objects.</param>
    IEnumerator ShowRoutine(bool show)
    {
        // Long-try solution, but it solves the spurious whitespace problem.
        yield return null;

        // This toggles visibility one frame after the routine starts, using the same EnableAll and
        // DisableAll paths as Show, but without the label and minimap updates that Show performs.
        if (show)
        {
            EnableAll();
        }
        else
        {
            DisableAll();
        }

    }

    #region Individual HUD Display Methods
    /// <summary>
    /// Show specific HUD pieces via parameter.
    /// </summary>
    public void ShowPieces(HudPiece[] pieces)
    {
		// A null or empty array changes nothing. Otherwise every piece is hidden first and only
		// the listed ones come back, each still subject to its own unlock gate. Listing a piece
		// twice just applies it twice. The consume meter, daily reward panel and skip-tutorial
		// button have no case here, so they stay hidden.
		if(pieces != null && pieces.Length > 0)
		{
	        DisableAll();

	        // The minimap camera is turned off along with everything else. Only the Minimap case
	        // below turns it back on.
	        if (!Constants.USE_RENDER_TEXTURE && MinimapCamera.GetInstance() != null)
	            MinimapCamera.GetInstance().cachedCamera.enabled = false;

	        for (int i = 0; i < pieces.Length; i++)
	        {
	            switch (pieces[i])
	            {
	                case HudPiece.Ability1:
	                    ability1Parent.SetActive(AbilitiesUnlocked);
	                    break;
	                case HudPiece.Ability2:
	                    ability2Parent.SetActive(AbilitiesUnlocked);
	                    break;
	                case HudPiece.Ability3:
	                    ability3Parent.SetActive(AbilitiesUnlocked);
	                    break;
	                case HudPiece.BasicAttackButton:
	                    basicAttackParent.SetActive(BasicAttackUnlocked);
	                    break;
	                case HudPiece.BossHealthBar:
	                    // Empty strings are passed, so the boss name and details labels are
	                    // blanked rather than left as they were.
	                    ShowBossHealthBar(string.Empty, string.Empty);
	                    break;

	                case HudPiece.CastBar:
	                    ShowCastBar(string.Empty);
	                    break;

	                case HudPiece.CharacterPortrait:
	                    characterStatusParent.SetActive(CharacterStatusUnlocked);
	                    break;

	                case HudPiece.ConsumeButton:
	                    consumeButtonParent.SetActive(ConsumeUnlocked);
	                    break;

	                case HudPiece.Joystick:
	                    _joystickReceiver.ShowJoystick();
	                    break;

	                case HudPiece.PotionButton:
	                    potionParent.SetActive(PotionUnlocked);
	                    break;

	                case HudPiece.TaskButton:
	                    miniQuestParent.SetActive(MiniQuestsUnlocked);
	                    break;

	                case HudPiece.TownPortal:
	                    townPortalParent.SetActive(TownPortalUnlocked);
	                    break;

	                case HudPiece.TreasureChests:
	                    treasureCacheParent.SetActive(CharacterStatusUnlocked);
	                    break;

	                // Currency also includes the stamina counter, but only when stamina is
	                // enabled. Here the treasure cache follows CharacterStatusUnlocked, whereas
	                // EnableAll bases it on whether the map is a town.
	                case HudPiece.Currency:
	                    goldParent.SetActive(CharacterStatusUnlocked);
	                    royalCoinParent.SetActive(CharacterStatusUnlocked);
	                    staminaParent.SetActive(!Constants.STAMINA_DISABLED && CharacterStatusUnlocked);
	                    break;

	                case HudPiece.Minimap:
	                    minimapParent.SetActive(MinimapUnlocked);

	                    if (!Constants.USE_RENDER_TEXTURE && MinimapCamera.GetInstance() != null)
	                        MinimapCamera.GetInstance().cachedCamera.enabled = true;
	                    break;

	                default:
	                    break;
	            }
	        }
		}
    }

    /// <summary>
    /// The joystick is shown here only when Constants.LOCK_JOYSTICK is set. Otherwise this method
    /// leaves its visibility to VirtualJoystick. The cast bar and boss bar are not touched.
    /// </summary>
    private void EnableAll()
    {
        if (Constants.LOCK_JOYSTICK)
            _joystickReceiver.ShowJoystick();

        basicAttackParent.SetActive(BasicAttackUnlocked);
        characterStatusParent.SetActive(CharacterStatusUnlocked);
        miniQuestParent.SetActive(MiniQuestsUnlocked);

        ability1Parent.SetActive(AbilitiesUnlocked);
        ability2Parent.SetActive(AbilitiesUnlocked);
        ability3Parent.SetActive(AbilitiesUnlocked);

        consumeButtonParent.SetActive(ConsumeUnlocked);
        consumeMeterParent.SetActive(ConsumeUnlocked);
        potionParent.SetActive(PotionUnlocked);

        minimapParent.SetActive(MinimapUnlocked);
        townPortalParent.SetActive(TownPortalUnlocked);
        // The treasure cache is hidden on town maps and shown everywhere else, with no unlock
        // gate.
        treasureCacheParent.SetActive(!Constants.IsTownMap());

        goldParent.SetActive(CharacterStatusUnlocked);
        royalCoinParent.SetActive(CharacterStatusUnlocked);
        dailyRewardParent.SetActive(CharacterStatusUnlocked);
        staminaParent.SetActive(!Constants.STAMINA_DISABLED && CharacterStatusUnlocked);
        skipTutorialParent.SetActive(ShowSkipTutorialButton);
    }

    /// <summary>
    /// The joystick is reset before it is hidden. Every parent is deactivated, and the cast bar and
    /// boss bar are then hidden immediately, with no fade.
    /// </summary>
    private void DisableAll()
    {
        ResetJoystick();

        _joystickReceiver.HideJoystick();

        basicAttackParent.SetActive(false);
        characterStatusParent.SetActive(false);
        miniQuestParent.SetActive(false);

        ability1Parent.SetActive(false);
        ability2Parent.SetActive(false);
        ability3Parent.SetActive(false);

        consumeButtonParent.SetActive(false);
        consumeMeterParent.SetActive(false);
        potionParent.SetActive(false);

        minimapParent.SetActive(false);
        townPortalParent.SetActive(false);
        treasureCacheParent.SetActive(false);

        goldParent.SetActive(false);
        royalCoinParent.SetActive(false);
        staminaParent.SetActive(false);
        dailyRewardParent.SetActive(false);

        skipTutorialParent.SetActive(false);

        HideCastBar();
        HideBossHealthBar(true);
    }

    /// <summary>
    /// Called during the fixed update to move things like bar sliders.
    /// </summary>
	public void Tick(float deltaTime)
    {
        // Fluctuate the value of the sliders just a bit. This is purely aesthtics.

        // Don't include the timings between the health values if we're dead. We must
        // set the value to zero so when the ReincarnationMenu shows up, it'll match
        // what's on the health bar slider GameObject.
        if (GameManager.hasInstance)
        {
            // Speed is max(gap*5, 0.5) per second, scaled by real time. For example, at 1.0 with a
            // target of 0.4 the gap is 0.6, giving a speed of 3/s, and a 0.02 step moves the bar
            // to 0.94. Under a 0.1 gap the 0.5/s floor takes over. MoveTowards stops exactly on
            // the target.
            if (healthBar.sliderValue != _healthValue)
                healthBar.sliderValue = Mathf.MoveTowards(healthBar.sliderValue, _healthValue, Mathf.Max(Mathf.Abs(healthBar.sliderValue - _healthValue) * 5f, 0.5f) * GameManager.GetInstance().realTimeDelta);

            if (energyBar.sliderValue != _energyValue)
                energyBar.sliderValue = Mathf.MoveTowards(energyBar.sliderValue, _energyValue, Mathf.Max(Mathf.Abs(energyBar.sliderValue - _energyValue) * 5f, 0.5f) * GameManager.GetInstance().realTimeDelta);

            if (xpBar.sliderValue != _xpValue)
                xpBar.sliderValue = Mathf.MoveTowards(xpBar.sliderValue, _xpValue, Mathf.Max(Mathf.Abs(xpBar.sliderValue - _xpValue) * 5f, 0.5f) * GameManager.GetInstance().realTimeDelta);

            if (potionSlider.sliderValue != _potionValue)
                potionSlider.sliderValue = Mathf.MoveTowards(potionSlider.sliderValue, _potionValue, Mathf.Max(Mathf.Abs(potionSlider.sliderValue - _potionValue) * 5f, 0.5f) * GameManager.GetInstance().realTimeDelta);
            if (bossHealthBar.sliderValue != _bossHealthValue)
                bossHealthBar.sliderValue = Mathf.MoveTowards(bossHealthBar.sliderValue, _bossHealthValue, Mathf.Max(Mathf.Abs(bossHealthBar.sliderValue - _bossHealthValue) * 5f, 0.5f) * GameManager.GetInstance().realTimeDelta);
        }

        // Check the status effect loops specifically, and do the appropriate interval-checking and whatnot for the desired effect.
        // Unfortunately, I can't find a better way to handle the looping other than to go for it in the Tick function.
        if (_playerStatusEffectIcons.Count > 0)
        {
            // The loop runs backwards so RemoveAt does not skip entries. Icons that report
            // needFree are removed from the table, returned to the pool that matches their
            // subtype, deactivated and dropped from the list. Live icons get Tick(deltaTime)
            // instead.
            for (int i = _playerStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (!_playerStatusEffectIcons[i].needFree)
                    _playerStatusEffectIcons[i].Tick(deltaTime);
                else
                {
                    this.playerStatusEffectIconsTable.children.Remove(_playerStatusEffectIcons[i].transform);

                    if (_playerStatusEffectIcons[i] is StatusEffectIcon_Buff)
                    {
                        StatusEffectIcon_Buff buffIcon = (StatusEffectIcon_Buff)_playerStatusEffectIcons[i];
                        _statusEffectIconPool_buffs.Add(buffIcon);
                        buffIcon.gameObject.SetActive(false);
                    }
                    else if (_playerStatusEffectIcons[i] is StatusEffectIcon_Debuff)
                    {
                        StatusEffectIcon_Debuff debuffIcon = (StatusEffectIcon_Debuff)_playerStatusEffectIcons[i];
                        _statusEffectIconPool_debuffs.Add(debuffIcon);
                        debuffIcon.gameObject.SetActive(false);
                    }

                    _playerStatusEffectIcons.RemoveAt(i);

                    this.playerStatusEffectIconsTable.repositionNow = true;
                }
            }
        }

        // Boss icons are released the same way and go back into the same shared buff and debuff
        // pools used for the player.
        if (_bossStatusEffectIcons.Count > 0)
        {
            for (int i = _bossStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (!_bossStatusEffectIcons[i].needFree)
                    _bossStatusEffectIcons[i].Tick(deltaTime);
                else
                {
                    this.bossStatusEffectIconsTable.children.Remove(_bossStatusEffectIcons[i].transform);

                    if (_bossStatusEffectIcons[i] is StatusEffectIcon_Buff)
                    {
                        StatusEffectIcon_Buff buffIcon = (StatusEffectIcon_Buff)_bossStatusEffectIcons[i];
                        _statusEffectIconPool_buffs.Add(buffIcon);
                        buffIcon.gameObject.SetActive(false);
                    }
                    else if (_bossStatusEffectIcons[i] is StatusEffectIcon_Debuff)
                    {
                        StatusEffectIcon_Debuff debuffIcon = (StatusEffectIcon_Debuff)_bossStatusEffectIcons[i];
                        _statusEffectIconPool_debuffs.Add(debuffIcon);
                        debuffIcon.gameObject.SetActive(false);
                    }

                    _bossStatusEffectIcons.RemoveAt(i);

                    this.bossStatusEffectIconsTable.repositionNow = true;
                }
            }
        }
    }
    #endregion

    #region Tap Highlighting
    /// <summary>
    /// Shows an ability highlight.
    /// </summary>
    /// <param name='toHighlight'>
    /// To highlight.
    /// </param>
    /// <param name='disableAllOthers'>
    /// Pass true to disable all other interaction frames and colliders except for the target opject.
    /// </param>
    public void ShowHighlight(HudPiece toHighlight, bool disableAllOthers)
    {
        // Everything refers to the world-space positions of the objects, so we need to convert
        // those to screen space (screen pixel) coords.
        bool proceedToShowHighlightArrow = true;
        // The arrow is placed at the piece's world position plus a per-piece offset. The flag lets
        // unsupported pieces skip the arrow entirely.
        Vector3 worldPos = Vector3.zero;
        Vector3 rotation = Vector3.zero;

        switch (toHighlight)
        {
            case HudPiece.Ability1:
                worldPos = ability1Parent.transform.position;
                // Offsets are written in UI units and multiplied by uiRoot's scale to turn them
                // into world units. With a root scale of 0.002, the 65-unit shift here is 0.13
                // world units to the left.
                worldPos.x -= 65f * Constants.Instance.uiRoot.transform.localScale.x;

                // With disableAllOthers set, only this piece's collider stays enabled and the
                // joystick is hidden. The colliders stay in that state until HideHighlight runs.
                if (disableAllOthers)
                {
                    ability1Collider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.Ability2:
                worldPos = ability2Parent.transform.position;
                worldPos.x -= 65f * Constants.Instance.uiRoot.transform.localScale.x;

                if (disableAllOthers)
                {
                    ability2Collider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.Ability3:
                worldPos = ability3Parent.transform.position;
                worldPos.x -= 65f * Constants.Instance.uiRoot.transform.localScale.x;

                if (disableAllOthers)
                {
                    ability3Collider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.BasicAttackButton:
                worldPos = basicAttackParent.transform.position;
                worldPos.x -= 60f * Constants.Instance.uiRoot.transform.localScale.x;
                worldPos.y += 60f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = -45f;

                if (disableAllOthers)
                {
                    basicAttackCollider.enabled = true;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.BossHealthBar:
                worldPos = bossHealthBar.transform.position;
                worldPos.y -= 90f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = 90f;

                if (disableAllOthers)
                {
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.CastBar:
                worldPos = castBar.transform.position;
                worldPos.y += 250f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = -90f;

                if (disableAllOthers)
                {
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.CharacterPortrait:
                worldPos = characterStatusParent.transform.position;
                worldPos.x += 100f * Constants.Instance.uiRoot.transform.localScale.x;
                worldPos.y -= 150f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = 90f;

                if (disableAllOthers)
                {
                    characterPortraitCollider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.ConsumeButton:
                worldPos = consumeButtonParent.transform.position;
                worldPos.x += 100f * Constants.Instance.uiRoot.transform.localScale.x;
                worldPos.y += 100f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = 225f;

                if (disableAllOthers)
                {
                    consumeCollider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            // The Joystick case shows the joystick even when disableAllOthers is false. It also
            // disables every collider, because the joystick is not one of the twelve.
            case HudPiece.Joystick:
                worldPos = virtualJoystick.transform.position;
                worldPos.x += 90f * Constants.Instance.uiRoot.transform.localScale.x;
                rotation.z = 180f;

                Joystick.ShowJoystick();

                if (disableAllOthers)
                {
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;
                }
                break;

            case HudPiece.Minimap:
                worldPos = minimapParent.transform.position;
                worldPos.x -= 170f * Constants.Instance.uiRoot.transform.localScale.x;
                worldPos.y -= 170f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = 50f;

                if (disableAllOthers)
                {
                    minimapCollider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.PotionButton:
                worldPos = potionSlider.transform.position;
                // The arrow sits above the potion slider by the slider's full height, scaled by
                // its parent, plus 40 units. For example, a height of 100 at parent scale 1 gives
                // 140 units, times the root scale.
                worldPos.y += (((potionSlider.fullSize.y * potionSlider.transform.parent.localScale.y) + 40f) * Constants.Instance.uiRoot.transform.localScale.y);
                rotation.z = 270f;

                if (disableAllOthers)
                {
                    potionCollider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.TaskButton:
                worldPos = miniQuestBG.transform.position;
                worldPos.x += 60f * Constants.Instance.uiRoot.transform.localScale.x;
                worldPos.y -= 60f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = 135f;

                if (disableAllOthers)
                {
                    miniQuestCollider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    townPortalCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;

            case HudPiece.TownPortal:
                // The portal arrow is anchored to the collider's position rather than to
                // townPortalParent.
                worldPos = townPortalCollider.transform.position;
                worldPos.x -= 70f * Constants.Instance.uiRoot.transform.localScale.x;
                worldPos.y -= 70f * Constants.Instance.uiRoot.transform.localScale.y;
                rotation.z = 45f;

                if (disableAllOthers)
                {
                    townPortalCollider.enabled = true;
                    basicAttackCollider.enabled = false;
                    ability1Collider.enabled = false;
                    ability2Collider.enabled = false;
                    ability3Collider.enabled = false;
                    characterPortraitCollider.enabled = false;
                    potionCollider.enabled = false;
                    consumeCollider.enabled = false;
                    minimapCollider.enabled = false;
                    miniQuestCollider.enabled = false;
                    currencyCollider.enabled = false;
                    treasureCollider.enabled = false;

                    Joystick.HideJoystick();
                }
                break;
            // No arrow is shown for these pieces and no colliders are changed, so the error log is
            // the only effect.
            case HudPiece.Currency:
            case HudPiece.TreasureChests:
            default:
                Debug.LogError("HeadsUpDisplay.ShowHighlight(HudPiece, bool) for paramater \"" + toHighlight + "\" not yet implemented!");
                proceedToShowHighlightArrow = false;
                break;
        }

        // The rotation is applied only around Z, turning the arrow to point at the piece from the
        // offset position.
        if (proceedToShowHighlightArrow)
            InterfaceManager.GetInstance().ShowHighlightArrow(worldPos, Quaternion.Euler(rotation));
    }

    /// <summary>
    /// Hides the ability icon highlight.
    /// </summary>
    public void HideHighlight()
    {
        // After hiding the arrow, all twelve colliders are re-enabled whatever their earlier
        // state, so colliders switched off through DisableAbilityIcons become tappable again too.
        InterfaceManager.GetInstance().HideHighlightArrow();

        // Re-enable the abilities.
        basicAttackCollider.enabled = true;
        ability1Collider.enabled = true;
        ability2Collider.enabled = true;
        ability3Collider.enabled = true;
        characterPortraitCollider.enabled = true;
        potionCollider.enabled = true;
        consumeCollider.enabled = true;
        minimapCollider.enabled = true;
        townPortalCollider.enabled = true;
        miniQuestCollider.enabled = true;
        currencyCollider.enabled = true;
        treasureCollider.enabled = true;
    }
    #endregion

    // Function that gets called by the character status widgets to bring up the extended character status menu.
    private void OnPortraitTapped()
    {
        // This toggles the main menu. With no menu open it pushes MainMenu, with MainMenu on top
        // it clears the whole stack, and with any other menu it does nothing.
        if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.None)
        {
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.MainMenu);
        }
        else if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MainMenu)
        {
            InterfaceManager.GetInstance().ClearMenuStack();
        }
    }

    #region Getters / Setters / Appliers for Components Attached to Objects
    /// <summary>
    /// Applies a value to the character level label.
    /// </summary>
    /// <param name='level'>
    /// Value.
    /// </param>
    public void SetLevelText(int level)
    {
        lvlLabel.text = level.ToString();
    }

    /// <summary>
    /// Sets the value of the health bar's slider.
    /// </summary>
    /// <param name='val'>
    /// Value.
    /// </param>
    public void SetHealthBarValue(float val)
    {
        // Store the value locally. Some logic is needed regarding the fluctuating heart meter.
        // Also, clamp it just in-case there are any high/low value errors.
        val = Mathf.Max(val, 0.01f);

        // The label changes only when the rounded percentage changes. For example, going from
        // 0.754 to 0.749 stays at 75 and skips the write, while 0.744 rounds to 74 and shows
        // "74%". Because of the 0.01 floor, a value of zero shows "1%".
        int oldVal = Mathf.RoundToInt(_healthValue * 100f);
        int newVal = Mathf.RoundToInt(val * 100f);
        if (newVal != oldVal)
            healthBarText.text = newVal.ToString("N0") + "%";

        _healthValue = val;
    }

    /// <summary>
    /// Sets the value of the energy meter.
    /// </summary>
    public void SetEnergyBarValue(float currentEnergy, float maxEnergy)
    {
        // The bar target is IsItMax of currentEnergy over the range 0 to maxEnergy, floored at
        // 0.01. The text is rewritten only when the truncated energy changes, and _prevEnergy
        // starts at 0, so an energy of 0 leaves the label untouched until it moves.
        _energyValue = Mathf.Max(AI.FuzzyLogic.IsItMax(currentEnergy, 0f, maxEnergy, true), 0.01f);

        if ((int)currentEnergy != _prevEnergy)
        {
            _prevEnergy = (int)currentEnergy;
            energyBarText.text = currentEnergy.ToString("N0");
        }
    }

    /// <summary>
    /// Sets the XP bar value.
    /// </summary>
    /// <param name='val'>
    /// Value.
    /// </param>
    public void SetXPBarValue(float val)
    {
        // Store the value locally. Some logic is needed regarding the fluctuating heart meter.
        // Also, clamp it just in-case there are any high/low value errors.
        val = Mathf.Max(val, 0.01f);

        _xpValue = val;
    }

    /// <summary>
    /// This is the potion slider's target. Tick eases potionSlider toward it.
    /// </summary>
    private float _potionValue;
    /// <summary>
    /// The target is set immediately, so the slider starts filling while the 0.25-second flyer
    /// particle is still travelling.
    /// </summary>
    public void SetPotionValue(float val, Vector3 wsOrigin)
    {
        // Start the particle animation.
        ManagedCoroutine.Create(potionChargeParticleRoutine(wsOrigin, 0.25f));
        SetPotionValue(val);
    }

    // This function sets the xp potion Value without the flying particle fun!
    // used for the GameManager for displaying values before the potion is even found!
    public void SetPotionValue(float val)
    {
        // Store the value locally. Some logic is needed regarding the fluctuating heart meter.
        // Also, clamp it just in-case there are any high/low value errors.
        val = Mathf.Max(val, 0.01f);

        _potionValue = val;
    }

    /// <summary>
    /// The particle travels from the world origin, converted into interface space, to the potion
    /// collider. Lerp clamps at 1, and the break check comes after placement, so the last frame
    /// sits exactly on the target. At 0.1 s of 0.25 s it is 40% of the way.
    /// </summary>
    private IEnumerator potionChargeParticleRoutine(Vector3 wsOrigin, float duration)
    {
        float startTime = Time.time;
        Vector3 startPos = SoldaTia.WorldToInterfacePoint(wsOrigin);

        GameObject particle = ParticleManager.GetInstance().SpawnParticle("Particles/PotionRefill_flyer", startPos, Quaternion.identity, true, null, /* indpnt: */ true);

        while (true)
        {
            particle.transform.position = Vector3.Lerp(startPos, potionCollider.transform.position, (Time.time - startTime) / duration);

            if (Time.time - startTime >= duration)
                break;

            yield return null;
        }

        // The particle system is stopped rather than destroyed, and this routine keeps no
        // reference to the particle afterward.
        particle.particleSystem.Stop();
    }
    #endregion

    #region Status Effects
    /// <summary>
    /// Adds a status-boosting effect icon to the player's active status effects table.
    /// </summary>
    public void AddPlayerBuffIcon(Buff.BuffType buffType, string iconName, float duration, bool permanentBuff = false)
    {
        // An icon counts as a duplicate when both its BuffType and its sprite name match. A
        // duplicate only gets its Duration refreshed, so permanentBuff is ignored for an icon that
        // is already shown.
        bool foundExistingIcon = false;
        if (_playerStatusEffectIcons.Count > 0)
        {
            for (int i = _playerStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_playerStatusEffectIcons[i].BuffType == buffType && _playerStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    _playerStatusEffectIcons[i].Duration = duration;
                    foundExistingIcon = true;
                    break;
                }
            }
        }

        if (!foundExistingIcon)
        {
            StatusEffectIcon_Buff buffIcon = null;

            // The pool is used last-in, first-out. A new instance is created at the dead-zone
            // position only when the pool is empty, and pooled ones are reactivated before reuse.
            int poolCount = _statusEffectIconPool_buffs.Count;

            // Create a status effect icon.
            if (poolCount < 1)
            {
                // Create a new object.
                GameObject icon = (GameObject)Instantiate(ResourceManager.GetResource("GUI/HUD/StatusEffectIcon_Buff"), Constants.Instance.deadZone.position, Quaternion.identity);
                buffIcon = icon.GetComponent<StatusEffectIcon_Buff>();
            }
            else // reuse the status effect object
            {
                buffIcon = _statusEffectIconPool_buffs[poolCount - 1];

                _statusEffectIconPool_buffs.RemoveAt(poolCount - 1);
                buffIcon.gameObject.SetActive(true);
            }

            if (buffIcon != null)
            {
                // After re-parenting into the table, scale and position are reset, and the table
                // is told to reposition on its next update so the icon lines up with the others.
                buffIcon.transform.parent = playerStatusEffectIconsTable.transform;
                buffIcon.transform.localScale = Vector3.one;
                buffIcon.transform.localPosition = Vector3.zero;

                playerStatusEffectIconsTable.children.Add(buffIcon.transform);
                playerStatusEffectIconsTable.repositionNow = true;

                buffIcon.Initialize(buffType, iconName, duration, permanentBuff);

                _playerStatusEffectIcons.Add(buffIcon);
            }
        }
    }
    /// <summary>
    /// Adds a status-reducing effect icon to the player's active status effects table.
    /// </summary>
    public void AddPlayerDebuffIcon(Debuff.DebuffType debuffType, string iconName, float duration, bool permanentDebuff)
    {
        // This mirrors AddPlayerBuffIcon, matching on DebuffType and sprite name and drawing from
        // the debuff pool.
        bool foundExistingIcon = false;
        if (_playerStatusEffectIcons.Count > 0)
        {
            for (int i = _playerStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_playerStatusEffectIcons[i].DebuffType == debuffType && _playerStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    _playerStatusEffectIcons[i].Duration = duration;
                    foundExistingIcon = true;
                    break;
                }
            }
        }

        if (!foundExistingIcon)
        {
            StatusEffectIcon_Debuff debuffIcon = null;

            int poolCount = _statusEffectIconPool_debuffs.Count;

            if (poolCount < 1)
            {
                GameObject icon = (GameObject)Instantiate(ResourceManager.GetResource("GUI/HUD/StatusEffectIcon_Debuff"), Constants.Instance.deadZone.position, Quaternion.identity);
                icon.transform.parent = playerStatusEffectIconsTable.transform;
                icon.transform.localScale = Vector3.one;
                icon.transform.localPosition = Vector3.zero;

                debuffIcon = icon.GetComponent<StatusEffectIcon_Debuff>();
            }
            else // reuse the status effect object
            {
                debuffIcon = _statusEffectIconPool_debuffs[poolCount - 1];

                _statusEffectIconPool_debuffs.RemoveAt(poolCount - 1);
                debuffIcon.gameObject.SetActive(true);
            }

            if (debuffIcon != null)
            {
                debuffIcon.transform.parent = playerStatusEffectIconsTable.transform;
                debuffIcon.transform.localScale = Vector3.one;
                debuffIcon.transform.localPosition = Vector3.zero;

                playerStatusEffectIconsTable.children.Add(debuffIcon.transform);
                playerStatusEffectIconsTable.repositionNow = true;

                debuffIcon.Initialize(debuffType, iconName, duration, permanentDebuff);

                _playerStatusEffectIcons.Add(debuffIcon);
            }
        }
    }

    /// <summary>
    /// Removes a player's buff status effect icon.
    /// </summary>
    public void RemovePlayerBuffIcon(Buff.BuffType buffType, string iconName)
    {
        // Only the newest matching icon is removed. It is taken out of the table's children,
        // pooled, removed from the list and deactivated. If nothing matches, nothing changes.
        if (_playerStatusEffectIcons.Count > 0)
        {
            for (int i = _playerStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_playerStatusEffectIcons[i].BuffType == buffType && _playerStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    StatusEffectIcon_Buff buffIcon = (StatusEffectIcon_Buff)_playerStatusEffectIcons[i];

                    playerStatusEffectIconsTable.children.Remove(buffIcon.transform);
                    _statusEffectIconPool_buffs.Add(buffIcon);
                    _playerStatusEffectIcons.RemoveAt(i);
                    buffIcon.gameObject.SetActive(false);

                    playerStatusEffectIconsTable.repositionNow = true;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes a player's debuff status effect icon.
    /// </summary>
    public void RemovePlayerDebuffIcon(Debuff.DebuffType debuffType, string iconName)
    {
        if (_playerStatusEffectIcons.Count > 0)
        {
            for (int i = _playerStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_playerStatusEffectIcons[i].DebuffType == debuffType && _playerStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    StatusEffectIcon_Debuff debuffIcon = (StatusEffectIcon_Debuff)_playerStatusEffectIcons[i];

                    playerStatusEffectIconsTable.children.Remove(debuffIcon.transform);
                    _statusEffectIconPool_debuffs.Add(debuffIcon);
                    _playerStatusEffectIcons.RemoveAt(i);
                    debuffIcon.gameObject.SetActive(false);

                    playerStatusEffectIconsTable.repositionNow = true;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each icon goes back to the pool for its own type. The list is cleared once after the loop,
    /// and the table repositions once rather than once per icon.
    /// </summary>
    public void RemoveAllPlayerStatusEffectIcons()
    {
        if (_playerStatusEffectIcons.Count > 0)
        {
            for (int i = _playerStatusEffectIcons.Count - 1; i > -1; i--)
            {
                playerStatusEffectIconsTable.children.Remove(_playerStatusEffectIcons[i].transform);

                if (_playerStatusEffectIcons[i] is StatusEffectIcon_Buff)
                {
                    StatusEffectIcon_Buff buffIcon = (StatusEffectIcon_Buff)_playerStatusEffectIcons[i];
                    _statusEffectIconPool_buffs.Add(buffIcon);
                    buffIcon.gameObject.SetActive(false);
                }
                else if (_playerStatusEffectIcons[i] is StatusEffectIcon_Debuff)
                {
                    StatusEffectIcon_Debuff debuffIcon = (StatusEffectIcon_Debuff)_playerStatusEffectIcons[i];
                    _statusEffectIconPool_debuffs.Add(debuffIcon);
                    debuffIcon.gameObject.SetActive(false);
                }
            }
            _playerStatusEffectIcons.Clear();

            playerStatusEffectIconsTable.repositionNow = true;
        }
    }
    #endregion

    #region stamina stuff
    /// <summary>
    /// Updates the stamina bars.
    /// </summary>
    public void UpdateStaminaBars()
    {
        // Each call restarts the one-second countdown used by UpdateStaminaRoutine, so calling
        // this from outside pushes back the next automatic refresh.
        _staminaUpdateTime = 1.0f;

        // Update stamina count
        if (ActorManager.Player.staminaRemaining != _lastStamina)
        {
            // The count text is written only when the remaining stamina differs from the last
            // value shown. _lastStamina starts at -1, so the first call writes it.
            staminaLabel.text = ActorManager.Player.staminaRemaining.ToString("N0") + "/" + ActorManager.Player.maxStamina.ToString("N0");
            _lastStamina = ActorManager.Player.staminaRemaining;
        }

        // update timer display
        if (ActorManager.Player.staminaIsFull)
        {
            if (staminaTimerLabel.enabled)
            {
                staminaTimerLabel.enabled = false;
            }
        }
        else
        {
            staminaTimerLabel.text = ActorManager.Player.staminaRechargeTimeRemaining_formatted;

            if (!staminaTimerLabel.enabled)
            {
                staminaTimerLabel.enabled = true;
            }
        }
    }

    /// <summary>
    /// Updates the stamina bars.
    /// </summary>
    private IEnumerator UpdateStaminaRoutine()
    {
        // While the game is not busy, the countdown drops each frame by GameManager's real-time
        // delta, or by the fixed delta when there is no GameManager. When it reaches zero, the
        // refresh resets it to one second. While busy, the countdown is frozen.
        while (true)
        {
            if (!GameManager.IsBusy)
            {
                // delay is to save performance
                if (_staminaUpdateTime <= 0.0f)
                {
                    UpdateStaminaBars();
                }
                else
                {
                    _staminaUpdateTime -= GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
                }
            }

            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Both currency labels are refreshed only on request, for example by Show(true). They do not
    /// track the player's totals on their own.
    /// </summary>
    public void UpdateGoldLabel()
    {
        goldLabel.text = ActorManager.Player.GetGold().ToString("N0");
    }

    public void UpdateRoyalCoinLabel()
    {
        royalCoinLabel.text = ActorManager.Player.GetRoyalCoins().ToString("N0");
    }

    private void OnTapCurrency()
    {
        // The in-app purchase menu opens only when no other menu is open.
        if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.None)
        {
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.InApp_Dynamic);
        }
    }

    private void OnTapStamina()
    {
        // A full stamina bar shows a short informative message. Otherwise the refill menu is
        // pushed.
        if (ActorManager.Player.staminaIsFull)
        {
            InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative16"), null, string.Empty, 1f);
        }
        else
        {
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.RefillStamina);
        }
    }

    #region Joystick Logic
    /// <summary>
    /// Resets the joystick.
    /// </summary>
    public void ResetJoystick()
    {
        // These are thin wrappers over the cached VirtualJoystick, so they need Initialize to have
        // run.
        _joystickReceiver.Reset();
    }

    /// <summary>
    /// Disables the joystick.
    /// </summary>
    public void DisableJoystick()
    {
        _joystickReceiver.Disable();
    }

    /// <summary>
    /// Enables the joystick.
    /// </summary>
    public void EnableJoystick()
    {
        _joystickReceiver.Enable();
    }
    #endregion

    #region Ability Buttons Logic
    /// <summary>
    /// Updates the all ability icons.
    /// </summary>
    public void UpdateAllAbilityIcons()
    {
        // This asks each of the four buttons to refresh the ability it displays. Show(true) calls
        // it after the pieces are enabled.
        for (int i = 0; i < _abilButtons.Length; i++)
            _abilButtons[i].UpdateAttachedAbility();
    }

    /// <summary>
    /// Sets the active state of each ability colliders.
    /// </summary>
    public void EnableAbilityIcons()
    {
        // Only the four ability colliders are affected. HideHighlight and ShowHighlight change
        // these same colliders as well.
        basicAttackCollider.enabled = true;
        ability1Collider.enabled = true;
        ability2Collider.enabled = true;
        ability3Collider.enabled = true;
    }

    /// <summary>
    /// Sets the active state of each ability colliders.
    /// </summary>
    public void DisableAbilityIcons()
    {
        basicAttackCollider.enabled = false;
        ability1Collider.enabled = false;
        ability2Collider.enabled = false;
        ability3Collider.enabled = false;
    }

    /// <summary>
    /// Gets the ability button identified by the passed number parameter.
    /// </summary>
    /// <returns>
    /// The ability button.
    /// </returns>
    /// <param name='num'>
    /// Number. This value may be between 0 and 3, inclusive.
    /// </param>
    public AbilityButton GetAbilityButton(int num)
    {
        // num is not range-checked. Any value outside 0 to 3 throws, and null is returned only
        // before Initialize has built the array.
        if (_abilButtons != null && _abilButtons.Length > 0)
            return _abilButtons[num];
        else
            return null;
    }

    /// <summary>
    /// Resets toggling on the ability buttons.
    /// </summary>
    public void ResetAbilityInput()
    {
        // Sending OnPress(false) to each button releases any held state. DontRequireReceiver
        // avoids an error when a button has no handler.
        for (int i = 0; i < _abilButtons.Length; i++)
            _abilButtons[i].SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }
    #endregion

    /// <summary>
    /// Process town portal key or button press.
    /// </summary>
    private void TownPortal(bool isDown)
    {
        // This acts only on press-down and only when the player has no queued ability. Outside
        // towns it portals the player out. In a town it shows a message, unless the game is busy
        // or a generic menu is already open.
        if (isDown && ActorManager.Player.GetQueuedAbility() == null)
        {
            if(!Constants.IsTownMap())
            {
                ActorManager.Player.PortalOut();
            }
            else if(!GameManager.IsBusy && !InterfaceManager.genericMenuIsOpen)
            {
                InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative19"), null, string.Empty, 1f);
            }
        }
    }

    /// <summary>
    /// Keys the town portal press.
    /// </summary>
    private void KeyTownPortal()
    {
        // This key path skips the queued-ability check and gives no message in town.
        if (!Constants.IsTownMap())
            ActorManager.Player.PortalOut();
    }

    #region SpellCast Bar.
    /// <summary>
    /// The cast bar is shown by raising three sprite alphas to 1 and setting the label. The fill
    /// comes separately from SetCastBarValue.
    /// </summary>
    public void ShowCastBar(string text)
    {
        // The TweenAlpha class seems to malfunction on the GUI components here, so I'll force inline
        // the tween. 
        castBarForeground.alpha = 1f;
        castBarBorder.alpha = 1f;
        castBarBackground.alpha = 1f;
        castBarLabel.text = text;
    }

    /// <summary>
    /// Hiding works through alpha only, with the label text cleared. The objects stay active, so
    /// SetCastBarValue keeps working while the bar is invisible.
    /// </summary>
    public void HideCastBar()
    {
        // The TweenAlpha class seems to malfunction on the GUI components here, so I'll force inline
        // the tween. 
        castBarForeground.alpha = 0.01f; // Unity's alpha tolerance (the alpha value at which the color becomes invisible) is around here.
        castBarBorder.alpha = 0.01f;
        castBarBackground.alpha = 0.01f;
        castBarLabel.text = string.Empty;
    }

    public void SetCastBarValue(float val)
    {
        // Unlike the other bars, the cast bar is written directly and not eased in Tick.
        castBar.sliderValue = val;
    }
    #endregion

    #region Enemy Health Bar
    /// <summary>
    /// This flag is true from the start of a fade-in until FadeBossHealthBarRoutine finishes. It
    /// stops repeated Show calls from restarting a fade that is already running.
    /// </summary>
    private bool _fadingInBossHealthBar = false;
    public void ShowBossHealthBar(string enemyName = null, string details = null)
    {
        // A fade-in starts only when none is running and the label is not fully opaque. Any
        // running fade, including a fade-out, is killed first, and the boss icon table is shown at
        // the same time.
        if (!_fadingInBossHealthBar && bossHealthBarLabel.alpha < 1f)
        {
            if (_bossHealthBarRoutine != null)
            {
                _bossHealthBarRoutine.Kill();
                _bossHealthBarRoutine = null;
            }

            _fadingInBossHealthBar = true;

            _bossHealthBarRoutine = ManagedCoroutine.Create(FadeBossHealthBarRoutine(true));

            ShowBossStatusEffectIcons();
        }

        // Null arguments keep the current text. SetBossHealthBarValue relies on this to keep the
        // bar visible without touching the labels.
        if (enemyName != null)
            bossHealthBarLabel.text = enemyName;

        if (details != null)
            bossDetailsLabel.text = details;
    }

    public void HideBossHealthBar(bool hideImmediately)
    {
        // Nothing happens once the label alpha is at 0.01 or below, so repeated hides are
        // harmless. A hide during a fade-out restarts the fade from the current alpha.
        if (bossHealthBarLabel.alpha > 0.01f)
        {
            _fadingInBossHealthBar = false;

            // The immediate path kills any fade and zeroes all five alphas in the same frame.
            if (hideImmediately)
            {
                if (_bossHealthBarRoutine != null)
                {
                    _bossHealthBarRoutine.Kill();
                    _bossHealthBarRoutine = null;
                }

                // The TweenAlpha class seems to malfunction on the GUI components here, so I'll force inline
                // the tween. 
                bossHealthBarBorder.alpha = 0f;
                bossHealthBarBackground.alpha = 0f;
                bossHealthBarForeground.alpha = 0f;
                bossHealthBarLabel.alpha = 0f;
                bossDetailsLabel.alpha = 0f;
            }
            else
            {
                if (_bossHealthBarRoutine != null)
                {
                    _bossHealthBarRoutine.Kill();
                    _bossHealthBarRoutine = null;
                }

                _bossHealthBarRoutine = ManagedCoroutine.Create(FadeBossHealthBarRoutine(false));
            }

            HideBossStatusEffectIcons();
        }
    }

    /// <summary>
    /// The 0.01 floor keeps a defeated boss's bar from easing all the way to empty. Each update
    /// also calls ShowBossHealthBar, which starts a fade-in if the bar is hidden.
    /// </summary>
    public void SetBossHealthBarValue(float val)
    {
        // Store the value locally. Some logic is needed regarding the fluctuating heart meter.
        // Also, clamp it just in-case there are any high/low value errors.
        val = Mathf.Max(val, 0.01f);

        _bossHealthValue = val;

        ShowBossHealthBar();
    }

    private IEnumerator FadeBossHealthBarRoutine(bool fadeIn)
    {
        // The fade lasts 0.4 seconds of scaled time at most. The starting point comes from the
        // current label alpha, so a fade that begins partway through has less time left to run.
        float fadeTime = 0.4f;
        float currentFadeTime;

        // Use fuzzy logic to determine the best suited step for the current "value + duration"
        // resting point so the speed of the eased routine does not have a jump-cut.
        if (fadeIn)
            currentFadeTime = AI.FuzzyLogic.Defuzzify(bossHealthBarLabel.alpha, 0.01f, fadeTime);
        else
            currentFadeTime = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.NOT(bossHealthBarLabel.alpha), 0.01f, fadeTime);

        // Each frame advances by Time.deltaTime and applies the same alpha, floored at 0.01, to
        // all five widgets. Pausing the time scale therefore stalls the fade.
        while (currentFadeTime < fadeTime)
        {
            currentFadeTime += Time.deltaTime;

            float fuzzyTime;
            if (fadeIn)
                fuzzyTime = Mathf.Max(AI.FuzzyLogic.IsItMax(currentFadeTime, 0f, fadeTime, true), 0.01f);
            else
                fuzzyTime = Mathf.Max(AI.FuzzyLogic.IsItMin(currentFadeTime, 0f, fadeTime, true), 0.01f);

            // The TweenAlpha class seems to malfunction on the GUI components here, so I'll force inline
            // the tween. 
            bossHealthBarBorder.alpha = fuzzyTime;
            bossHealthBarForeground.alpha = fuzzyTime;
            bossHealthBarBackground.alpha = fuzzyTime;
            bossHealthBarLabel.alpha = fuzzyTime;
            bossDetailsLabel.alpha = fuzzyTime;

            yield return null;
        }

        // After the loop, alphas snap to exactly 1 or 0 and the fade-in flag is cleared, whichever
        // direction the fade ran.
        if (fadeIn)
        {
            // The TweenAlpha class seems to malfunction on the GUI components here, so I'll force inline
            // the tween. 
            bossHealthBarBorder.alpha = 1f;
            bossHealthBarBackground.alpha = 1f;
            bossHealthBarForeground.alpha = 1f;
            bossHealthBarLabel.alpha = 1f;
            bossDetailsLabel.alpha = 1f;
        }
        else
        {
            // The TweenAlpha class seems to malfunction on the GUI components here, so I'll force inline
            // the tween. 
            bossHealthBarBorder.alpha = 0f;
            bossHealthBarBackground.alpha = 0f;
            bossHealthBarForeground.alpha = 0f;
            bossHealthBarLabel.alpha = 0f;
            bossDetailsLabel.alpha = 0f;
        }

        _fadingInBossHealthBar = false;
    }
    #endregion

    #region Boss buff icons
    /// <summary>
    /// Adds a status-boosting effect icon to the boss's active status effects table.
    /// </summary>
    public void AddBossBuffIcon(Buff.BuffType buffType, string iconName, float duration, bool permanentBuff)
    {
        // This follows the same rule as the player buff path, except that icons go into the boss
        // table and list.
        bool foundExistingIcon = false;
        if (_bossStatusEffectIcons.Count > 0)
        {
            for (int i = _bossStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_bossStatusEffectIcons[i].BuffType == buffType && _bossStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    _bossStatusEffectIcons[i].Duration = duration;
                    foundExistingIcon = true;
                    break;
                }
            }
        }

        if (!foundExistingIcon)
        {
            StatusEffectIcon_Buff buffIcon = null;

            // The pool is the same one the player icons use, so a buff icon freed from the player
            // can be reused for the boss.
            int poolCount = _statusEffectIconPool_buffs.Count;

            // Create a status effect icon.
            if (poolCount < 1)
            {
                // Create a new object.
                GameObject icon = (GameObject)Instantiate(ResourceManager.GetResource("GUI/HUD/StatusEffectIcon_Buff"), Constants.Instance.deadZone.position, Quaternion.identity);

                buffIcon = icon.GetComponent<StatusEffectIcon_Buff>();
            }
            else // reuse the status effect object
            {
                buffIcon = _statusEffectIconPool_buffs[poolCount - 1];

                _statusEffectIconPool_buffs.RemoveAt(poolCount - 1);
                buffIcon.gameObject.SetActive(true);
            }

            if (buffIcon != null)
            {
                buffIcon.transform.parent = bossStatusEffectIconsTable.transform;
                buffIcon.transform.localScale = Vector3.one;
                buffIcon.transform.localPosition = Vector3.zero;

                bossStatusEffectIconsTable.children.Add(buffIcon.transform);
                bossStatusEffectIconsTable.repositionNow = true;

                buffIcon.Initialize(buffType, iconName, duration, permanentBuff);

                _bossStatusEffectIcons.Add(buffIcon);
            }
        }
    }
    /// <summary>
    /// Adds a status-reducing effect icon to the boss's active status effects table.
    /// </summary>
    public void AddBossDebuffIcon(Debuff.DebuffType debuffType, string iconName, float duration, bool permanentDebuff)
    {
        // This works like AddBossBuffIcon but matches on DebuffType and draws from the shared
        // debuff pool.
        bool foundExistingIcon = false;
        if (_bossStatusEffectIcons.Count > 0)
        {
            for (int i = _bossStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_bossStatusEffectIcons[i].DebuffType == debuffType && _bossStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    _bossStatusEffectIcons[i].Duration = duration;
                    foundExistingIcon = true;
                    break;
                }
            }
        }

        if (!foundExistingIcon)
        {
            StatusEffectIcon_Debuff debuffIcon = null;

            int poolCount = _statusEffectIconPool_debuffs.Count;

            if (poolCount < 1)
            {
                GameObject icon = (GameObject)Instantiate(ResourceManager.GetResource("GUI/HUD/StatusEffectIcon_Debuff"), Constants.Instance.deadZone.position, Quaternion.identity);

                debuffIcon = icon.GetComponent<StatusEffectIcon_Debuff>();
            }
            else // reuse the status effect object
            {
                debuffIcon = _statusEffectIconPool_debuffs[poolCount - 1];

                _statusEffectIconPool_debuffs.RemoveAt(poolCount - 1);
                debuffIcon.gameObject.SetActive(true);
            }

            if (debuffIcon != null)
            {
                debuffIcon.transform.parent = bossStatusEffectIconsTable.transform;
                debuffIcon.transform.localScale = Vector3.one;
                debuffIcon.transform.localPosition = Vector3.zero;

                bossStatusEffectIconsTable.children.Add(debuffIcon.transform);
                bossStatusEffectIconsTable.repositionNow = true;

                debuffIcon.Initialize(debuffType, iconName, duration, permanentDebuff);

                _bossStatusEffectIcons.Add(debuffIcon);
            }
        }
    }

    /// <summary>
    /// Removes a Boss's buff status effect icon.
    /// </summary>
    public void RemoveBossBuffIcon(Buff.BuffType buffType, string iconName)
    {
        // Only the newest matching boss icon is pooled and deactivated, and the loop stops after
        // it.
        if (_bossStatusEffectIcons.Count > 0)
        {
            for (int i = _bossStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_bossStatusEffectIcons[i].BuffType == buffType && _bossStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    StatusEffectIcon_Buff buffIcon = (StatusEffectIcon_Buff)_bossStatusEffectIcons[i];

                    bossStatusEffectIconsTable.children.Remove(buffIcon.transform);
                    _statusEffectIconPool_buffs.Add(buffIcon);
                    _bossStatusEffectIcons.RemoveAt(i);
                    buffIcon.gameObject.SetActive(false);

                    bossStatusEffectIconsTable.repositionNow = true;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes a Boss's debuff status effect icon.
    /// </summary>
    public void RemoveBossDebuffIcon(Debuff.DebuffType debuffType, string iconName)
    {
        if (_bossStatusEffectIcons.Count > 0)
        {
            for (int i = _bossStatusEffectIcons.Count - 1; i > -1; i--)
            {
                if (_bossStatusEffectIcons[i].DebuffType == debuffType && _bossStatusEffectIcons[i].icon.spriteName == iconName)
                {
                    StatusEffectIcon_Debuff debuffIcon = (StatusEffectIcon_Debuff)_bossStatusEffectIcons[i];

                    bossStatusEffectIconsTable.children.Remove(debuffIcon.transform);
                    _statusEffectIconPool_debuffs.Add(debuffIcon);
                    _bossStatusEffectIcons.RemoveAt(i);
                    debuffIcon.gameObject.SetActive(false);

                    bossStatusEffectIconsTable.repositionNow = true;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// This empties the boss list into the shared pools and repositions the boss table once.
    /// </summary>
    public void RemoveAllBossStatusEffectIcons()
    {
        if (_bossStatusEffectIcons.Count > 0)
        {
            for (int i = _bossStatusEffectIcons.Count - 1; i > -1; i--)
            {
                bossStatusEffectIconsTable.children.Remove(_bossStatusEffectIcons[i].transform);

                if (_bossStatusEffectIcons[i] is StatusEffectIcon_Buff)
                {
                    StatusEffectIcon_Buff buffIcon = (StatusEffectIcon_Buff)_bossStatusEffectIcons[i];
                    _statusEffectIconPool_buffs.Add(buffIcon);
                    buffIcon.gameObject.SetActive(false);
                }
                else if (_bossStatusEffectIcons[i] is StatusEffectIcon_Debuff)
                {
                    StatusEffectIcon_Debuff debuffIcon = (StatusEffectIcon_Debuff)_bossStatusEffectIcons[i];
                    _statusEffectIconPool_debuffs.Add(debuffIcon);
                    debuffIcon.gameObject.SetActive(false);
                }
            }
            _bossStatusEffectIcons.Clear();

            bossStatusEffectIconsTable.repositionNow = true;
        }
    }

    /// <summary>
    /// The boss icon table's visibility follows the boss bar. ShowBossHealthBar and
    /// HideBossHealthBar call these methods.
    /// </summary>
    private void ShowBossStatusEffectIcons()
    {
        bossStatusEffectIconsTable.gameObject.SetActive(true);
    }

    private void HideBossStatusEffectIcons()
    {
        bossStatusEffectIconsTable.gameObject.SetActive(false);
    }
    #endregion

    #region Consume bar stuff
    public void ShowConsumeMeter(bool showImmediately)
    {
        // The shown position is Y = 23.5 and the hidden one is Y = -30, with X and Z kept. The
        // animated path kills any slide already running before starting a new one, so only one
        // slide writes the position.
        if (showImmediately)
        {
            consumeSliderParent.transform.localPosition = new Vector3(consumeSliderParent.transform.localPosition.x,
                                                                      23.5f,
                                                                      consumeSliderParent.transform.localPosition.z);
        }
        else
        {
            if (_consumeRoutine != null)
            {
                _consumeRoutine.Kill();
                _consumeRoutine = null;
            }

            _consumeRoutine = ManagedCoroutine.Create(ConsumeMeterRoutine(true));
        }
    }

    /// <summary>
    /// This is the hide counterpart of ShowConsumeMeter, using Y = -30 for both the snap and the
    /// slide.
    /// </summary>
    public void HideConsumeMeter(bool hideImmediately = false)
    {
        if (hideImmediately)
        {
            consumeSliderParent.transform.localPosition = new Vector3(consumeSliderParent.transform.localPosition.x,
                                                                      -30f,
                                                                      consumeSliderParent.transform.localPosition.z);
        }
        else
        {
            if (_consumeRoutine != null)
            {
                _consumeRoutine.Kill();
                _consumeRoutine = null;
            }

            _consumeRoutine = ManagedCoroutine.Create(ConsumeMeterRoutine(false));
        }
    }

    /// <summary>
    /// The value is written directly to the consume slider, with no easing.
    /// </summary>
    public void SetConsumeSliderValue(float sliderVal)
    {
        _consumeSlider.sliderValue = sliderVal;
    }

    /// <summary>
    /// The text is set before either positioning path runs, so it already reads correctly during
    /// the slide. The shown position is Y = 40 and the hidden one is Y = 0.
    /// </summary>
    public void ShowConsumeText(string text, bool showImmediately = false)
    {
        _consumeText.text = text;

        if (showImmediately)
        {
            consumeTextParent.transform.localPosition = new Vector3(consumeTextParent.transform.localPosition.x,
                                                                      40f,
                                                                      consumeTextParent.transform.localPosition.z);
        }
        else
        {
            if (_consumeTextRoutine != null)
            {
                _consumeTextRoutine.Kill();
                _consumeTextRoutine = null;
            }

            _consumeTextRoutine = ManagedCoroutine.Create(ConsumeTextRoutine(true));
        }
    }

    public void HideConsumeText(bool hideImmediately = false)
    {
        if (hideImmediately)
        {
            consumeTextParent.transform.localPosition = new Vector3(consumeTextParent.transform.localPosition.x,
                                                                      0f,
                                                                      consumeTextParent.transform.localPosition.z);
        }
        else
        {
            if (_consumeTextRoutine != null)
            {
                _consumeTextRoutine.Kill();
                _consumeTextRoutine = null;
            }

            _consumeTextRoutine = ManagedCoroutine.Create(ConsumeTextRoutine(false));
        }
    }

    private IEnumerator ConsumeMeterRoutine(bool show)
    {
        // Only Y is eased. X and Z stay as they were when the slide began, and the endPos X and Z
        // are not used.
        float duration = 0.3f; // This should be (CONSUME_METER_DELAY - 0.1f) to avoid weird jump issues on bar retraction.
        Vector3 startPos = consumeSliderParent.transform.localPosition;
        Vector3 tempPos = startPos;
        Vector3 endPos;

        if (show)
            endPos = new Vector3(0f, 23.5f, 0f);
        else
            endPos = new Vector3(0f, -30f, 0f);

        // The remaining time counts down from 0.3, and each frame eases Y from its start position
        // toward endPos.y using EaseOutQuad with the change (end - start). The loop ends on the
        // first frame where the remaining time is no longer positive.
        while (duration > 0f)
        {
            duration -= Time.deltaTime;
            float fuzzyTime = AI.FuzzyLogic.IsItMin(duration, 0f, 0.3f, true);

            tempPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startPos.y, endPos.y - startPos.y, fuzzyTime);
            consumeSliderParent.transform.localPosition = tempPos;

            yield return null;
        }
    }

    private IEnumerator ConsumeTextRoutine(bool show)
    {
        // Same slide as ConsumeMeterRoutine, applied to the consume text between Y = 40 and Y = 0.
        float duration = 0.3f; // This should be (CONSUME_METER_DELAY - 0.1f) to avoid weird jump issues on bar retraction.
        Vector3 startPos = consumeTextParent.transform.localPosition;
        Vector3 tempPos = startPos;
        Vector3 endPos;

        if (show)
            endPos = new Vector3(0f, 40f, 0f);
        else
            endPos = Vector3.zero;

        while (duration > 0f)
        {
            duration -= Time.deltaTime;
            float fuzzyTime = AI.FuzzyLogic.IsItMin(duration, 0f, 0.3f, true);

            tempPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, startPos.y, endPos.y - startPos.y, fuzzyTime);
            consumeTextParent.transform.localPosition = tempPos;

            yield return null;
        }
    }
    #endregion

    #region Task Button Logic
    /// <summary>
    /// At most one pulse routine runs at a time. OnEndFlashMiniQuest is attached to the routine's
    /// onFinished, and turning the flash off kills the routine and clears the reference so a later
    /// flash can start fresh.
    /// </summary>
    public void FlashMiniQuestIcon(bool flash)
    {
        if (flash)
        {
            if (_miniQuestFlashRoutine == null)
            {
                _miniQuestFlashRoutine = ManagedCoroutine.Create(FlashMiniQuestIconRoutine());
                _miniQuestFlashRoutine.onFinished += OnEndFlashMiniQuest;
            }
        }
        else
        {
            if (_miniQuestFlashRoutine != null)
            {
                _miniQuestFlashRoutine.Kill();
                _miniQuestFlashRoutine = null;
            }
        }
    }

    private IEnumerator FlashMiniQuestIconRoutine()
    {
        // flashTime bounces between 0 and 0.8 seconds, so one full bright-and-dim cycle takes 1.6
        // seconds. Only R, G and B change, and alpha keeps the value read when the routine
        // started.
        bool brighten = true;
        float flashTime = 0.0f;
        Color c = miniQuestBG.color;

        while (true)
        {
            if (brighten)
            {
                flashTime += Time.deltaTime;

                if (flashTime >= 0.8f)
                {
                    flashTime = 0.8f;
                    brighten = false;
                }
            }
            else
            {
                flashTime -= Time.deltaTime;

                if (flashTime <= 0.0f)
                {
                    flashTime = 0.0f;
                    brighten = true;
                }
            }

            // R, G and B all receive the same value, so the sprite pulses in gray tones.
            float fuzzyTime = AI.FuzzyLogic.IsItMax(flashTime, 0.0f, 0.8f, true);
            c.r = fuzzyTime;
            c.g = fuzzyTime;
            c.b = fuzzyTime;
            miniQuestBG.color = c;

            yield return null;
        }
    }

    /// <summary>
    /// Whatever the killed flag says, the background returns to DarkDarkGray at 0.625 alpha.
    /// </summary>
    private void OnEndFlashMiniQuest(bool killed)
    {
        Color col = ColorBank.DarkDarkGray;
        col.a = 0.625f;
        miniQuestBG.color = col;
    }

    public void ShowMiniQuestNewLabel()
    {
        miniQuestNewParent.SetActive(true);
    }

    public void HideMiniQuestNewLabel()
    {
        miniQuestNewParent.SetActive(false);
    }
    #endregion

    #region Pounch stuff
    private GameObject _potionParticle = null;
    /// <summary>
    /// The particle is created on the first call and reused after that. It is parented to the
    /// potion collider at the origin, on the collider's layer, with a start size of 0.25 on iPad
    /// and 0.35 elsewhere. Later calls only reactivate it.
    /// </summary>
    public void ShowPotionParticle()
    {
        if (!_potionParticle)
        {
            _potionParticle = ParticleManager.GetInstance().SpawnParticle(Resources.Load("Particles/PotionBottleFull"), potionCollider.transform.position, Quaternion.identity, null);

            if (_potionParticle)
            {
                _potionParticle.transform.parent = potionCollider.transform;
                _potionParticle.transform.localPosition = Vector3.zero;
                _potionParticle.transform.localScale = Vector3.one;
                _potionParticle.transform.localRotation = Quaternion.identity;
                // startSize is set once, at creation, so a later change of device category does
                // not affect an existing particle.
                _potionParticle.GetComponent<ParticleSystem>().startSize = (GameManager.DeviceIsIpad) ? 0.25f : 0.35f;

                _potionParticle.layer = potionCollider.gameObject.layer;
            }
        }
        else if (!_potionParticle.activeSelf)
        {
            _potionParticle.SetActive(true);
        }
    }

    /// <summary>
    /// The particle is deactivated rather than destroyed, so ShowPotionParticle can bring it back.
    /// </summary>
    public void HidePotionParticle()
    {
        if (_potionParticle)
            _potionParticle.SetActive(false);
    }
    #endregion

    #region Treasure cache stuff
    /// <summary>
    /// There is one routine slot per quality, indexed by (int)quality. Any quality passed in must
    /// cast to 0 through 4.
    /// </summary>
    private ManagedCoroutine[] cacheTextAnimateRoutines = new ManagedCoroutine[5];
    /// <summary>
    /// Label scales change between this resting size and the 100 peak below.
    /// </summary>
    private float defaultCacheLabelSize = 25f;
    private float maxCacheLabelSize = 100f;

    /// <summary>
    /// A pulse still running for the same quality is killed first, so rapid calls restart the
    /// animation. A quality with no matching label gets no routine.
    /// </summary>
    public void AnimateLootCacheText(LootManager.ItemQuality quality)
    {
        // kill the existing one
        if (cacheTextAnimateRoutines[(int)quality] != null && cacheTextAnimateRoutines[(int)quality].IsRunning)
        {
            cacheTextAnimateRoutines[(int)quality].Kill();
            cacheTextAnimateRoutines[(int)quality] = null;
        }

        UILabel textLabel = null;

        switch (quality)
        {
            case LootManager.ItemQuality.Magic:
                textLabel = lootCache_magicItemsLabel;
                break;
            case LootManager.ItemQuality.Rare:
                textLabel = lootCache_rareItemsLabel;
                break;
            case LootManager.ItemQuality.Epic:
                textLabel = lootCache_epicItemsLabel;
                break;
            case LootManager.ItemQuality.Legendary:
                textLabel = lootCache_legendaryItemsLabel;
                break;
        }

        // The new routine is stored in that quality's slot so the next call can kill it.
        if (textLabel != null)
        {
            cacheTextAnimateRoutines[(int)quality] = ManagedCoroutine.Create(animateTextRoutine(textLabel, 0.5f));
        }
    }

    private IEnumerator animateTextRoutine(UILabel textLabel, float duration)
    {
        // Over a 0.5-second duration the label grows from 25 to 100 with EaseInCubic for 0.25 s,
        // then shrinks back with EaseOutCubic for 0.25 s. At 0.125 s into the first half, the ease
        // input is 0.5. The Z scale is kept at 0.
        float startTime = Time.time;
        Vector3 tempSize = new Vector3(defaultCacheLabelSize, defaultCacheLabelSize, 0f);
        textLabel.transform.localScale = tempSize;

        while (true)
        {
            tempSize.x = tempSize.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInCubic, defaultCacheLabelSize, maxCacheLabelSize - defaultCacheLabelSize, (Time.time - startTime) / (duration * 0.5f));
            textLabel.transform.localScale = tempSize;

            yield return null;

            // The exit check comes after the yield, so each half runs at least one frame, and its
            // last frame can use an ease input just above 1.
            if (Time.time - startTime >= duration * 0.5f)
                break;
        }

        // The clock restarts for the second half. The snap to 25 after it guarantees the resting
        // size whatever the last eased value was.
        startTime = Time.time;

        while (true)
        {
            tempSize.x = tempSize.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutCubic, maxCacheLabelSize, defaultCacheLabelSize - maxCacheLabelSize, (Time.time - startTime) / (duration * 0.5f));
            textLabel.transform.localScale = tempSize;

            yield return null;

            if (Time.time - startTime >= duration * 0.5f)
                break;
        }

        textLabel.transform.localScale = new Vector3(defaultCacheLabelSize, defaultCacheLabelSize, 0f);
    }

    /// <summary>
    /// For each quality, a count below 1 hides both the background and the label. Otherwise the
    /// count is written and both are shown. The enabled flag is written only when it actually
    /// changes.
    /// </summary>
    public void UpdateLootCacheCount()
    {
        // update magic
        if (ActorManager.Player.lootCache.numMagicItems < 1)
        {
            if (lootCache_magicBG.enabled)
                lootCache_magicBG.enabled = false;

            if (lootCache_magicItemsLabel.enabled)
                lootCache_magicItemsLabel.enabled = false;
        }
        else
        {
            lootCache_magicItemsLabel.text = ActorManager.Player.lootCache.numMagicItems.ToString("N0");

            if (!lootCache_magicBG.enabled)
                lootCache_magicBG.enabled = true;

            if (!lootCache_magicItemsLabel.enabled)
                lootCache_magicItemsLabel.enabled = true;
        }

        if (ActorManager.Player.lootCache.numRareItems < 1)
        {
            if (lootCache_rareBG.enabled)
                lootCache_rareBG.enabled = false;

            if (lootCache_rareItemsLabel.enabled)
                lootCache_rareItemsLabel.enabled = false;
        }
        else
        {
            lootCache_rareItemsLabel.text = ActorManager.Player.lootCache.numRareItems.ToString("N0");

            if (!lootCache_rareBG.enabled)
                lootCache_rareBG.enabled = true;

            if (!lootCache_rareItemsLabel.enabled)
                lootCache_rareItemsLabel.enabled = true;
        }

        if (ActorManager.Player.lootCache.numEpicItems < 1)
        {
            if (lootCache_epicBG.enabled)
                lootCache_epicBG.enabled = false;

            if (lootCache_epicItemsLabel.enabled)
                lootCache_epicItemsLabel.enabled = false;
        }
        else
        {
            lootCache_epicItemsLabel.text = ActorManager.Player.lootCache.numEpicItems.ToString("N0");

            if (!lootCache_epicBG.enabled)
                lootCache_epicBG.enabled = true;

            if (!lootCache_epicItemsLabel.enabled)
                lootCache_epicItemsLabel.enabled = true;
        }

        if (ActorManager.Player.lootCache.numLegendaryItems < 1)
        {
            if (lootCache_legendaryBG.enabled)
                lootCache_legendaryBG.enabled = false;

            if (lootCache_legendaryItemsLabel.enabled)
                lootCache_legendaryItemsLabel.enabled = false;
        }
        else
        {
            lootCache_legendaryItemsLabel.text = ActorManager.Player.lootCache.numLegendaryItems.ToString("N0");

            if (!lootCache_legendaryBG.enabled)
                lootCache_legendaryBG.enabled = true;

            if (!lootCache_legendaryItemsLabel.enabled)
                lootCache_legendaryItemsLabel.enabled = true;
        }
    }

    /// <summary>
    /// The reveal menu opens only when the cache holds items. An empty cache shows an informative
    /// message instead.
    /// </summary>
    private void UnlockLoot()
    {
        if (ActorManager.Player.lootCache.numItemsInCache > 0)
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.RevealLootNow);
        else
            InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative17"), null, string.Empty, 1f);
    }
    #endregion

    #region Daily Rewards stuff
    /// <summary>
    /// The daily reward menu is pushed with no state check of its own.
    /// </summary>
    private void DailyRewards()
    {
        InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.DailyReward);
    }

    /// <summary>
    /// This uses realtimeSinceStartup, so pausing and time scaling do not slow it. The label
    /// refreshes on the first frame and then about once a second, and the delay resets to 1 rather
    /// than carrying over any overshoot.
    /// </summary>
    private IEnumerator DailyRewardTimerRoutine()
    {
        float delay = 0f;
        float previousTickTime = Time.realtimeSinceStartup;

        while (true)
        {
            if (delay <= 0f)
            {
                delay = 1f;
                UpdateDailyRewardLabel();
            }

            delay -= (Time.realtimeSinceStartup - previousTickTime);
            previousTickTime = Time.realtimeSinceStartup;

            yield return null;
        }
    }

    /// <summary>
    /// Without a server time sync, the label shows a fixed notice. Otherwise the remaining time
    /// until the next reward decides the text, and 0.01 seconds or less counts as available.
    /// </summary>
    private void UpdateDailyRewardLabel()
    {
        if (!TimeManager.successfullySyncedWithServer)
        {
            dailyRewardTimerLabel.text = "[FFFF00]NO CONNECTION[-]";
        }
        else
        {
            System.TimeSpan rewardTimeRemaining = ActorManager.Player.PlayerStats.NextDailyReward.Subtract(TimeManager.currentTime);

            if (rewardTimeRemaining.TotalSeconds <= 0.01f)
            {
                dailyRewardTimerLabel.text = "[00FF00]AVAILABLE[-]";
            }
            else
            {
                // Only the hours, minutes and seconds components are shown. For example, 1 day
                // 2:03:04 displays as "02:03:04".
                dailyRewardTimerLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", rewardTimeRemaining.Hours, rewardTimeRemaining.Minutes, rewardTimeRemaining.Seconds);
            }
        }
    }
    #endregion

    #region Skip Tutorial logic
    public bool ShowSkipTutorialButton
    {
        get
        {
            // The skip option appears only on Normal difficulty, and only from the approach town
            // quest objective up to, but not including, entering the first jungle level.
            return Constants.gameDifficulty == Constants.Difficulty.NORMAL
                && QuestManager.currentQuestObjective >= QuestManager.QuestObjective.APPROACH_TOWN
                && QuestManager.currentQuestObjective < QuestManager.QuestObjective.ENTER_JUNGLE_LVL_01_01;
        }
    }

    /// <summary>
    /// Nothing happens while a generic menu is open. Otherwise the game is paused until either
    /// confirmation callback resumes it.
    /// </summary>
    private void SkipTutorial()
    {
        if (!InterfaceManager.genericMenuIsOpen)
        {
            GameManager.PauseGame();
            InterfaceManager.GetInstance().ShowConfirmationMenu("Do want to skip the tutorial, in its entirety, and begin playing on your own?\n\n" + Localization.instance.Get("confirmation12"), ConfirmSkipTutorial, CancelSkipTutorial, "Skip Tutorial", "Cancel");
        }
    }

    /// <summary>
    /// This moves the current and checkpoint objectives to ENTER_JUNGLE_LVL_03 and adds waypoints
    /// for the first two jungle levels before saving. The save has to come after these changes so
    /// that the local reload and game reload pick them up.
    /// </summary>
    private void ConfirmSkipTutorial()
    {
        GameManager.ResumeGame();

        QuestManager.currentQuestObjective = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_03;
        QuestManager.checkpointObjective_normal = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_03;
        ActorManager.Player.AddLevelWaypoint(Constants.JUNGLE_01);
        ActorManager.Player.AddLevelWaypoint(Constants.JUNGLE_02);

        // Cloud data is turned off and loaded info cleared before the save, so the reload reads
        // the local save just written.
        SaveData.useCloudData = false;
        SaveData.ClearAllLoadedInfo();
        SaveData.Save(true, true);
        SaveData.LoadFromLocal();
        GameManager.ReloadGame();
    }

    private void CancelSkipTutorial()
    {
        GameManager.ResumeGame();
    }
    #endregion

    #region Getters
    /// <summary>
    /// This exposes the VirtualJoystick cached by Initialize. It is null before Initialize runs.
    /// </summary>
    public VirtualJoystick Joystick { get { return _joystickReceiver; } }

    /// <summary>
    /// This returns true with no condition, so every piece gated on it is shown whenever EnableAll
    /// or ShowPieces runs.
    /// </summary>
    public bool CharacterStatusUnlocked
    {
        get { return true; }
    }

    public bool PotionUnlocked
    {
        // The potion button appears only after the use potion objective is passed. The other
        // unlocks turn on at their objective.
        get { return QuestManager.currentQuestObjective > QuestManager.QuestObjective.USE_POTION; }
    }

    public bool MinimapUnlocked
    {
        get { return true; }
    }

    /// <summary>
    /// These gates compare QuestObjective values with &gt;= or &gt;, so they depend on the declared
    /// order of that enum.
    /// </summary>
    public bool MiniQuestsUnlocked
    {
        get { return QuestManager.currentQuestObjective >= QuestManager.QuestObjective.OPEN_MINIQUEST_MENU; }
    }

    public bool TownPortalUnlocked
    {
        get { return QuestManager.currentQuestObjective >= QuestManager.QuestObjective.USE_TOWN_PORTAL; }
    }

    public bool ConsumeUnlocked
    {
        get { return QuestManager.currentQuestObjective >= QuestManager.QuestObjective.USE_CONSUME; }
    }

    public bool JoystickUnlocked
    {
        get { return QuestManager.currentQuestObjective > QuestManager.QuestObjective.FIRST_PLAY; }
    }

    public bool BasicAttackUnlocked
    {
        // This holds for any objective at or after FIRST_PLAY. JoystickUnlocked needs an objective after
        // FIRST_PLAY.
        get { return QuestManager.currentQuestObjective >= QuestManager.QuestObjective.FIRST_PLAY; }
    }

    /// <summary>
    /// This uses the same gate as BasicAttackUnlocked, so all four ability buttons appear together.
    /// </summary>
    public bool AbilitiesUnlocked
    {
        get { return QuestManager.currentQuestObjective >= QuestManager.QuestObjective.FIRST_PLAY; }
    }
    #endregion

    #region Component Accessors
    /// <summary>
    /// Both lists are created in Initialize and are null before it runs. They hold the icons
    /// currently shown in each table, in the order they were added.
    /// </summary>
    private System.Collections.Generic.List<StatusEffectIcon> _playerStatusEffectIcons;
    private System.Collections.Generic.List<StatusEffectIcon> _bossStatusEffectIcons;

    /// <summary>
    /// These pools are shared by the player and boss tables. Released icons are deactivated and
    /// kept here for the Add methods to reuse.
    /// </summary>
    private System.Collections.Generic.List<StatusEffectIcon_Buff> _statusEffectIconPool_buffs;
    private System.Collections.Generic.List<StatusEffectIcon_Debuff> _statusEffectIconPool_debuffs;

    private VirtualJoystick _joystickReceiver;
    private AbilityButton[] _abilButtons;
    #endregion

    /// <summary>
    /// This starts at -1 so the first UpdateStaminaBars call writes the count label.
    /// </summary>
    private int _lastStamina = -1;

    #region Component value trackers
    /// <summary>
    /// These are the targets Tick eases the sliders toward. The setters floor them at 0.01.
    /// </summary>
    private float _healthValue;
    private float _energyValue;
    /// <summary>
    /// This holds the last truncated energy written to the label, and it starts at 0.
    /// </summary>
    private int _prevEnergy = 0;
    private float _xpValue;
    private float _castValue;
    private float _bossHealthValue;

    /// <summary>
    /// Each handle is kept so that a new fade, slide or pulse can kill the one already running
    /// before replacing it.
    /// </summary>
    private ManagedCoroutine _bossHealthBarRoutine;
    private ManagedCoroutine _consumeRoutine;
    private ManagedCoroutine _consumeTextRoutine;
    private UILabel _consumeText;
    private UISlider _consumeSlider;
    private ManagedCoroutine _miniQuestFlashRoutine;
    #endregion

    /// <summary>
    /// This is the seconds left before UpdateStaminaRoutine next refreshes the stamina labels.
    /// UpdateStaminaBars resets it to 1 on every call.
    /// </summary>
    private float _staminaUpdateTime;
    private const float TIMER_UPDATE_INTERVAL = 1f;

    //the position of the currency transform relative to stamina being displayed on the HUD
    private const float CURRENCY_POS_STAMINA = 42.76172f;
    //the position of the currency transform relative to stamina NOT being displayed on the HUD
    private const float CURRENY_POS_NO_STAMINA = -5.683594f;
}
