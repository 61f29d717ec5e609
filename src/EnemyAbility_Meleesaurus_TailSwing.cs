/*
 * Enemy tail swipe. OnActivate sets a speed-scaled cooldown, animation speed and trigger delay,
 * and plays a particle on the off hand and a sound. After the delay, ActiveTick spawns a sphere
 * trigger of size 12, parented to the owner. The trigger stays active for 0.2 / AbilitySpeed
 * seconds and reports each hit object to OnEnemyHit. The ability finishes once the animation
 * stops. _triggered is cleared only in OnDeactivate.
 */
using UnityEngine;

public class EnemyAbility_Meleesaurus_TailSwing : EnemyAbility_Active
{
	public EnemyAbility_Meleesaurus_TailSwing(Enemy owner)
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Tail Swipe";
		this._triggerDelay = 0.3333333f;
		this._cooldown = 3f;
		this._wpnDmgMod = 1.45f;
		// "N0" formats 1.45 with no decimal places, so this text reads "1%".
		this._description = "Strikes at Jayne with its tail for " + this._wpnDmgMod.ToString("N0") + "% weapon damage.";
		this._animationName = "TailSwipe";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = "Particles/Global_Melee_TailSwipe";
		this._impactParticleReference = null;
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		
		this._cooldown = 3f / this.AbilitySpeed;
		this._owner.AnimationComponent[this._animationName].speed = this.AbilitySpeed;
		this._owner.AnimationComponent.CrossFade(this._animationName, 0.2f);
		// The delay is scaled like the clip speed: at AbilitySpeed 1.5 the trigger fires after
		// 0.333 / 1.5 ≈ 0.22 seconds.
		this._currentTriggerDelay = this._triggerDelay / this.AbilitySpeed;
		ParticleManager.GetInstance().SpawnParticle(this._triggerParticleReference, this._owner.offHand.position, Quaternion.identity, true, this._owner.offHand, true);
		this._isFinished = false;
		
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Pack/jungle_pack_sfx_clawSound_01"), 1f, 1f, 0f);
	}
	
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		this._triggered = false;
	}
	
	public override void ActiveTick(float deltaTime)
	{
		if(this._isFinished)
			return;
		
		if(this._currentTriggerDelay <= 0f) {
			if(!this._triggered) {
				this._triggered = true;
				
				GameObject trigger = (GameObject)GameObject.Instantiate(BaseAbility._sphereTrigger, this._owner.transform.position, Quaternion.identity);
				// Parenting keeps the trigger centred on the owner if the owner moves while the
				// trigger is active.
				trigger.transform.parent = this._owner.transform;
				trigger.GetComponent<AbilityTrigger>().Activate(this.OnEnemyHit, null, null, new Vector3(12f, 12f, 12f), new Vector3(12f, 12f, 12f), 0.2f / this.AbilitySpeed, Constants.ENEMY_ATTACK_LAYER);
			}
			else {
				// The trigger is spawned once per activation; later ticks only wait for the clip
				// to end.
				if(!this._owner.AnimationComponent.IsPlaying(this._animationName))
					this._isFinished = true;
			}
		}
		else
			this._currentTriggerDelay -= deltaTime;
	}
	
	protected void OnEnemyHit(GameObject obj)
	{
		if(obj == null)
			return;
		
		CombatActor actor = obj.GetComponent<CombatActor>();
		
		if(actor != null) {
			bool isCrit = false;
			// Damage and the crit flag are rolled separately for each object the trigger reports.
			int damage = this.CalculateDamage(out isCrit);
			
			if(actor.WillTakeDamage(this._owner, damage)) {
				actor.TakeDamage(this._owner, damage, this._damageType, isCrit);
				this._owner.OnTargetHit();
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
				// This picks a numbered variant of the hit sound, and the pitch is varied by up to
				// 15% either way.
				int enemyHitSoundNum = NGUITools.RandomRange(1, 2);
				AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + enemyHitSoundNum), 1f, Random.Range(0.85f, 1.15f), 0f);
			}
		}
	}
}
