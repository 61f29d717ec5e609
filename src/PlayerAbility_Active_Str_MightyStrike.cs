/*
 * Runs a three-step primary melee combo. Each activation moves a step counter through 1, 2, 3, 1,
 * and the step plus the weapon style set the animation, the delay before the hit and the hit
 * range. The tick counts that delay down, hits enemies and breakables in front of the owner, and
 * flashes one or two particle sprites at positions and rotations looked up by the same step and
 * style. Dual wielding adds a second hit after a further delay and passes half the weapon damage
 * modifier to each hit. The sprites are spawned once on Equip, hidden between swings and destroyed
 * on Unequip.
 */
using System.Collections;
using UnityEngine;
using AI;

public class PlayerAbility_Active_Str_MightyStrike : PlayerAbility_Active_Primary
{
	#region Constants
	
	// Constant vars
	
	const float ONE_HAND_RANGE = 3f;
	const float TWO_HAND_RANGE = 3f;
	
	#endregion
	
	#region Member Variables
	
	// Private vars
	
	private GameObject _rightHandSprite;
	/// <summary>
	/// Pooled effect objects for each hand. They exist only between Equip and Unequip and are
	/// hidden except during the short fade after a hit.
	/// </summary>
	private GameObject _leftHandSprite;
	
	/// <summary>
	/// Handle to the latest fade. Kept so it can be killed on Unequip or when a stun cuts the swing
	/// short.
	/// </summary>
	private ManagedCoroutine _particleRoutine;
	
	/// <summary>
	/// Seconds left between the first and second dual-wield hit. Step 2 sets it to -10, so the
	/// second hit lands on the very next tick after the first.
	/// </summary>
	private float _dwDelay;
	/// <summary>
	/// Set once the second dual-wield hit lands. It is reset on every dual-wield activation so
	/// DWTick can run trigger, second hit, then the end check.
	/// </summary>
	private bool _dwHit;
	
	/// <summary>
	/// Combo step: 0 before the first activation, then cycling 1 to 3. It indexes the animation
	/// name, the trigger delays and the particle tables, so OnActivate must advance it before any
	/// of those are read.
	/// </summary>
	private int _attackAnimNum;
	private float _hitRange;

	/// <summary>
	/// In dual wield, picks which hand's sprite appears at the first hit; the other hand's sprite
	/// appears at the second hit.
	/// </summary>
	private bool _rightHandFirst;
	
	#endregion
	
	#region CTOR
	
	public PlayerAbility_Active_Str_MightyStrike(PlayerActor owner) : base()
	{
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_unlocked = true;
		_owner = owner;
		_name = Localization.instance.Get("smash_name");
		_key = "Smash";
		_iconName = "pylon_GUI_icon_Smash_circle";
		_triggerDelay = 0.4333333f;
		_cooldown = 0.0f;
		_wpnDmgMod = 1.0f;
		_energyCost = 0;
		_mvmtSpdMod = 0.6f;
		_atkSpdCoeff = 1.0f;
		
		_triggerParticleReference = "Particles/Jane_Smash_Right";
		_impactParticleReference = "Particles/Jane_Smash_Left";
	}
	
	#endregion
	
	#region Properties

	/// <summary>
	/// Euler rotation, local to the owner, for the left-hand sprite. It is chosen by weapon style
	/// and then by combo step, and any step other than 1 or 2 takes the last branch. Only
	/// RenderSprites reads it.
	/// </summary>
	private Vector3 _particleRot_Left
	{
		get {
			if (_owner.PlayerStats.IsDualWielding)
			{
				if (_attackAnimNum == 1)
					return new Vector3(31.0571f, 334.487f, 38.12149f);
				else if (_attackAnimNum == 2)
					return new Vector3(37.7065f, 6.5695f, 94.9987f);
				else
					return new Vector3(350.8167f, 345.1857f, 106.5052f);
			}
			else if (_owner.PlayerStats.IsUsingTwoHander)
			{
				if (_attackAnimNum == 1)
					return new Vector3(0, 0, 0);
				else if (_attackAnimNum == 2)
					return new Vector3(0, 0, 0);
				else
					return new Vector3(0, 0, 0);
			}
			else
			{
				if (_attackAnimNum == 1)
					return new Vector3(0, 0, 0);
				else if (_attackAnimNum == 2)
					return new Vector3(0, 0, 0);
				else
					return new Vector3(0, 0, 0);
			}
		}
	}

