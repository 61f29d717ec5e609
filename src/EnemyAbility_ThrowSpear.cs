/*
 * Ranged spear throw. The constructor chooses a normal or elite spear projectile from the owner's
 * difficulty. OnActivate applies chest mixing when the owner moves faster than 5, cross-fades the
 * attack and arms the release delay. It also starts a coroutine that plays the throw sound after
 * the same delay. When the delay ends, ActiveTick launches one projectile from the main hand
 * toward the target's chest, and OnProjectileHit applies damage on contact. The ability finishes
 * when the clip stops.
 */
using UnityEngine;
using System.Collections;

public class EnemyAbility_ThrowSpear : EnemyAbility_Active
{
	bool _addedMixingTransform;
	
	public EnemyAbility_ThrowSpear(Enemy owner)
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Throw Spear";
		this._description = "Basic ranged attack.";
		this._triggerDelay = 1.266666f;
		this._cooldown = 0.5f;
		this._wpnDmgMod = 1.5f;
		this._animationName = "Attack";
		this._atkSpdCoeff = 1f;

		// Any difficulty other than Normal, bosses included, uses the elite spear.
		if (this._owner.difficulty == Enemy.EnemyDifficulty.Normal)
			this._triggerParticleReference = "Particles/JungleRanged_Spear";
		else
			this._triggerParticleReference = "Particles/JungleRanged_Spear_Elite";

		this._impactParticleReference = "Particles/Global_Ranged_SpearImpact";
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		this._owner.AnimationComponent[this._animationName].speed = this.AbilitySpeed;
		this._cooldown = 0.5f / this.AbilitySpeed;
		if (this._owner.NavAgentSpeed > 5f) {
			if(!this._addedMixingTransform) {
				this._owner.AnimationComponent[this._animationName].AddMixingTransform(this._owner.chest);
				this._addedMixingTransform = true;
			}
		}
		else if(this._addedMixingTransform) {
			this._owner.AnimationComponent[this._animationName].RemoveMixingTransform(this._owner.chest);
			this._addedMixingTransform = false;
		}
		this._owner.AnimationComponent.CrossFade(this._animationName, 0.2f);
		// The delay uses Stats.AttackSpeed, while the clip speed and cooldown use AbilitySpeed.
		// Example: AttackSpeed 2 gives 1.266666 / 2 ≈ 0.63 seconds.
		this._currentTriggerDelay = this._triggerDelay / this._owner.Stats.AttackSpeed;
		// The sound is timed by its own coroutine with the delay captured here, not by the launch
		// in ActiveTick.
		ManagedCoroutine.Create(DelayedSFX(_currentTriggerDelay));
		this._isFinished = false;
	}

	IEnumerator DelayedSFX(float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Ranged/jungle_archer_sfx_throw_01"), 1f, 1f, 0f);
	}
	
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this._triggered = false;
	}
	
	public override void ActiveTick(float deltaTime)
	{
		// This method has no _isFinished early return, so after the release each tick keeps
		// checking whether the clip has stopped.
		if(this._currentTriggerDelay <= 0f) {
			if(!this._triggered) {
				this._triggered = true;
				
				// The throw is skipped if no target exists when the wind-up
				// ends. The spear flies at speed 24 with a 28 maximum.
				if(this._owner.GetTarget() != null)
				ProjectileManager.LaunchProjectile(this._triggerParticleReference,
				                                   this._owner.mainHand.position,
				                                   Quaternion.LookRotation(Vector3.Normalize(this._owner.GetTarget().chest.position - this._owner.mainHand.position)),
				                                   Vector3.Normalize(this._owner.GetTarget().chest.position - this._owner.mainHand.position),
				                                   24f,
				                                   this.OnProjectileHit,
				                                   false,
				                                   Constants.ENEMY_ATTACK_LAYER,
				                                   false,
				                                   Constants.MAX_PROJECTILE_DISTANCE);
			}
			else {
				if(!this._owner.AnimationComponent.IsPlaying(this._animationName))
					this._isFinished = true;
			}
		}
		else
			this._currentTriggerDelay -= deltaTime;
	}
	
	protected void OnProjectileHit(GameObject obj)
	{
		// Any hit object without a CombatActor component takes no damage.
		CombatActor actor = obj.GetComponent<CombatActor>();
		
		if(actor != null) {
			bool isCrit = false;
			int damage = this.CalculateDamage(out isCrit);
			
			if(actor.WillTakeDamage(this._owner, damage)) {
				actor.TakeDamage(this._owner, damage, this._damageType, isCrit);
				this._owner.OnTargetHit();
				// The particle is given no parent, so it stays at the impact point.
				ParticleManager.GetInstance().SpawnParticle(this._impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
				int enemyHitSoundNum = NGUITools.RandomRange(1, 2);
				AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + enemyHitSoundNum), 1f, Random.Range(0.85f, 1.15f), 0f);
			}
		}
	}
}
