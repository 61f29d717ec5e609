/*
 * Wraps the owner in up to three particle orbs that each absorb one whole hit of damage. Equip
 * builds an empty parent object at the owner's center with a Rotator on it, and the orbs spawn as
 * children of that parent once the cast's trigger delay runs out. At that moment the shield hooks
 * the owner's damage-received event and breaks one orb per hit. The cooldown is set only when the
 * last orb breaks, and IsOffCooldown stays false while any orb still exists.
 */
using UnityEngine;

public class EnemyAbility_Cave_Magic_LightningShield : EnemyAbility_Active
{
	private GameObject _orbParent;

	private GameObject _orb1;

	private GameObject _orb2;

	private GameObject _orb3;

	/// <summary>
	/// Unity's implicit bool on the orb fields is false for null or destroyed objects, so the
	/// ability can't be used again until all three orbs are gone, on top of the base cooldown.
	/// </summary>
	public override bool IsOffCooldown => base.IsOffCooldown && !_orb1 && !_orb2 && !_orb3;

	public EnemyAbility_Cave_Magic_LightningShield(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		_name = "Lightning Shield";
		_description = string.Empty;
		_triggerDelay = 0.3333333f;
		_cooldown = 5f;
		_wpnDmgMod = 0.5f;
		_animationName = "Cast";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/CaveMagic_LightningShield";
		_impactParticleReference = null;
	}

	public override void Equip()
	{
		base.Equip();
		// The parent is attached to the owner, so it follows the owner, and the orbs' local
		// offsets below are measured from it.
		_orbParent = new GameObject("LightningOrbParent");
		_orbParent.AddComponent<Rotator>().yRotationSpeed = 150f;
		_orbParent.transform.position = _owner.characterCenter.position;
		_orbParent.transform.parent = _owner.transform;
	}

	public override void Unequip()
	{
		base.Unequip();
		Object.Destroy(_orbParent);
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_isFinished = false;
		_triggered = false;
		// This delay isn't divided by AbilitySpeed, so the orbs appear 0.333 s after activation at
		// any speed.
		_currentTriggerDelay = _triggerDelay;
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_attackOrbGlow_01"), 0.2f);
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
	}

	public override void ActiveTick(float deltaTime)
	{
		if (_currentTriggerDelay <= 0f)
		{
			if (!_triggered)
			{
				_owner.onDamageReceivedEvent += OnDamageTaken;
				_triggered = true;
				// Only missing orbs are spawned. The three offsets form a triangle 1.25 units out:
				// one in front, one behind to the left and one behind to the right.
				if (!_orb1)
				{
					_orb1 = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _orbParent.transform.position, Quaternion.identity, doAutoRemove: true, _orbParent.transform);
					_orb1.transform.localPosition = new Vector3(0f, 0f, 1.25f);
				}
				if (!_orb2)
				{
					_orb2 = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _orbParent.transform.position, Quaternion.identity, doAutoRemove: true, _orbParent.transform);
					_orb2.transform.localPosition = new Vector3(-1.25f, 0f, -1.25f);
				}
				if (!_orb3)
				{
					_orb3 = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _orbParent.transform.position, Quaternion.identity, doAutoRemove: true, _orbParent.transform);
					_orb3.transform.localPosition = new Vector3(1.25f, 0f, -1.25f);
				}
			}
			if (!_owner.AnimationComponent.IsPlaying(_animationName))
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
	/// Zeroes the incoming damage through the ref parameter and consumes orbs in the order 1, 2, 3.
	/// For example, three hits leave the owner unharmed, and a fourth reaches it because the
	/// handler is removed together with the third orb.
	/// </summary>
	private void OnDamageTaken(ref int dmg, bool isCrit)
	{
		if (_orb1)
		{
			// Detaching before Stop leaves the fading orb where it was, instead of carrying it
			// along with the parent.
			_orb1.transform.parent = null;
			_orb1.GetComponent<ReuseableParticle>().Stop();
			_orb1 = null;
			dmg = 0;
			AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_attackAbsorb01"));
		}
		else if (_orb2)
		{
			_orb2.transform.parent = null;
			_orb2.GetComponent<ReuseableParticle>().Stop();
			_orb2 = null;
			dmg = 0;
			AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_attackAbsorb01"));
		}
		else if (_orb3)
		{
			_orb3.transform.parent = null;
			_orb3.GetComponent<ReuseableParticle>().Stop();
			_orb3 = null;
			dmg = 0;
			AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_attackAbsorb01"));
			_currentCooldown = _cooldown;
			_owner.onDamageReceivedEvent -= OnDamageTaken;
		}
	}
}
