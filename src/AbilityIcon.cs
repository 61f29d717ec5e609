using UnityEngine;
using System.Collections;

[AddComponentMenu("Pylon/UI/Menus/Abilities/AbilityIcon")]
public class AbilityIcon : MonoBehaviour
{
    /// <summary>
    /// Reference to the ability menu.
    /// </summary>
    public UIPanel mainPanel;

	/// <summary>
	/// Messenger for the (un)lock button.
	/// </summary>
	public UIButtonMessenger CenterButtonMessenger { get { return _centerButtonMessenger; } }
	/// <summary>
	/// Messenger for the upgrade button.
	/// </summary>
	public UIButtonMessenger LeftButtonMessenger { get { return _leftButtonMessenger; } }
	/// <summary>
	/// Messenger for the assign button.
	/// </summary>
	public UIButtonMessenger RightButtonMessenger { get { return _rightButtonMessenger; } }
	
	/// <summary>
	/// The ability attached to this icon.
	/// </summary>
	public PlayerAbility AttachedAbility { get { return _attachedAbility; } }
	/// <summary>
	/// True if this ability is the primary type.
	/// </summary>
	public bool IsPrimary { get { return (_attachedAbility is PlayerAbility_Active_Primary); } }
	
	/// <summary>
	/// The icon of the ability.
	/// </summary>
	public UISprite icon;
	/// <summary>
	/// The (un)lock/center button.
	/// </summary>
	public GameObject centerButton;
	/// <summary>
	/// The upgrade/left button.
	/// </summary>
	public GameObject leftButton;
	/// <summary>
	/// The assign/right button.
	/// </summary>
	public GameObject rightButton;
	/// <summary>
	/// The lock level requirement text.
	/// </summary>
	public GameObject lockParent;
	/// <summary>
	/// The title text.
	/// </summary>
	public UILabel title;
	/// <summary>
	/// The description text.
	/// </summary>
	public UILabel description;
	/// <summary>
	/// The passive icon.
	/// </summary>
	public UISprite passiveBG;
	/// <summary>
	/// The passive text.
	/// </summary>
	public UILabel passiveLabel;
	/// <summary>
	/// The damage type icon.
	/// </summary>
	public UISprite damageTypePlate;
	/// <summary>
	/// The damage type text.
	/// </summary>
	public UILabel damageTypeLabel;
	/// <summary>
	/// The modified by label.
	/// </summary>
	public UILabel modifyLabel;
	/// <summary>
	/// The modified by amount label.
	/// </summary>
	public UILabel modifyAmountLabel;

	/// <summary>
	/// The first header text.
	/// </summary>
	public UILabel header1_title;
	/// <summary>
	/// The first header description label.
	/// </summary>
	public UILabel header1_current;
    /// <summary>
    /// The first header upgrade label.
    /// </summary>
	public UILabel header1_upgrade;

	/// <summary>
	/// The second header text.
	/// </summary>
	public UILabel header2_title;
	/// <summary>
	/// The second header description label.
	/// </summary>
	public UILabel header2_current;
    /// <summary>
    /// The second header upgrade label.
    /// </summary>
	public UILabel header2_upgrade;

	/// <summary>
	/// The third header text.
	/// </summary>
	public UILabel header3_title;
	/// <summary>
	/// The third header description label.
	/// </summary>
	public UILabel header3_current;
    /// <summary>
    /// The third header upgrade label.
    /// </summary>
	public UILabel header3_upgrade;

	/// <summary>
	/// The fourth header text.
	/// </summary>
	public UILabel header4_title;
	/// <summary>
	/// The fourth header description label.
	/// </summary>
	public UILabel header4_current;
    /// <summary>
    /// The fourth header upgrade label.
    /// </summary>
	public UILabel header4_upgrade;

	/// <summary>
	/// The fifth header text.
	/// </summary>
	public UILabel header5_title;
	/// <summary>
	/// The fifth header description label.
	/// </summary>
	public UILabel header5_current;
    /// <summary>
    /// The fifth header upgrade label.
    /// </summary>
	public UILabel header5_upgrade;

	/// <summary>
	/// The sixth header text.
	/// </summary>
	public UILabel header6_title;
	/// <summary>
	/// The sixth header description label.
	/// </summary>
	public UILabel header6_current;
    /// <summary>
    /// The sixth header upgrade label.
    /// </summary>
	public UILabel header6_upgrade;

