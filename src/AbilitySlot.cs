/*
 * Shows the icon of the player's ability held at one slot index and reports taps on the slot to
 * the ability menu. The press-down event does the selection and sets a flag, so the click that
 * follows is swallowed instead of selecting twice; a click with no press before it still selects.
 * The icon is read from the active list for PRIMARY and ACTIVE slots and from the passive list
 * otherwise, with default sprites when nothing usable is found. StartFlashing and StopFlashing own
 * one managed coroutine that pulses the icon's grey level until it is killed.
 */
using UnityEngine;
using System.Collections;

using AI;

[AddComponentMenu("Pylon/UI/Menus/Abilities/AbilitySlot")]
public class AbilitySlot : UINavigableControl
{
    public enum AbilType { PRIMARY, ACTIVE, PASSIVE }
    /// <summary>
    /// Decides both which player ability list UpdateIcon reads and which fallback sprite an empty
    /// slot gets.
    /// </summary>
    public AbilType abilityType;

    /// <summary>
    /// Index passed to GetActiveAbility or GetPassiveAbility.
    /// </summary>
    public int slotNumber;
    public UISprite iconSprite;

    private ManagedCoroutine _flashRoutine;
    private const float FLASH_INTERVAL = 0.5f;
    /// <summary>
    /// Set on press-down and consumed by the next OnClick; it is cleared only there.
    /// </summary>
    private bool _selectedOnPress;

    void Start()
    {
        UpdateIcon();
    }

    /// <summary>
    /// Selection happens on press-down so the menu reacts before release; OnClick below does not
    /// report the same slot again on release.
    /// </summary>
    void OnPress(bool isDown)
    {
        if(isDown)
        {
            InterfaceManager.GetInstance().abilityMenu.OnAbilitySlotSelected(this);
            _selectedOnPress = true;
        }
    }
    void OnClick()
    {
        if (_selectedOnPress)
        {
            _selectedOnPress = false;
            return;
        }
        InterfaceManager.GetInstance().abilityMenu.OnAbilitySlotSelected(this);
    }

    /// <summary>
    /// Updates the icon representing the ability in this slot.
    /// </summary>
    public void UpdateIcon()
    {
        //find the correct ability
        PlayerAbility currentAbility = null;
        if(abilityType == AbilType.ACTIVE || abilityType == AbilType.PRIMARY)
        {
            // PRIMARY slots read the active list too, so they differ from ACTIVE only in their
            // fallback sprite.
            currentAbility = ActorManager.Player.GetActiveAbility(slotNumber);
        }
        else
        {
            currentAbility = ActorManager.Player.GetPassiveAbility(slotNumber);
        }

        //set the sprite
        if (currentAbility == null || iconSprite.atlas.GetSprite(currentAbility.IconName) == null)
        {
            if(abilityType == AbilType.PRIMARY)
            {
                //primary
                iconSprite.spriteName = "pylon_GUI_attackButtonLarge_01";
            }
            else
            {
                //empty slot
                iconSprite.spriteName = "pylon_GUI_genericSkill_icon_Empty";
            }
        }
        else
        {
            iconSprite.spriteName = currentAbility.IconName;
        }
    }

    public void StartFlashing()
    {
        // Guard against starting a second coroutine while one is already running.
        if (_flashRoutine == null)
        {
            _flashRoutine = ManagedCoroutine.Create(FlashRoutine());
        }
    }
    public void StopFlashing()
    {
        if (_flashRoutine != null)
        {
            _flashRoutine.Kill();
            _flashRoutine = null;
            // Killing the routine can leave the icon at any grey level, so full white is restored
            // here.
            iconSprite.color = Color.white;
        }
    }

    /// <summary>
    /// Alternates dimming and brightening phases of FLASH_INTERVAL (0.5 s) each. Every frame,
    /// flashTime's FuzzyLogic membership over 0..FLASH_INTERVAL is defuzzified into one value used
    /// for all three colour channels. Once flashTime passes 0.5 the phase flips and flashTime
    /// restarts at 0. The loop never ends by itself, and only StopFlashing ends it.
    /// </summary>
    private IEnumerator FlashRoutine()
    {
        bool brighten = false;
        float flashTime = 0;

        while (true)
        {
            if (brighten)
            {
                float fuzzyColor = FuzzyLogic.Defuzzify(FuzzyLogic.IsItMax(flashTime, 0, FLASH_INTERVAL), FLASH_INTERVAL, 1);
                iconSprite.color = new Color(fuzzyColor, fuzzyColor, fuzzyColor);
                if (flashTime > FLASH_INTERVAL)
                {
                    brighten = false;
                    flashTime = 0;
                }
            }
            else
            {
                float fuzzyColor = FuzzyLogic.Defuzzify(FuzzyLogic.IsItMin(flashTime, 0, FLASH_INTERVAL), FLASH_INTERVAL, 1);
                iconSprite.color = new Color(fuzzyColor, fuzzyColor, fuzzyColor);
                if (flashTime > FLASH_INTERVAL)
                {
                    brighten = true;
                    flashTime = 0;
                }
            }
            // Uses GameManager's realTimeDelta when a GameManager exists and falls back to the
            // fixed timestep otherwise.
            flashTime += GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
            yield return null;
        }
    }
}
