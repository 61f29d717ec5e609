/*
 * Drives one on-screen ability button. It shows the icon of the player ability at abilityIndex,
 * turns touch presses and number keys into queue and dequeue calls on the player, and each frame
 * tints the icon, shows a rounded-up cooldown and plays a short flash when the ability becomes
 * usable. Start sets default icons, binds the ability and registers for keys with InputManager,
 * and OnDestroy unregisters. UpdateAttachedAbility must be called again whenever the player's
 * ability in this slot changes, because Update only reads the cached ability.
 */
using UnityEngine;

public class AbilityButton : MonoBehaviour, IKeyboardReceiver 
{
    private const string _defaultActiveIcon = @"pylon_GUI_genericSkill_icon_Empty";
    private const string _defaultPrimaryIcon = @"pylon_GUI_attackButtonLarge_01";

    private const float _flashTime = 0.4f;
    private const float _colorLerpSpeed = 8f;

    /// <summary>
    /// Slot in the player's active abilities. Slot 0 is the primary attack, which gets the large
    /// default icon and special re-queue handling in OnPress.
    /// </summary>
    public int abilityIndex;

    public UISprite iconSprite;
    public UILabel cooldownText;
    public UISprite flashSprite;

    [HideInInspector]
	public bool isTouched = false;
    private PlayerAbility_Active _attachedAbility;

    private Color _statusColor;
    private float _currentFlashTime;
    /// <summary>
    /// Set true once the usable flash has played, or when it must not play. It is cleared while the
    /// ability is unusable so the next usable frame flashes again.
    /// </summary>
    private bool _flashedColor = false;
    private bool _colorIsGray;

    private bool _isPressed;

    private void Start()
    {
        if (abilityIndex == 0)
        {
            iconSprite.spriteName = _defaultPrimaryIcon;
            flashSprite.spriteName = _defaultPrimaryIcon;
        }
        else
        {
            iconSprite.spriteName = _defaultActiveIcon;
            flashSprite.spriteName = _defaultActiveIcon;
        }
        flashSprite.alpha = 0f;

        UpdateAttachedAbility();

        if (_attachedAbility == null)
        {
            _statusColor = ColorBank.EmptyAbilityColor;
            iconSprite.color = ColorBank.EmptyAbilityColor;
        }
        else
        {
            _statusColor = Color.white;
            iconSprite.color = Color.white;
            // Marks the flash as done so an ability that is already ready does not flash on the
            // first frame.
            _flashedColor = true;
        }

        if (InputManager.hasInstance)
        {
            InputManager.Instance.RegisterKeyReceiver(this);
        }
    }

    /// <summary>
    /// A press queues this slot's ability, and a release dequeues it only if it is still the queued
    /// one. If a non-primary button is released while the primary button is still touched, the
    /// primary ability is queued again so a held attack resumes.
    /// </summary>
    private void OnPress(bool isDown)
    {
        _isPressed = isDown;

        if (isDown)
        {
			isTouched = true;
            ActorManager.Player.QueueAbility(abilityIndex);
        }
        else
        {
            isTouched = false;
            if (ActorManager.Player.AbilityIsQueued(abilityIndex))
            {
                ActorManager.Player.DequeueAbility();

                if (InputManager.hasInstance && abilityIndex != 0 && InputManager.Instance.AbilityButtonTouched(0))
                {
                    ActorManager.Player.QueueAbility(0);
                }
            }
        }
    }
    public void OnKey(KeyCode key)
    {
        // Keys are ignored while the button is inactive, a menu is open or an overlay is shown.
        if (gameObject.activeInHierarchy
            && InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.None
            && !InputManager.OverlayActive())
        {
            // Alpha0 to Alpha3 map to slots 0 to 3, so a slot outside that range never matches.
            bool isMatchingKey = (key == KeyCode.Alpha0 && abilityIndex == 0) ||(key == KeyCode.Alpha1 && abilityIndex == 1) ||(key == KeyCode.Alpha2 && abilityIndex == 2) ||(key == KeyCode.Alpha3 && abilityIndex == 3);

            if (isMatchingKey)
            {
                ActorManager.Player.QueueAbility(abilityIndex);
            }
            else if (ActorManager.Player.AbilityIsQueued(abilityIndex))
            {
                // Reached when a different key arrives while this slot's ability is queued, so
                // that key cancels it.
                ActorManager.Player.DequeueAbility();
            }
        }
    }

