/*
 * Drives a cycling three-swing melee primary attack whose animation, strike timing and hit range
 * depend on whether the owner dual wields, uses sword and shield, or uses a two-hander. OnActivate
 * advances the swing counter and sets the delays. ActiveTick sends each frame to OneWepTick or
 * DWTick, which count the delay down, strike once (twice when dual wielding), and set _isFinished
 * when the clip ends or a non-primary ability is queued. Each strike runs HitEnemies and
 * HitObjects and shows slash sprites posed from the per-swing tables. The two sprites are created
 * hidden in Equip, reused on every swing, and destroyed in Unequip.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayerAbility_Active_Dex_SwiftStrike : PlayerAbility_Active_Primary{
	#region Constants

	#endregion
	#region Variables
	private const float ONE_HAND_RANGE = 3.0f;
	private const	float TWO_HAND_RANGE = 3.0f;
	
	/// <summary>
	/// Slash sprites are created once in Equip and kept hidden between swings. The right one comes
	/// from the trigger particle resource and the left one from the impact resource.
	/// </summary>
	private GameObject _rightHandSprite;
	private GameObject	_leftHandSprite;
	
	/// <summary>
	/// Holds the fade coroutine most recently started by RenderSprites, so that Unequip and a
	/// stunned OnDeactivate can kill it.
	/// </summary>
	private ManagedCoroutine _particleRoutine;
	
	/// <summary>
	/// Seconds left before the dual-wield second strike. Swing 2 starts it at -10, so its second
	/// strike fires on the first tick after the first strike.
	/// </summary>
	private float _dwDelay;
	private bool _dwHit;
	/// <summary>
	/// Swing index, cycled 1, 2, 3, 1 by OnActivate and 0 before the first activation. It selects
	/// the animation, the delays and the sprite poses.
	/// </summary>
	private int _attackAnimNum;
	private float _hitRange;
	/// <summary>
	/// When dual wielding, this says which hand's sprite shows at the first strike. The other
	/// hand's sprite shows at the second strike.
	/// </summary>
	private bool _rightHandFirst;
	#endregion

	#region Properties
	/// <summary>
	/// Left sprite's local Euler rotation relative to the owner for the current swing. Only the
	/// dual-wield entries are non-zero, because outside dual wield OneWepTick always passes
	/// renderLeft as false. Sword and shield falls to the last branch.
	/// </summary>
	private Vector3 _particleRot_Left{
		get{
			if(_owner.PlayerStats.IsDualWielding){
				if(_attackAnimNum == 1){
					return new Vector3(31.0571f, 334.487f, 38.12149f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(37.7065f, 6.5695f, 94.9987f);
				}
				else{
					return new Vector3(350.8167f, 345.1857f, 106.5052f);
				}
			}
			else if(_owner.PlayerStats.IsUsingTwoHander){
				if(_attackAnimNum == 1){
					return Vector3.zero;
				}
				else if(_attackAnimNum == 2){
					return Vector3.zero;
				}
				else{
					return Vector3.zero;
				}
			}
			else{
				if(_attackAnimNum == 1){
					return Vector3.zero;
				}
				else if(_attackAnimNum == 2){
					return Vector3.zero;
				}
				else{
					return Vector3.zero;
				}
			}
		}
	}
	
	/// <summary>
	/// Right sprite's local Euler rotation, chosen per weapon state and swing. The final else
	/// covers sword and shield, and the last branch of each group covers swing 3.
	/// </summary>
	private Vector3 _particleRot_Right{
		get{
			if(_owner.PlayerStats.IsDualWielding){
				if(_attackAnimNum == 1){
					return new Vector3(9.703446f, 341.2153f, 49.85139f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(24.3152f, 354.1828f, 89.65115f);
				}
				else{
					return new Vector3(6.213477f, 359.1389f, 302.9227f);
				}
			}
			else if(_owner.PlayerStats.IsUsingTwoHander){
				if(_attackAnimNum == 1){
					return new Vector3(16.97811f, 0.4352097f, 93.55209f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(347.7275f, 356.2762f, 298.0882f);
				}
				else{
					return new Vector3(354.9564f, 348.6066f, 359.5786f);
				}
			}
			else{
				if(_attackAnimNum == 1){
					return new Vector3(8.601875f, 350.6843f, 82.34845f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(3.6878f, 355.0f, 306.3634f);
				}
				else{
					return new Vector3(352.0703f, 6.502211f, 1.227593f);
				}
			}
		}
	}
	
	private Vector3 _particlePos_Left{
		get{
			if(_owner.PlayerStats.IsDualWielding){
				if(_attackAnimNum == 1){
					return new Vector3(-0.1995f, 2.08463f, 3.12822f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(-0.49495f, 2.791447f, 3.2498f);
				}
				else{
					return new Vector3(-1.061466f, 4.161228f, 1.289359f);
				}
			}
			else if(_owner.PlayerStats.IsUsingTwoHander){
				if(_attackAnimNum == 1){
					return Vector3.zero;
				}
				else if(_attackAnimNum == 2){
					return Vector3.zero;
				}
				else{
					return Vector3.zero;
				}
			}
			else{
				if(_attackAnimNum == 1){
					return Vector3.zero;
				}
				else if(_attackAnimNum == 2){
					return Vector3.zero;
				}
				else{
					return Vector3.zero;
				}
			}
		}
	}
	
	/// <summary>
	/// Right sprite's local position relative to the owner, chosen by the same branches as its
	/// rotation.
	/// </summary>
	private Vector3 _particlePos_Right{
		get{
			if(_owner.PlayerStats.IsDualWielding){
				if(_attackAnimNum == 1){
					return new Vector3(0.241f, 3.073844f, 3.01772f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(-0.1066f, 3.3634f, 3.04694f);
				}
				else{
					return new Vector3(1.19528f, 0.72f, 2.4743f);
				}
			}
			else if(_owner.PlayerStats.IsUsingTwoHander){
				if(_attackAnimNum == 1){
					return new Vector3(-0.3014454f, 3.446227f, 3.257535f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(0.5646514f, 1.220556f, 3.050759f);
				}
				else{
					return new Vector3(0.982769f, 2.591243f, 3.163452f);
				}
			}
			else{
				if(_attackAnimNum == 1){
					return new Vector3(0.1241345f, 3.758129f, 2.694458f);
				}
				else if(_attackAnimNum == 2){
					return new Vector3(1.3387f, 0.91179f, 2.327f);
				}
				else{
					return new Vector3(1.835085f, 2.324088f, 2.318005f);
				}
			}
		}
	}
	
	public override string Description{
		get{
			return Localization.instance.Get("swiftStrike_desc");
		}
	}
	
	/// <summary>
	/// Shows dexterity as a percentage bonus; for example, dexterity 12 shows as "(+12%)".
	/// </summary>
	public override string ModifiedByAmount{
		get{
			return "(+"+_owner.Stats.Dexterity.ToString("N0")+"%)";
		}
	}
	
	public override string Header1_Title{
		get{
			return Localization.instance.Get("abilityWeaponDmg")+" "+(_wpnDmgMod*100.0f).ToString("N0")+"%";
		}
	}
	
	public override string Header3_Title{
		get{
			return Localization.instance.Get("abilityAttackSpeed")+" +20%";
		}
	}
	
	public override string Header4_Title{
		get{
			return Localization.instance.Get("abilityRange")+" "+Localization.instance.Get("abilRange_short");
		}
	}
	#endregion
	
	#region Functions
	/// <summary>
	/// These are defaults. The animation name, the hit range and the countdown actually used,
	/// _currentTriggerDelay, are assigned per swing in OnActivate for each of the three weapon
	/// states.
	/// </summary>
	public PlayerAbility_Active_Dex_SwiftStrike(PlayerActor owner){
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		
		_unlocked = true;
		
		_owner = owner;
		
		_name = Localization.instance.Get("swiftStrike_name");
		_key = "Swift Strike";
		_iconName = "pylon_GUI_icon_SwiftStrike_circle";
		
		_triggerDelay = 0.4333333f;
		
		_cooldown = 0f;
		
		_wpnDmgMod = 0.8f;
		
		_energyCost = 0;
		
		_mvmtSpdMod = 0.6f;
		_atkSpdCoeff = 1.2f;
		
		_triggerParticleReference = "Particles/Jane_SwiftStrike_Right";
		_impactParticleReference = "Particles/Jane_SwiftStrike_Left";
	}
	
	/// <summary>
	/// Each hand sprite is created only if it does not exist yet, so repeated Equip calls reuse it.
	/// The sprites spawn hidden and become visible only through RenderSprites.
	/// </summary>
	public override void Equip(){
		base.Equip();
		
		//Load right hand for sprite rendered
		if(!_rightHandSprite){
			_rightHandSprite = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.mainHand.position, Quaternion.identity, null);
			if(_rightHandSprite){
				_rightHandSprite.SetActive(false);
			}
		}
		
		//Load left hand for sprite rendered
		if(!_leftHandSprite){
			_leftHandSprite = ParticleManager.GetInstance().SpawnParticle(_impactParticleResource, _owner.offHand.position, Quaternion.identity, null);
			if(_leftHandSprite){
				_leftHandSprite.SetActive(false);
			}
		}
	}
	
	public override void Unequip(){
		base.Unequip();
		
		//Kill particle routine
		if(_particleRoutine != null){
			_particleRoutine.Kill();
			_particleRoutine = null;
		}
		
		//Clean up right hand
		if(_rightHandSprite){
			// The sprite is activated first because GetComponentInChildren skips inactive objects
			// by default. The Renderer must be found so that its material instance, created by the
			// .material reads in ParticleRoutine, can be destroyed.
			_rightHandSprite.SetActive(true);
			UnityEngine.Object.Destroy(_rightHandSprite.GetComponentInChildren<Renderer>().material);
			UnityEngine.Object.Destroy(_rightHandSprite.gameObject);
			_rightHandSprite = null;
		}
		
		//Clean up left hand
		if(_leftHandSprite){
			_leftHandSprite.SetActive(true);
			UnityEngine.Object.Destroy(_leftHandSprite.GetComponentInChildren<Renderer>().material);
			UnityEngine.Object.Destroy(_leftHandSprite.gameObject);
			_leftHandSprite = null;
		}
	}
	
	public override void OnActivate(){
		base.OnActivate();
		
		//Draw weapon if needed
		_owner.DrawWeapons();
		
		//Our current animation pick for it
		_attackAnimNum++;
		// Wraps the counter so that activations cycle 1, 2, 3 and back to 1. The first activation
		// after construction gives 1.
		if(_attackAnimNum > 3)_attackAnimNum = 1;
		
		//Fetch proper data for animation
		if(_owner.PlayerStats.IsDualWielding){
			// Dual wield waits _currentTriggerDelay for the first strike and then _dwDelay more
			// for the second. With AbilitySpeed 1.25, swing 1 strikes at 0.16 s and again about
			// 0.16 s later. Swing 2 strikes at 0.24 s, and its second hit lands one tick later.
			_animationName = "DW_Attack_"+_attackAnimNum.ToString();
			_hitRange = ONE_HAND_RANGE;
			_dwHit = false;
			
			if(_attackAnimNum == 1){
				_currentTriggerDelay = 0.2f / AbilitySpeed;
				_dwDelay = 0.2f / AbilitySpeed;
				_rightHandFirst = false;
			}
			else if(_attackAnimNum == 2){
				_currentTriggerDelay = 0.3f / AbilitySpeed;
				_dwDelay = -10.0f;
				_rightHandFirst = true;
			}
			else{
				_currentTriggerDelay = 0.3f / AbilitySpeed;
				_dwDelay = 0.2f / AbilitySpeed;
				_rightHandFirst = true;
			}
		}
		else if(_owner.PlayerStats.IsUsingSwordAndShield){
			// Sword and shield uses the 1H clips and the one-hand range; only the delay differs
			// per swing, for example 0.35 / AbilitySpeed on swing 2.
			_animationName = "1H_Attack_"+_attackAnimNum.ToString();
			_hitRange = ONE_HAND_RANGE;
			
			if(_attackAnimNum == 1){
				_currentTriggerDelay = 0.4f / AbilitySpeed;
			}
			else if(_attackAnimNum == 2){
				_currentTriggerDelay = 0.35f / AbilitySpeed;
			}
			else{
				_currentTriggerDelay = 0.38f / AbilitySpeed;
			}
		}
		else if(_owner.PlayerStats.IsUsingTwoHander){
			_animationName = "2H_Attack_"+_attackAnimNum.ToString();
			_hitRange = TWO_HAND_RANGE;
			
			if(_attackAnimNum == 1){
				_currentTriggerDelay = 0.45f / AbilitySpeed;
			}
			else if(_attackAnimNum == 2){
				_currentTriggerDelay = 0.2f / AbilitySpeed;
			}
			else{
				_currentTriggerDelay = 0.38f / AbilitySpeed;
			}
		}
		
		//Play animation
		_owner.AnimationComponent [_animationName].speed = AbilitySpeed;
		// The clip speed and the delay divisor are the same AbilitySpeed, so strikes stay at the
		// same point of a faster or slower clip. StopAll fades out every other clip.
		_owner.AnimationComponent.CrossFade(_animationName, 0.1f, PlayMode.StopAll);

		AudioManager.GetInstance().PlaySound (_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_swipe_02"), 0.5f, UnityEngine.Random.Range(0.85f,1.15f), 0.0f);
		
		//Reset values
		_isFinished = false;
	}
	
	/// <summary>
	/// Clearing _triggered lets the next activation strike again. On a normal finish the sprites
	/// are left to the fade routine, which hides them itself.
	/// </summary>
	public override void OnDeactivate(){
		base.OnDeactivate();
		
		//Reset trigger value
		_triggered = false;
		
		//If this ability was cancled (Ie: we were stunned)
		if(_owner.IsStunned()){
			//Kill particle routine
			if(_particleRoutine != null){
				_particleRoutine.Kill();
				_particleRoutine = null;
			}
			
			//Hide sprites
			if(_rightHandSprite && _rightHandSprite.activeSelf){
				// Hidden by hand here because the fade routine, now killed, would otherwise have
				// hidden them when it ended.
				_rightHandSprite.SetActive(false);
			}
			if(_leftHandSprite && _leftHandSprite.activeSelf){
				_leftHandSprite.SetActive(false);
			}
		}
	}
	
	public override void ActiveTick(float deltaTime){
		if(!_owner.PlayerStats.IsDualWielding){
			OneWepTick(deltaTime);
		}
		else{
			DWTick(deltaTime);
		}
	}
	
	/// <summary>
	/// The tick that takes the delay to zero or below only subtracts, and the strike comes on the
	/// following tick. After the strike, the swing ends when a non-primary ability is queued, the
	/// clip passes 95%, or the clip stops playing. Queuing another primary does not cut the swing
	/// short.
	/// </summary>
	private void OneWepTick(float deltaTime){
		//If we're still delaying our strike
		if(_currentTriggerDelay > 0.0f){
			_currentTriggerDelay -= deltaTime;
		}
		else{
			//If we haven't triggered our strike yet
			if(!_triggered){
				//Set triggered, allows us to end next frame
				_triggered = true;
				
				//Sprite effects
				RenderSprites(true, false);
				
				//Trigger strike
				HitEnemies();
				HitObjects();
			}
			//Else, we already struck.. are we finished or queued to a different ability?
			else{
				if((_owner.AbilityIsQueued() && !(_owner.GetQueuedAbility() is PlayerAbility_Active_Primary)) || _owner.AnimationComponent [_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName)){
					//Good, we're finished
					_isFinished = true;
				}
			}
		}
	}
	
	/// <summary>
	/// After the delay there are three stages. First comes a strike with the leading hand's sprite
	/// (both sprites on swing 2). Next, _dwDelay counts down and a second full strike shows the
	/// other hand's sprite. Last, the same end checks as OneWepTick run. An enemy in front can be
	/// hit by both strikes.
	/// </summary>
	private void DWTick(float deltaTime){
		//If we're still delaying our strike
		if(_currentTriggerDelay > 0.0f){
			_currentTriggerDelay -= deltaTime;
		}
		else{
			//If we haven't triggered our strike yet
			if(!_triggered){
				//Set triggered, allows us to end next frame
				_triggered = true;
				
				//Trigger strike
				HitEnemies();
				HitObjects();
				
				//Sprite effects
				if(_attackAnimNum == 2){
					RenderSprites(true, true);
				}
				else{
					if(_rightHandFirst){
						RenderSprites(true, false);
					}
					else{
						RenderSprites(false, true);
					}
				}
			}
			//Else...
			else{
				//If we are waiting for our second strike
				if(!_dwHit){
					//Are we finished waiting for our second strike?
					if(_dwDelay > 0.0f){
						_dwDelay -= deltaTime;
					}
					else{
						//Fire off second strike
						_dwHit = true;
						HitEnemies();
						HitObjects();
						
						//Sprite effects
						if(_attackAnimNum != 2){
							if(_rightHandFirst){
								RenderSprites(false, true);
							}
							else{
								RenderSprites(true, false);
							}
						}
					}
				}
				//Otherwise, are we finished or queued to a different ability?
				else{
					if((_owner.AbilityIsQueued() && !(_owner.GetQueuedAbility() is PlayerAbility_Active_Primary)) || _owner.AnimationComponent [_animationName].normalizedTime >= 0.95f || !_owner.AnimationComponent.IsPlaying(_animationName)){
						//Good, we're finished
						_isFinished = true;
					}
				}
			}
		}
	}
	
	private void HitEnemies(){
		// Finds enemies ahead of the chest along the owner's facing, out to the _hitRange set for
		// the current weapon state. A null or empty result skips the loop.
		CombatActor[] enemies = ActorManager.GetInstance().GetEnemiesInFrontOfActor(_owner.chest.position, _owner.transform.forward, _hitRange, 0.7f);
		if(enemies != null && enemies.Length > 0){
			for(int i=0; i<enemies.Length; i++){
				OnEnemyHit(enemies[i]);
			}
		}
	}
	
	protected void OnEnemyHit(CombatActor actor){
		//Calculate Damage
		bool critStrike = false;
		// Dual wield halves the modifier on each hit (0.8 becomes 0.4), because each swing strikes
		// twice. Other states call the overload without an explicit modifier.
		int dmgValue = (_owner.PlayerStats.IsDualWielding) ? CalculateDamage(_wpnDmgMod/2.0f, out critStrike) : CalculateDamage(out critStrike);
		
		//Deal damage
		if(actor.WillTakeDamage(_owner, dmgValue, true)){
			_owner.OnDamageInflicted(actor, this, ref dmgValue, critStrike);
			
			//Particle Effect
			if(actor is Enemy){
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy)actor);
			}
			if(critStrike){
				CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1F);
			}
			
			//SFX
			InvEquipmentItem wep = _owner.equipment.GetItemFromSlot(LootManager.ItemSlot.MainHand);
			InvHeldEquipmentItem.HeldItemType wepType = InvHeldEquipmentItem.HeldItemType.NONE;
			if (wep != null) {
				wepType = ((InvHeldEquipmentItem)wep).heldType;
			}
			if (wepType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE || wepType == InvHeldEquipmentItem.HeldItemType.STAFF || wepType == InvHeldEquipmentItem.HeldItemType.WAND) {
				AudioManager.GetInstance().PlaySound (_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_01"), 1f, UnityEngine.Random.Range(0.85f,1.15f), 0.0f);
			}
			else {
				AudioManager.GetInstance().PlaySound (_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_02"), 1f, UnityEngine.Random.Range(0.85f,1.15f), 0.0f);
			}
			int hitBlood = NGUITools.RandomRange (1, 2);
			AudioManager.GetInstance().PlaySound (actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + hitBlood), 1f, UnityEngine.Random.Range(0.85f,1.15f), 0.0f);
		}
	}
	
	private void HitObjects(){
		// Breakables come from a line-of-sight query from 0 to 4 units ahead, which is independent
		// of _hitRange.
		_owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInLineOfSight(_owner.transform.position, _owner.transform.forward, 0.0f, 4.0f));
	}
	
	//Particle Effects
	private void RenderSprites(bool renderRight, bool renderLeft){
		//Reposition & enable left sprite
		if(renderLeft){
			if(_leftHandSprite){
				_leftHandSprite.SetActive(true);
				// Parenting to the owner lets the table pose be set in the owner's local space.
				// Unparenting then keeps that world pose, so the slash stays where it was drawn
				// while the player moves on.
				_leftHandSprite.transform.parent = _owner.transform;
				_leftHandSprite.transform.localPosition = _particlePos_Left;
				_leftHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Left);
				_leftHandSprite.transform.parent = null;
			}
		}
		//Reposition & enable right sprite
		if(renderRight){
			if(_rightHandSprite){
				_rightHandSprite.SetActive(true);
				_rightHandSprite.transform.parent = _owner.transform;
				_rightHandSprite.transform.localPosition = _particlePos_Right;
				_rightHandSprite.transform.localRotation = Quaternion.Euler(_particleRot_Right);
				_rightHandSprite.transform.parent = null;
			}
		}
		
		//Execute particle fading routine
		if(_leftHandSprite || _rightHandSprite){
			// A new fade starts on every call and its handle replaces the stored one.
			_particleRoutine = ManagedCoroutine.Create(ParticleRoutine(0.1f, renderRight, renderLeft));
		}
	}
	
	/// <summary>
	/// Fades the tint alpha of the chosen sprites over duration seconds (0.1 from RenderSprites),
	/// then hides them. Each frame, the remaining time goes through FuzzyLogic.IsItMin into Ease
	/// with 0.5 and -0.5, and the result is written to _TintColor. Renderers are looked up once,
	/// right after RenderSprites has activated the sprites.
	/// </summary>
	private IEnumerator ParticleRoutine(float duration, bool renderRight, bool renderLeft){
		//Cache local Renderer variables
		GameObject l_sprite = (renderLeft && _leftHandSprite) ? _leftHandSprite.GetComponentInChildren<Renderer>().gameObject : null;
		GameObject r_sprite = (renderRight && _rightHandSprite) ? _rightHandSprite.GetComponentInChildren<Renderer>().gameObject : null;
		
		//Setup fade color
		Color c = new Color(.5f, .5f, .5f, .5f);
		float curDur = duration;
		while(curDur > 0.0f){
			curDur -= Time.deltaTime;
			float fuzzyTime = AI.FuzzyLogic.IsItMin(curDur, 0.0f, duration);
			c.a = SoldaTia.Ease(SoldaTia.EasingMode.None, 0.5f, -0.5f, fuzzyTime);
			
			if(renderRight && r_sprite){
				// Reading renderer.material gives the sprite its own material instance, which
				// Unequip later destroys.
				r_sprite.renderer.material.SetColor("_TintColor", c);
			}
			if(renderLeft && l_sprite){
				l_sprite.renderer.material.SetColor("_TintColor", c);
			}
			
			yield return null;
		}
		
		//Hide particles
		if(renderRight && _rightHandSprite){
			_rightHandSprite.SetActive(false);
		}
		if(renderLeft && _leftHandSprite){
			_leftHandSprite.SetActive(false);
		}
	}
	#endregion
}
