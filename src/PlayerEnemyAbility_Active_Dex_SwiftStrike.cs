/*
 * Runs a three-step melee combo for an AI-controlled owner. Each OnActivate advances
 * _attackAnimNum through 1, 2, 3 and back to 1, then picks the stance's clip and a trigger delay
 * scaled by AbilitySpeed. ActiveTick routes to a single-weapon or a dual-wield tick. When the
 * delay runs out, HitEnemies damages ActorManager.Player if it lies inside the owner's facing arc
 * and MaxRange, and RenderSprites briefly shows one or both pre-spawned slash sprites, which
 * ParticleRoutine fades out. Dual wielding adds a second, delayed hit, and each hit deals half
 * damage. Equip must run for the sprites to exist, and Unequip destroys them.
 */
using UnityEngine;
using System.Collections;
using AI;

/// <summary>
/// This ability triggers a melee strike that hits the target when it is within an arc in front of the owner.
/// </summary>
public class PlayerEnemyAbility_Active_Dex_SwiftStrike : PlayerEnemyAbility_Active_Primary
{
	/// <summary>
	/// Main-hand slash sprite. Equip spawns it once from the trigger particle resource, it stays
	/// inactive between strikes, and Unequip destroys it.
	/// </summary>
	private GameObject _rightHandSprite = null;
	/// <summary>
	/// Off-hand counterpart of _rightHandSprite, spawned from the impact particle resource.
	/// </summary>
	private GameObject _leftHandSprite = null;

	/// <summary>
	/// Fade coroutine started by RenderSprites. It is killed on Unequip, and on deactivation when
	/// the owner is stunned.
	/// </summary>
	private ManagedCoroutine _particleRoutine = null;

	/// <summary>
	/// Delay offset for the left hand.
	/// </summary>
	private float _dwDelay;
	/// <summary>
	/// Has the left hand hit?
	/// </summary>
	private bool _dwHit;

	/// <summary>
	/// Combo step. It is 0 before the first activation and then cycles 1, 2, 3, and it selects the
	/// clip, the trigger delays and the sprite pose of each strike.
	/// </summary>
	private int _attackAnimNum;
	/// <summary>
	/// For dual-wield steps, says whether the main-hand sprite shows with the first hit and the
	/// off-hand sprite with the second, or the reverse.
	/// </summary>
	private bool _rightHandFirst;

