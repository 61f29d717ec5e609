/*
 * An enemy-controlled ability that stuns the current target if it is within 15 units, slows game
 * time and dashes the owner through points around its start position. After the dashes it damages
 * the stunned targets once. OnActivate swaps the owner's mesh materials for a blur material,
 * attaches a trail and snapshots the six hexagon points. ActiveTick waits out the trigger delay,
 * then, for each point, snaps the owner there and eases it through the centre to a spot 3 units
 * beyond it. OnDeactivate reverses each change (time scale, camera, materials, trail, stun, nav
 * agent) and applies the level cooldown.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Dex_Blur : PlayerEnemyAbility_Active {

	#region Private Constants

	private const float ATTACK_RADIUS = 15.0f;

	#endregion

	#region Private Fields

	private GameObject _trail;
	/// <summary>
	/// Parallel to _ownerRenderers by index; entries stay null for renderers that were not swapped.
	/// </summary>
	private Material[] _originalMaterials;
	private Renderer[] _ownerRenderers;
	/// <summary>
	/// Holds at most the owner's current target. Whatever is stunned in OnActivate gets RemoveStun
	/// in OnDeactivate.
	/// </summary>
	private CombatActor[] _targetsInRange;
	private float _movementTime;
	/// <summary>
	/// Counts down the ease for the current point. At the start of the dash phase it is 0 or below,
	/// so the first pass moves straight to index 1.
	/// </summary>
	private float _currentMovementTime;
	private Vector3[] _movePoints;
	private Vector3 _center;
	private Vector3 _movePos;
	private int _movePointIdx;

	#endregion

	#region Properties

	/// <summary>
	/// Each access goes through ResourceManager.GetResource by path.
	/// </summary>
	private UnityEngine.Object _trailResource { get { return ResourceManager.GetResource("Particles/Jane_ChargeTrail"); } }
	private Material _blurMat { get { return (Material)ResourceManager.GetResource("Particles/Jane_Blur_Material"); } }
	/// <summary>
	/// Built from the owner's current position and facing. The front and back points are 15 units
	/// out. The four side points are 7.5 units along forward and 7.5 along right, about 10.6 from
	/// the centre. OnActivate snapshots this into _movePoints, because the value is recomputed on
	/// every read.
	/// </summary>
	private Vector3[] Hexagon { get {
			Vector3 p1 = _owner.transform.position + _owner.transform.forward * ATTACK_RADIUS;
			Vector3 p2 = _owner.transform.position + (_owner.transform.forward + _owner.transform.right) * 0.5f * ATTACK_RADIUS;
			Vector3 p3 = _owner.transform.position + (_owner.transform.forward - _owner.transform.right) * 0.5f * ATTACK_RADIUS;
			Vector3 p4 = _owner.transform.position + (-_owner.transform.forward) * ATTACK_RADIUS;
			Vector3 p5 = _owner.transform.position + (-_owner.transform.forward + _owner.transform.right) * 0.5f * ATTACK_RADIUS;
			Vector3 p6 = _owner.transform.position + (-_owner.transform.forward - _owner.transform.right) * 0.5f * ATTACK_RADIUS;
			
			return new Vector3[] {p1, p2, p3, p4, p5, p6};
		}}

	#endregion

	#region Constructors

	public PlayerEnemyAbility_Active_Dex_Blur(PlayerEnemy owner) {
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		_owner = owner;
		_name = Localization.instance.Get("blur_name");
		_key = "Blur";
		_iconName = "pylon_GUI_icon_blur";
		_triggerDelay = 0.2f;
		_energyCost = 75;
		_mvmtSpdMod = 0f;
		_atkSpdCoeff = 3.0f; 
		_triggerParticleReference = "Particles/Jane_Blur_Start";
		_impactParticleReference = "Particles/Jane_Blur_HitEffect";
		_movementTime = 0.15f;
	}

	#endregion

	#region Properties

	public override float MaxRange { get { return ATTACK_RADIUS; } }

	public override float ShouldBeUsed { 
		get {
			// Binary score: 1 when energy is within 10 of the level's cost and the cooldown is at
			// most 5 s.
			if(_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel)-10 && _currentCooldown <= 5.0f) {
				return 1.0f;
			}

			return 0.0f;
		}
	}

	#endregion

	#region Getters

	float GetDamageAmount(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 5f;
		case 1:
			return 7f;
		case 2:
			return 9f;
		case 3:
			return 11f;
		case 4:
			return 13f;
		case 5:
			return 16.5f;
		default:
			return 5f;
		}
	}

	private float GetCooldown(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 60.0f;
		case 1:
			return 55.0f;
		case 2:
			return 50.0f;
		case 3:
			return 45.0f;
		case 4:
			return 40.0f;
		case 5:
			return 30.0f;
		default:
			return 60.0f;
		}
	}
	public int GetEnergyCost(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 75;
		case 1:
			return 70;
		case 2:
			return 65;
		case 3:
			return 60;
		case 4:
			return 55;
		case 5:
			return 50;
		default:
			return 75;
		}
	}
	#endregion

	#region Public Methods

	public override void Equip () {
		base.Equip ();
	}

	public override void Unequip () {
		base.Unequip ();
		// Drops the renderer and material arrays so nothing from the last activation is held while
		// unequipped.
		ResourceManager.ClearResource("Particles/Jane_Blur_Trail");
		ResourceManager.ClearResource("Particles/Jane_Blur_Material");
		_ownerRenderers = null;
		_originalMaterials = null;
	}
	
	public override void OnActivate () {
		_energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		// With speed 0, the clip holds a single pose instead of playing; OnDeactivate stops it.
		_owner.AnimationComponent["DW_Obliterate"].speed = 0f;
		_owner.AnimationComponent.Play("DW_Obliterate");
		_owner.AnimationComponent["DW_Obliterate"].normalizedTime = 0.783333f; // weird number i got from testing animation clip

		AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_blurMagicCircle_01"), 1f, 1f, 0f);

		_ownerRenderers = _owner.gameObject.GetComponentsInChildren<Renderer>();
		// The array is sized to match the renderers, so the restore loop can index both arrays the
		// same way.
		_originalMaterials = new Material[_ownerRenderers.Length];

		if(_ownerRenderers != null && _ownerRenderers.Length > 0) {
			for(int i = 0; i < _ownerRenderers.Length; ++i) {
				// Only mesh and skinned mesh renderers with a material are swapped, and the
				// minimap icon is skipped.
				if (_ownerRenderers[i].sharedMaterial != null && _ownerRenderers[i].gameObject != _owner.minimapIcon) {
					if(_ownerRenderers[i] is MeshRenderer || _ownerRenderers[i] is SkinnedMeshRenderer) {
						_originalMaterials[i] = _ownerRenderers[i].sharedMaterial;
						_ownerRenderers[i].sharedMaterial = _blurMat;
					}
				}
			}
		}

		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, null, true);

		// Parented to the chest so the trail follows the owner through every dash; OnDeactivate
		// destroys it.
		_trail = ParticleManager.GetInstance().SpawnParticle(_trailResource, _owner.chest.position, Quaternion.identity, null);
		if(_trail) {
			_trail.transform.parent = _owner.chest;
		}

		_owner.DisableEnergyRegen(true);

		CameraManager.GetInstance().Disable(true);

		_currentTriggerDelay = _triggerDelay;
		_movePoints = Hexagon;
		_movePointIdx = 0;
		_center = _owner.transform.position;
		// The ease target lies 3 units past the centre, on the far side from the current point.
		// For the front point, 15 ahead, that is 3 units behind the centre.
		_movePos = _center + Vector3.Normalize(_center - _movePoints[_movePointIdx]) * 3.0f;

        if(_owner.DistanceToTarget <= ATTACK_RADIUS) {
            _targetsInRange = new CombatActor[]{_owner.Target};
        }
        else {
            _targetsInRange = null;
        }

        if(_targetsInRange != null) {
            for(int i = 0; i < _targetsInRange.Length; ++i) {
                _targetsInRange[i].AddStun(true);
            }
        }

		// ActiveTick writes transform.position directly while the nav agent is disabled;
		// OnDeactivate re-enables it.
		_owner.CannotBeHit = true;
		_owner.DisableNavAgent();
		GameManager.SetTimeScale(0.2f, _triggerDelay);
		
		_isFinished = false;
	}
	
	public override void OnDeactivate () {
        GameManager.SetTimeScale(1f);
		CameraManager.GetInstance().Disable(false);
		_cooldown = GetCooldown(CurrentLevel);
		base.OnDeactivate ();
		_owner.AnimationComponent.Stop("DW_Obliterate");

		if(_ownerRenderers != null && _ownerRenderers.Length > 0) {
			for (int i = 0; i < _ownerRenderers.Length; ++i) {
				if (_ownerRenderers[i] != null && _ownerRenderers[i].gameObject != _owner.minimapIcon) {
					if (_ownerRenderers[i] is MeshRenderer || _ownerRenderers[i] is SkinnedMeshRenderer) {
						// Restores by matching index. A renderer skipped in OnActivate for having
						// no material gets null back, which is what it held.
						_ownerRenderers[i].sharedMaterial = _originalMaterials[i];
					}
				}
			}
		}
		_ownerRenderers = null;
		_originalMaterials = null;

		if(_trail) {
			Object.Destroy(_trail);
		}

		ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Blur_End", _owner.transform.position, Quaternion.identity, true, null, true);
		
		_owner.CannotBeHit = false;
		_owner.DisableEnergyRegen(false);

		_owner.EnableNavAgent();

        if(_targetsInRange != null) {
            for(int i = 0; i < _targetsInRange.Length; ++i) {
                _targetsInRange[i].RemoveStun();
            }
        }

		_triggered = false;
        _targetsInRange = null;
		_movePoints = null;
	}
	
	public override void ActiveTick (float deltaTime) {
		if(_isFinished)
			return;

		// While paused the dash does not advance; otherwise elapsed time is multiplied by
		// GameManager.TimescaleOffset.
		if(GameManager.isPaused) {
			deltaTime = 0;
		}
		else {
			deltaTime *= GameManager.TimescaleOffset;
		}

		if(_currentTriggerDelay <= 0.0f) {
			if(_currentMovementTime > 0.0f) {
				float t = AI.FuzzyLogic.IsItMin(_currentMovementTime, 0.0f, _movementTime, true);

				Vector3 newPos = Vector3.zero;
				// Eases each axis separately from the current hexagon point toward _movePos,
				// passing a start value and a change, with t from the remaining time.
				newPos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _movePoints[_movePointIdx].x, _movePos.x - _movePoints[_movePointIdx].x, t);
				newPos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _movePoints[_movePointIdx].y, _movePos.y - _movePoints[_movePointIdx].y, t);
				newPos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _movePoints[_movePointIdx].z, _movePos.z - _movePoints[_movePointIdx].z, t);

				_owner.transform.position = newPos;
				
				_currentMovementTime -= deltaTime;
			}
			else {
				++_movePointIdx;
				
				// After the last point (index 5), each stored target is hit once and the ability
				// finishes.
				if(_movePointIdx >= _movePoints.Length) {
					
					if(_targetsInRange != null && _targetsInRange.Length > 0) {
						for(int i = 0; i < _targetsInRange.Length; ++i) {
							OnEnemyHit(_targetsInRange[i]);
						}
					}
					
					_isFinished = true;

					return;
				}
				
				// Snaps to the next point and faces the centre, then restarts the ease timer and
				// sets a new target spot beyond the centre.
				_owner.transform.position = _movePoints[_movePointIdx];
				_owner.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(_center - _owner.transform.position));
				_movePos = _center + Vector3.Normalize(_center - _movePoints[_movePointIdx]) * 3.0f;
				_currentMovementTime = _movementTime;

				AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_blurRun_01"), 1f, 1f, 0f);
			}
		}
		else {
			_currentTriggerDelay -= deltaTime;
		}

	}

	protected void OnEnemyHit(CombatActor actor) {
		bool isCrit = false;
		int totalDamage = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);
		
		// The impact particle spawns only when WillTakeDamage accepts the damage.
		if(actor.WillTakeDamage(_owner, totalDamage)) {
			_owner.OnDamageInflicted(actor, this, ref totalDamage, isCrit);
			ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
		}
	}

	#endregion

}