	/// <summary>
	/// The seventh header text.
	/// </summary>
	public UILabel header7_title;
	/// <summary>
	/// The seventh header description label.
	/// </summary>
	public UILabel header7_current;
    /// <summary>
    /// The seventh header upgrade label.
    /// </summary>
	public UILabel header7_upgrade;

	/// <summary>
	/// The first level upgrade icon.
	/// </summary>
	public UISprite upgradeSlot1;
	/// <summary>
	/// The second level upgrade icon.
	/// </summary>
	public UISprite upgradeSlot2;
	/// <summary>
	/// The third level upgrade icon.
	/// </summary>
	public UISprite upgradeSlot3;
	/// <summary>
	/// The fourth level upgrade icon.
	/// </summary>
	public UISprite upgradeSlot4;
	/// <summary>
	/// The fifth level upgrade icon.
	/// </summary>
	public UISprite upgradeSlot5;
	/// <summary>
	/// The sixth level upgrade/last icon.
	/// </summary>
	public UISprite upgradeSlot6;

    /// <summary>
    /// Each read calls Resources.Load again; the path must match a prefab under a Resources folder
    /// or Instantiate gets null.
    /// </summary>
    private static Object _assignParticleFlyerResource { get { return Resources.Load("Particles/AbilityAssignParticle_flyer"); } }
    private static Object _assignParticleBurstResource { get { return Resources.Load("Particles/AbilityAssignParticle_burst"); } }

	private PlayerAbility _attachedAbility;

	private UILabel _centerButtonLabel;
	private UILabel _leftButtonLabel;
	private UILabel _rightButtonLabel;
	private UILabel _lockLabel;

	private UIButtonMessenger _centerButtonMessenger;
	private UIButtonMessenger _leftButtonMessenger;
	private UIButtonMessenger _rightButtonMessenger;

	/// <summary>
	/// Initializes this instance based on the attached ability.
	/// </summary>
	/// <param name="attachedAbil">The ability to attach.</param>
	public void Initialize(PlayerAbility attachedAbil)
	{
		if (centerButton)
		{
			// Children are looked up only when the cache is empty, so Initialize can be called
			// again for a new ability without searching again. Owner is still set on every call.
			if (!_centerButtonLabel) { _centerButtonLabel = centerButton.GetComponentInChildren<UILabel>(); }
			if (!_centerButtonMessenger) { _centerButtonMessenger = centerButton.GetComponentInChildren<UIButtonMessenger>(); }
            
            if (_centerButtonMessenger) { _centerButtonMessenger.Owner = this; }
		}
		
		if (leftButton)
		{
			if (!_leftButtonLabel) { _leftButtonLabel = leftButton.GetComponentInChildren<UILabel>(); }
			if (!_leftButtonMessenger) { _leftButtonMessenger = leftButton.GetComponentInChildren<UIButtonMessenger>(); }

            if (_leftButtonMessenger) { _leftButtonMessenger.Owner = this; }
		}

		if (rightButton)
		{
			if (!_rightButtonLabel) { _rightButtonLabel = rightButton.GetComponentInChildren<UILabel>(); }
			if (!_rightButtonMessenger) { _rightButtonMessenger = rightButton.GetComponentInChildren<UIButtonMessenger>(); }

            if (_rightButtonMessenger) { _rightButtonMessenger.Owner = this; }
		}

		if (lockParent && !_lockLabel) { _lockLabel = lockParent.GetComponentInChildren<UILabel>(); }

		_attachedAbility = attachedAbil;

		// Text is filled before the buttons and slots, and the primary branch below skips
		// UpdateButtons and UpdateUpgradeSlots, so a primary card keeps whatever button and slot
		// state its prefab has.
		UpdateTextInformation();

		//set the icon sprite
		if (_attachedAbility is PlayerAbility_Active_Primary)
		{
			icon.spriteName = _attachedAbility.IconName;
		}
		else
		{
			icon.spriteName = _attachedAbility.IconName;

			//let's fill in the level upgrade slots
			UpdateButtons();
			UpdateUpgradeSlots();
		}

		//turn off affixed label if not a passive
		if (passiveBG && passiveLabel && !(_attachedAbility is PlayerAbility_Passive))
		{
			passiveBG.enabled = false;
			passiveLabel.enabled = false;
		}
	}

