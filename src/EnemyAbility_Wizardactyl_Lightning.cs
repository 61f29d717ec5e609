/*
 * Drops lightning on the target. When the trigger delay expires, a bolt particle is spawned 25
 * units above the target. A coroutine then walks the bolt down over twelve steps before spawning a
 * sphere trigger and impact particles. OnEnemyHit applies damage for each actor the sphere
 * reports. Equip creates the bolt list, OnDeactivate destroys and empties it, and Unequip drops
 * it, so OnDeactivate needs a prior Equip to find a list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyAbility_Wizardactyl_Lightning : EnemyAbility_Active
{
	/// <summary>
	/// This radius is used for both size vectors passed to the sphere trigger.
	/// </summary>
	private const float HIT_RADIUS = 6f;

	private List<GameObject> _lightningBolts;

	public EnemyAbility_Wizardactyl_Lightning(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Lightning";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.3333333f;
		this._cooldown = 3.0f;
		this._wpnDmgMod = 1.6f;
		this._animationName = "Lightning";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = "Particles/JungleMagic_Lightning";
	    this._impactParticleReference = "Particles/JungleMagic_Lightning_HitEffect";
	}

	/// <summary>
	/// Returns one point, the target's current position. It needs a live target, which ActiveTick
	/// checks before reading it.
	/// </summary>
	private Vector3[] LightningPoints
	{
		get
		{
		    Vector3 point = _owner.GetTarget().transform.position;

            return new Vector3[] {point};
		}
	}

	public override void Equip()
	{
		base.Equip();

		_lightningBolts = new List<GameObject>();
	}
	public override void Unequip()
	{
		base.Unequip();

		_lightningBolts = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();

		_cooldown = 3.0f / AbilitySpeed;

		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		if (_owner.AnimationComponent.IsPlaying(_animationName))
		{
			//Reset it if already playing
			_owner.AnimationComponent[_animationName].time = 0f;
		}
		else
		{
			_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		}

	    _currentTriggerDelay = _triggerDelay / AbilitySpeed;
		_isFinished = false;
	}
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;

		//Destroy lightning
		SoldaTia.DestroyGameObjects(_lightningBolts.ToArray());
		_lightningBolts.Clear();
	}

	public override void ActiveTick(float deltaTime)
	{
		if (_isFinished) { return; }

		if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;

		        if (_owner.GetTarget() == null) { return; } //Check to see that target still exists for sanity.

				// Bolts are collected in a local list and handed to the coroutine as an array.
				// Null spawns are skipped, so the coroutine only receives spawned objects.
				List<GameObject> lightningBolts = new List<GameObject>();

				//Spawn lightning bolts
				Vector3[] points = LightningPoints;
				foreach (Vector3 point in points)
				{
					Vector3 v = point + Vector3.up * 25f;
					GameObject go = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, v, Quaternion.identity);
					if (go)
					{
						lightningBolts.Add(go);
					}
				}

				// The impact centre is the player's position at this moment, copied as a Vector3,
				// so later player movement does not move the strike.
				ManagedCoroutine.Create(LightningBoltRoutine(lightningBolts.ToArray(), ActorManager.Player.transform.position));
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Magic/jungle_magic_sfx_lightning_01"));
            }
            else
            {
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

    protected void OnEnemyHit(GameObject obj)
    {
		if (obj == null) { return; }

		CombatActor actor = obj.GetComponent<CombatActor>();
		if (actor != null)
        {
			bool isCrit;
			int dmg = CalculateDamage(out isCrit);

			if (actor.WillTakeDamage(_owner, dmg, true, true))
			{
				actor.TakeDamage(_owner, dmg, _damageType, isCrit);
				// The hit arrives from a trigger that the coroutine creates later, so the owner is
				// tested before OnTargetHit is called.
				if (_owner)
				{
					_owner.OnTargetHit();
				}
			}
        }
    }

	private IEnumerator LightningBoltRoutine(GameObject[] lightningBolts, Vector3 impactCenter)
	{
		int numSteps = 0;
		while (numSteps < 12)
		{
			if (lightningBolts != null && lightningBolts.Length > 0)
			{
				for (int i = 0; i < lightningBolts.Length; ++i)
				{
					if (lightningBolts[i] != null)
					{
						ChildPositionJitter jit = lightningBolts[i].GetComponentInChildren<ChildPositionJitter>();
						Vector3 pos = lightningBolts[i].transform.position;
						// Each step lowers the bolt by 125 / 60 ≈ 2.083 units. Twelve steps total
						// 25 units, which brings the bolt back down to the height it was raised
						// from.
						pos.y -= 125f / 60f;
						lightningBolts[i].transform.position = pos;
						jit.Update();
					}
				}
			}

			++numSteps;
			// The fall advances one step per resume, not by elapsed time, so it always takes
			// twelve resumes.
			yield return null;
		}

		//Spawn sphere trigger
		GameObject go = (GameObject)Object.Instantiate(_sphereTrigger, impactCenter, Quaternion.identity);
		// The last argument scales with AbilitySpeed: it is 0.1 at speed 1.
		go.GetComponent<AbilityTrigger>().Activate(OnEnemyHit, null, null, new Vector3(HIT_RADIUS, HIT_RADIUS, HIT_RADIUS), new Vector3(HIT_RADIUS, HIT_RADIUS, HIT_RADIUS), 0.1f / AbilitySpeed);

		//Spawn impact particles
		if (lightningBolts != null && lightningBolts.Length > 0)
		{
			for (int i = 0; i < lightningBolts.Length; ++i)
			{
				// Impact particles appear where each bolt ended its fall.
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, lightningBolts[i].transform.position, Quaternion.identity);
			}
		}
	}
}