	/// <summary>
	/// Same style-then-step lookup as the left-hand rotation, for the right-hand sprite.
	/// </summary>
	private Vector3 _particleRot_Right
	{
		get {
			if (_owner.PlayerStats.IsDualWielding)
			{
				if (_attackAnimNum == 1)
					return new Vector3(9.703446f, 341.2153f, 49.85139f);
				else if (_attackAnimNum == 2)
					return new Vector3(24.3152f, 354.1828f, 89.65115f);
				else
					return new Vector3(6.213477f, 359.1389f, 302.9227f);
			}
			else if (_owner.PlayerStats.IsUsingTwoHander)
			{
				if (_attackAnimNum == 1)
					return new Vector3(16.97811f, 0.4352097f, 93.55209f);
				else if (_attackAnimNum == 2)
					return new Vector3(347.7275f, 356.2762f, 298.0882f);
				else
					return new Vector3(354.9564f, 348.6066f, 359.5786f);
			}
			else
			{
				if (_attackAnimNum == 1)
					return new Vector3(8.601875f, 350.6843f, 82.34845f);
				else if (_attackAnimNum == 2)
					return new Vector3(3.6878f, 355f, 306.3634f);
				else
					return new Vector3(352.0703f, 6.502211f, 1.227593f);
			}
		}
	}
	
	/// <summary>
	/// Position relative to the owner where the left-hand sprite is placed, keyed like the
	/// rotations.
	/// </summary>
	private Vector3 _particlePos_Left
	{
		get {
			if (_owner.PlayerStats.IsDualWielding)
			{
				if (_attackAnimNum == 1)
					return new Vector3(-0.1995f, 2.08463f, 3.128220f);
				else if (_attackAnimNum == 2)
					return new Vector3(-0.49495f, 2.791447f, 3.2498f);
				else
					return new Vector3(-1.061466f, 4.161228f, 1.289359f);
			}
			else if (_owner.PlayerStats.IsUsingTwoHander)
			{
				if (_attackAnimNum == 1)
					return new Vector3(0, 0, 0);
				else if (_attackAnimNum == 2)
					return new Vector3(0, 0, 0);
				else
					return new Vector3(0, 0, 0);
			}
			else
			{
				if (_attackAnimNum == 1)
					return new Vector3(0, 0, 0);
				else if (_attackAnimNum == 2)
					return new Vector3(0, 0, 0);
				else
					return new Vector3(0, 0, 0);
			}
		}
	}

	/// <summary>
	/// Owner-relative position for the right-hand sprite, keyed by style and step.
	/// </summary>
	private Vector3 _particlePos_Right
	{
		get {
			if (_owner.PlayerStats.IsDualWielding)
			{
				if (_attackAnimNum == 1)
					return new Vector3(0.241f, 3.073844f, 3.01772f);
				else if (_attackAnimNum == 2)
					return new Vector3(-0.1066f, 3.3634f, 3.04694f);
				else
					return new Vector3(1.19528f, 0.72f, 2.4743f);
			}
			else if (_owner.PlayerStats.IsUsingTwoHander)
			{
				if (_attackAnimNum == 1)
					return new Vector3(-0.3014454f, 3.446227f, 3.257535f);
				else if (_attackAnimNum == 2)
					return new Vector3(0.5646514f, 1.220556f, 3.050759f);
				else
					return new Vector3(0.982769f, 2.591243f, 3.163452f);
			}
			else
			{
				if (_attackAnimNum == 1)
					return new Vector3(0.1241345f, 3.758129f, 2.694458f);
				else if (_attackAnimNum == 2)
					return new Vector3(1.3387f, 0.91179f, 2.327f);
				else
					return new Vector3(1.835085f, 2.324088f, 2.318005f);
			}
		}
	}
	
	public override string Description
	{
		get {
			return Localization.instance.Get("smash_desc");
		}
	}
	
	public override string ModifiedByAmount 
	{
		get {
			// Shows Strength as a whole-number percentage, e.g. Strength 25 gives (+25%).
			return "(+" + _owner.Stats.Strength.ToString("N0") + "%)";
		}
	}
	
	public override string Header1_Title
	{
		get {
			// With _wpnDmgMod at 1.0 this shows the label followed by 100%.
			return Localization.instance.Get("abilityWeaponDmg") + " " + (_wpnDmgMod * 100.0f).ToString("N0") + "%";
		}
	}
	
	public override string Header4_Title
	{
		get {
			return Localization.instance.Get("abilityRange") + " " + Localization.instance.Get("abilRange_short");
		}
	}
	
	#endregion
	
	#region Methods
	
