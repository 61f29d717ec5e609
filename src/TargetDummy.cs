/*
 * A training target that accepts every hit at its full raw damage and shows running statistics for
 * it on a label panel. TakeDamage starts a parse and tallies hits, crits, total and highest
 * damage. Tick adds elapsed time only while the parse is active. UpdateInfo turns the totals into
 * DPS, crit rate and average time between hits. Handlers subscribed in Initialize hide the panel
 * and boss health bar when another menu opens and bring them back once no menu is pending. Buff
 * and debuff callbacks mirror status effects as boss HUD icons, and stun, knockback and cooldown
 * changes do nothing.
 */
using UnityEngine;
using System;

public class TargetDummy : CombatActor
{
    public UIPanel labelPanel;
    public UILabel infoLabel;

    /// <summary>
    /// Set by Show and cleared by Hide; OnMenuOpened only hides the dummy while this is true.
    /// </summary>
    private bool _isShown = false;
    private bool _active = false;
    /// <summary>
    /// Records that a menu, not the player, caused the last Hide, so OnMenuClosed re-shows only in
    /// that case.
    /// </summary>
    private bool _hiddenDueToOtherMenu = false;
    /// <summary>
    /// Seconds counted while a parse is active; PauseParse trims the idle tail after the last hit.
    /// </summary>
    private float _timeActive;
    /// <summary>
    /// Reset to zero on every hit, so it holds the idle time that PauseParse subtracts.
    /// </summary>
    private float _timeSinceLastHit;
    private int _totalHitsReceived;
    private int _numCrits;
    private float _totalDamageReceived;
    private float _highestHit;

    // helper values
    private float dps;
    /// <summary>
    /// Crit ratio from 0 to 1; it is multiplied by 100 only when printed.
    /// </summary>
    private float crit;
    private float timeBetween;

    private void Start(){
        Initialize();
    }
    public override void Initialize()
    {
        // Gives the dummy a fresh stats object instead of any configured one.
        _stats = new CombatActorStats();
        // Parks the panel off-screen at the dead zone under the left anchor, with unit scale and
        // no rotation, until ShowInfo moves it.
        labelPanel.transform.parent = Constants.Instance.leftAnchor.transform;
        labelPanel.transform.position = Constants.Instance.deadZone.position;
        labelPanel.transform.localScale = Vector3.one;
        labelPanel.transform.localRotation = Quaternion.identity;
        InterfaceManager.GetInstance().postMenuOpenedEvent += OnMenuOpened;
        InterfaceManager.GetInstance().postMenuClosedEvent += OnMenuClosed;
    }

    public override void Tick(float deltaTime)
    {
        // Time does not accumulate before the first hit, so the parse clock starts on contact
        // rather than on spawn.
        if(_active){
            _timeActive += deltaTime;
            _timeSinceLastHit += deltaTime;
            UpdateInfo();
        }
    }

    public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
    {
        // Always accepts the hit, so dodge and block never apply, whatever the flags say.
        return true;
    }