	/// <summary>
	/// Unlocks this ability (with confirmation).
	/// </summary>
	private void Unlock()
	{
		if(ActorManager.Player.PlayerStats.UnspentAbilityPoints > 0)
			InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation3")+" "+_attachedAbility.Name+"?", ConfirmUnlock);	
		else InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative0"));
	}
	/// <summary>
	/// Confirms the unlock.
	/// </summary>
	private void ConfirmUnlock()
	{
		// The card refreshes only when the menu reports the unlock succeeded; on failure it keeps
		// showing the old state.
		if (InterfaceManager.GetInstance().abilityMenu.Unlock(_attachedAbility))
		{
			UpdateButtons();
			UpdateTextInformation();
			UpdateUpgradeSlots();
			// Unlocking swaps the center button for the left and right ones, so menu navigation is
			// reset to avoid pointing at a now inactive control.
			InterfaceManager.GetInstance().abilityMenu.ResetNavigation();
		}
	}

	/// <summary>
	/// Assigns this ability to another slot.
	/// </summary>
	private void Assign()
	{
		InterfaceManager.GetInstance().abilityMenu.StartAssign(_attachedAbility);
        // A primary ability flies straight to the menu's primary button. Other abilities register
        // this card with the menu, which is expected to call PlayAssignParticle with the chosen
        // slot's position.
        if (IsPrimary)
        {
            // The -0.1 z offset draws the particles in front of the UI at both ends.
            ManagedCoroutine.Create(assignParticleRoutine(icon.transform.position + (Vector3.forward * -0.1f), InterfaceManager.GetInstance().abilityMenu.primaryButton.transform.position + (Vector3.forward * -0.1f)));
        }
        else
        {
            InterfaceManager.GetInstance().abilityMenu.AbilityCardAssigning = this;
        }
	}

    public void PlayAssignParticle(Vector3 endPos)
    {
        ManagedCoroutine.Create(assignParticleRoutine(icon.transform.position + (Vector3.forward * -0.1f), endPos));
    }

    /// <summary>
    /// Drives the assign effect on its own clock: a burst at the card and a flyer that lerps from
    /// startPos to endPos over 0.25 s, then a second burst at endPos, with all three kept alive 1.1
    /// s more before they are destroyed. The particle systems are stepped by hand with Simulate
    /// instead of running on their own, and time comes from GameManager's real time when it exists,
    /// so the effect can advance on that clock rather than Time.deltaTime.
    /// </summary>
    IEnumerator assignParticleRoutine(Vector3 startPos, Vector3 endPos)
    {
        float deltaTime = 0f;
        // Both phases need the same clock for start and elapsed time; mixing GameManager's real
        // time with Time.timeSinceLevelLoad would give wrong durations.
        float realTime = GameManager.hasInstance ? GameManager.GetInstance().realTime : Time.timeSinceLevelLoad;
        float timeAssigned = realTime;

        ParticleSystem burst1 = ((GameObject)Instantiate(_assignParticleBurstResource, icon.transform.position + (Vector3.forward * -0.1f), Quaternion.identity)).GetComponent<ParticleSystem>();
        ParticleSystem flyer = ((GameObject)Instantiate(_assignParticleFlyerResource, icon.transform.position + (Vector3.forward * -0.1f), Quaternion.identity)).GetComponent<ParticleSystem>();

        while (true)
        {
            deltaTime = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.deltaTime;
            realTime = GameManager.hasInstance ? GameManager.GetInstance().realTime : Time.timeSinceLevelLoad;

            burst1.Simulate(deltaTime, true);
            flyer.Simulate(deltaTime, true);

            // The lerp fraction is elapsed / 0.25, so at 0.1 s the flyer sits 40% of the way to
            // endPos. Vector3.Lerp clamps the fraction to 1, so a long frame that overshoots 0.25
            // s still lands exactly on endPos.
            flyer.transform.position = Vector3.Lerp(startPos, endPos, (realTime - timeAssigned) / 0.25f);

            // The break comes after the move and Simulate, so the last frame still places the
            // flyer at its end point before the second burst starts.
            if (realTime - timeAssigned >= 0.25f) break;
            yield return null;
        }

        // The second phase is timed from the real time read on the frame the first loop ended, not
        // from timeAssigned, so the total run is about 0.25 + 1.1 = 1.35 s.
        float burst2Started = realTime;
        ParticleSystem burst2 = ((GameObject)Instantiate(_assignParticleBurstResource, endPos, Quaternion.identity)).GetComponent<ParticleSystem>();

        while (true)
        {
            deltaTime = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.deltaTime;
            realTime = GameManager.hasInstance ? GameManager.GetInstance().realTime : Time.timeSinceLevelLoad;

            // The flyer and first burst keep simulating through the second phase so their
            // particles fade out instead of freezing where they stopped.
            flyer.Simulate(deltaTime, true);
            burst1.Simulate(deltaTime, true);
            burst2.Simulate(deltaTime, true);

            if (realTime - burst2Started >= 1.1f) break;
            yield return null;
        }

        // The three instances are created by this routine and only destroyed here, so a coroutine
        // that is stopped before the end leaves them in the scene.
        Destroy(burst1.gameObject);
        Destroy(burst2.gameObject);
        Destroy(flyer.gameObject);
    }

