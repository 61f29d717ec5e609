/*
 * A ranged frost area attack. After a fixed countdown, CastBlizzard spawns the windchill effect at
 * the target's position along with a 5-unit sphere trigger. The trigger is registered with
 * AoEManager under this instance's id, and OnDotHit is handed over with a 0.5 s interval. The
 * trigger's enter and exit callbacks add and remove actors from that area. OnDotHit deals reduced
 * magical damage and applies FROZEN. The ability ends when the clip reaches 90% or stops.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Swarm_WindChill : EnemyAbility_Active
{
	private const float _aoeRadius = 5f;

	private const float _tickInterval = 0.5f;

	private const float _dotWpnDmgMod = 0.5f;

	/// <summary>
	/// Counts constructed instances so that each gets a distinct area id, such as
	/// arctic_swarm_windchill_0 and then arctic_swarm_windchill_1.
	/// </summary>
	private static int _instanceNum;

	private string _aoeId;

	public EnemyAbility_Arctic_Swarm_WindChill(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		_name = "Windchill";
		_description = "Basic ranged attack.";
		_triggerDelay = 0.3333333f;
		_cooldown = 6f;
		_wpnDmgMod = 1.1f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/Arctic_Swarm_Windchill";
		_impactParticleReference = "Particles/Arctic_IceDamage";
		_aoeId = "arctic_swarm_windchill_" + _instanceNum;
		_instanceNum++;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		// Unlike most abilities here, this countdown is not scaled by ability speed and is always
		// about 0.333 s.
		_currentTriggerDelay = _triggerDelay;
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		if (!(_currentTriggerDelay <= 0f))
		{
			_currentTriggerDelay -= deltaTime;
		}
		else if (!_triggered)
		{
			_triggered = true;
			if (_owner.GetTarget())
			{
				CastBlizzard();
			}
		}
		else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_isFinished = true;
		}
	}

	private void CastBlizzard()
	{
		// The effect is placed where the target stands at cast time and faces the owner's forward
		// direction.
		GameObject particle = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.GetTarget().transform.position, Quaternion.LookRotation(_owner.transform.forward), true, null, true);
		GameObject trigger = (GameObject)Object.Instantiate(_sphereTrigger, particle.transform.position, Quaternion.identity);
		// The trigger lasts 3 seconds.
		trigger.GetComponent<AbilityTrigger>().Activate(AoEEnter, null, AoEExit, new Vector3(_aoeRadius, _aoeRadius, _aoeRadius), new Vector3(_aoeRadius, _aoeRadius, _aoeRadius), 3f, Constants.ENEMY_ATTACK_LAYER);
		AoEManager.GetInstance().AddAoE(_aoeId, OnDotHit, _tickInterval, true);
		AoEManager.GetInstance().AddColliderToAoE(_aoeId, trigger);
	}

	protected void OnDotHit(CombatActor actor)
	{
		bool isCritical = false;
		// Each tick uses the 0.5 modifier instead of the 1.1 weapon modifier set in the
		// constructor.
		int damage = CalculateDamage(_dotWpnDmgMod, out isCritical);
		if (actor.WillTakeDamage(_owner, damage, true, true))
		{
			actor.TakeDamage(_owner, damage, DmgType.MAGICAL, isCritical, false, 0f);
			StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.FROZEN, 1f, null, null);
			ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
		}
	}

	protected void AoEEnter(GameObject obj)
	{
		if (!(obj == null))
		{
			CombatActor victim = obj.GetComponent<CombatActor>();
			if (victim)
			{
				AoEManager.GetInstance().AddVictimToAoE(_aoeId, victim, true);
			}
		}
	}

	protected void AoEExit(GameObject obj)
	{
		if (!(obj == null))
		{
			CombatActor victim = obj.GetComponent<CombatActor>();
			if (victim)
			{
				AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, victim);
			}
		}
	}
}