	/// <summary>
	/// Each sprite is spawned only if the field is empty, so repeated Equip calls reuse the same
	/// objects. The main-hand sprite uses the trigger effect and the off-hand sprite uses the
	/// impact effect.
	/// </summary>
	public override void Equip()
	{
		base.Equip();
		
		if (!_rightHandSprite)
		{
			_rightHandSprite = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.mainHand.position, Quaternion.identity);
			if (_rightHandSprite)
				_rightHandSprite.SetActive(false);
		}
		
		if (!_leftHandSprite)
		{
			_leftHandSprite = ParticleManager.GetInstance().SpawnParticle(_impactParticleResource, _owner.offHand.position, Quaternion.identity);
			if (_leftHandSprite)
				_leftHandSprite.SetActive(false);
		}
	}

	/// <summary>
	/// The fade is killed first so it cannot touch sprites that are about to be destroyed. The fade
	/// writes through Renderer.material, which in Unity gives each renderer its own material copy,
	/// so that copy is destroyed along with the object. Clearing the fields lets a later Equip
	/// spawn fresh sprites.
	/// </summary>
	public override void Unequip()
	{
		base.Unequip();
		
		if (_particleRoutine != null)
		{
			_particleRoutine.Kill();
			_particleRoutine = null;
		}
		
		if (_rightHandSprite)
		{
			_rightHandSprite.SetActive(true);
			Object.Destroy(_rightHandSprite.GetComponentInChildren<Renderer>().material);
			Object.Destroy(_rightHandSprite.gameObject);
			_rightHandSprite = null;
		}
		
		if (_leftHandSprite)
		{
			_leftHandSprite.SetActive(true);
			Object.Destroy(_leftHandSprite.GetComponentInChildren<Renderer>().material);
			Object.Destroy(_leftHandSprite.gameObject);
			_leftHandSprite = null;
		}
	}
	
	public override void OnActivate()
	{
		// Call the base method
		base.OnActivate();
		_owner.DrawWeapons();
		
		// Play the animation
		_attackAnimNum++;
		// Wraps the step so the combo cycles 1, 2, 3, 1. The first activation goes from 0 to 1.
		if (_attackAnimNum > 3)
			_attackAnimNum = 1;
		
		// Each style sets its own animation, range and first-hit delay, scaled by AbilitySpeed.
		// For example, dual-wield step 1 at AbilitySpeed 2 waits 0.2 / 2 = 0.1 s. If none of the
		// three styles applies, the previous swing's values are kept.
		if (_owner.PlayerStats.IsDualWielding)
		{
			_animationName = "DW_Attack_" + _attackAnimNum;
			_hitRange = ONE_HAND_RANGE;
			_dwHit = false;
			
			if (_attackAnimNum == 1)
			{
				_currentTriggerDelay = 0.2f / AbilitySpeed;
				_dwDelay = 0.2f / AbilitySpeed;
				_rightHandFirst = false;
			}
			else if (_attackAnimNum == 2)
			{
				_currentTriggerDelay = 0.3f / AbilitySpeed;
				// This negative value makes the second hit follow on the next tick after the
				// first.
				_dwDelay = -10f;
				_rightHandFirst = true;
			}
			else if (_attackAnimNum == 3)
			{
				_currentTriggerDelay = 0.3f / AbilitySpeed;
				_dwDelay = 0.2f / AbilitySpeed;
				_rightHandFirst = true;
			}
		}
		else if (_owner.PlayerStats.IsUsingSwordAndShield)
		{
			_animationName = "1H_Attack_" + _attackAnimNum;
			_hitRange = ONE_HAND_RANGE;

			if (_attackAnimNum == 1)
				_currentTriggerDelay = 0.4f / AbilitySpeed;
			else if (_attackAnimNum == 2)
				_currentTriggerDelay = 0.35f / AbilitySpeed;
			else if (_attackAnimNum == 3)
				_currentTriggerDelay = 0.38f / AbilitySpeed;
		}
		else if (_owner.PlayerStats.IsUsingTwoHander)
		{
			_animationName = "2H_Attack_" + _attackAnimNum;
			_hitRange = TWO_HAND_RANGE;

			if (_attackAnimNum == 1)
				_currentTriggerDelay = 0.45f / AbilitySpeed;
			else if (_attackAnimNum == 2)
				_currentTriggerDelay = 0.2f / AbilitySpeed;
			else if (_attackAnimNum == 3)
				_currentTriggerDelay = 0.38f / AbilitySpeed;
		}

		// The clip plays at AbilitySpeed, so the delays divided by the same value stay in step
		// with the swing.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, 0.1f);
		
		AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_swipe_02"), 0.5f, Random.Range(0.85f, 1.15f));
		
		// Cleared here; the tick sets it again once the swing may end.
		_isFinished = false;
	}
	
	/// <summary>
	/// Clearing _triggered lets the next swing deal its hit again. The fade and sprites are cut off
	/// only when the owner is stunned; otherwise a running fade hides them itself.
	/// </summary>
	public override void OnDeactivate()
	{
		// Call the base method
		base.OnDeactivate();
		_triggered = false;
		
		// Force the sprites to be deactivated if the ability needs to be ended early
		if (_owner.IsStunned())
		{
			if (_particleRoutine != null)
			{
				_particleRoutine.Kill();
				_particleRoutine = null;
			}
			
			if (_rightHandSprite && _rightHandSprite.activeSelf)
				_rightHandSprite.SetActive(false);
			if (_leftHandSprite && _leftHandSprite.activeSelf)
				_leftHandSprite.SetActive(false);
		}
	}
	
	/// <summary>
	/// Everything except dual wield, including a style that matched no branch in OnActivate, uses
	/// the single-hit tick.
	/// </summary>
	public override void ActiveTick(float deltaTime)
	{
		if (!_owner.PlayerStats.IsDualWielding)
			OneWepTick(deltaTime);
		else
			DWTick(deltaTime);
	}
	
	/// <summary>
	/// Counts the delay down. On the first tick at or below zero it deals one hit and shows only
	/// the right-hand sprite; later ticks only check whether the swing can end.
	/// </summary>
	private void OneWepTick(float deltaTime)
	{
		if (_currentTriggerDelay <= 0)
		{
			if (!_triggered)
			{
				_triggered = true;
				RenderSprites(true, false);
				
				HitEnemies();
				HitObjects();
			}
			else if ((_owner.AbilityIsQueued() && !(_owner.GetQueuedAbility() is PlayerAbility_Active_Primary)) ||
			         (_owner.AnimationComponent[_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName)))
			{
				// The swing ends when a non-primary ability is queued, or when the animation is
				// 95% through or has stopped. A queued primary swing therefore waits for the
				// animation.
				_isFinished = true;
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}
	
	/// <summary>
	/// Runs three phases on separate ticks: the first hit, a countdown of _dwDelay to the second
	/// hit, then the same end check as the one-weapon tick. For step 1 at AbilitySpeed 1, the first
	/// hit comes after 0.2 s with the left sprite, and the second comes about 0.2 s later with the
	/// right sprite.
	/// </summary>
	private void DWTick(float deltaTime)
	{
		if (_currentTriggerDelay <= 0)
		{
			if (!_triggered)
			{
				_triggered = true;
				
				HitEnemies();
				HitObjects();
				
				// Step 2 shows both sprites at the first hit and none at the second.
				if (_attackAnimNum == 2)
					RenderSprites(true, true);
				else if (_rightHandFirst)
					RenderSprites(true, false);
				else
					RenderSprites(false, true);
			}
			else if (!_dwHit)
			{
				if (_dwDelay > 0)
				{
					_dwDelay -= deltaTime;
				}
				else
				{
					_dwHit = true;
					HitEnemies();
					HitObjects();
					
					if (_attackAnimNum != 2)
					{
						if (_rightHandFirst)
							RenderSprites(false, true);
						else
							RenderSprites(true, false);
					}
				}
			}
			else if ((_owner.AbilityIsQueued() && !(_owner.GetQueuedAbility() is PlayerAbility_Active_Primary)) ||
			         (_owner.AnimationComponent[_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName)))
			{
				_isFinished = true;
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}
	
	/// <summary>
	/// Each enemy returned by the in-front query is hit once per call. A null or empty result does
	/// nothing. In dual wield this runs twice per swing.
	/// </summary>
	private void HitEnemies()
	{
		// Get any enemies and deal damage to them
		CombatActor[] results = ActorManager.GetInstance().GetEnemiesInFrontOfActor(_owner.chest.position, _owner.transform.forward, _hitRange, 0.7f);
		if(results != null && results.Length > 0)
		{
			for (int i = 0; i < results.Length; i++)
			{
				OnEnemyHit(results[i]);
			}
		}
	}

	/// <summary>
	/// Damage and the crit roll are made per target. Only a target that reports it will take the
	/// damage gets the inflicted-damage handling, blood, camera shake and sounds.
	/// </summary>
	protected void OnEnemyHit(CombatActor actor)
	{
		bool wasCrit = false;
		int damage;
		if (_owner.PlayerStats.IsDualWielding)
			damage = CalculateDamage(_wpnDmgMod/2.0f, out wasCrit);
		else
			damage = CalculateDamage(out wasCrit);
		
		if (actor.WillTakeDamage(_owner, damage, true))
		{
			_owner.OnDamageInflicted(actor, this, ref damage, wasCrit);
			
			if(actor is Enemy)
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, actor as Enemy);
			
			// If the attack crit, shake the camera
			if (wasCrit)
				CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);
			
			// Play the appropriate "weapon against enemy" sound:
			InvEquipmentItem mainHandItem = _owner.equipment.GetItemFromSlot(LootManager.ItemSlot.MainHand);
			InvHeldEquipmentItem.HeldItemType weaponType = InvHeldEquipmentItem.HeldItemType.NONE;
			if(mainHandItem != null)
			{
				weaponType = (mainHandItem as InvHeldEquipmentItem).heldType;
			}
			
			// Two-hand weapons deal more of a bash, with harder impact
			if(weaponType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE ||
			   weaponType == InvHeldEquipmentItem.HeldItemType.STAFF ||
			   weaponType == InvHeldEquipmentItem.HeldItemType.WAND)
			{
				AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_01"), 
					1.0f, Random.Range(0.85f, 1.15f));
			}
			// All other weapons are more finesse and quick
			else
			{
				AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_02"), 
					1.0f, Random.Range(0.85f, 1.15f));
			}
			// The random number becomes the last digit of the blood-hit clip path.
			int soundChoice = NGUITools.RandomRange(1, 2);
			AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundChoice),
				1.0f, Random.Range(0.85f, 1.15f));
		}
	}

	/// <summary>
	/// Breakables are found with fixed query arguments, separate from _hitRange and the chest point
	/// used for enemies.
	/// </summary>
	private void HitObjects()
	{
		// Check for any possible breakables in our LoS
		BreakableObject[] breakables = ObjectManager.GetInstance().GetAllBreakablesInLineOfSight(_owner.transform.position, _owner.transform.forward, 0f, 4.0f);
		
		// Smash the breakables we found
		_owner.SmashBreakables(breakables);
	}
	
	/// <summary>
	/// Each sprite is parented to the owner only long enough to set its local pose, then
	/// unparented. It appears at an owner-relative spot but stays put in the world while the owner
	/// moves.
	/// </summary>
	private void RenderSprites(bool renderRight, bool renderLeft)
	{
		if (renderLeft && _leftHandSprite)
		{
			_leftHandSprite.SetActive(true);
			_leftHandSprite.transform.parent = _owner.transform;
			_leftHandSprite.transform.localPosition = _particlePos_Left;
			_leftHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Left);
			_leftHandSprite.transform.parent = null;
		}
		
		if (renderRight && _rightHandSprite)
		{
			_rightHandSprite.SetActive(true);
			_rightHandSprite.transform.parent = _owner.transform;
			_rightHandSprite.transform.localPosition = _particlePos_Right;
			_rightHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Right);
			_rightHandSprite.transform.parent = null;
		}
		
		// Starts a 0.1 s fade for the hands just shown; the stored handle now points at this
		// routine.
		if (_leftHandSprite || _rightHandSprite)
			_particleRoutine = ManagedCoroutine.Create(ParticleRoutine(0.1f, renderRight, renderLeft));
	}
	
	/// <summary>
	/// Each frame reduces the remaining time and sets the _TintColor alpha by easing from 0.5 with
	/// a change of -0.5, driven by a fuzzy value of the remaining time between 0 and duration. When
	/// the time runs out, the sprites it was given are hidden.
	/// </summary>
	private IEnumerator ParticleRoutine(float duration, bool renderRight, bool renderLeft)
	{
		// Finds the renderer-holding child once, before the loop.
		GameObject l_sprite = renderLeft && _leftHandSprite ? _leftHandSprite.GetComponentInChildren<Renderer>().gameObject : null;
		GameObject r_sprite = renderRight && _rightHandSprite ? _rightHandSprite.GetComponentInChildren<Renderer>().gameObject : null;
		
		Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		
		float curDur = duration;
		while(curDur > 0)
		{
			curDur -= Time.deltaTime;
			float fuzzyTime = FuzzyLogic.IsItMin(curDur, 0f, duration);
			color.a = SoldaTia.Ease(SoldaTia.EasingMode.None, 0.5f, -0.5f, fuzzyTime);
			
			if (renderRight && r_sprite)
				r_sprite.renderer.material.SetColor("_TintColor", color);
			if (renderLeft && l_sprite)
				l_sprite.renderer.material.SetColor("_TintColor", color);
			
			yield return null;
		}
		
		if (renderRight && _rightHandSprite)
			_rightHandSprite.SetActive(false);
		if (renderLeft && _leftHandSprite)
			_leftHandSprite.SetActive(false);
	}
	#endregion
}