	/// <summary>
	/// Upgrades this ability (with confirmation).
	/// </summary>
	private void Upgrade()
	{
		if(ActorManager.Player.PlayerStats.UnspentAbilityPoints > 0){
			if (InputManager.hasInstance)
			{
				// The selected control is stored before the confirmation dialog takes focus, so
				// the menu can return to it afterwards.
				InterfaceManager.GetInstance().abilityMenu.prevCardControl = InputManager.Instance.CurrentlySelectedButton;
			}
			InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation4")+" "+_attachedAbility.Name+"?", ConfirmUpgrade);
		}else InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative0"));
	}
	/// <summary>
	/// Confirms the upgrade.
	/// </summary>
	private void ConfirmUpgrade()
	{
		if (InterfaceManager.GetInstance().abilityMenu.Upgrade(_attachedAbility))
		{
			UpdateTextInformation();
			UpdateUpgradeSlots();
			// Buttons only change when the ability reaches level 5, where upgrade and assign
			// collapse into a single center assign button.
			if (_attachedAbility.CurrentLevel == 5)
				UpdateButtons();
		}
	}

	/// <summary>
	/// Selects this instance in the ability menu.
	/// </summary>
	private void Select(bool selected)
	{
		if (selected)
		{
			InterfaceManager.GetInstance().abilityMenu.OnSelected(gameObject);
		}
	}

	/// <summary>
	/// Updates the upgrade slots by the ability level.
	/// </summary>
	private void UpdateUpgradeSlots()
	{
        // Slot 1 shows once unlocked, and slot n+1 once CurrentLevel exceeds n-1, so level 5 fills
        // all six slots.
        upgradeSlot1.enabled = _attachedAbility.IsUnlocked;
		upgradeSlot2.enabled = _attachedAbility.CurrentLevel > 0;
		upgradeSlot3.enabled = _attachedAbility.CurrentLevel > 1;
		upgradeSlot4.enabled = _attachedAbility.CurrentLevel > 2;
		upgradeSlot5.enabled = _attachedAbility.CurrentLevel > 3;
		upgradeSlot6.enabled = _attachedAbility.CurrentLevel > 4;
	}

	/// <summary>
	/// Updates the buttons appropriate to the ability level and unlock status.
	/// </summary>
	private void UpdateButtons()
	{
		// The level requirement is checked before unlock state, so an ability above the player's
		// level shows only the lock text even if IsUnlocked is set.
		if (ActorManager.Player.Stats.CurrentLevel < _attachedAbility.MinimumLevelRequired)
		{
			//lock icon and level requirement displayed
			leftButton.SetActive(false);
			rightButton.SetActive(false);
			centerButton.SetActive(false);
			lockParent.SetActive(true);
			
			if (_lockLabel)
			{
				// N0 formats the level with group separators and no decimals. This text is built
				// in code, not taken from Localization.
				_lockLabel.text = "Unlocks At Level " + _attachedAbility.MinimumLevelRequired.ToString("N0");
			}
		}
		else if (_attachedAbility.IsUnlocked)
		{
			if (_attachedAbility.CurrentLevel < 5)
			{
				//unlocked but not fully upgraded - upgrade and assign are options
				leftButton.SetActive(true);
				rightButton.SetActive(true);
				centerButton.SetActive(false);
				lockParent.SetActive(false);

				//put text on the left button
				_leftButtonLabel.text = Localization.instance.Get("abilIconButton1");
				// The messenger calls the method by this name, so renaming Upgrade, Assign or
				// Unlock breaks the button.
				_leftButtonMessenger.onClickMethod = "Upgrade";

				//put text on the right button
				_rightButtonLabel.text = Localization.instance.Get("abilIconButton2");
				_rightButtonMessenger.onClickMethod = "Assign";
			}
			else
			{
				//unlocked and fully upgraded - only assign is an option
				leftButton.SetActive(false);
				rightButton.SetActive(false);
				centerButton.SetActive(true);
				lockParent.SetActive(false);
			
				//put text on the center button
				_centerButtonLabel.text = Localization.instance.Get("abilIconButton2");
				if (_centerButtonMessenger)
				{
					_centerButtonMessenger.onClickMethod = "Assign";
				}
			}
		}
		else
		{
			//not unlocked - only unlock is an option
			leftButton.SetActive(false);
			rightButton.SetActive(false);
			centerButton.SetActive(true);
			lockParent.SetActive(false);
			
			//put text on the center button
			_centerButtonLabel.text = Localization.instance.Get("abilIconButton3");

            if (_centerButtonMessenger)
            {
                _centerButtonMessenger.onClickMethod = "Unlock";
            }
		}
	}