	/// <summary>
	/// Shortcut to the return the proper particle transform.
	/// </summary>
	private Vector3 _particleRot_Left
	{
		// Local Euler rotation of the off-hand sprite, chosen by stance and combo step.
		// RenderSprites turns it into a rotation relative to the owner with Quaternion.Euler.
		get
		{
			if(_owner.PlayerEnemyStats.IsDualWielding)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(31.0571f, 334.487f, 38.12149f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(37.7065f, 6.5695f, 94.9987f);
				}
				else
				{
					return new Vector3(350.8167f, 345.1857f, 106.5052f);
				}
			}
			else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
			else
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
		}
	}

	/// <summary>
	/// Shortcut to the return the proper particle transform.
	/// </summary>
	private Vector3 _particleRot_Right
	{
		// Main-hand counterpart of _particleRot_Left, chosen the same way by stance and combo
		// step.
		get
		{
			if(_owner.PlayerEnemyStats.IsDualWielding)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(9.703446f, 341.2153f, 49.85139f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(24.3152f, 354.1828f, 89.65115f);
				}
				else
				{
					return new Vector3(6.213477f, 359.1389f, 302.9227f);
				}
			}
			else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(16.97811f, 0.4352097f, 93.55209f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(347.7275f, 356.2762f, 298.0882f);
				}
				else
				{
					return new Vector3(354.9564f, 348.6066f, 359.5786f);
				}
			}
			else
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(8.601875f, 350.6843f, 82.34845f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(3.6878f, 355f, 306.3634f);
				}
				else
				{
					return new Vector3(352.0703f, 6.502211f, 1.227593f);
				}
			}
		}
	}

	/// <summary>
	/// Shortcut to the return the proper particle transform.
	/// </summary>
	private Vector3 _particlePos_Left
	{
		// Local position, relative to the owner, where the off-hand sprite is placed for the
		// current stance and combo step.
		get
		{
			if(_owner.PlayerEnemyStats.IsDualWielding)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(-0.1995f, 2.08463f, 3.12822f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(-0.49495f, 2.791447f, 3.2498f);
				}
				else
				{
					return new Vector3(-1.061466f, 4.161228f, 1.289359f);
				}
			}
			else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
			else
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
				else
				{
					return new Vector3(0.0f, 0.0f, 0.0f);
				}
			}
		}
	}

	/// <summary>
	/// Shortcut to the return the proper particle transform.
	/// </summary>
	private Vector3 _particlePos_Right
	{
		// Main-hand counterpart of _particlePos_Left. OneWepTick shows only this sprite, so
		// sword-and-shield strikes (the final else branch) and two-handed strikes take their
		// placement from here.
		get
		{
			if(_owner.PlayerEnemyStats.IsDualWielding)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(0.241f, 3.073844f, 3.01772f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(-0.1066f, 3.3634f, 3.04694f);
				}
				else
				{
					return new Vector3(1.19528f, 0.72f, 2.4743f);
				}
			}
			else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(-0.3014454f, 3.446227f, 3.257535f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(0.5646514f, 1.220556f, 3.050759f);
				}
				else
				{
					return new Vector3(0.982769f, 2.591243f, 3.163452f);
				}
			}
			else
			{
				if(_attackAnimNum == 1)
				{
					return new Vector3(0.1241345f, 3.758129f, 2.694458f);
				}
				else if(_attackAnimNum == 2)
				{
					return new Vector3(1.3387f, 0.91179f, 2.327f);
				}
				else
				{
					return new Vector3(1.835085f, 2.324088f, 2.318005f);
				}
			}
		}
	}

	/// <summary>
	/// Sets the fixed stats of this basic attack: no cooldown, no energy cost, a 0.8 weapon damage
	/// multiplier, and the trigger and impact particle paths.
	/// </summary>
	public PlayerEnemyAbility_Active_Dex_SwiftStrike(PlayerEnemy owner)
	{
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;

		_owner = owner;
		_name = Localization.instance.Get("swiftStrike_name");
		_key = "Swift Strike";
		_iconName = "pylon_GUI_icon_SwiftStrike_circle";
		_triggerDelay = 0.4333333f;
		_cooldown = 0.0f;
		_wpnDmgMod = 0.8f;
		_energyCost = 0;
		_mvmtSpdMod = 0.6f;
		_atkSpdCoeff = 1.2f;
		_triggerParticleReference = "Particles/Jane_SwiftStrike_Right";
		_impactParticleReference = "Particles/Jane_SwiftStrike_Left";
	}

	/// <summary>
	/// With MaxRange at 3, the desired range is 2, one unit inside the reach that HitEnemies
	/// checks.
	/// </summary>
	public override float DesiredRange { get { return MaxRange - 1.0f; } }
	public override float MaxRange { get { return 3.0f; } }

	public override void Equip()
	{
		base.Equip();

		// The sprites are created once and reused for every strike; a repeated Equip keeps the
		// existing ones.
		if(!_rightHandSprite)
		{
			_rightHandSprite = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.mainHand.position, Quaternion.identity);
			if(_rightHandSprite)
			{
				// Spawned hidden; RenderSprites activates and places it when a hit lands.
				_rightHandSprite.SetActive(false);
			}
		}

		if(!_leftHandSprite)
		{
			_leftHandSprite = ParticleManager.GetInstance().SpawnParticle(_impactParticleResource, _owner.offHand.position, Quaternion.identity);
			if(_leftHandSprite)
			{
				_leftHandSprite.SetActive(false);
			}
		}
	}

	public override void Unequip()
	{
		base.Unequip();

		if(_particleRoutine != null)
		{
			_particleRoutine.Kill();
			_particleRoutine = null;
		}

		if(_rightHandSprite)
		{
			// Activated first so that GetComponentInChildren, which skips inactive objects by
			// default, finds the Renderer whose material is destroyed next.
			_rightHandSprite.SetActive(true);
			// Destroys the material instance that reading renderer.material in ParticleRoutine
			// creates; Unity does not free such instances along with the GameObject.
			GameObject.Destroy(_rightHandSprite.GetComponentInChildren<Renderer>().material);
			GameObject.Destroy(_rightHandSprite.gameObject);
			_rightHandSprite = null;
		}

		if(_leftHandSprite)
		{
			_leftHandSprite.SetActive(true);
			GameObject.Destroy(_leftHandSprite.GetComponentInChildren<Renderer>().material);
			GameObject.Destroy(_leftHandSprite.gameObject);
			_leftHandSprite = null;
		}
	}

	public override void OnActivate()
	{
		base.OnActivate();

		// Advances the combo: 1 on the first use, then 2, 3, 1 and so on.
		_attackAnimNum += 1;
		if(_attackAnimNum > 3)
		{
			_attackAnimNum = 1;
		}

		// If none of the three stance checks matches, _animationName and _currentTriggerDelay are
		// not set here.
		if(_owner.PlayerEnemyStats.IsDualWielding)
		{
			_animationName = "DW_Attack_" + _attackAnimNum.ToString();
			_dwHit = false;
			if(_attackAnimNum == 1)
			{
				// Delays are divided by AbilitySpeed, so at speed 1.5 a 0.3 delay becomes 0.2
				// seconds.
				_currentTriggerDelay = 0.2f / AbilitySpeed;
				// Step 1 strikes with the off-hand first and follows with the main hand 0.2 /
				// AbilitySpeed seconds after the first hit.
				_dwDelay = 0.2f / AbilitySpeed;
				_rightHandFirst = false;
			}
			else if(_attackAnimNum == 2)
			{
				_currentTriggerDelay = 0.3f / AbilitySpeed;
				// Negative, so DWTick skips its countdown and lands the second hit on the tick
				// after the first; both sprites already appeared together with the first hit.
				_dwDelay = -10.0f;
				_rightHandFirst = true;
			}
			else
			{
				_currentTriggerDelay = 0.3f / AbilitySpeed;
				_dwDelay = 0.2f / AbilitySpeed;
				_rightHandFirst = true;
			}
		}
		else if(_owner.PlayerEnemyStats.IsUsingSwordAndShield)
		{
			_animationName = "1H_Attack_" + _attackAnimNum.ToString();
			if(_attackAnimNum == 1)
			{
				_currentTriggerDelay = 0.4f / AbilitySpeed;
			}
			else if(_attackAnimNum == 2)
			{
				_currentTriggerDelay = 0.35f / AbilitySpeed;
			}
			else
			{
				_currentTriggerDelay = 0.38f / AbilitySpeed;
			}
			
		}
		else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
		{
			_animationName = "2H_Attack_" + _attackAnimNum.ToString();
			if(_attackAnimNum == 1)
			{
				_currentTriggerDelay = 0.45f / AbilitySpeed;
			}
			else if(_attackAnimNum == 2)
			{
				_currentTriggerDelay = 0.2f / AbilitySpeed;
			}
			else
			{
				_currentTriggerDelay = 0.38f / AbilitySpeed;
			}
			
		}

		// Clip speed follows AbilitySpeed, so the animation stays in step with the scaled trigger
		// delays.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, 0.1f);
		AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Global/all_action_swipe_02") as AudioClip, 0.5f, UnityEngine.Random.Range(0.85f, 1.15f), 0.0f);

		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();

		// Cleared so the next activation can hit again.
		_triggered = false;

		// Only a stun cuts the visuals short; otherwise a running fade completes and hides its
		// sprites itself.
		if(_owner.IsStunned())
		{
			if(_particleRoutine != null)
			{
				_particleRoutine.Kill();
				_particleRoutine = null;
			}

			if(_rightHandSprite && _rightHandSprite.activeSelf)
			{
				_rightHandSprite.SetActive(false);
			}

			if(_leftHandSprite && _leftHandSprite.activeSelf)
			{
				_leftHandSprite.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Dual wielding uses the two-hit state machine; every other stance uses the single-hit one.
	/// </summary>
	public override void ActiveTick(float deltaTime)
	{
		if(!_owner.PlayerEnemyStats.IsDualWielding)
		{
			OneWepTick(deltaTime);
		}
		else
		{
			DWTick(deltaTime);
		}
	}

	/// <summary>
	/// Applies the strike's damage to the hit actor and plays the hit effects.
	/// </summary>
	/// <param name="actor">Actor that got hit.</param>
	protected void OnEnemyHit(CombatActor actor)
    {
		bool isCrit = false;

		int calculatedDamage;
		// Each of the two dual-wield hits passes half of _wpnDmgMod (0.8 / 2 = 0.4) to
		// CalculateDamage.
		if(_owner.PlayerEnemyStats.IsDualWielding)
			calculatedDamage = CalculateDamage(_wpnDmgMod / 2.0f, out isCrit);
        else
			calculatedDamage = CalculateDamage(out isCrit);

        // Blood, camera shake and hit sounds play only when WillTakeDamage accepts the hit.
        if (actor.WillTakeDamage(_owner, calculatedDamage, true, true))
        {
            _owner.OnDamageInflicted(actor, this, ref calculatedDamage, isCrit, 1.0f);
            if (actor is Enemy)
            {
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, actor as Enemy);
            }
            if (isCrit == true)
            {
                CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);
            }

            // Playing hit sounds for the player's attacks
            InvHeldEquipmentItem.HeldItemType weaponType = _owner.PlayerEnemyStats.MainHandType;
            // Two-handed maces, staves and wands share one contact sound; every other main-hand
            // type uses the other one.
            if (weaponType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE || weaponType == InvHeldEquipmentItem.HeldItemType.STAFF || weaponType == InvHeldEquipmentItem.HeldItemType.WAND)
            {
                AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_01") as AudioClip, 1.0f, UnityEngine.Random.Range(0.85f, 1.15f), 0.0f);
            }
            else
            {
                AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_02") as AudioClip, 1.0f, UnityEngine.Random.Range(0.85f, 1.15f), 0.0f);
            }
            // The number is appended to the sound path to pick one of the numbered blood hit
            // sounds.
            int randomHitSoundNum = NGUITools.RandomRange(1, 2);
            AudioManager.GetInstance().PlaySound(actor.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + randomHitSoundNum) as AudioClip, 1.0f, UnityEngine.Random.Range(0.85f, 1.15f), 0.0f);
        }
	}

	/// <summary>
	/// Each requested sprite is parented to the owner just long enough to set its local pose, then
	/// unparented. It keeps the world position and rotation it had at the hit instead of following
	/// the owner.
	/// </summary>
	private void RenderSprites(bool renderRight, bool renderLeft)
	{
		if(renderLeft && _leftHandSprite)
		{
			_leftHandSprite.SetActive(true);
			_leftHandSprite.transform.parent = _owner.transform;
			_leftHandSprite.transform.localPosition = _particlePos_Left;
			_leftHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Left);
			_leftHandSprite.transform.parent = null;
		}
		if(renderRight && _rightHandSprite)
		{
			_rightHandSprite.SetActive(true);
			_rightHandSprite.transform.parent = _owner.transform;
			_rightHandSprite.transform.localPosition = _particlePos_Right;
			_rightHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Right);
			_rightHandSprite.transform.parent = null;
		}

		if(_leftHandSprite || _rightHandSprite)
		{
			// Starts a fade for the sprites shown in this call; the flags tell the routine which
			// ones to tint and hide.
			_particleRoutine = ManagedCoroutine.Create(ParticleRoutine(0.1f, renderRight, renderLeft));
		}
	}

	/// <summary>
	/// Fades the tint alpha of the requested sprites, starting at 0.5, over duration seconds of
	/// frame time. It then deactivates them so they stay hidden until the next strike.
	/// </summary>
	private IEnumerator ParticleRoutine(float duration, bool renderRight, bool renderLeft)
	{
		// Looks up the child that holds the Renderer once, before the loop, because its material
		// tint is set every frame.
		GameObject l_sprite = renderLeft && _leftHandSprite ? _leftHandSprite.GetComponentInChildren<Renderer>().gameObject : null;
		GameObject r_sprite = renderRight && _rightHandSprite ? _rightHandSprite.GetComponentInChildren<Renderer>().gameObject : null;

		Color c = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		
		float curDur = duration;
		while(curDur > 0.0f)
		{
			curDur -= Time.deltaTime;

			// Maps the remaining time to a factor that Ease turns into this frame's alpha.
			float fuzzyTime = AI.FuzzyLogic.IsItMin(curDur, 0.0f, duration, true);
			c.a = SoldaTia.Ease(SoldaTia.EasingMode.None, 0.5f, -0.5f, fuzzyTime);

			if(renderRight && r_sprite)
			{
				r_sprite.renderer.material.SetColor("_TintColor", c);
			}
			if(renderLeft && l_sprite)
			{
				l_sprite.renderer.material.SetColor("_TintColor", c);
			}
			yield return null;
		}

		if(renderRight && _rightHandSprite)
		{
			_rightHandSprite.SetActive(false);
		}
		if(renderLeft && _leftHandSprite)
		{
			_leftHandSprite.SetActive(false);
		}
    }

	/// <summary>
	/// Waits out the trigger delay, lands one hit with the main-hand sprite, then finishes once the
	/// clip is 95% through or no longer playing. The hit comes on the first tick after the delay
	/// reaches zero.
	/// </summary>
	private void OneWepTick(float deltaTime)
	{
		if(_currentTriggerDelay <= 0.0f)
		{
			if(!_triggered)
			{
				_triggered = true;
				RenderSprites(true, false);

				HitEnemies();
			}
			else if(_owner.AnimationComponent[_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName))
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
	/// Runs in four stages. It waits for the trigger delay, lands the first hit and shows one
	/// sprite, counts down _dwDelay, then lands the second hit with the other sprite. It finishes
	/// once the clip is 95% through or stopped. In step 2 both sprites appear with the first hit
	/// and the second hit shows none.
	/// </summary>
	private void DWTick(float deltaTime)
	{
		if(_currentTriggerDelay <= 0.0f)
		{
			if(!_triggered)
			{
				_triggered = true;
				HitEnemies();
				if(_attackAnimNum == 2)
				{	
					RenderSprites(true, true);
				}
				else
				{
					if(_rightHandFirst)
					{
						RenderSprites(true, false);
					}
					else
					{
						RenderSprites(false, true);
					}
				}
			}
			else if(!_dwHit)
			{
				if(_dwDelay > 0.0f)
				{
					_dwDelay -= deltaTime;
				}
				else
				{
					_dwHit = true;
					HitEnemies();
					if(_attackAnimNum != 2)
					{
						if(_rightHandFirst)
						{
							RenderSprites(false, true);
						}
						else
						{
							RenderSprites(true, false);
						}
					}
				}
			}
			else if(_owner.AnimationComponent[_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName))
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
	/// The strike only ever damages ActorManager.Player, and only while the owner's
	/// TargetDotProduct is at least 0.7 and DistanceToTarget is at most 3.
	/// </summary>
	private void HitEnemies()
	{
		if(_owner.TargetDotProduct >= 0.7f && _owner.DistanceToTarget <= MaxRange)
		{
			OnEnemyHit(ActorManager.Player);
		}
	}
}