    public void UpdateAttachedAbility()
    {
        _attachedAbility = ActorManager.Player.GetActiveAbility(abilityIndex);

        // Falls back to the slot's default icon when no ability is bound or it has no icon name.
        // The flash sprite copies the icon so the flash overlays the same shape.
        if (_attachedAbility != null && !string.IsNullOrEmpty(_attachedAbility.IconName))
        {
            iconSprite.spriteName = _attachedAbility.IconName;
        }
        else
        {
            iconSprite.spriteName = (abilityIndex == 0 ? _defaultPrimaryIcon : _defaultActiveIcon);
        }
        flashSprite.spriteName = iconSprite.spriteName;
    }

    private void Update()
    {
        // Eases the tint toward _statusColor instead of snapping. At 60 fps each step covers 8 ×
        // 1/60 ≈ 0.13 of the remaining difference.
        iconSprite.color = Color.Lerp(iconSprite.color, _statusColor, _colorLerpSpeed * Time.deltaTime);

        if (_attachedAbility == null)
        {
            if (cooldownText.gameObject.activeSelf)
            {
                cooldownText.gameObject.SetActive(false);
            }

            _statusColor = ColorBank.EmptyAbilityColor;
            _flashedColor = true;
        }
        else if (!_attachedAbility.CanUseAbility)
        {
            if (!_attachedAbility.IsOffCooldown)
            {
                if(!cooldownText.gameObject.activeSelf)
                {
                    cooldownText.gameObject.SetActive(true);
                }
                // Rounds up, so 2.3 s left shows 3, and the label reads 1 for the whole last
                // second.
                cooldownText.text = Mathf.CeilToInt(_attachedAbility.RemainingCooldown).ToString();
            }
            else if (cooldownText.gameObject.activeSelf)
            {
                cooldownText.gameObject.SetActive(false);
            }

            // An ability that is unusable for any reason dims the icon, hides any running flash
            // and re-arms the flash for when it becomes usable.
            _statusColor = ColorBank.UnusableAbilityColor;
            flashSprite.alpha = 0f;
            _flashedColor = false;
        }
        else
        {
            // A held button shows the dimmed color as press feedback.
            _statusColor = _isPressed ? ColorBank.UnusableAbilityColor : Color.white;

            if (cooldownText.gameObject.activeSelf)
            {
                cooldownText.gameObject.SetActive(false);
            }
            
            if (!_flashedColor)
            {
                // Starts a 0.4 s flash at half opacity, once per change from unusable to usable.
                _currentFlashTime = _flashTime;
                _flashedColor = true;
                flashSprite.alpha = 0.5f;
            }

            if (_currentFlashTime > 0f)
            {
                _currentFlashTime -= Time.deltaTime;

                Color lerpColor = flashSprite.color;

                // The flash is split at its 0.2 s midpoint. The first half feeds the remaining
                // time to IsItMin over 0.2 to 0.4, the second half to IsItMax over 0 to 0.2, and
                // Defuzzify maps each result with 0.5 and 1 as bounds to the same value on all
                // three channels.
                if (_currentFlashTime > _flashTime / 2f)
                {
                    lerpColor.r = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(_currentFlashTime, _flashTime / 2f, _flashTime, true), 0.5f, 1f);
                    lerpColor.g = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(_currentFlashTime, _flashTime / 2f, _flashTime, true), 0.5f, 1f);
                    lerpColor.b = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(_currentFlashTime, _flashTime / 2f, _flashTime, true), 0.5f, 1f);
                }
                else
                {
                    lerpColor.r = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_currentFlashTime, 0f, _flashTime / 2f, true), 0.5f, 1f);
                    lerpColor.g = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_currentFlashTime, 0f, _flashTime / 2f, true), 0.5f, 1f);
                    lerpColor.b = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_currentFlashTime, 0f, _flashTime / 2f, true), 0.5f, 1f);
                }

                flashSprite.color = lerpColor;

                // Hides the flash once the timer runs out. It stays hidden until the ability
                // becomes unusable and then usable again.
                if (_currentFlashTime <= 0f)
                {
                    flashSprite.alpha = 0f;
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (InputManager.hasInstance)
        {
            InputManager.Instance.UnregisterKeyReceiver(this);
        }
    }

    /// <summary>
    /// Explicit interface member returning this component's GameObject, so InputManager can reach
    /// it through IKeyboardReceiver.
    /// </summary>
    GameObject IKeyboardReceiver.gameObject { get { return this.gameObject; } }
}
