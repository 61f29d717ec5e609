/// <summary>
/// Holds the level and unlock state shared by a player's abilities, plus the text rows used to
/// display them. Subclasses set _owner, _minimumLevelRequired, _iconName and _statCoefficient in
/// their constructors and override the Header rows they use. Unless overridden, rows 1 to 5 are
/// empty, and rows 6 and 7 give localized energy-cost and cooldown titles with a none value. Unlock
/// and Upgrade each spend one ability point from the owner's PlayerStats. Respec returns the
/// ability to level 0 and locked.
/// </summary>
public class PlayerAbility : BaseAbility {

	/// <summary>
	/// Levels run from 0 up to this cap; Upgrade stops here and IsFullyUpgraded compares against
	/// it.
	/// </summary>
	public const int MAX_LEVEL = 5;

	public const float DISTANCE_SHORT = 10f;
	public const float DISTANCE_MEDIUM = 15f;
	public const float DISTANCE_LONG = 20f;

	protected string _iconName;
	protected int _minimumLevelRequired;
	protected bool _unlocked;
	protected PlayerActor _owner;
	protected int _currentLevel;
	protected float _statCoefficient;

	public int MinimumLevelRequired {
		get {
			return _minimumLevelRequired;
		}
	}

	public int CurrentLevel {
		get {
			return _currentLevel;
		}
	}

	public int NextLevel {
		get {
			// Equals CurrentLevel while locked, so the upgrade rows then compare a level with
			// itself; once unlocked it is CurrentLevel + 1, e.g. level 2 gives 3.
			return _currentLevel + (_unlocked ? 1 : 0);
		}
	}

	public PlayerActor Owner {
		get {
			return _owner;
		}
	}

	public string IconName {
		get {
			return _iconName;
		}
	}

	public bool IsUnlocked {
		get {
			return _unlocked;
		}
	}

	public bool IsFullyUpgraded {
		get {
			return _currentLevel == MAX_LEVEL;
		}
	}

	/// <summary>
	/// Empty unless overridden; the passives put their stat bonus here in parentheses.
	/// </summary>
	public virtual string ModifiedByAmount {
		get {
			return string.Empty;
		}
	}

	public virtual string Header1_Title {
		get {
			return string.Empty;
		}
	}

	public virtual string Header1_Current {
		get {
			return string.Empty;
		}
	}

	public virtual string Header1_Upgrade {
		get {
			return string.Empty;
		}
	}

	public virtual string Header2_Title {
		get {
			return string.Empty;
		}
	}

	public virtual string Header2_Current {
		get {
			return string.Empty;
		}
	}

	public virtual string Header2_Upgrade {
		get {
			return string.Empty;
		}
	}

	public virtual string Header3_Title {
		get {
			return string.Empty;
		}
	}

	public virtual string Header3_Current {
		get {
			return string.Empty;
		}
	}

	public virtual string Header3_Upgrade {
		get {
			return string.Empty;
		}
	}

	public virtual string Header4_Title {
		get {
			return string.Empty;
		}
	}

	public virtual string Header4_Current {
		get {
			return string.Empty;
		}
	}

	public virtual string Header4_Upgrade {
		get {
			return string.Empty;
		}
	}

	public virtual string Header5_Title {
		get {
			return string.Empty;
		}
	}

	public virtual string Header5_Current {
		get {
			return string.Empty;
		}
	}

	public virtual string Header5_Upgrade {
		get {
			return string.Empty;
		}
	}

	public virtual string Header6_Title {
		get {
			return Localization.instance.Get("abilityEnergyCost");
		}
	}

	public virtual string Header6_Current {
		get {
			return Localization.instance.Get("noneLabel");
		}
	}

	public virtual string Header6_Upgrade {
		get {
			return Localization.instance.Get("noneLabel");
		}
	}

	public virtual string Header7_Title {
		get {
			return Localization.instance.Get("abilityCooldown");
		}
	}

	public virtual string Header7_Current {
		get {
			return Localization.instance.Get("noneLabel");
		}
	}

	public virtual string Header7_Upgrade {
		get {
			return Localization.instance.Get("noneLabel");
		}
	}

	#region Methods

	public void Lock() {
		_unlocked = false;
	}

	public void Unlock() {
		_unlocked = true;
		// Spends one ability point through the owner's PlayerStats, so _owner must be set before
		// any call.
		_owner.PlayerStats.ConsumeAbilityPoints(1);
	}

	public bool Upgrade() {
		// Only the level cap is checked here; the point is spent before the level rises, and false
		// means nothing changed.
		if (_currentLevel < MAX_LEVEL) {
			_owner.PlayerStats.ConsumeAbilityPoints(1);
			_currentLevel++;
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Resets to level 0 and locks through Lock, which spends no points.
	/// </summary>
	public void Respec() {
		_currentLevel = 0;
		Lock();
	}

	#endregion
}
