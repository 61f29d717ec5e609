using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterfaceManager : MonoBehaviour
{
	private const int SCROLLING_COMBAT_TEXT_BLOCK_SIZE = 5;
	private const int ENEMY_HEALTH_BAR_BLOCK_SIZE = 3;
	
	private static InterfaceManager _instance;
	
	#region Scrolling Combat Text
	private Stack<ScrollingCombatText> _scrollingCombatTextPool;
	/// <summary>
	/// Keyed by the GameObject name of the actor the text shows above.
	/// </summary>
	private Dictionary<string, CombatTextContainer> _activeCombatTextDict; // key = method to retrieve = showAbove.name
	
	private Object _scrollingCombatTextResource
	{
		get
		{
			return ResourceManager.GetResource("GUI/ScrollingCombatText");
		}
	}
	
	public class CombatTextContainer
	{
		public List<ScrollingCombatText> activeCombatText;
		
		public CombatTextContainer()
		{
			activeCombatText = new List<ScrollingCombatText>();
		}
	}
	#endregion
	
	#region Enemy Health Bars
	private List<EnemyHealthBar> _enemyHealthBarPool;
	private Dictionary<string, EnemyHealthBar> _activeEnemyHealthBars;
	private List<string> _enemiesToRemoveHealthBarsFrom;
	
	private Object _enemyHealthBarResource
	{
		get
		{
			return ResourceManager.GetResource("GUI/EnemyHealthBar");
		}
	}
	#endregion
	
	#region Alerts
	public Alert questAlert;
	public Alert saveAlert;
	#endregion
	
	#region Menus
	private Stack<BaseMenu> _menuStack;
	private BaseMenu _currentMenu;
	
	public DelegateBank.Void_NoParam OnCurrentMenuClosed;
	
	// UI object references
	HeadsUpDisplay _HUD;
	CutSceneHeadsUpDisplay _cutSceneHUD;
	MainMenu _mainMenuInstance;
	QuestMenu _questMenuInstance;
	OptionsMenu _optionsMenuInstance;
	MapMenu _mapMenuInstance;
	GemMenu _gemMenuInstance;
	EquipmentMenu _equipmentMenuInstance;
	AbilityMenu _abilityMenuInstance;
	VendorMenu_Gypsy _vendorMenuGypsyInstance;
	VendorMenu_Blacksmith _vendorMenuBlacksmithInstance;
	VendorMenu_Merchant _vendorMenuMerchantInstance;
	VendorMenu_InApp _vendorMenuInAppInstance;
	ConfirmationMenu _confirmationMenuInstance;
	ArmorReforgeConfirmationMenu _armorReforgeConfirmationMenuInstance;
	InformativeMenu _informativeMenuInstance;
	DeathMenu _deathMenuInstance;
	WaypointMenu _waypointMenuInstance;
	StatsMenu _statMenuInstance;
	MiniQuestMenu _miniQuestMenu;
	ClaimLootCacheMenu _claimLootCacheMenu;
	LevelCompleteMenu _levelCompleteMenu;
	InAppMenu_Dynamic _inAppMenu_dynamic;
	RevealNowMenu _revealLootNowMenu;
	ExitLevelMenu _exitLevelMenu;
    GooglePlayMenu _googlePlayMenu;
    SyncConflictMenu _syncConflictMenu;
	DailyRewardMenu _dailyRewardMenu;
    RefillStaminaMenu _refillStaminaMenu;
	ArenaMenu _arenaMenu;
	PvpArenaMenu _pvpArenaMenu;
	PvpArenaEndMatchMenu _pvpArenaEndMatchMenu;
	
	private bool _updateStatsPage;
	
	public InterfaceManager.MenuType currentMenuType { get; private set; }
	public InterfaceManager.MenuType previousMenuType { get; private set; }
	public InterfaceManager.MenuType pendingMenuType { get; private set; }
	
	/// <summary>
	/// The waypoint menu is treated as not blocking the joystick, like having no menu.
	/// </summary>
	public static bool ShouldBlockJoystick
	{
		get
		{
			return _instance != null && _instance.currentMenuType != MenuType.None && _instance.currentMenuType != MenuType.Waypoint;
		}
	}
	
	private UnityEngine.Object _loadingPanelResource
	{
		get
		{
			return ResourceManager.GetResource("GUI/Menus/LoadingPanel");
		}
	}
	
	public int numActiveMenus
	{
		get
		{
			return (_menuStack != null) ? _menuStack.Count : 0;
		}
	}
	
	public BaseMenu currentMenu
	{
		get
		{
			return this._currentMenu;
		}
	}
	
	public HeadsUpDisplay HUD
	{
		get
		{
			return this._HUD;
		}
	}
	
	public CutSceneHeadsUpDisplay cutSceneHUD
	{
		get
		{
			// Unity's overloaded bool test also catches a destroyed HUD, so this rebuilds it after
			// a scene unload as well as on first access.
			if (!_cutSceneHUD)
			{
				// We're accessing the cut scene HUD before it's been initialized (this should happen during HUD initialization, but just in case...)
				
				// First hit the FindObject -- only likely to happen if another class is trying to access this before the HUD has been initialized
				_cutSceneHUD = (CutSceneHeadsUpDisplay)FindObjectOfType(typeof(CutSceneHeadsUpDisplay));
				
				if (!_cutSceneHUD)
				{
					_cutSceneHUD = ((GameObject)Instantiate(Resources.Load("GUI/CutScenes/CutSceneHUD"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<CutSceneHeadsUpDisplay>();
				}
				
				// Reparented under the manager, and scale reset because reparenting keeps the
				// world scale. This applies to all lazily created menus below.
				_cutSceneHUD.transform.parent = this.transform;
				_cutSceneHUD.transform.localScale = Vector3.one;
				_cutSceneHUD.Initialize();
			}
			
			return _cutSceneHUD;
		}
	}
	
	/// <summary>
	/// All menu properties below follow one pattern. Use the cached instance if it is alive,
	/// otherwise find one in the scene, otherwise instantiate the prefab at the dead zone. Then
	/// parent it to the manager and set up the instance.
	/// </summary>
	public MainMenu mainMenu
	{
		get
		{
			if (!_mainMenuInstance)
			{
				// We're accessing the main menu before it's been initialized (this should happen at game start.. this is likely because the main menu has been destroyed)
				
				// First hit the FindObject
				_mainMenuInstance = (MainMenu)FindObjectOfType(typeof(MainMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_mainMenuInstance)
				{
					_mainMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/MainMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<MainMenu>();
				}
				
				_mainMenuInstance.transform.parent = this.transform;
				_mainMenuInstance.transform.localScale = Vector3.one;
				_mainMenuInstance.Initialize();
			}
			
			return _mainMenuInstance;
		}
	}
	
	public OptionsMenu optionsMenu
	{
		get
		{
			if (!_optionsMenuInstance)
			{
				// We're accessing the options menu before it's been initialized (this should happen at game start.. this is likely because the options menu has been destroyed)
				
				// First hit the FindObject
				_optionsMenuInstance = (OptionsMenu)FindObjectOfType(typeof(OptionsMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_optionsMenuInstance)
				{
					_optionsMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/Options/OptionsMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<OptionsMenu>();
				}
				
				_optionsMenuInstance.transform.parent = this.transform;
				_optionsMenuInstance.transform.localScale = Vector3.one;
				_optionsMenuInstance.Initialize();
			}
			
			return _optionsMenuInstance;
		}
	}
	
	public MapMenu mapMenu
	{
		get
		{
			if (!_mapMenuInstance)
			{
				// We're accessing the map menu before it's been initialized (this should happen at game start.. this is likely because the map menu has been destroyed)
				
				// First hit the FindObject
				_mapMenuInstance = (MapMenu)FindObjectOfType(typeof(MapMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_mapMenuInstance)
				{
					_mapMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/MapMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<MapMenu>();
				}
				
				_mapMenuInstance.transform.parent = this.transform;
				_mapMenuInstance.transform.localScale = Vector3.one;
				_mapMenuInstance.Initialize();
			}
			
			return _mapMenuInstance;
		}
	}
	
	public GemMenu gemMenu
	{
		get
		{
			if (!_gemMenuInstance)
			{
				// We're accessing the gem menu before it's been initialized (this should happen at game start.. this is likely because the gem menu has been destroyed)
				
				// First hit the FindObject
				_gemMenuInstance = (GemMenu)FindObjectOfType(typeof(GemMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_gemMenuInstance)
				{
					_gemMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/GemMenu/GemsMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<GemMenu>();
				}
				
				_gemMenuInstance.transform.parent = this.transform;
				_gemMenuInstance.transform.localScale = Vector3.one;
				_gemMenuInstance.Initialize();
			}
			
			return _gemMenuInstance;
		}
	}
	
	public EquipmentMenu equipmentMenu
	{
		get
		{
			if (!_equipmentMenuInstance)
			{
				// We're accessing the equipment menu before it's been initialized (this should happen at game start.. this is likely because the equipment menu has been destroyed)
				
				// First hit the FindObject
				_equipmentMenuInstance = (EquipmentMenu)FindObjectOfType(typeof(EquipmentMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_equipmentMenuInstance)
				{
					_equipmentMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/EquipmentMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<EquipmentMenu>();
				}
				
				_equipmentMenuInstance.transform.parent = this.transform;
				_equipmentMenuInstance.transform.localScale = Vector3.one;
				_equipmentMenuInstance.Initialize();
			}
			
			return _equipmentMenuInstance;
		}
	}
	
	public AbilityMenu abilityMenu
	{
		get
		{
			if (!_abilityMenuInstance)
			{
				// We're accessing the ability menu before it's been initialized (this should happen at game start.. this is likely because the ability menu has been destroyed)
				
				// First hit the FindObject
				_abilityMenuInstance = (AbilityMenu)FindObjectOfType(typeof(AbilityMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_abilityMenuInstance)
				{
					_abilityMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/AbilityMenu/AbilitiesMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<AbilityMenu>();
				}
				
				_abilityMenuInstance.transform.parent = this.transform;
				_abilityMenuInstance.transform.localScale = Vector3.one;
				_abilityMenuInstance.Initialize();
			}
			
			return _abilityMenuInstance;
		}
	}
	
	public VendorMenu_Blacksmith vendorMenu_Blacksmith
	{
		get
		{
			if (!_vendorMenuBlacksmithInstance)
			{
				// We're accessing the blacksmith vendor menu before it's been initialized (this should happen at game start.. this is likely because the blacksmith vendor menu has been destroyed)
				
				// First hit the FindObject
				_vendorMenuBlacksmithInstance = (VendorMenu_Blacksmith)FindObjectOfType(typeof(VendorMenu_Blacksmith));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_vendorMenuBlacksmithInstance)
				{
					_vendorMenuBlacksmithInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/VendorMenu/Blacksmith/VendorMenu_Blacksmith"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<VendorMenu_Blacksmith>();
				}
				
				_vendorMenuBlacksmithInstance.transform.parent = this.transform;
				_vendorMenuBlacksmithInstance.transform.localScale = Vector3.one;
				_vendorMenuBlacksmithInstance.Initialize();
			}
			
			return _vendorMenuBlacksmithInstance;
		}
	}
	
	public VendorMenu_Gypsy vendorMenu_Gypsy
	{
		get
		{
			if (!_vendorMenuGypsyInstance)
			{
				// We're accessing the gypsy vendor menu before it's been initialized (this should happen at game start.. this is likely because the gypsy vendor menu has been destroyed)
				
				// First hit the FindObject
				_vendorMenuGypsyInstance = (VendorMenu_Gypsy)FindObjectOfType(typeof(VendorMenu_Gypsy));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_vendorMenuGypsyInstance)
				{
					_vendorMenuGypsyInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/VendorMenu/Gypsy/VendorMenu_Gypsy"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<VendorMenu_Gypsy>();
				}
				
				_vendorMenuGypsyInstance.transform.parent = this.transform;
				_vendorMenuGypsyInstance.transform.localScale = Vector3.one;
				_vendorMenuGypsyInstance.Initialize();
			}
			
			return _vendorMenuGypsyInstance;
		}
	}
	
	public VendorMenu_Merchant vendorMenu_Merchant
	{
		get
		{
			if (!_vendorMenuMerchantInstance)
			{
				// We're accessing the merchant vendor menu before it's been initialized (this should happen at game start.. this is likely because the merchant vendor menu has been destroyed)
				
				// First hit the FindObject
				_vendorMenuMerchantInstance = (VendorMenu_Merchant)FindObjectOfType(typeof(VendorMenu_Merchant));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_vendorMenuMerchantInstance)
				{
					_vendorMenuMerchantInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/VendorMenu/Merchant/VendorMenu_Merchant"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<VendorMenu_Merchant>();
				}
				
				_vendorMenuMerchantInstance.transform.parent = this.transform;
				_vendorMenuMerchantInstance.transform.localScale = Vector3.one;
				_vendorMenuMerchantInstance.Initialize();
			}
			
			return _vendorMenuMerchantInstance;
		}
	}

	public VendorMenu_InApp vendorMenu_InApp
	{
		get
		{
			if (!_vendorMenuInAppInstance)
			{
				// We're accessing the inApp vendor menu before it's been initialized (this should happen at game start.. this is likely because the inApp vendor menu has been destroyed)
				
				// First hit the FindObject
                _vendorMenuInAppInstance = (VendorMenu_InApp)FindObjectOfType(typeof(VendorMenu_InApp));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_vendorMenuInAppInstance)
				{
					_vendorMenuInAppInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/VendorMenu/InApp/VendorMenu_InApp"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<VendorMenu_InApp>();
				}
				
				_vendorMenuInAppInstance.transform.parent = this.transform;
				_vendorMenuInAppInstance.transform.localScale = Vector3.one;
				_vendorMenuInAppInstance.Initialize();
			}
			
			return _vendorMenuInAppInstance;
		}
	}

	public ConfirmationMenu confirmationMenu
	{
		get
		{
			if (!_confirmationMenuInstance)
			{
				// We're accessing the confirmation menu before it's been initialized (this should happen at game start.. this is likely because the confirmation menu has been destroyed)
				
				// First hit the FindObject
				_confirmationMenuInstance = (ConfirmationMenu)FindObjectOfType(typeof(ConfirmationMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_confirmationMenuInstance)
				{
					_confirmationMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/GenericMenus/ConfirmationMenu_Scrollable"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ConfirmationMenu>();
				}
				
				_confirmationMenuInstance.transform.parent = this.transform;
				_confirmationMenuInstance.transform.localScale = Vector3.one;
				_confirmationMenuInstance.Initialize();
			}
			
			return _confirmationMenuInstance;
		}
	}
	
	public InformativeMenu informativeMenu
	{
		get
		{
			if (!_informativeMenuInstance)
			{
				// We're accessing the informative menu before it's been initialized (this should happen at game start.. this is likely because the informative menu has been destroyed)
				
				// First hit the FindObject
				_informativeMenuInstance = (InformativeMenu)FindObjectOfType(typeof(InformativeMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_informativeMenuInstance)
				{
					_informativeMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/GenericMenus/InformativeMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<InformativeMenu>();
				}

				_informativeMenuInstance.transform.parent = this.transform;
				_informativeMenuInstance.transform.localScale = Vector3.one;
				_informativeMenuInstance.Initialize();
			}
			
			return _informativeMenuInstance;
		}
	}
	
	public DeathMenu deathMenu
	{
		get
		{
			if (!_deathMenuInstance)
			{
				// We're accessing the death menu before it's been initialized (this should happen at game start.. this is likely because the death menu has been destroyed)
				
				// First hit the FindObject
				_deathMenuInstance = (DeathMenu)FindObjectOfType(typeof(DeathMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_deathMenuInstance)
				{
					_deathMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/DeathMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<DeathMenu>();
				}
				
				_deathMenuInstance.transform.parent = this.transform;
				// Unlike most menu getters, this one does not call Initialize.
				_deathMenuInstance.transform.localScale = Vector3.one;
			}
			
			return _deathMenuInstance;
		}
	}
	
	public WaypointMenu waypointMenu
	{
		get
		{
			if (!_waypointMenuInstance)
			{
				// We're accessing the waypoint menu before it's been initialized (this should happen at game start.. this is likely because the waypoint menu has been destroyed)
				
				// First hit the FindObject
				_waypointMenuInstance = (WaypointMenu)FindObjectOfType(typeof(WaypointMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_waypointMenuInstance)
				{
					_waypointMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/WaypointMenu/WaypointMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<WaypointMenu>();
				}
				
				_waypointMenuInstance.transform.parent = this.transform;
				_waypointMenuInstance.transform.localScale = Vector3.one;
				_waypointMenuInstance.Initialize();
			}
			
			return _waypointMenuInstance;
		}
	}
	
	public StatsMenu statsMenu
	{
		get
		{
			if (!_statMenuInstance)
			{
				// We're accessing the stat menu before it's been initialized (this should happen at game start.. this is likely because the stat menu has been destroyed)
				
				// First hit the FindObject
				_statMenuInstance = (StatsMenu)FindObjectOfType(typeof(StatsMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_statMenuInstance)
				{
					_statMenuInstance = ((GameObject)Instantiate(Resources.Load("GUI/Menus/StatsMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<StatsMenu>();
				}
				
				_statMenuInstance.transform.parent = this.transform;
				_statMenuInstance.transform.localScale = Vector3.one;
				_statMenuInstance.Initialize();
			}
			
			return _statMenuInstance;
		}
	}
	
	public MiniQuestMenu miniQuestMenu
	{
		get
		{
			if (!_miniQuestMenu)
			{
				// We're accessing the mini quest menu before it's been initialized (this should happen at game start.. this is likely because the mini quest menu has been destroyed)
				
				// First hit the FindObject
				_miniQuestMenu = (MiniQuestMenu)FindObjectOfType(typeof(MiniQuestMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_miniQuestMenu)
				{
					_miniQuestMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/MiniQuests/MiniQuestMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<MiniQuestMenu>();
				}
				
				_miniQuestMenu.transform.parent = this.transform;
				_miniQuestMenu.transform.localScale = Vector3.one;
				_miniQuestMenu.Initialize();
			}
			
			return _miniQuestMenu;
		}
	}
	public ClaimLootCacheMenu claimLootCacheMenu
	{
		get
		{
			if (!_claimLootCacheMenu)
			{
				// We're accessing the claim loot cache menu before it's been initialized (this should happen at game start.. this is likely because the claim loot cache menu has been destroyed)
				
				// First hit the FindObject
				_claimLootCacheMenu = (ClaimLootCacheMenu)FindObjectOfType(typeof(ClaimLootCacheMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_claimLootCacheMenu)
				{
					_claimLootCacheMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/ClaimLootCacheMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ClaimLootCacheMenu>();
				}
				
				_claimLootCacheMenu.transform.parent = this.transform;
				// Initialize is not called here.
				_claimLootCacheMenu.transform.localScale = Vector3.one;
			}
			
			return _claimLootCacheMenu;
		}
	}
	
	public LevelCompleteMenu levelCompleteMenu
	{
		get
		{
			if (!_levelCompleteMenu)
			{
				// We're accessing the level complete menu before it's been initialized (this should happen at game start.. this is likely because the level complete menu has been destroyed)
				
				// First hit the FindObject
				_levelCompleteMenu = (LevelCompleteMenu)FindObjectOfType(typeof(LevelCompleteMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_levelCompleteMenu)
				{
					_levelCompleteMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/LevelCompleteMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<LevelCompleteMenu>();
				}
				
				_levelCompleteMenu.transform.parent = this.transform;
				// Initialize is not called here.
				_levelCompleteMenu.transform.localScale = Vector3.one;
			}
			
			return _levelCompleteMenu;
		}
	}
	
	public ExitLevelMenu exitLevelMenu
	{
		get
		{
			if (!_exitLevelMenu)
			{
				// We're accessing the exit level menu before it's been initialized (this should happen at game start.. this is likely because the exit level menu has been destroyed)
				
				// First hit the FindObject
				_exitLevelMenu = (ExitLevelMenu)FindObjectOfType(typeof(ExitLevelMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_exitLevelMenu)
				{
					_exitLevelMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/ExitLevelMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ExitLevelMenu>();
				}
				
				_exitLevelMenu.transform.parent = this.transform;
				// Initialize is not called here.
				_exitLevelMenu.transform.localScale = Vector3.one;
			}
			
			return _exitLevelMenu;
		}
	}
	
	public InAppMenu_Dynamic inAppMenu_dynamic
	{
		get
		{
			if (!_inAppMenu_dynamic)
			{
				// We're accessing the dynamic inApp menu before it's been initialized (this should happen at game start.. this is likely because the dynamic inApp menu has been destroyed)
				
				// First hit the FindObject
				_inAppMenu_dynamic = (InAppMenu_Dynamic)FindObjectOfType(typeof(InAppMenu_Dynamic));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_inAppMenu_dynamic)
				{
					_inAppMenu_dynamic = ((GameObject)Instantiate(Resources.Load("GUI/Menus/InAppMenu_Dynamic"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<InAppMenu_Dynamic>();
				}
				
				_inAppMenu_dynamic.transform.parent = this.transform;
				// Initialize is not called here.
				_inAppMenu_dynamic.transform.localScale = Vector3.one;
			}
			
			return _inAppMenu_dynamic;
		}
	}
	
	public RevealNowMenu revealLootNowMenu
	{
		get
		{
			if (!_revealLootNowMenu)
			{
				// We're accessing the reveal loot now menu before it's been initialized (this should happen at game start.. this is likely because the reveal loot now menu has been destroyed)
				
				// First hit the FindObject
				_revealLootNowMenu = (RevealNowMenu)FindObjectOfType(typeof(RevealNowMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_revealLootNowMenu)
				{
					_revealLootNowMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/RevealLootNowMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<RevealNowMenu>();
				}
				
				_revealLootNowMenu.transform.parent = this.transform;
				// Initialize is not called here.
				_revealLootNowMenu.transform.localScale = Vector3.one;
			}
			
			return _revealLootNowMenu;
		}
	}

    public GooglePlayMenu googlePlayMenu
    {
        get
        {
            if (!_googlePlayMenu)
            {
                // We're accessing the google play menu before it's been initialized (this should happen at game start.. this is likely because the google play menu has been destroyed)

                // First hit the FindObject
                _googlePlayMenu = (GooglePlayMenu)FindObjectOfType(typeof(GooglePlayMenu));

                // If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
                if (!_googlePlayMenu)
                {
                    _googlePlayMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/GooglePlayMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<GooglePlayMenu>();
                }

                _googlePlayMenu.transform.parent = this.transform;
                _googlePlayMenu.transform.localScale = Vector3.one;
                _googlePlayMenu.Initialize();
            }

            return _googlePlayMenu;
        }
    }

    public SyncConflictMenu syncConflictMenu
    {
        get
        {
            if (!_syncConflictMenu)
            {
                // We're accessing the sync conflict menu before it's been initialized (this should happen at game start.. this is likely because the sync conflict menu has been destroyed)

                // First hit the FindObject
                _syncConflictMenu = (SyncConflictMenu)FindObjectOfType(typeof(SyncConflictMenu));

                // If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
                if (!_syncConflictMenu)
                {
                    _syncConflictMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/SyncConflictMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<SyncConflictMenu>();
                }

                // This menu is parented to the manager's parent, not to the manager itself.
                _syncConflictMenu.transform.parent = this.transform.parent;
                _syncConflictMenu.transform.localScale = Vector3.one;
                _syncConflictMenu.Initialize();
            }

            return _syncConflictMenu;
        }
    }
	
	public DailyRewardMenu dailyRewardMenu
    {
        get
        {
            if (!_dailyRewardMenu)
            {
                // We're accessing the daily reward menu before it's been initialized (this should happen at game start.. this is likely because the daily reward menu has been destroyed)

                // First hit the FindObject
                _dailyRewardMenu = (DailyRewardMenu)FindObjectOfType(typeof(DailyRewardMenu));

                // If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
                if (!_dailyRewardMenu)
                {
                    _dailyRewardMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/DailyRewardMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<DailyRewardMenu>();
                }

                _dailyRewardMenu.transform.parent = this.transform;
                _dailyRewardMenu.transform.localScale = Vector3.one;
                _dailyRewardMenu.Initialize();
            }

            return _dailyRewardMenu;
        }
    }
	
	public RefillStaminaMenu refillStaminaMenu
    {
        get
        {
            if (!_refillStaminaMenu)
            {
                // We're accessing the refill stamina menu before it's been initialized (this should happen at game start.. this is likely because the refill stamina menu has been destroyed)

                // First hit the FindObject
                _refillStaminaMenu = (RefillStaminaMenu)FindObjectOfType(typeof(RefillStaminaMenu));

                // If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
                if (!_refillStaminaMenu)
                {
                    _refillStaminaMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/RefillStaminaMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<RefillStaminaMenu>();
                }

                _refillStaminaMenu.transform.parent = this.transform;
                // Initialize is not called here.
                _refillStaminaMenu.transform.localScale = Vector3.one;
            }

            return _refillStaminaMenu;
        }
    }
	
	public ArenaMenu arenaMenu
	{
		get
		{
			if (!_arenaMenu)
			{
				// We're accessing the arena menu before it's been initialized (this should happen at game start.. this is likely because the arena menu has been destroyed)
				
				// First hit the FindObject
				_arenaMenu = (ArenaMenu)FindObjectOfType(typeof(ArenaMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_arenaMenu)
				{
					_arenaMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/ArenaMenu/ArenaMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ArenaMenu>();
				}
				
				_arenaMenu.transform.parent = this.transform;
				_arenaMenu.transform.localScale = Vector3.one;
				_arenaMenu.Initialize();
			}
			
			return _arenaMenu;
		}
	}
	
	public PvpArenaMenu pvpArenaMenu
	{
		get
		{
			if (!_pvpArenaMenu)
			{
				// PVP menu not yet initialized
				
				// First hit the FindObject
				_pvpArenaMenu = (PvpArenaMenu)FindObjectOfType(typeof(PvpArenaMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_pvpArenaMenu)
				{
					_pvpArenaMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/PvpArena/pvpArenaMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<PvpArenaMenu>();
				}
				
				_pvpArenaMenu.transform.parent = this.transform;
				_pvpArenaMenu.transform.localScale = Vector3.one;
				_pvpArenaMenu.Initialize();
			}
			
			return _pvpArenaMenu;
		}
	}

	public PvpArenaEndMatchMenu pvpArenaEndMatchMenu
	{
		get
		{
			if (!_pvpArenaEndMatchMenu)
			{
				// PVP menu not yet initialized
				
				// First hit the FindObject
				_pvpArenaEndMatchMenu = (PvpArenaEndMatchMenu)FindObjectOfType(typeof(PvpArenaEndMatchMenu));
				
				// If that fails, we know for sure it hasn't been placed in the level, so we instantiate it and hope it initializes itself correctly..
				if (!_pvpArenaEndMatchMenu)
				{
					_pvpArenaEndMatchMenu = ((GameObject)Instantiate(Resources.Load("GUI/Menus/PvpArena/endMatchMessage"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<PvpArenaEndMatchMenu>();
				}
				
				_pvpArenaEndMatchMenu.transform.parent = this.transform;
				_pvpArenaEndMatchMenu.transform.localScale = Vector3.one;
				_pvpArenaEndMatchMenu.Initialize();
			}
			
			return _pvpArenaEndMatchMenu;
		}
	}
	#endregion
	
	#region Menu Open/Close Events
	public event System.Action<InterfaceManager.MenuType> preMenuOpenedEvent;
	public event System.Action<InterfaceManager.MenuType> postMenuOpenedEvent;
	public event System.Action<InterfaceManager.MenuType> preMenuClosedEvent;
	public event System.Action<InterfaceManager.MenuType> postMenuClosedEvent;
	#endregion
	
	/// <summary>
	/// Lazy singleton. It first uses any InterfaceManager already in the scene. Otherwise it builds
	/// one under the UI camera, at the camera's origin and with unit scale. Initialize is not
	/// called here.
	/// </summary>
	public static InterfaceManager GetInstance()
	{
		if (!_instance)
		{
			_instance = (InterfaceManager)FindObjectOfType(typeof(InterfaceManager));
			if (!_instance)
			{
				_instance = (new GameObject("InterfaceManager")).AddComponent<InterfaceManager>();
				if (_instance && _instance.transform)
				{
					_instance.transform.parent = Constants.Instance.uiCamera.transform;
					_instance.transform.localPosition = Vector3.zero;
					_instance.transform.localScale = Vector3.one;
				}
			}
		}

		return _instance;
	}
	
	/// <summary>
	/// Reading this goes through the properties, so the informative and confirmation menus are
	/// found or created if they do not exist yet.
	/// </summary>
	public static bool genericMenuIsOpen  // Convenience to help us know if we're in *any* generic menu
	{
		get
		{ 
			if (!_instance)
				return false;
		
			return _instance.informativeMenu.isOpen || _instance.confirmationMenu.isOpen;
		}
	}
	
	/// <summary>
	/// False with no instance, on the death screen, while a generic dialog is up, or during a cut
	/// scene.
	/// </summary>
	public static bool CanOpenMenuDirectly
	{
		get
		{
			return _instance != null &&
				   _instance.currentMenuType != InterfaceManager.MenuType.Death && 
				   !genericMenuIsOpen &&
				   !CutSceneManager.HasActiveCutScene;
		}
	}
	
	/// <summary>
	/// Clears the static reference so a later GetInstance does not return a destroyed manager.
	/// </summary>
	void OnApplicationQuit() {_instance = null;}
	
	/// <summary>
	/// Must run before any push, Tick or combat text call. It creates the menu stack and both
	/// pools, and Tick reads them without null checks. Scaling components run first so the HUD and
	/// menus are laid out with platform and quality sizing already applied.
	/// </summary>
	public void Initialize()
	{
		// Run the top level menu scaling code
		{
			UIScaleByPlatform[] pieces = Constants.Instance.uiRoot.GetComponentsInChildren<UIScaleByPlatform>();
			if (pieces != null && pieces.Length > 0)
			{
				for (int i = 0; i < pieces.Length; i++)
				{
					if (pieces[i] != null)
						pieces[i].Initialize();
				}
				pieces = null;
			}
		}
		
		// Run the top level menu scaling code
		{
			UIScaleByQuality[] pieces = Constants.Instance.uiRoot.GetComponentsInChildren<UIScaleByQuality>();
			if (pieces != null && pieces.Length > 0)
			{
				for (int i = 0; i < pieces.Length; i++)
				{
					if (pieces[i] != null)
						pieces[i].Initialize();
				}
				pieces = null;
			}
		}
		
		// Creating a new stack drops any menus still stacked without closing them.
		_menuStack = new Stack<BaseMenu>();
		
		previousMenuType = MenuType.None;
		currentMenuType = MenuType.None;
		pendingMenuType = MenuType.None;
		
		_HUD = (HeadsUpDisplay)FindObjectOfType(typeof(HeadsUpDisplay));
		// The HUD is searched for first. It is instantiated from Resources only if the scene has
		// none.
		if (!_HUD)
		{
			// We haven't initialized the HUD, so let's hope it died and put it back in..
			_HUD = ((GameObject)Instantiate(Resources.Load("GUI/HUD/HUD"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<HeadsUpDisplay>();
		}
		
		_HUD.Initialize();
		
		// Alerts assigned in the inspector are kept. Only missing ones are created here.
		if (questAlert == null)
			questAlert = new Alert("GUI/UpperAlertLabel");
		if (saveAlert == null)
			saveAlert = new Alert();
		
		// Set up the combat text pool
		_scrollingCombatTextPool = new Stack<ScrollingCombatText>();
		_activeCombatTextDict = new Dictionary<string, CombatTextContainer>();
		
		// Initialize the new pool(should not have to do this, but never been wrong)
		InitializeNewCombatTextBlock();
		
		// Set up the enemy health bar pool
		_enemyHealthBarPool = new List<EnemyHealthBar>();
		_activeEnemyHealthBars = new Dictionary<string, EnemyHealthBar>();
		_enemiesToRemoveHealthBarsFrom = new List<string>();
		
		// Initialize
		InitializeNewEnemyHealthBarBlock();
	}
	
	/// <summary>
	/// Alerts are killed, not paused, before a level loads so none carry over into the next scene.
	/// </summary>
	public void PreLoadLevel()
	{
		if(questAlert != null)
			questAlert.KillAlert();
		if(saveAlert != null)
			saveAlert.KillAlert();
	}
	
    /// <summary>
    /// Runs once per frame. Health bars are ticked first and the queued removals are applied
    /// afterwards. The removals wait until the dictionary is no longer being walked, because
    /// removing from it inside the foreach would throw.
    /// </summary>
    public void Tick(float deltaTime)
    {
		if (_activeEnemyHealthBars.Count > 0)
		{
			foreach (KeyValuePair<string, EnemyHealthBar> ehb in _activeEnemyHealthBars)
			{
				ehb.Value.Tick(deltaTime);
			}
		}
		
		// Applies the removals that DeactivateEnemyHealthBar queued. A name that is queued twice,
		// or is no longer active, fails the ContainsKey test and is skipped, so no bar goes back
		// into the pool twice.
		if (_enemiesToRemoveHealthBarsFrom.Count > 0)
		{
			// We've added enemy health bars to be removed and have not yet removed them, so do that now
			for (int i = 0; i < _enemiesToRemoveHealthBarsFrom.Count; i++)
			{
				if (_activeEnemyHealthBars.ContainsKey(_enemiesToRemoveHealthBarsFrom[i]))
				{
					// If this is a valid one, remove it from the dictionary and push it onto the pool
					_enemyHealthBarPool.Add(_activeEnemyHealthBars[_enemiesToRemoveHealthBarsFrom[i]]);
					_activeEnemyHealthBars.Remove(_enemiesToRemoveHealthBarsFrom[i]);
				}
			}
			// Cleared after the loop so every name queued before this Tick is handled exactly
			// once.
			_enemiesToRemoveHealthBarsFrom.Clear();
		}
		
		// The HUD only ticks while no stacked menu is current. Menus shown outside the stack, such
		// as the waypoint menu through ShowWaypointMenu, leave currentMenuType unchanged and so do
		// not stop it.
		if (currentMenuType == InterfaceManager.MenuType.None)
		{
			_HUD.Tick(Time.deltaTime);
		}
		
		// A stats refresh asked for by UpdateMainMenuStats waits here while the main menu is
		// closed. The flag stays set until a frame where the menu exists and is open.
		if (_updateStatsPage && _mainMenuInstance != null && _mainMenuInstance.isOpen)
		{
			_mainMenuInstance.statsPage.ShowStatsFor(ActorManager.Player);
			_updateStatsPage = false;
		}
    }
	
	/// <summary>
	/// Refreshes only menus that already exist and are open. It reads the fields, not the
	/// properties, so no menu is created by this call.
	/// </summary>
	public void UpdateAllMenus()
	{
		// Main Menu
		if (_mainMenuInstance != null && _mainMenuInstance.isOpen)
			_mainMenuInstance.UpdateHooks();
		
		// Equip menu
		if (_equipmentMenuInstance != null && _equipmentMenuInstance.isOpen)
			_equipmentMenuInstance.UpdateHooks();
		
		// Gem menu
		if (_gemMenuInstance != null && _gemMenuInstance.isOpen)
			_gemMenuInstance.UpdateHooks();
		
		// Ability menu
		if (_abilityMenuInstance != null && _abilityMenuInstance.isOpen)
			_abilityMenuInstance.UpdateHooks();
		
		// Character menu
		if (_statMenuInstance != null && _statMenuInstance.isOpen)
			_statMenuInstance.Initialize();
		
		// Options menu
		if (_optionsMenuInstance != null && _optionsMenuInstance.isOpen)
			_optionsMenuInstance.Initialize();
		
		// Waypoint menu
		if (_waypointMenuInstance != null && _waypointMenuInstance.isOpen)
			_waypointMenuInstance.Initialize();
		
		// Mini Quest Menu
		if (_miniQuestMenu != null && _miniQuestMenu.isOpen)
			_miniQuestMenu.Initialize();
		
		// Gypsy
		if (_vendorMenuGypsyInstance != null && _vendorMenuGypsyInstance.isOpen)
			_vendorMenuGypsyInstance.Initialize();
		
		// Merchant
		if (_vendorMenuMerchantInstance != null && _vendorMenuMerchantInstance.isOpen)
			_vendorMenuMerchantInstance.Initialize();
		
		// Blacksmith
		if (_vendorMenuBlacksmithInstance != null && _vendorMenuBlacksmithInstance.isOpen)
			_vendorMenuBlacksmithInstance.Initialize();
		
		// HUD
		if (_HUD != null)
			_HUD.UpdateAnchoring();
		
		// Cut Scene HUD
		if (_cutSceneHUD != null)
			_cutSceneHUD.Initialize();
	}
	
	#region Combat Text
	/// <summary>
	/// Pooled pieces are spawned at the dead zone, out of view, and parented to the UI camera.
	/// Scale is reset because reparenting keeps the world scale.
	/// </summary>
	private void InitializeNewCombatTextBlock()
	{
		for (int i = 0; i < SCROLLING_COMBAT_TEXT_BLOCK_SIZE; i++)
		{
			GameObject combatTextPiece = (GameObject)Instantiate(_scrollingCombatTextResource, Constants.Instance.deadZone.position, Quaternion.identity);
			combatTextPiece.transform.parent = Constants.Instance.uiCamera.transform;
			combatTextPiece.transform.localScale = Vector3.one;
			
			_scrollingCombatTextPool.Push(combatTextPiece.GetComponent<ScrollingCombatText>());
		}
	}
	
	/// <summary>
	/// Shows text above an actor. Containers are keyed by the actor's GameObject name, so actors
	/// sharing a name share one stack of texts. When cumulative text is on, a new text of a type
	/// that is already showing updates the newest one of that type instead of adding another.
	/// NOTIFICATION texts are never merged.
	/// </summary>
	public void ShowCombatText(ScrollingCombatText.CombatTextType textType, CombatActor showAbove, string text, bool useLargeText = false, string prefix = null, string suffix = null)
	{
		CombatTextContainer ctc = null;
		_activeCombatTextDict.TryGetValue(showAbove.name, out ctc);
		
		if (ctc != null)
		{
			// This thing has an active combat text already
			// Check for cumulative combat text
			ScrollingCombatText existingCombatText = null;
			if (Constants.useCumulativeText && textType != ScrollingCombatText.CombatTextType.NOTIFICATION)
			{
				// The search runs from newest to oldest, so the most recent text of the matching
				// type is the one updated.
				for (int i = ctc.activeCombatText.Count - 1; i > -1; i--)
				{
					if (ctc.activeCombatText[i].TextType == textType)
					{
						existingCombatText = ctc.activeCombatText[i];
						break;
					}
				}
			}
			
			if (existingCombatText != null)
			{
				// We found an existing instance, so let's instead update that one
				existingCombatText.SetText(text, prefix, suffix, useLargeText);
				existingCombatText.ResetDuration();
			}
			else
			{
				// Find one in the pool
				existingCombatText = GetCombatTextFromPool();
				ctc.activeCombatText.Add(existingCombatText);
				existingCombatText.Activate(showAbove.name, textType, showAbove.aboveHead, text, useLargeText, prefix, suffix);
				
				// In cumulative mode each new text is stacked by count. Example: a third text for
				// the same actor gets yOffset = TEXT_SIZE * 4. Without cumulative mode, overlap is
				// resolved from the real text positions instead.
				if (Constants.useCumulativeText)
					existingCombatText.yOffset = ScrollingCombatText.TEXT_SIZE * (ctc.activeCombatText.Count + 1);
				else if (ctc.activeCombatText.Count > 1)
					AdjustScrollTextVertically(ctc);
			}
		}
		else
		{
			// First text for this actor. No yOffset is set here, unlike the numeric overload
			// below.
			ctc = new CombatTextContainer();
			ScrollingCombatText newCombatText = GetCombatTextFromPool();
			newCombatText.Activate(showAbove.name, textType, showAbove.aboveHead, text, useLargeText, prefix, suffix);
			ctc.activeCombatText.Add(newCombatText);
			
			_activeCombatTextDict.Add(showAbove.name, ctc);
		}
	}
	
	/// <summary>
	/// Same as the overload above, but with an explicit colour. It returns the text that was
	/// updated or activated so the caller can keep adjusting it.
	/// </summary>
	public ScrollingCombatText ShowCombatText(ScrollingCombatText.CombatTextType textType, CombatActor showAbove, Color textColor, string text, bool useLargeText = false, string prefix = null, string suffix = null)
	{
		CombatTextContainer ctc = null;
		_activeCombatTextDict.TryGetValue(showAbove.name, out ctc);
		
		if (ctc != null)
		{
			// This thing has an active combat text already
			// Check for cumulative combat text
			ScrollingCombatText existingCombatText = null;
			if (Constants.useCumulativeText && textType != ScrollingCombatText.CombatTextType.NOTIFICATION)
			{
				for (int i = ctc.activeCombatText.Count - 1; i > -1; i--)
				{
					if (ctc.activeCombatText[i].TextType == textType)
					{
						existingCombatText = ctc.activeCombatText[i];
						break;
					}
				}
			}
			
			if (existingCombatText != null)
			{
				// We found an existing instance, so let's instead update that one
				existingCombatText.SetText(text, prefix, suffix, useLargeText);
				existingCombatText.ResetDuration();
			}
			else
			{
				// Find one in the pool
				existingCombatText = GetCombatTextFromPool();
				ctc.activeCombatText.Add(existingCombatText);
				existingCombatText.Activate(showAbove.name, textType, showAbove.aboveHead, textColor, text, useLargeText, prefix, suffix);
				
				if (Constants.useCumulativeText)
					existingCombatText.yOffset = ScrollingCombatText.TEXT_SIZE * (ctc.activeCombatText.Count + 1);
				else if (ctc.activeCombatText.Count > 1)
					AdjustScrollTextVertically(ctc);
			}

			return existingCombatText;
		}

		{
			ctc = new CombatTextContainer();
			ScrollingCombatText newCombatText = GetCombatTextFromPool();
			newCombatText.Activate(showAbove.name, textType, showAbove.aboveHead, textColor, text, useLargeText, prefix, suffix);
			ctc.activeCombatText.Add(newCombatText);
			
			_activeCombatTextDict.Add(showAbove.name, ctc);

			return newCombatText;
		}
	}
	
	/// <summary>
	/// Numeric variant. A merged text adds addToTextAmount to its current value instead of
	/// replacing the string, so repeated hits add up into a running total.
	/// </summary>
	public void ShowCombatText(ScrollingCombatText.CombatTextType textType, CombatActor showAbove, uint addToTextAmount, bool useLargeText = false, string prefix = null, string suffix = null)
	{
		CombatTextContainer ctc = null;
		_activeCombatTextDict.TryGetValue(showAbove.name, out ctc);
		
		if (ctc != null)
		{
			// This thing has an active combat text already
			// Check for cumulative combat text
			ScrollingCombatText existingCombatText = null;
			if (Constants.useCumulativeText && textType != ScrollingCombatText.CombatTextType.NOTIFICATION)
			{
				for (int i = ctc.activeCombatText.Count - 1; i > -1; i--)
				{
					if (ctc.activeCombatText[i].TextType == textType)
					{
						existingCombatText = ctc.activeCombatText[i];
						break;
					}
				}
			}
			
			if (existingCombatText != null)
			{
				// We found an existing instance, so let's instead update that one
				existingCombatText.IncrementNumericValue(addToTextAmount, prefix, suffix, useLargeText);
				existingCombatText.ResetDuration();
			}
			else
			{
				// Find one in the pool
				existingCombatText = GetCombatTextFromPool();
				ctc.activeCombatText.Add(existingCombatText);
				existingCombatText.Activate(showAbove.name, textType, showAbove.aboveHead, addToTextAmount, useLargeText, prefix, suffix);
				
				if (Constants.useCumulativeText)
					existingCombatText.yOffset = ScrollingCombatText.TEXT_SIZE * (ctc.activeCombatText.Count + 1);
				else if (ctc.activeCombatText.Count > 1)
					AdjustScrollTextVertically(ctc);
			}
		}
		else
		{
			ctc = new CombatTextContainer();
			ScrollingCombatText newCombatText = GetCombatTextFromPool();
			newCombatText.Activate(showAbove.name, textType, showAbove.aboveHead, addToTextAmount, useLargeText, prefix, suffix);
			ctc.activeCombatText.Add(newCombatText);
			
			_activeCombatTextDict.Add(showAbove.name, ctc);
			
			// Only this overload gives the first text an offset of one TEXT_SIZE in cumulative
			// mode, matching the (i + 1) spacing used by DeactivateScrollingCombatText.
			if (Constants.useCumulativeText)
				newCombatText.yOffset = ScrollingCombatText.TEXT_SIZE;
		}
	}
	
	/// <summary>
	/// Returns a finished text to the pool. It is pushed only if it was actually in this actor's
	/// list, so a second call for the same text cannot put it in the pool twice.
	/// </summary>
	public void DeactivateScrollingCombatText(string actorName, ScrollingCombatText txt)
	{
		CombatTextContainer ctc = null;
		_activeCombatTextDict.TryGetValue(actorName, out ctc);
		
		if (ctc != null && ctc.activeCombatText.Remove(txt))
		{
			_scrollingCombatTextPool.Push(txt);
			// Repacks the remaining texts by index so no gaps are left. Example: if the middle of
			// three texts ends, the other two get 1 × and 2 × TEXT_SIZE.
			if (Constants.useCumulativeText)
			{
				for (int i = ctc.activeCombatText.Count - 1; i > -1; i--)
				{
					ctc.activeCombatText[i].yOffset = ScrollingCombatText.TEXT_SIZE * (i + 1);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns every text of an actor to the pool at once and forgets the actor, for example when
	/// it is removed. An unknown name does nothing.
	/// </summary>
	public void RemoveActorFromCombatTextDict(string actorName)
	{
		CombatTextContainer ctc = null;
		_activeCombatTextDict.TryGetValue(actorName, out ctc);
		
		if (ctc != null)
		{
			if (ctc.activeCombatText.Count > 0)
			{
				for (int i = ctc.activeCombatText.Count - 1; i > -1; i--)
				{
					_scrollingCombatTextPool.Push(ctc.activeCombatText[i]);
				}
				ctc.activeCombatText.Clear();
			}
			
			_activeCombatTextDict.Remove(actorName);
		}
	}
	
	/// <summary>
	/// Grows the pool by SCROLLING_COMBAT_TEXT_BLOCK_SIZE (5) when it is empty, so Pop never
	/// throws. The pool never shrinks.
	/// </summary>
	private ScrollingCombatText GetCombatTextFromPool()
	{
		if (_scrollingCombatTextPool.Count < 1)
		{
			InitializeNewCombatTextBlock();
		}
		return _scrollingCombatTextPool.Pop();
	}
	
	/// <summary>
	/// Walks pairs from the second-newest text down to the oldest and pushes each older text up
	/// until its bottom clears the top of the text after it. Example: older centre y=10 with half
	/// height 5 has its bottom at 5; newer centre y=2 with half height 4 has its top at 6. The
	/// overlap of 1 is added to the older text's yOffset.
	/// </summary>
	private void AdjustScrollTextVertically(CombatTextContainer ctc)
	{
		for (int j = ctc.activeCombatText.Count - 2; j > -1; j--)
		{
			ScrollingCombatText olderText = ctc.activeCombatText[j];
			ScrollingCombatText newerText = ctc.activeCombatText[j + 1];
			
			// Half height is the base scale times the label's relative size, divided by two, in
			// the parent's local units.
			float olderBottomPos = olderText.transform.localPosition.y - (olderText.BaseScale.y * olderText.Text.relativeSize.y / 2f);
			float newerTopPos = newerText.transform.localPosition.y + (newerText.BaseScale.y * newerText.Text.relativeSize.y / 2f);
			
			if (olderBottomPos < newerTopPos)
			{
				olderText.yOffset += newerTopPos - olderBottomPos;
				olderText.UpdatePosition();
			}
		}
	}
	#endregion
	
	#region EnemyHealthBar
	public void InitializeNewEnemyHealthBarBlock()
	{
		for (int i = 0; i < ENEMY_HEALTH_BAR_BLOCK_SIZE; i++)
		{
			GameObject hpBarPiece = (GameObject)Instantiate(_enemyHealthBarResource, Constants.Instance.deadZone.position, Quaternion.identity);
			hpBarPiece.transform.parent = Constants.Instance.uiCamera.transform;
			hpBarPiece.transform.localScale = Vector3.one;
			
			_enemyHealthBarPool.Add(hpBarPiece.GetComponent<EnemyHealthBar>());
		}
	}
	
	/// <summary>
	/// Health bars are keyed by the enemy's name, so two enemies with the same name share one bar.
	/// A second call for an active name only refreshes its slider.
	/// </summary>
	public void ActivateEnemyHealthBar(Enemy attachee)
	{
		if (!Constants.showEnemyHealthBars)
			return;
		
		EnemyHealthBar hpBar = null;
		_activeEnemyHealthBars.TryGetValue(attachee.name, out hpBar);
		
		if (hpBar != null)
		{
			// This health bar is already active, so we want to update it
			hpBar.UpdateSliderValue();
		}
		else
		{
			// This health bar is not already active, so we want to craft one	
			// First let's double check that we have at least one object in the pool
			if (_enemyHealthBarPool.Count < 1)
			{
				InitializeNewEnemyHealthBarBlock();
			}
			// Take one out of the pool
			hpBar = _enemyHealthBarPool[_enemyHealthBarPool.Count - 1];
			_enemyHealthBarPool.RemoveAt(_enemyHealthBarPool.Count - 1);
			
			// Activate it
			_activeEnemyHealthBars.Add(attachee.name, hpBar);
			hpBar.SetAttachee(attachee);
		}
	}
	
	/// <summary>
	/// This only queues the name. The bar stays in the active dictionary, and keeps ticking this
	/// frame, until the next Tick removes it. That keeps this call safe from inside a health bar's
	/// own Tick.
	/// </summary>
	public void DeactivateEnemyHealthBar(string enemyName)
	{
		_enemiesToRemoveHealthBarsFrom.Add(enemyName);
	}
	#endregion
	
	#region Menu Stuff
	/// <summary>
	/// Menu kinds used by the stack. The trailing numbers are the implicit enum values; a value
	/// inserted earlier would shift every one after it.
	/// </summary>
	public enum MenuType
	{
		None,
		MainMenu,
		Options,
		Map,
		Gems,
		Equipment,
		Skills,
		Vendor_Gypsy,
		Death,
		Vendor_Blacksmith,
		Vendor_Merchant,
		Waypoint,
		Stats,
		Difficulty,
		MiniQuest,
		Arena,		//15
		PvpArena,	//16
		PvpArenaEndMatch, //17
		ClaimLootCache, //18
		LevelComplete, //19
        Vendor_InApp, //20
		InApp_Dynamic, //21
		RevealLootNow,  //22
		ExitLevel,		//23
        RefillStamina,  //24
        GooglePlay,  //25
		SyncConflict,	//26
		DailyReward,	//27
	}
	
	public void UpdateMainMenuStats()
	{
		_updateStatsPage = true;
	}
	
	/// <summary>
	/// Opens a menu on top of the stack. The order matters. previous and pending types are set
	/// before the old top closes, so close listeners can read where navigation is going. The old
	/// menu's OnCurrentMenuClosed fires inside CloseMenu before the new onClose replaces it.
	/// Nothing happens if the stack does not exist yet (Initialize not run), if the type has no
	/// menu, or if that menu is already somewhere in the stack.
	/// </summary>
	public void PushMenu(MenuType menuType, DelegateBank.Void_BaseMenu initializeDelegate = null, DelegateBank.Void_NoParam onClose = null)
	{
		if (_menuStack != null)
		{
			// Retrieve the menu of the appropriate type
			BaseMenu menu = GetMenuFromType(menuType);
			
			// The Contains check stops the same menu instance from being stacked twice, which
			// would make PopMenu reopen it beneath itself.
			if (menu != null && _menuStack.Contains(menu) == false)
			{
				// We've retrieved a valid menu and it's not in the stack already
				previousMenuType = currentMenuType;
				pendingMenuType = menuType;

				// With a menu already open, the top is closed unless the new menu sets
				// showOverOtherMenus. In that case the lower menu stays visible underneath but is
				// still on the stack.
				if (_menuStack.Count > 0)
				{
					// If the current menu should not be closed when a new menu is opened then leave it open, otherwise close it.
					if (menu.showOverOtherMenus == false)
						CloseMenu(_menuStack.Peek());
				}
				else
				{
					// Alerts are paused only when the first menu opens. PopMenu resumes them only
					// when the stack empties again, so pause and resume stay balanced.
					questAlert.PauseAlert();
					saveAlert.PauseAlert();
				}
				
				// The initialize delegate runs before Open, so the menu is filled in with its
				// content before it is shown.
				if (initializeDelegate != null)
					initializeDelegate(menu);
				
				// onClose belongs to the menu pushed now. It replaces any callback still pending,
				// which was either already fired by CloseMenu above or belonged to a menu left
				// open underneath.
				OnCurrentMenuClosed = onClose;
				currentMenuType = menuType;
				// The menu is pushed before OpenMenu so the stack count and top already include it
				// when the open events fire.
				_menuStack.Push(menu);
				OpenMenu(menu);
				
				_HUD.ResetAbilityInput();
			}
		}
	}
	
	/// <summary>
	/// Closes the top menu and reopens the one beneath it, if any. Popping an empty or
	/// uninitialized stack does nothing.
	/// </summary>
	public void PopMenu()
	{
		if (_menuStack != null && _menuStack.Count > 0)
		{
			BaseMenu menu = _menuStack.Pop();
			previousMenuType = currentMenuType;
			// pendingMenuType is worked out before CloseMenu so the close events can see which
			// menu comes next, or None when this was the last one.
			pendingMenuType = (_menuStack.Count > 0) ? GetMenuTypeFromMenu(_menuStack.Peek()) : MenuType.None;
			CloseMenu(menu);
			
			if (_menuStack.Count > 0)
			{
				// The menu beneath is opened again with OpenMenu. This reapplies its pause setting
				// and HUD pieces, and fires its open events again.
				OpenMenu(_menuStack.Peek());
				currentMenuType = pendingMenuType;
			}
			else
			{
				// Last menu closed: the game is resumed, the HUD is fully shown again, and NGUI's
				// selection is cleared so no widget of a closed menu keeps focus.
				currentMenuType = MenuType.None;
				_currentMenu = null;

				questAlert.ResumeAlert();
				saveAlert.ResumeAlert();
				
				// Tell the UI that nothing is selected
				UICamera.selectedObject = null;
				
				GameManager.ResumeGame();
				
				_HUD.Show(true);
				_HUD.ResetAbilityInput();
			}
		}
	}
	
	/// <summary>
	/// Pops one menu at a time, so each menu beneath the top is briefly reopened, with its open
	/// events, before it is closed in turn. Callers listening to events will see this whole
	/// sequence.
	/// </summary>
	public void ClearMenuStack()
	{
		pendingMenuType = MenuType.None;
		
		if (_menuStack != null)
		{
			if (_menuStack.Count > 0)
			{	
				while (_menuStack.Count > 0)
				{
					PopMenu();
				}
			}
		}
	}
	
	/// <summary>
	/// Applies a menu's side effects, then opens it. A menu that does not pause the game actively
	/// resumes it, so moving from a pausing menu to a non-pausing one unpauses the game.
	/// </summary>
	private void OpenMenu(BaseMenu menu)
	{
		if (menu != null)
		{
			// The type is looked up from the cached fields. A menu that was not created through
			// the getters maps to None, and then no open events are fired for it.
			MenuType menuType = GetMenuTypeFromMenu(menu);
			// Invoke the pre-event, for people listening
			if (preMenuOpenedEvent != null && menuType != MenuType.None)
				preMenuOpenedEvent(menuType);
			
			// Depending on if we pause the game, handle this stuff..
			if (menu.pauseGameWhenOpen)
				GameManager.PauseGame();
			else
				GameManager.ResumeGame();
			
			// A menu with no HUD pieces listed hides the whole HUD. Otherwise only the listed
			// pieces are shown.
			if (menu.hudPiecesToShowWhileOpen == null || menu.hudPiecesToShowWhileOpen.Length < 1)
				_HUD.Show(false);
			else
				_HUD.ShowPieces(menu.hudPiecesToShowWhileOpen);
			
			// _currentMenu is set before Open so code running during Open already sees this menu
			// as current.
			_currentMenu = menu;
			menu.Open();
			
			// Invoke the post-event, for people listening
			if (postMenuOpenedEvent != null && menuType != MenuType.None)
				postMenuOpenedEvent(menuType);
		}
	}
	
	/// <summary>
	/// Closes a menu and fires OnCurrentMenuClosed once. The callback is cleared before it runs, so
	/// it never fires for a later close.
	/// </summary>
	private void CloseMenu(BaseMenu menu)
	{
		if (menu != null)
		{
			MenuType menuType = GetMenuTypeFromMenu(menu);
			// Invoke the pre-event, for people listening
			if (preMenuClosedEvent != null && menuType != MenuType.None)
				preMenuClosedEvent(menuType);
	
			menu.Close();
			
			if (OnCurrentMenuClosed != null)
			{
				// The callback is cleared before it runs. A callback that pushes a menu with its
				// own onClose keeps that new callback.
				DelegateBank.Void_NoParam onClosed = OnCurrentMenuClosed;
				OnCurrentMenuClosed = null;
				onClosed();
			}
			
			// Invoke the post-event, for people listening
			if (postMenuClosedEvent != null && menuType != MenuType.None)
				postMenuClosedEvent(menuType);
		}
	}
	
	/// <summary>
	/// Empty or null button labels fall back to the localized defaults. The confirmation and
	/// informative menus are opened directly and are not pushed on the menu stack.
	/// </summary>
	public void ShowConfirmationMenu(string bodyText, DelegateBank.Void_NoParam onConfirm, DelegateBank.Void_NoParam onCancel = null, string confirmText = "", string cancelText = "")
	{
		if (string.IsNullOrEmpty(confirmText))
			confirmText = Localization.instance.Get("confirmButton");
		
		if (string.IsNullOrEmpty(cancelText))
			cancelText = Localization.instance.Get("cancelButton");
		
		confirmationMenu.Open(bodyText, onConfirm, onCancel, confirmText, cancelText, 1, false);
	}
	
	public void ShowInformativeMenu(string bodyText, DelegateBank.Void_NoParam onClose = null, string closeText = "", float animSpeed = 1f)
	{
		if (string.IsNullOrEmpty(closeText))
			closeText = Localization.instance.Get("informativeButton");

		informativeMenu.Open(bodyText, onClose, closeText, animSpeed, false);
	}
	
	private GameObject _loadingPanelReference = null;
	
	/// <summary>
	/// Creates at most one loading panel. Repeated calls while it is shown do nothing.
	/// </summary>
	public void ShowLoadingPanel()
    {
		if (_loadingPanelReference == null)
		{
	       _loadingPanelReference = (GameObject)GameObject.Instantiate(_loadingPanelResource);
	       _loadingPanelReference.transform.parent = this.transform;
	       _loadingPanelReference.transform.localScale = Vector3.one;
		   _loadingPanelReference.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Destroys the panel so the next Show makes a new one. Calling it when no panel exists does
	/// nothing.
	/// </summary>
	public void HideLoadingPanel()
	{
		if (_loadingPanelReference != null)
		{
			GameObject.Destroy(_loadingPanelReference);
			_loadingPanelReference = null;
		}
	}
	
	/// <summary>
	/// Opens or closes the waypoint menu outside the menu stack. currentMenuType and the pause
	/// state are not changed, but the same pre and post events fire. In the editor the same steps
	/// run through a coroutine.
	/// </summary>
	public void ShowWaypointMenu(bool tf)
	{
		if (UnityEngine.Application.isEditor)
		{
			ManagedCoroutine.Create(ShowWaypointRoutine(tf));
		}
		else
		{
			if (tf)
			{
				if (preMenuOpenedEvent != null) 
					preMenuOpenedEvent(MenuType.Waypoint);
								
				waypointMenu.Open();
				
				if (postMenuOpenedEvent != null) 
					postMenuOpenedEvent(MenuType.Waypoint);
			}
			else
			{
				if (preMenuClosedEvent != null) 
					preMenuClosedEvent(MenuType.Waypoint);
				
				waypointMenu.Close();
				
				if (postMenuClosedEvent != null) 
					postMenuClosedEvent(MenuType.Waypoint);
			}
		}
	}
	
	private IEnumerator ShowWaypointRoutine(bool show)
	{
		if (show)
		{
			if (preMenuOpenedEvent != null) 
				preMenuOpenedEvent(MenuType.Waypoint);
			
			waypointMenu.Open();
			
			if (postMenuOpenedEvent != null) 
				postMenuOpenedEvent(MenuType.Waypoint);
		}
		else
		{
			if (preMenuClosedEvent != null) 
				preMenuClosedEvent(MenuType.Waypoint);
			
			waypointMenu.Close();
			
			if (postMenuClosedEvent != null) 
				postMenuClosedEvent(MenuType.Waypoint);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Going through the properties, not the fields, means a menu is found or instantiated on first
	/// use. Types with no case, such as None and Difficulty, give null, and PushMenu then ignores
	/// the request.
	/// </summary>
	private BaseMenu GetMenuFromType(MenuType menuType)
	{
		switch (menuType)
		{
			case MenuType.Arena:
				return arenaMenu;
			case MenuType.ClaimLootCache:
				return claimLootCacheMenu;
			case MenuType.Death:
				return deathMenu;
			case MenuType.Equipment:
				return equipmentMenu;
			case MenuType.Gems:
				return gemMenu;
			case MenuType.InApp_Dynamic:
				return inAppMenu_dynamic;
			case MenuType.LevelComplete:
				return levelCompleteMenu;
			case MenuType.MainMenu:
				return mainMenu;
			case MenuType.Map:
				return mapMenu;
			case MenuType.MiniQuest:
				return miniQuestMenu;
			case MenuType.Options:
				return optionsMenu;
			case MenuType.PvpArena:
				return pvpArenaMenu;
			case MenuType.PvpArenaEndMatch:
				return pvpArenaEndMatchMenu;
			case MenuType.RevealLootNow:
				return revealLootNowMenu;
			case MenuType.Skills:
				return abilityMenu;
			case MenuType.Stats:
				return statsMenu;
			case MenuType.Vendor_Blacksmith:
				return vendorMenu_Blacksmith;
			case MenuType.Vendor_Gypsy:
				return vendorMenu_Gypsy;
			case MenuType.Vendor_Merchant:
				return vendorMenu_Merchant;
			case MenuType.Vendor_InApp:
				return vendorMenu_InApp;
			case MenuType.Waypoint:
				return waypointMenu;
            case MenuType.GooglePlay:
                return googlePlayMenu;
            case MenuType.SyncConflict:
                return syncConflictMenu;
			case MenuType.DailyReward:
				return dailyRewardMenu;
            case MenuType.RefillStamina:
                return refillStaminaMenu;
			case MenuType.ExitLevel:
				return exitLevelMenu;
			default:
				return null;
		}				
	}
	
	/// <summary>
	/// Reverse lookup by reference against the cached fields only. It compares with Unity's ==
	/// operator, so a destroyed menu no longer matches. Any new MenuType needs a branch here as
	/// well as in GetMenuFromType, or its events are skipped.
	/// </summary>
	private MenuType GetMenuTypeFromMenu(BaseMenu menu)
	{
		if (menu == null)
			return MenuType.None;
		
		if (menu == _arenaMenu)
			return MenuType.Arena;
		
		if (menu == _claimLootCacheMenu)
			return MenuType.ClaimLootCache;
			
		if (menu == _deathMenuInstance)
			return MenuType.Death;
						
		if (menu == _equipmentMenuInstance)
			return MenuType.Equipment;
		
		if (menu == _gemMenuInstance)
			return MenuType.Gems;
		
		if (menu == _inAppMenu_dynamic)
			return MenuType.InApp_Dynamic;
		
		if (menu == _levelCompleteMenu)
			return MenuType.LevelComplete;
		
		if (menu == _mainMenuInstance)
			return MenuType.MainMenu;
		
		if (menu == _mapMenuInstance)
			return MenuType.Map;
		
		if (menu == _miniQuestMenu)
			return MenuType.MiniQuest;
		
		if (menu == _optionsMenuInstance)
			return MenuType.Options;
		
		if (menu == _revealLootNowMenu)
			return MenuType.RevealLootNow;
		
		if (menu == _abilityMenuInstance)
			return MenuType.Skills;
		
		if (menu == _statMenuInstance)
			return MenuType.Stats;
		
		if (menu == _vendorMenuBlacksmithInstance)
			return MenuType.Vendor_Blacksmith;
		
		if (menu == _vendorMenuGypsyInstance)
			return MenuType.Vendor_Gypsy;
		
		if (menu == _vendorMenuMerchantInstance)
			return MenuType.Vendor_Merchant;

		if (menu == _vendorMenuInAppInstance)
			return MenuType.Vendor_InApp;
		
		if (menu == _waypointMenuInstance)
			return MenuType.Waypoint;

        if (menu == _refillStaminaMenu)
            return MenuType.RefillStamina;
		
		if (menu == _exitLevelMenu)
			return MenuType.ExitLevel;
        
        if (menu == _googlePlayMenu)
            return MenuType.GooglePlay;

        if (menu == _syncConflictMenu)
            return MenuType.SyncConflict;
			
		if (menu == _dailyRewardMenu)
			return MenuType.DailyReward;
		
		if (menu == _pvpArenaMenu)
			return MenuType.PvpArena;
		
		if (menu == _pvpArenaEndMatchMenu)
			return MenuType.PvpArenaEndMatch;
		
		return MenuType.None;
	}
	#endregion
	
	public GameObject SpawnQuestIcon(Vector3 pos)
	{
		return (GameObject)Instantiate(ResourceManager.GetResource("GUI/QuestIcon"), pos, Quaternion.identity);
	}
	
	#region tutorial functionality
	
	public enum TutorialOverlay
	{
		None,
		Movement,
		BasicAttacks,
		HeadsUpDisplay,
		MainMenu,
		EquipmentMenu,
		GemMenu,
		Abilities_Basic,
		WaypointMenu,
		MiniMap,
		MapMenu,
		Abilities_Root,
		Abilities_General,
		Abilities_Unlock,
		Abilities_Assign,
		ActiveAbilitiesDisplay,
		TownPortal,
		Potion,
		Alchemist_PotionBuffs,
		Alchemist_Gold,
		Alchemist_Respec,
		Tasks,
		Merchant,
		Blacksmith,
		Consume,
		ConsumeHUD,
		ControllerInfo,
		MouseInfo,
		FirstPlay
	}
	
	private GameObject _activeTutorialOverlay;
    private GameObject _highlightArrow;
	
	/// <summary>
	/// Replaces any current tutorial overlay. None only removes it and restores the quest alert:
	/// the alert resumes if no menu is open, and is otherwise hidden.
	/// </summary>
	public void DisplayOverlayScreen(TutorialOverlay screen)
	{
		if (_activeTutorialOverlay != null)
		{
			GameObject.Destroy(_activeTutorialOverlay);
			_activeTutorialOverlay = null;
		}
		
		//alert off when tutorial on
		if(screen == TutorialOverlay.None)
		{
			if(currentMenuType == MenuType.None)
				questAlert.ResumeAlert();
			else
				questAlert.HideAlert();
		}
		else
		{
			questAlert.PauseAlert();
		}
		
		if (screen == TutorialOverlay.None)
			return;
		
		string resourcePath = "GUI/TutorialOverlays/";
		switch (screen)
		{
			case TutorialOverlay.Movement:				resourcePath += "MovementOverlay"; break;
			case TutorialOverlay.BasicAttacks:			resourcePath += "BasicAttackOverlay"; break;
			case TutorialOverlay.HeadsUpDisplay:		resourcePath += "PortraitOverlay"; break;
			case TutorialOverlay.MainMenu:				resourcePath += "MainMenuOverlay"; break;
			case TutorialOverlay.EquipmentMenu:			resourcePath += "EquipmentOverlay"; break;
			case TutorialOverlay.GemMenu:				resourcePath += "GemOverlay"; break;
			case TutorialOverlay.Abilities_Basic:		resourcePath += "AbilityMenuOverlay_Basic"; break;
			case TutorialOverlay.WaypointMenu:			resourcePath += "WaypointOverlay"; break;
			case TutorialOverlay.MiniMap:				resourcePath += "MiniMapOverlay"; break;
			case TutorialOverlay.MapMenu:				resourcePath += "MapOverlay"; break;
			case TutorialOverlay.Abilities_Root:		resourcePath += "AbilityMenuOverlay_Root"; break;
			case TutorialOverlay.Abilities_General:		resourcePath += "AbilityMenuOverlay_General"; break;
			case TutorialOverlay.Abilities_Unlock:		resourcePath += "AbilityMenuOverlay_Unlock"; break;
			case TutorialOverlay.Abilities_Assign:		resourcePath += "AbilityMenuOverlay_Assign"; break;
			case TutorialOverlay.ActiveAbilitiesDisplay:resourcePath += "ActiveAbilitiesOverlay"; break;
			case TutorialOverlay.TownPortal:			resourcePath += "TownPortalOverlay"; break;
			case TutorialOverlay.Potion:				resourcePath += "PotionOverlay"; break;
			case TutorialOverlay.Alchemist_PotionBuffs:	resourcePath += "Alchemist_Potion"; break;
			case TutorialOverlay.Alchemist_Gold:		resourcePath += "Alchemist_Gold"; break;
			case TutorialOverlay.Alchemist_Respec:		resourcePath += "Alchemist_Respec"; break;
			case TutorialOverlay.Tasks:					resourcePath += "TaskOverlay"; break;
			case TutorialOverlay.Merchant:				resourcePath += "MerchantOverlay"; break;
			case TutorialOverlay.Blacksmith:			resourcePath += "BlacksmithOverlay"; break;
			case TutorialOverlay.Consume:				resourcePath += "ConsumeOverlay"; break;
			case TutorialOverlay.ConsumeHUD:			resourcePath += "ConsumeHudOverlay"; break;
			case TutorialOverlay.ControllerInfo:		resourcePath += "ControllerInfoOverlay"; break;
			case TutorialOverlay.MouseInfo:				resourcePath += "MouseInfoOverlay"; break;
			case TutorialOverlay.FirstPlay:				resourcePath += "FirstPlayOverlay"; break;
		}
		
		// For any screen that has no prefab case above, the path stays at the folder name only.
		_activeTutorialOverlay = (GameObject)GameObject.Instantiate(ResourceManager.GetResource(resourcePath), Constants.Instance.deadZone.position, Quaternion.identity);
		
		if (_activeTutorialOverlay)
		{
			// The stretch is ticked once before reparenting so the overlay is already sized for
			// the screen.
			UIStretch uis = _activeTutorialOverlay.GetComponentInChildren<UIStretch>();
			if (uis)
				uis.Tick();
			
			_activeTutorialOverlay.transform.parent = this.transform;
			_activeTutorialOverlay.transform.localPosition = Vector3.zero;
			_activeTutorialOverlay.transform.localScale = Vector3.one;
			
			// Widgets are left non-static until DelayedTick has placed the hooks, and are then
			// frozen.
			_activeTutorialOverlay.GetComponent<UIPanel>().widgetsAreStatic = false;
		}
		
		switch (screen)
		{
			case TutorialOverlay.Movement:
				break;
			case TutorialOverlay.BasicAttacks:
				// These lookups depend on the prefab's first child holding pivots with exactly
				// these names. A renamed pivot makes FindChild return null.
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo = HUD.characterStatusParent.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").GetComponent<UIHook>().hookTo = HUD.characterStatusParent.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").GetComponent<UIHook>().hookTo = HUD.abilitiesParent.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_4").GetComponent<UIHook>().hookTo = HUD.goldLabel.transform;
				break;
			case TutorialOverlay.Abilities_Basic:
				// This uses the third entry of the ability table, so the table must have at least
				// three children when this overlay is shown.
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo = abilityMenu.abilityTable.children[2].GetComponent<AbilityIcon>().centerButton.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").GetComponent<UIHook>().hookTo = abilityMenu.abilityTable.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").GetComponent<UIHook>().hookTo = abilityMenu.activeAbilitySlotsParent.transform;
				break;
			case TutorialOverlay.MainMenu:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("titlePivot").GetComponent<UIHook>().hookTo =					mainMenu.rightSide;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo =			mainMenu.infoButton.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").GetComponent<UIHook>().hookTo =			mainMenu.closeButton.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").GetComponent<UIHook>().hookTo =			mainMenu.abilitiesButton.transform.parent;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_4").GetComponent<UIHook>().hookTo =			mainMenu.rightSide;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_5").GetComponent<UIHook>().hookTo =			mainMenu.leftSide;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_6").GetComponent<UIHook>().hookTo =			mainMenu.leftSide;
				break;
			case TutorialOverlay.EquipmentMenu:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("titlePivot").GetComponent<UIHook>().hookTo =					equipmentMenu.InventorySide;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo =			equipmentMenu.LeftAnchor;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").GetComponent<UIHook>().hookTo =			equipmentMenu.InventorySide;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_4").GetComponent<UIHook>().hookTo =			equipmentMenu.PaperDollSide;
				break;
			case TutorialOverlay.GemMenu:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo =			gemMenu.statGemButton.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").GetComponent<UIHook>().hookTo =			gemMenu.equipmentSide;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_4").GetComponent<UIHook>().hookTo =			gemMenu.inventorySide;
				break;
			case TutorialOverlay.MiniMap:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot").GetComponent<UIHook>().hookTo =				HUD.minimapParent.transform;
				break;
			case TutorialOverlay.MapMenu:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("titlePivot").GetComponent<UIHook>().hookTo =					mapMenu.mapPivot;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo =			mapMenu.mapPivot;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").GetComponent<UIHook>().hookTo =			mapMenu.legendPivot;
				break;
			case TutorialOverlay.Abilities_General:
				_activeTutorialOverlay.GetComponent<TutorialOverlay_Base>().Initialize();
				break;
			case TutorialOverlay.ActiveAbilitiesDisplay:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot").GetComponent<UIHook>().hookTo =				HUD.abilitiesParent.transform;
				break;
			case TutorialOverlay.TownPortal:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot").GetComponent<UIHook>().hookTo =				HUD.minimapParent.transform;
				break;
			case TutorialOverlay.Potion:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_1").GetComponent<UIHook>().hookTo =			HUD.abilitiesParent.transform;
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").GetComponent<UIHook>().hookTo =			HUD.abilitiesParent.transform;				
				break;
			case TutorialOverlay.Alchemist_PotionBuffs:
				SetHooks(_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").gameObject,					vendorMenu_Gypsy.vendorTable.children[1].GetComponent<GypsyWidget_PotionUpgrade>().goldLabel.transform);
				break;
			case TutorialOverlay.Tasks:
				SetHooks(_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").gameObject,					miniQuestMenu.listTable.children[0].GetComponent<MiniQuestWidget>().goldLabel.transform);
				SetHooks(_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_3").gameObject,					miniQuestMenu.listTable.children[0].GetComponent<MiniQuestWidget>().progressSlider.transform);
				break;
			case TutorialOverlay.Merchant:
				// Hooks are set only when the merchant has at least one item to point at.
				if (vendorMenu_Merchant.vendorTable.children.Count > 0)
					SetHooks(_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot_2").gameObject,				vendorMenu_Merchant.vendorTable.children[0].GetComponent<VendorWidget_Merchant>().goldLabel.transform);
				break;
			case TutorialOverlay.Consume:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot").GetComponent<UIHook>().hookTo =			HUD.consumeButtonParent.transform;
				break;
			case TutorialOverlay.ConsumeHUD:
				_activeTutorialOverlay.transform.GetChild(0).FindChild("InstructionPivot").GetComponent<UIHook>().hookTo =			HUD.consumeButtonParent.transform;
				break;
			case TutorialOverlay.FirstPlay:
				_activeTutorialOverlay.GetComponent<TutorialOverlay_Base>().Initialize();
				break;
		}
		
		if (_activeTutorialOverlay)
		{
			ManagedCoroutine.Create(DelayedTick());
		}
	}
	
	public bool OverlayScreenActive()
	{
		return (_activeTutorialOverlay != null);
	}
	
	/// <summary>
	/// Points every UIHook on the object at the same target, for pivots that carry more than one
	/// hook.
	/// </summary>
	private void SetHooks(GameObject go, Transform trans)
	{
		UIHook[] hooks = go.GetComponents<UIHook>();
		for (int i = 0; i < hooks.Length; i++)
		{
			hooks[i].hookTo = trans;
		}
	}
	
	/// <summary>
	/// Waits one frame so the hooks set above and NGUI layout can settle. Then it updates the
	/// hooks, refreshes the panel and marks its widgets static. It does nothing if the overlay was
	/// removed during that frame.
	/// </summary>
	private IEnumerator DelayedTick()
	{
		yield return null;
		
		if (_activeTutorialOverlay)
		{
			SoldaTia.UpdateUIHooks(_activeTutorialOverlay);
			_activeTutorialOverlay.GetComponent<UIPanel>().Refresh();
			_activeTutorialOverlay.GetComponent<UIPanel>().widgetsAreStatic = true;
		}
	}
	
	#endregion
	
	#region highlight arrow functionality
	
	/// <summary>
	/// The arrow is placed one unit in front of the UI root on z so it draws over the UI. It is
	/// created once and afterwards only moved and re-enabled.
	/// </summary>
	public void ShowHighlightArrow(Vector3 pos, Quaternion rot)
    {
        // We use to have fancier animation stuff here, now it is really lame, potentially this is where we would take advantage of that

		pos.z = Constants.Instance.uiRoot.transform.position.z - 1f;
		
        if (_highlightArrow == null)
        {
            _highlightArrow = (GameObject)GameObject.Instantiate(ResourceManager.GetResource("GUI/HighlightArrow"), pos, rot);

            _highlightArrow.transform.parent = this.transform;
            _highlightArrow.transform.localScale = Vector3.one;

			// The sprite depth is set only when the arrow is first created; reused arrows keep it.
			_highlightArrow.GetComponentInChildren<UISprite>().depth = 50;
		}
        else
        {
            _highlightArrow.transform.position = pos;
            _highlightArrow.transform.rotation = rot;

			_highlightArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Only deactivates the arrow, so the next Show reuses the same object.
    /// </summary>
    public void HideHighlightArrow()
    {
        if (_highlightArrow != null)
        {
            _highlightArrow.SetActive(false);
        }
    }
	
	#endregion
}
