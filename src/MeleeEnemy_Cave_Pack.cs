/*
 * Drives a melee cave enemy that burrows when it leaves its idle or attack state, as long as
 * burrowing is allowed. While buried it skips ability choice and refuses all damage. Tick counts
 * down a random 1 to 3 second stay, then it resurfaces beside its target. Burrow and Unburrow
 * share one coroutine slot, so starting either one kills the other before the animated model is
 * sunk or raised relative to the root. The public Enrage runs a separate five-second timer that
 * switches the swipe ability into its enraged mode and attaches trail effects to both hands;
 * EndEnrage reverses both.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Pylon/Actors/Enemy/Cave/Pack")]
public class MeleeEnemy_Cave_Pack : MeleeEnemy
{
	/// <summary>
	/// _canBurrow gates new burrows and is cleared by PreventBurrowing or by a death while buried;
	/// _burrowing is true from Burrow until Unburrow and blocks both ability choice and damage.
	/// </summary>
	private bool _canBurrow, _burrowing;
	/// <summary>
	/// Seconds left underground; Tick counts it down only while _burrowing is set.
	/// </summary>
	private float _burrowTime;

	/// <summary>
	/// Holds whichever burrow or unburrow coroutine is current; both share this slot so only one of
	/// them moves the model at a time.
	/// </summary>
	private ManagedCoroutine _burrowingRoutine;
	private ManagedCoroutine _enrageTimer;

	/// <summary>
	/// Shared by every Pack instance, so objects are named cavePack_0, cavePack_1 and so on in
	/// spawn order.
	/// </summary>
	private static uint _instanceNum = 0;

	private GameObject _enrageTrail_left, _enrageTrail_right;

	public override void Initialize ()
	{
		base.Initialize ();

		// Init movement vars.
		_defaultMovementSpeed = 12.0f;
		_navAgent.speed = MaxMovementSpeed;
		_defaultRunAnimSpeed = 1.5f;
		ANIM_MOVEMENT = "Movement";
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

		// Init hit reaction sounds.
		_hitReactionSounds = new string[] { "Sounds/Cave/Pack/cave_pack_sfx_hitReaction01",
			"Sounds/Cave/Pack/cave_pack_sfx_hitReaction01" 
		};
		
		// Init attack ranges.
		_minRange = 0.0f;
		// Attack window: no minimum, aims to stand 3 units from the target, 4 at most.
		_desiredRange = 3.0f;
		_maxRange = 4.0f;
		
		// Init name.
		_name = "Cave Pack";
		gameObject.name = "cavePack_" + _instanceNum;
		++_instanceNum;

		// Burrowing starts enabled; nothing in this class sets it back to true once it is cleared.
		_canBurrow = true;
	}
	
	protected override void InitializeAbilities ()
	{
		// Init actives.
		_equippedActives = new EnemyAbility_Active[2];
		// Slot order matters: ChooseNextAbility weights slot 0 as Swipe and slot 1 as Shred, and
		// Enrage and EndEnrage cast slot 0 to the swipe type.
		_equippedActives[0] = new EnemyAbility_Cave_Pack_Swipe(this);
		_equippedActives[1] = new EnemyAbility_Cave_Pack_Shred(this);

		// Tell each ability that I'm equipping it. (gives them a reference to me, so  they can do stuff)
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			_equippedActives[i].Equip();
		}
	}
	
	protected override void InitializeAnimations ()
	{
		base.InitializeAnimations();
		
		// Attack anims.
		AnimationComponent["Attack"].layer = 3;
		AnimationComponent["Attack"].blendMode = AnimationBlendMode.Blend;
		AnimationComponent["Frenzy"].layer = 3;
		AnimationComponent["Frenzy"].blendMode = AnimationBlendMode.Blend;
	}

	public override void Tick (float deltaTime)
	{
		base.Tick (deltaTime);

		if(_burrowing)
		{
			// The zero check runs before the decrement, so the stay ends one tick late: with 1.0 s
			// left and 0.5 s ticks it reads 0.5, then 0.0, and Unburrow fires on the third tick;
			// Unburrow clears _burrowing, so it fires only once.
			if(_burrowTime <= 0)
			{
				Unburrow();
			}
			else
			{
				_burrowTime -= deltaTime;
			}
		}
	}

	public override bool WillTakeDamage(CombatActor assailant, bool canDodge=true, bool canBlock=true)
	{
		// Both overloads share this guard, so no attack can hit the actor while it is underground.
		if(_burrowing) return false;

		return base.WillTakeDamage(assailant, canDodge, canBlock);
	}

	public override bool WillTakeDamage(CombatActor assailant, int dmg, bool canDodge=true, bool canBlock=true, bool showPopup=true, bool doAccuracyCheck=true)
	{
		if(_burrowing) return false;

		return base.WillTakeDamage(assailant, dmg, canDodge, canBlock, showPopup, doAccuracyCheck);
	}

	protected override EnemyAbility_Active ChooseNextAbility()
	{
		// If I'm currently burrowed, or there's no target, don't try to pick the next ability.
		if(_burrowing || !TargetIsInRange() || _equippedActives == null)
			return null;

		// I'm not burrowed, picking next ability.
		float[] states = new float[2];
		
		// An ability on cooldown keeps weight 0; when both are ready, Swipe carries twice Shred's
		// weight.
		if(_equippedActives[0].IsOffCooldown) // Swipe
			states[0] = 1.0f;
		
		if(_equippedActives[1].IsOffCooldown) // Shred 
			states[1] = 0.5f;
		
		int choice = AI.FuzzyLogic.ChooseState(states.Length, states, true);
		// A negative result means no ability this round.
		if(choice > -1)
			return _equippedActives[choice];

		return null;
	}

	//
	// Abilty: BURROW
	//
	private void Burrow()
	{
		_burrowing = true;

		// The float Random.Range includes both ends, so the stay is 1 to 3 seconds plus up to one
		// tick.
		_burrowTime = Random.Range(1.0f, 3.0f);

		// Stop any burrowing routines if they're running.
		if(_burrowingRoutine != null)
		{
			// Killing a running unburrow keeps two routines from driving the model's height at
			// once.
			_burrowingRoutine.Kill();
			_burrowingRoutine = null;
		}

		ParticleManager.GetInstance().SpawnParticle("Particles/CavePack_Burrow", transform.position, Quaternion.identity);
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Pack/cave_pack_sfx_burrow"));

		// Start the burrowing process.
		_burrowingRoutine = ManagedCoroutine.Create(BurrowRoutine());
		// BurrowFinished takes a killed flag and unfreezes movement either way, so an interrupted
		// routine does not leave the actor frozen.
		_burrowingRoutine.onFinished += BurrowFinished;
	}

	private void Unburrow()
	{
		// The root moves next to the target first, so the unburrow particles and the rising model
		// appear at the new spot; without a target the actor surfaces where it went down.
		if(_target)
			transform.position = _target.transform.position + SoldaTia.RandomVector3(new Vector3(5.0f, 0, 5.0f));

		_burrowing = false;

		// Stop any burrowing routines if they're running.
		if(_burrowingRoutine != null)
		{
			_burrowingRoutine.Kill();
			_burrowingRoutine = null;
		}

		ParticleManager.GetInstance().SpawnParticle("Particles/CavePack_Unburrow", transform.position, Quaternion.identity);
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Pack/cave_pack_sfx_unburrow"));

		// Start the unburrowing process.
		_burrowingRoutine = ManagedCoroutine.Create(UnburrowRoutine());
		_burrowingRoutine.onFinished += BurrowFinished;
	}

	/// <summary>
	/// Sinks only the animated model: the root transform stays put while the model's y eases from
	/// its start to 5 units below the root, with movement frozen from before the 0.2 s wait until
	/// the end.
	/// </summary>
	private IEnumerator BurrowRoutine()
	{
		FreezeMovement(true);

		yield return new WaitForSeconds(0.2f);

		float originalY = (AnimationComponent).transform.position.y;
		float fuzzyTime = 0;
		// The slide time depends on the current vertical gap between the model and the root, taken
		// over 0 to 5 units, through the fuzzy helpers.
		float originalDuration = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(Mathf.Abs((AnimationComponent).transform.position.y - transform.position.y), 0, 5.0f), 0, 0.15f), duration = originalDuration;

		while(duration > 0)
		{
			fuzzyTime = AI.FuzzyLogic.IsItMin(duration, 0, originalDuration);
			Vector3 pos = transform.position;
			// Each frame eases from originalY by a change of (root y − 5) − originalY, using
			// fuzzyTime, which is worked out from the time remaining.
			pos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalY, (transform.position.y - 5.0f) - originalY, fuzzyTime);
			(AnimationComponent).transform.position = pos;

			duration -= Time.deltaTime;

			yield return null;
		}

		// Ensure final position.
		Vector3 finalPos = transform.position;
		// Snaps to exactly 5 below the root, because the last frame's step can stop short of it.
		finalPos.y -= 5.0f;
		(AnimationComponent).transform.position = finalPos;

		FreezeMovement(false);
	}

	/// <summary>
	/// Mirrors BurrowRoutine without the initial wait: the model eases from its current height back
	/// to the root's height and is then snapped onto the root.
	/// </summary>
	private IEnumerator UnburrowRoutine()
	{
		FreezeMovement(true);

		float fuzzyTime = 0;
		float originalY = (AnimationComponent).transform.position.y;
		float originalDuration = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Mathf.Abs((AnimationComponent).transform.position.y - transform.position.y), 0, 5.0f), 0, 0.15f), duration = originalDuration;

		while(duration > 0)
		{
			fuzzyTime = AI.FuzzyLogic.IsItMin(duration, 0, originalDuration);
			Vector3 pos = transform.position;
			pos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, originalY, transform.position.y-originalY, fuzzyTime);
			(AnimationComponent).transform.position = pos;

			duration -= Time.deltaTime;

			yield return null;
		}

		// Ensure final position.
		(AnimationComponent).transform.position = transform.position;
		
		FreezeMovement(false);
	}

	/// <summary>
	/// Turns burrowing off for good; if the actor is underground, it surfaces at once instead of
	/// waiting for the countdown.
	/// </summary>
	public void PreventBurrowing()
	{
		_canBurrow = false;

		// If we're currently burrowed...
		if(_burrowing)
		{
			Unburrow();
		}
	}

	//
	// Abiltiy: ENRAGE
	//
	public void BurrowFinished(bool killed)
	{
		// Receives the coroutine's finish callback; the killed flag is ignored.
		FreezeMovement (false);
	}
	
	/// <summary>
	/// Calling this while already enraged restarts the five-second timer rather than adding a
	/// second one, so enrage lasts five seconds from the latest call.
	/// </summary>
	public void Enrage()
	{
		// If I'm already enraged...
		if(_enrageTimer != null
		   && _enrageTimer.IsRunning)
		{
			// Kill and reset timer.
			_enrageTimer.Kill();
			_enrageTimer = ManagedCoroutine.Create(enrageRoutine());
		}
		else
		{
			_enrageTimer = ManagedCoroutine.Create(enrageRoutine());
		}

		// Tell my swipe to get angry as well.
		((EnemyAbility_Cave_Pack_Swipe)_equippedActives[0]).Enrage(true);

		// Trail FX
		if(!_enrageTrail_left)
			_enrageTrail_left = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/CavePack_Enrage"), this.offHand.transform.position, Quaternion.identity, this.offHand);
		// Trails are spawned only when missing and are parented to each hand, so repeated Enrage
		// calls keep one trail per hand.
		if(!_enrageTrail_right)
			_enrageTrail_right = ParticleManager.GetInstance().SpawnParticle(ResourceManager.GetResource("Particles/CavePack_Enrage"), this.mainHand.transform.position, Quaternion.identity, this.mainHand);
	}

	private IEnumerator enrageRoutine()
	{
		// Five seconds after the latest Enrage, the swipe returns to normal and the trails are
		// removed.
		yield return new WaitForSeconds(5.0f);
		EndEnrage();
	}

	/// <summary>
	/// Public, so enrage can be ended early; the trail checks skip trails that are already cleared
	/// if this runs again.
	/// </summary>
	public void EndEnrage()
	{
		((EnemyAbility_Cave_Pack_Swipe)_equippedActives[0]).Enrage(false);

		if(_enrageTrail_left)
		{
			GameObject.Destroy(_enrageTrail_left);
			// Cleared so the next Enrage sees no trail and spawns a fresh one.
			_enrageTrail_left = null;
		}
		if(_enrageTrail_right)
		{
			GameObject.Destroy(_enrageTrail_right);
			_enrageTrail_right = null;
		}
	}

	public override void IdleEndState (string nextStateName)
	{
		// Each exit from idle starts a burrow while allowed, even before the first attack.
		base.IdleEndState(nextStateName);
		
		// If I can burrow...
	
		if(_canBurrow)
			Burrow ();
	}
	
	public override void AttackEndState (string nextStateName)
	{
		// Burrowing after each attack gives the pattern strike, vanish for 1 to 3 s, then
		// resurface beside the target.
		base.AttackEndState (nextStateName);
		
		// If I can burrow...
		// Try to burrow after my attack!
		
		if(_canBurrow)
			Burrow ();
	}
	
	public override void DeadBeginState (string prevStateName)
	{
		// If I'm burrowed at the time I die...
		
		if(_burrowing)
		{
			// Surfaces first so the model returns to the root; _canBurrow is cleared afterwards so
			// the idle and attack exits cannot start another burrow.
			Unburrow();
			_canBurrow = false;
		}

		// The last argument is randomised between 0.85 and 1.15, so repeated death cues vary.
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Pack/cave_pack_sfx_hitReaction03"), 1.0f, Random.Range(0.85f, 1.15f));

		base.DeadBeginState (prevStateName);
	}
}