	/// <summary>
	/// Updates the text information based on ability level and stats.
	/// </summary>
	private void UpdateTextInformation()
	{
		title.text = _attachedAbility.Name;
		description.text = _attachedAbility.Description;
		
		if (damageTypeLabel && damageTypePlate)
		{
			if (_attachedAbility is PlayerAbility_Active)
			{
				// A NONE damage type hides the plate and label. They are only disabled, never
				// re-enabled, on this path.
				if (((PlayerAbility_Active)_attachedAbility).DamageType == BaseAbility.DmgType.NONE)
				{
					damageTypeLabel.enabled = false;
					damageTypePlate.enabled = false;
				}
				else
				{
					// The localization key is built from the enum name, so every EnumDamageType
					// value other than NONE needs a matching "abilDamageType_" entry.
					damageTypeLabel.text = Localization.instance.Get("abilDamageType_" + ((PlayerAbility_Active)_attachedAbility).DamageType.ToString());
				}
			}
			else
			{
				damageTypeLabel.enabled = false;
				damageTypePlate.enabled = false;
			}
		}
		
		if (header1_title) header1_title.text = _attachedAbility.Header1_Title;
		if (header1_current) header1_current.text = _attachedAbility.Header1_Current;
        if (header1_upgrade) header1_upgrade.text = _attachedAbility.Header1_Upgrade;

		if (header2_title) header2_title.text = _attachedAbility.Header2_Title;
		if (header2_current) header2_current.text = _attachedAbility.Header2_Current;
        if (header2_upgrade) header2_upgrade.text = _attachedAbility.Header2_Upgrade;

		if (header3_title) header3_title.text = _attachedAbility.Header3_Title;
		if (header3_current) header3_current.text = _attachedAbility.Header3_Current;
        if (header3_upgrade) header3_upgrade.text = _attachedAbility.Header3_Upgrade;

		if (header4_title) header4_title.text = _attachedAbility.Header4_Title;
		if (header4_current) header4_current.text = _attachedAbility.Header4_Current;
        if (header4_upgrade) header4_upgrade.text = _attachedAbility.Header4_Upgrade;

		if (header5_title) header5_title.text = _attachedAbility.Header5_Title;
		if (header5_current) header5_current.text = _attachedAbility.Header5_Current;
        if (header5_upgrade) header5_upgrade.text = _attachedAbility.Header5_Upgrade;

		// Primary abilities never write headers 6 and 7, so those labels keep their prefab text on
		// a primary card.
		if (!(_attachedAbility is PlayerAbility_Active_Primary))
		{
			if (header6_title) header6_title.text = _attachedAbility.Header6_Title;
			if (header6_current) header6_current.text = _attachedAbility.Header6_Current;
            if (header6_upgrade) header6_upgrade.text = _attachedAbility.Header6_Upgrade;

			if (header7_title) header7_title.text = _attachedAbility.Header7_Title;
			if (header7_current) header7_current.text = _attachedAbility.Header7_Current;
            if (header7_upgrade) header7_upgrade.text = _attachedAbility.Header7_Upgrade;
		}

		// The stat key is likewise built from the AbilityStat name, so each value needs a
		// "statName_" entry.
		if(modifyLabel) modifyLabel.text = Localization.instance.Get("abilModified") + "\n" + Localization.instance.Get("statName_"+_attachedAbility.AbilityStat.ToString());
		if(modifyAmountLabel) modifyAmountLabel.text = _attachedAbility.ModifiedByAmount;

	}

	/// <summary>
	/// Gets the default ability card navigation button.
	/// </summary>
	/// <returns>The navigation control.</returns>
	public UINavigableControl GetDefaultControl()
	{
		// An unlocked, not fully upgraded, non-primary ability starts on the upgrade button; every
		// other case, including locked ones whose center button is inactive, returns the center
		// messenger.
		if (_attachedAbility.IsUnlocked &&
			!_attachedAbility.IsFullyUpgraded &&
			!(_attachedAbility is PlayerAbility_Active_Primary))
			return _leftButtonMessenger;
		else return _centerButtonMessenger;
	}
}
