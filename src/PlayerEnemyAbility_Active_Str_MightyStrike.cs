/*
 * Runs a three-step melee combo for a PlayerEnemy. Each activation advances the step and picks an
 * animation and a hit delay for the weapon stance; the per-frame tick then counts down to the
 * strike. A one-weapon strike hits once and flashes the right-hand sprite. A dual-wield strike
 * hits twice, flashing one hand per hit, or both hands at once on step 2. Hits land on the player
 * only when the owner faces them and is within range. Equip creates the two hand sprites once,
 * RenderSprites places them from per-stance offset tables, a short coroutine fades them, and
 * Unequip destroys them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AI;

public class PlayerEnemyAbility_Active_Str_MightyStrike : PlayerEnemyAbility_Active_Primary
{
    // Constants
    private const float ONE_HAND_RANGE = 3.0f;
    private const float TWO_HAND_RANGE = 3.0f;

    // Fields
    private GameObject _rightHandSprite = null;
    /// <summary>
    /// Both hand sprites are spawned once in Equip and kept inactive, then shown only for the brief
    /// fade started by RenderSprites.
    /// </summary>
    private GameObject _leftHandSprite = null;
    /// <summary>
    /// Fade coroutine from the most recent RenderSprites call; it is killed on Unequip and when the
    /// ability is deactivated while the owner is stunned.
    /// </summary>
    private ManagedCoroutine _particleRoutine = null;
    /// <summary>
    /// Time left before the second dual-wield hit, counted down only after the first hit has fired;
    /// a value at or below zero makes the second hit fire on the next tick.
    /// </summary>
    private float _dwDelay = 0;
    /// <summary>
    /// Set once the second dual-wield hit has fired, so the tick moves on to waiting for the
    /// animation to end.
    /// </summary>
    private bool _dwHit = false;
    /// <summary>
    /// Combo step, 1 to 3 once the ability has been activated; 0 before the first activation.
    /// </summary>
    private int _attackAnimNum = 0;
    /// <summary>
    /// For dual wield, chooses which hand's sprite shows with the first hit; the other hand shows
    /// with the second.
    /// </summary>
    private bool _rightHandFirst = false;

    // Constructor
    public PlayerEnemyAbility_Active_Str_MightyStrike(PlayerEnemy owner)
    {
        // This
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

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

    // Propertis
    private Vector3 _particleRot_Left
    {
        // Euler angles applied in the owner's local space, chosen first by stance (dual wield,
        // then two-hander, otherwise one-handed) and then by combo step; any step other than 1 or
        // 2 takes the last branch.
        get
        {
            if (_owner.PlayerEnemyStats.IsDualWielding)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(31.0571f, 334.487f, 38.12149f);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(37.7065f, 6.5695f, 94.9987f);
                }
                else
                {
                    return new Vector3(350.8167f, 345.1857f, 106.5052f);
                }
            }
            else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(0, 0, 0);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(0, 0, 0);
                }
                else
                {
                    return new Vector3(0, 0, 0);
                }
            }
            else
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(0, 0, 0);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(0, 0, 0);
                }
                else
                {
                    return new Vector3(0, 0, 0);
                }
            }
        }
    }
    private Vector3 _particleRot_Right
    {
        // Same stance-then-step selection as the left rotation, used for the right-hand sprite.
        get
        {
            if (_owner.PlayerEnemyStats.IsDualWielding)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(9.703446f, 341.2153f, 49.85139f);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(24.3152f, 354.1828f, 89.65115f);
                }
                else
                {
                    return new Vector3(6.213477f, 359.1389f, 302.9227f);
                }
            }
            else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(16.97811f, 0.4352097f, 93.55209f);
                }
                else if (_attackAnimNum == 2)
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
                if (_attackAnimNum == 1)
                {
                    return new Vector3(8.601875f, 350.6843f, 82.34845f);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(3.6878f, 355.0f, 306.3634f);
                }
                else
                {
                    return new Vector3(352.0703f, 006.502211f, 1.227593f);
                }
            }
        }
    }

    private Vector3 _particlePos_Left
    {
        // Local position offset from the owner's transform, selected the same way as the
        // rotations; RenderSprites applies the position and rotation together.
        get
        {
            if (_owner.PlayerEnemyStats.IsDualWielding)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(-0.1995f, 2.08463f, 3.12822f);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(-0.49495f, 2.791447f, 3.2498f);
                }
                else
                {
                    return new Vector3(-1.061466f, 4.161228f, 1.289359f);
                }
            }
            else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(0, 0, 0);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(0, 0, 0);
                }
                else
                {
                    return new Vector3(0, 0, 0);
                }
            }
            else
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(0f, 0f, 0f);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(0f, 0f, 0f);
                }
                else
                {
                    return new Vector3(0f, 0f, 0f);
                }
            }
        }
    }

    private Vector3 _particlePos_Right
    {
        // Right-hand counterpart of the left position table, with the same selection by stance and
        // step.
        get
        {
            if (_owner.PlayerEnemyStats.IsDualWielding)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(0.241f, 3.073844f, 3.01772f);
                }
                else if (_attackAnimNum == 2)
                {
                    return new Vector3(-0.1066f, 3.3634f, 3.04694f);
                }
                else
                {
                    return new Vector3(1.19528f, 0.72000f, 2.4743f);
                }
            }
            else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
            {
                if (_attackAnimNum == 1)
                {
                    return new Vector3(-0.3014454f, 3.446227f, 3.257535f);
                }
                else if (_attackAnimNum == 2)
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
                if (_attackAnimNum == 1)
                {
                    return new Vector3(0.1241345f, 3.758129f, 2.694458f);
                }
                else if (_attackAnimNum == 2)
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

    public override float DesiredRange
	{
		get
		{
			// Keeps the AI one unit inside strike range; since both range constants are 3, this is
			// 2 in every stance.
			return MaxRange - 1.0f;
		}
	}

    public override float MaxRange
    {
		get
		{
			// Also bounds HitEnemies, so the range that gates the hit and the range the AI aims
			// for stay linked.
			if (_owner.PlayerEnemyStats.IsUsingTwoHander)
			{
				return TWO_HAND_RANGE;
			}
			else
			{
				return ONE_HAND_RANGE;
			}
		}
	}

    // Methods
    public override void Equip()
    {
        // Base
        base.Equip();

	    // This
	    if (_rightHandSprite == null)
	    {
		    // Created only if not already present, so repeated Equip calls reuse the sprite; it
		    // spawns at the main hand with no parent and is hidden at once so it stays unseen
		    // until an attack.
		    _rightHandSprite = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.mainHand.position, Quaternion.identity, null);

		    if (_rightHandSprite != null)
		    {
			    _rightHandSprite.SetActive(false);
		    }
	    }

	    if (_leftHandSprite == null)
	    {
		    // The off-hand sprite is created the same way from the impact particle resource.
		    _leftHandSprite = ParticleManager.GetInstance().SpawnParticle(_impactParticleResource, _owner.offHand.position, Quaternion.identity, null);

		    if (_leftHandSprite != null)
		    {
			    _leftHandSprite.SetActive(false);
		    }
	    }
    }

    public override void Unequip()
    {
        // Base
        base.Unequip();

	    // This
	    if (_particleRoutine != null)
	    {
		    // The fade coroutine holds references to the sprites, so it is stopped before they are
		    // destroyed.
		    _particleRoutine.Kill();
		    _particleRoutine = null;
	    }

	    if (_rightHandSprite != null)
	    {
		    // GetComponentInChildren without the include-inactive flag skips inactive objects, so
		    // the sprite is activated first so that its Renderer, and with it the material, can be
		    // found.
		    _rightHandSprite.SetActive(true);
		    // The fade writes through renderer.material, which gives the renderer its own material
		    // instance; that instance is destroyed explicitly along with the object.
		    UnityEngine.Object.Destroy(_rightHandSprite.GetComponentInChildren<Renderer>().material);
		    UnityEngine.Object.Destroy(_rightHandSprite.gameObject);
		    _rightHandSprite = null;
	    }

	    if (_leftHandSprite != null)
	    {
		    _leftHandSprite.SetActive(true);
		    UnityEngine.Object.Destroy(_leftHandSprite.GetComponentInChildren<Renderer>().material);
		    UnityEngine.Object.Destroy(_leftHandSprite.gameObject);
		    _leftHandSprite = null;
	    }
    }

    public override void OnActivate()
    {
        // Base
        base.OnActivate();

        // This - Statics
	    _attackAnimNum++;
	    // The step cycles 1, 2, 3, 1…; starting from 0, the first activation plays step 1.
	    if (_attackAnimNum > 3)
	    {
		    _attackAnimNum = 1;
	    }

	    if (_owner.PlayerEnemyStats.IsDualWielding)
	    {
		    // Animation clip names are built from the stance prefix and the step, for example
		    // DW_Attack_2.
		    _animationName = "DW_Attack_" + _attackAnimNum;

		    // Reset every dual-wield swing so the second hit can fire again.
		    _dwHit = false;
		    if (_attackAnimNum == 1)
		    {
			    // Delays shrink with AbilitySpeed; at speed 2, step 1 hits after 0.1 s and the
			    // second hand follows 0.1 s later, left hand first.
			    _currentTriggerDelay = 0.2f / AbilitySpeed;
			    _dwDelay = 0.2f / AbilitySpeed;
			    _rightHandFirst = false;
		    }
		    else if (_attackAnimNum == 2)
		    {
			    _currentTriggerDelay = 0.3f / AbilitySpeed;
			    // Step 2 uses a negative delay, so both hits land on consecutive ticks, and both
			    // sprites show together on the first hit.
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
	    else if (_owner.PlayerEnemyStats.IsUsingSwordAndShield)
	    {
		    // Only the three stances assign the animation name and delay, so any other stance
		    // keeps the values from the previous activation.
		    _animationName = "1H_Attack_" + _attackAnimNum;
		    if (_attackAnimNum == 1)
		    {
			    _currentTriggerDelay = 0.4f / AbilitySpeed;
		    }
		    else if (_attackAnimNum == 2)
		    {
			    _currentTriggerDelay = 0.35f / AbilitySpeed;
		    }
		    else
		    {
			    _currentTriggerDelay = 0.38f / AbilitySpeed;
		    }
	    }
	    else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
	    {
		    _animationName = "2H_Attack_" + _attackAnimNum;
		    if (_attackAnimNum == 1)
		    {
			    _currentTriggerDelay = 0.45f / AbilitySpeed;
		    }
		    else if (_attackAnimNum == 2)
		    {
			    _currentTriggerDelay = 0.2f / AbilitySpeed;
		    }
		    else
		    {
			    _currentTriggerDelay = 0.38f / AbilitySpeed;
		    }
	    }

	    // The clip speed matches AbilitySpeed, so the animation stays in step with the trigger
	    // delays, which are divided by the same value.
	    _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
	    _owner.AnimationComponent.CrossFade(_animationName, 0.1f, PlayMode.StopSameLayer);
	    AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_swipe_02"), 0.5f, UnityEngine.Random.Range(0.85f, 1.15f), 0);
	    // Cleared here so the tick runs until the hit and the end of the animation set it again.
	    _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // Base
        base.OnDeactivate();

        // This
        _triggered = false;

        // When the owner is stunned, the fade is stopped and any visible sprite is hidden at once;
        // otherwise the running fade hides the sprites itself when it ends.
        if (_owner.IsStunned())
        {
            if (_particleRoutine != null)
            {
                _particleRoutine.Kill();
                _particleRoutine = null;
            }

            if (_rightHandSprite != null && _rightHandSprite.activeSelf)
            {
                _rightHandSprite.SetActive(false);
            }
            if (_leftHandSprite != null && _leftHandSprite.activeSelf)
            {
                _leftHandSprite.SetActive(false);
            }
        }
    }

    public override void ActiveTick(float deltaTime)
	{
		// Dual wield takes the two-hit path; every other stance uses the single-hit tick.
		if (_owner.PlayerEnemyStats.IsDualWielding)
		{
			DWTick(deltaTime);
		}
		else
		{
			OneWepTick(deltaTime);
		}
    }

    private void OneWepTick(float deltaTime)
    {
	    // The countdown and the strike never happen in the same tick; the tick that brings the
	    // delay to zero or below only subtracts, and the hit fires on the next one.
	    if (_currentTriggerDelay <= 0.0f)
	    {
		    if (!_triggered)
		    {
			    _triggered = true;

			    RenderSprites(true, false);

			    HitEnemies();
		    }
		    else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName))
		    {
			    // After the hit, the ability ends once the clip is 95% through or is no longer
			    // playing, for example after it was cross-faded out.
			    _isFinished = true;
		    }
	    }
	    else
	    {
		    _currentTriggerDelay -= deltaTime;
	    }
    }

    private void DWTick(float deltaTime)
    {
	    if (_currentTriggerDelay <= 0.0f)
	    {
		    if (!_triggered)
		    {
			    // The first hit shows the sprite of the hand chosen in OnActivate, or both sprites
			    // on step 2.
			    _triggered = true;

			    HitEnemies();

			    if (_attackAnimNum == 2)
			    {
				    RenderSprites(true, true);
			    }
			    else if (_rightHandFirst)
			    {
				    RenderSprites(true, false);
			    }
			    else
			    {
				    RenderSprites(false, true);
			    }
		    }
		    else if (!_dwHit)
		    {
			    // The second-hit delay starts counting only after the first hit, so the total time
			    // to the second hit is the trigger delay plus _dwDelay.
			    if (_dwDelay > 0.0f)
			    {
				    _dwDelay -= deltaTime;
			    }
			    else
			    {
				    _dwHit = true;

				    HitEnemies();

				    // On step 2 both sprites were already shown with the first hit, so the second
				    // hit shows nothing new.
				    if (_attackAnimNum != 2)
				    {
					    if (_rightHandFirst)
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
		    else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName))
		    {
			    _isFinished = true;
		    }
	    }
	    else
	    {
		    _currentTriggerDelay -= deltaTime;
	    }
    }

    private void HitEnemies()
    {
		// Hits only when the facing value toward the target is at least 0.7 and the target is
		// within MaxRange; the damage always goes to the player actor.
		if (_owner.TargetDotProduct >= 0.7f && _owner.DistanceToTarget <= MaxRange)
        {
            OnEnemyHit(ActorManager.Player);
        }
    }

	protected new void OnEnemyHit(CombatActor actor)
    {
		bool isCritical = false;
        // Each dual-wield hit uses half the weapon damage modifier (0.5 with the constructor's
        // 1.0), so a dual-wield swing spreads its damage over two hits.
        int damage = (_owner.PlayerEnemyStats.IsDualWielding ? CalculateDamage(_wpnDmgMod / 2.0f, out isCritical) : CalculateDamage(out isCritical));
        if (actor.WillTakeDamage(_owner, damage, true))
        {
            _owner.OnDamageInflicted(actor, this, ref damage, isCritical);

            if (actor is Enemy)
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, actor as Enemy);

            // Only critical hits shake the camera.
            if (isCritical)
            {
                CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);
            }

            InvHeldEquipmentItem.HeldItemType mainHandType = _owner.PlayerEnemyStats.MainHandType;
            // Mace, staff and wand heads use one contact sound; every other main-hand type uses
            // the other.
            switch (mainHandType)
            {
                case InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE:
                case InvHeldEquipmentItem.HeldItemType.STAFF:
                case InvHeldEquipmentItem.HeldItemType.WAND:
                    AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_01"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));
                    break;

                default:
                    AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_02"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));
                    break;
            }

            // The number picked here is appended to the clip path, so it selects between the
            // numbered blood-hit clips.
            int randNum = NGUITools.RandomRange(1, 2);
            AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + randNum), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));
        }
    }

    private void RenderSprites(bool renderRight, bool renderLeft)
    {
	    if (renderLeft && _leftHandSprite != null)
	    {
		    _leftHandSprite.SetActive(true);
		    // The sprite is briefly parented to the owner so the offsets apply in the owner's
		    // local space, then detached so it stays fixed in the world while the owner moves.
		    _leftHandSprite.transform.parent = _owner.transform;
		    _leftHandSprite.transform.localPosition = _particlePos_Left;
		    _leftHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Left);
		    _leftHandSprite.transform.parent = null;
	    }

	    if (renderRight && _rightHandSprite != null)
	    {
		    _rightHandSprite.SetActive(true);
		    _rightHandSprite.transform.parent = _owner.transform;
		    _rightHandSprite.transform.localPosition = _particlePos_Right;
		    _rightHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Right);
		    _rightHandSprite.transform.parent = null;
	    }

	    // The 0.1 s fade starts whenever either sprite exists, even if the flags asked for a
	    // sprite that is missing.
	    if (_leftHandSprite != null || _rightHandSprite != null)
	    {
		    _particleRoutine = ManagedCoroutine.Create(ParticleRoutine(0.1f, renderRight, renderLeft));
	    }
    }

    private IEnumerator ParticleRoutine(float duration, bool renderRight, bool renderLeft)
    {
	    // The child object that carries the Renderer is looked up once, before the loop, rather
	    // than on every frame.
	    GameObject l_sprite = (renderLeft && _leftHandSprite != null) ? _leftHandSprite.GetComponentInChildren<Renderer>().gameObject : null;
	    GameObject r_sprite = (renderRight && _rightHandSprite != null) ? _rightHandSprite.GetComponentInChildren<Renderer>().gameObject : null;

	    // Grey tint at half alpha; only the alpha changes during the fade.
	    Color c = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	    float curDur = duration;
	    while (curDur > 0.0f)
	    {
		    curDur -= Time.deltaTime;
		    // The remaining time, reduced by the frame time, feeds FuzzyLogic.IsItMin over the
		    // range 0 to duration, and the result drives an ease that starts the alpha at 0.5 with
		    // a total change of -0.5.
		    float fuzzyTime = FuzzyLogic.IsItMin(curDur, 0.0f, duration, true);

		    c.a = SoldaTia.Ease(SoldaTia.EasingMode.None, 0.5f, -0.5f, fuzzyTime);

		    if (renderRight && r_sprite != null)
		    {
			    r_sprite.renderer.material.SetColor("_TintColor", c);
		    }

		    if (renderLeft && l_sprite != null)
		    {
			    l_sprite.renderer.material.SetColor("_TintColor", c);
		    }

		    yield return null;
	    }

	    // Once the fade ends, only the sprites this call showed are hidden, so a sprite shown by a
	    // later call is left visible.
	    if (renderRight && _rightHandSprite != null)
	    {
		    _rightHandSprite.SetActive(false);
	    }

	    if (renderLeft && _leftHandSprite != null)
	    {
		    _leftHandSprite.SetActive(false);
	    }
    }
}