    public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit, bool wasReflected = false, float armorPen = 0f)
    {
        // Damage type, armor penetration and reflection are ignored; the raw amount is recorded
        // and returned unchanged.
        _active = true;
        _timeSinceLastHit = 0f;
        _totalHitsReceived += 1;
        _totalDamageReceived += rawDamage;
        if(rawDamage > _highestHit){
            _highestHit = rawDamage;
        }
        if(wasCrit){
            _numCrits += 1;
        }
        if (Constants.showEnemyDamageText)
            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.DAMAGE, this, (uint)rawDamage);
        // The random number is appended to the sound path to pick a hit-sound variant, and the
        // pitch varies between 0.85 and 1.15.
        int randInt = NGUITools.RandomRange(1, 3);
        AudioManager.GetInstance().PlaySound(transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bluntHitSound_0" + randInt), 1f, UnityEngine.Random.Range(0.85f, 1.15f), 0.0f);
        return rawDamage;
    }
    /// <summary>
    /// Removes the time since the last hit. Example: 10 s active with the last hit at 7 s gives 10
    /// - 3 = 7 s, so DPS covers only the span that contained hits.
    /// </summary>
    public void PauseParse(){
        _active = false;
        _timeActive -= _timeSinceLastHit;
        _timeSinceLastHit = 0f;
        UpdateInfo();
    }
    /// <summary>
    /// Zeroes every tally and strips status effects, so the next hit starts a clean parse.
    /// </summary>
    public void ResetParse(){
        _active = false;
        _timeActive = 0f;
        _totalHitsReceived = 0;
        _totalDamageReceived = 0;
        _numCrits = 0;
        _highestHit = 0;
        _timeSinceLastHit = 0f;
        UpdateInfo();
        StatusEffectManager.GetInstance().RemoveAffectedActor(this);
    }
    /// <summary>
    /// Showing refreshes the text before snapping the panel to its parent's origin; hiding moves it
    /// back to the dead zone before deactivating it.
    /// </summary>
    private void ShowInfo(bool show){
        if(show){
            labelPanel.gameObject.SetActive(true);
            UpdateInfo();
            labelPanel.transform.localPosition = Vector3.zero;
        }
        else{
            labelPanel.transform.position = Constants.Instance.deadZone.position;
            labelPanel.gameObject.SetActive(false);
        }
    }

    private void UpdateInfo()
    {
        // Example: 300 damage over 12 s gives a DPS of 25; 3 crits in 12 hits gives 0.25, shown as
        // 25.00%; 12 s over 12 hits gives 1.00 s between hits.
        dps = _timeActive > 0 ? _totalDamageReceived / _timeActive : 0;
        crit = _totalHitsReceived > 0 ? (float)_numCrits / (float)_totalHitsReceived : 0;
        timeBetween = _timeActive > 0 ? _timeActive / _totalHitsReceived : 0;
        // Fixed-point format for times and rates, N0 (grouped, no decimals) for counts; labels
        // come from localization keys.
        infoLabel.text = Localization.instance.Get("targetDummyInfo1") + " " + _timeActive.ToString("F") +" " + Localization.instance.Get("targetDummyInfo2") + "\n" +
        Localization.instance.Get("targetDummyInfo3") + " " + dps.ToString("F") + "\n" +
        Localization.instance.Get("targetDummyInfo4") + " " + _totalHitsReceived.ToString("N0") + "\n" +
        Localization.instance.Get("targetDummyInfo5") + " " + _numCrits.ToString("N0") + "\n" +
        Localization.instance.Get("targetDummyInfo6")+ " " + (100 * crit).ToString("F") + "% \n" +
        Localization.instance.Get("targetDummyInfo7") + " " + timeBetween.ToString("F") + " " + Localization.instance.Get("targetDummyInfo2") + "\n" +
        Localization.instance.Get("targetDummyInfo8") + " " + StatusEffectManager.GetInstance().GetBuffCountOnActor(this).ToString("N0") + StatusEffectManager.GetInstance().GetDebuffCountOnActor(this).ToString("N0");
    }

    private void Show()
    {
        _isShown = true;
        ShowInfo(true);
        // Registers the dummy as an active actor and opens the boss health bar, which is pinned at
        // full because damage never lowers it.
        ActorManager.GetInstance().AddActiveActor(this);
        InterfaceManager.GetInstance().HUD.ShowBossHealthBar("Target Dummy", string.Empty);
        InterfaceManager.GetInstance().HUD.SetBossHealthBarValue(1f);
    }

    private void Hide()
    {
        _isShown = false;
        // Also stops the parse, so time spent behind a menu is not counted.
        _active = false;
        ShowInfo(false);
        StatusEffectManager.GetInstance().RemoveAffectedActor(this);
        InterfaceManager.GetInstance().HUD.HideBossHealthBar(false);
    }

    private void OnMenuOpened(InterfaceManager.MenuType menu)
    {
        // A None menu type does not count as an opened menu.
        if (menu != InterfaceManager.MenuType.None && _isShown)
        {
            Hide();
            _hiddenDueToOtherMenu = true;
        }
    }

    private void OnMenuClosed(InterfaceManager.MenuType menu)
    {
        // Checks the pending menu instead of the one just closed, so the dummy stays hidden while
        // another menu is queued.
        if (InterfaceManager.GetInstance().pendingMenuType == InterfaceManager.MenuType.None && _hiddenDueToOtherMenu)
        {
            Show();
            _hiddenDueToOtherMenu = false;
        }
    }

    public override void OnBuffAdded(Buff added)
    {
        if (added != null)
        {
            string spriteName = null;

            // Only these six buff types have sprites; any other type leaves spriteName null and
            // adds no icon.
            switch (added.TypeOfBuff)
            {
                case Buff.BuffType.ARMOR:
                    spriteName = "Armor_Buff";
                    break;
                case Buff.BuffType.CRIT:
                    spriteName = "CriticalHit_Buff";
                    break;
                case Buff.BuffType.DODGE:
                    spriteName = "Dodge_Buff";
                    break;
                case Buff.BuffType.ENERGY_REDUCTION:
                    spriteName = "EnergyReduction_Buff";
                    break;
                case Buff.BuffType.HEAL_OVER_TIME:
                    spriteName = "HoT_Buff";
                    break;
                case Buff.BuffType.SPRINT:
                    spriteName = "Sprint_Buff";
                    break;
            }

            if (spriteName != null)
                InterfaceManager.GetInstance().HUD.AddBossBuffIcon(added.TypeOfBuff, spriteName, added.Duration, added.LastsUntilCancelled);
        }
    }
    public override void OnBuffRemoved(Buff removed)
    {
        if (removed != null)
        {
            // Only buffs that last until cancelled have their icon removed here; other removals
            // leave the HUD untouched.
            if (removed.LastsUntilCancelled)
            {
                string spriteName = null;

                switch (removed.TypeOfBuff)
                {
                    case Buff.BuffType.ARMOR:
                        spriteName = "Armor_Buff";
                        break;
                    case Buff.BuffType.CRIT:
                        spriteName = "CriticalHit_Buff";
                        break;
                    case Buff.BuffType.DODGE:
                        spriteName = "Dodge_Buff";
                        break;
                    case Buff.BuffType.ENERGY_REDUCTION:
                        spriteName = "EnergyReduction_Buff";
                        break;
                    case Buff.BuffType.HEAL_OVER_TIME:
                        spriteName = "HoT_Buff";
                        break;
                    case Buff.BuffType.SPRINT:
                        spriteName = "Sprint_Buff";
                        break;
                }

                InterfaceManager.GetInstance().HUD.RemoveBossBuffIcon(removed.TypeOfBuff, spriteName);
            }
        }
    }
    public override void OnDebuffAdded(Debuff added)
    {
        if (added != null)
        {
            string spriteName = null;

            switch (added.TypeOfDebuff)
            {
                // The armor debuff uses the armor buff sprite name.
                case Debuff.DebuffType.ARMOR:
                    spriteName = "Armor_Buff";
                    break;
                case Debuff.DebuffType.POISON:
                    spriteName = "Poison_Debuff";
                    break;
                case Debuff.DebuffType.BLEED:
                    spriteName = "Bleeding_Debuff";
                    break;
                case Debuff.DebuffType.SLEEP:
                    spriteName = "Sleep_Debuff";
                    break;
                case Debuff.DebuffType.STUN:
                    spriteName = "Stun_Debuff";
                    break;
                case Debuff.DebuffType.SLOW:
                    spriteName = "Snare_Debuff";
                    break;
            }

            if (spriteName != null)
                InterfaceManager.GetInstance().HUD.AddBossDebuffIcon(added.TypeOfDebuff, spriteName, added.Duration, added.LastsUntilCancelled);
        }
    }
    public override void OnDebuffRemoved(Debuff removed)
    {
        if (removed != null)
        {
            // Sleep icons are removed even when the sleep was timed, alongside debuffs that last
            // until cancelled.
            if (removed.LastsUntilCancelled || removed.TypeOfDebuff == Debuff.DebuffType.SLEEP)
            {
                string spriteName = null;

                switch (removed.TypeOfDebuff)
                {
                    case Debuff.DebuffType.ARMOR:
                        spriteName = "Armor_Buff";
                        break;
                    case Debuff.DebuffType.POISON:
                        spriteName = "Poison_Debuff";
                        break;
                    case Debuff.DebuffType.BLEED:
                        spriteName = "Bleeding_Debuff";
                        break;
                    case Debuff.DebuffType.SLEEP:
                        spriteName = "Sleep_Debuff";
                        break;
                    case Debuff.DebuffType.STUN:
                        spriteName = "Stun_Debuff";
                        break;
                    case Debuff.DebuffType.SLOW:
                        spriteName = "Snare_Debuff";
                        break;
                }

                InterfaceManager.GetInstance().HUD.RemoveBossDebuffIcon(removed.TypeOfDebuff, spriteName);
            }
        }
    }
    /// <summary>
    /// Empty overrides: the dummy cannot be stunned or knocked back, and it has no cooldowns to
    /// reduce.
    /// </summary>
    public override void AddStun(bool playStunAnim = true)
    {
    }
    public override void RemoveStun()
    {
    }
    public override void Knockback(Vector3 epicenter, float distance, float duration, DelegateBank.Void_CombatActor OnFinish = null, bool stunDuringMovement = true, bool adjustRotation = true)
    {
    }
    public override void ReduceAllActiveCooldowns(float amount)
    {
    }
}
