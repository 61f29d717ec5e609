/*
 * Turns an enemy's level, rank and type into combat stats. The constructor fills a set of
 * multipliers from one of three tables, chosen by the global game difficulty, and adds increments
 * for elite ranks. The stat properties then roll each value once from a level-based curve scaled
 * by its multiplier and cache it, so later reads return the same number. XP is the exception and
 * draws a new value on every read. The multipliers must be in place before any stat is read, which
 * the constructor ensures by calling InitializeStats as its last step.
 */
using UnityEngine;

public class EnemyStatInitializer{

	/// <summary>
	/// Used as the base of a power in every curve below; at level 0 each power term is 0, so only
	/// the constant terms remain.
	/// </summary>
	int _level;
	
	Enemy.EnemyDifficulty _enemyDifficulty;
	Enemy.EnemyType _enemyType;
	
	/// <summary>
	/// Filled by InitializeStats. If neither the game difficulty nor the enemy type matches a case,
	/// they keep their default of 0, which makes every rolled stat 0 and the damage range just (3,
	/// 7). Vitality and Damage scale _vitalityMod and _damageMod in place on their first read.
	/// </summary>
	float _vitalityMod;
	float _strengthMod;
	float _dexterityMod;
	float _intelligenceMod;
	float _damageMod;
	float _armorMod;
	float _critChance;
	float _critDmgMod;
	float _attackSpeed;
	float _xpMod;

	/// <summary>
	/// Cached rolls, with -1 meaning not yet rolled. For level 0 or above, every roll is a rounded
	/// product of non-negative numbers, so once set a value never falls below 0 and is never rolled
	/// again.
	/// </summary>
	int _rolledStr;
	int _rolledDex;
	int _rolledInt;
	int _rolledVit;
	Vector2 _rolledDmg;
	int _rolledArmor;

	/// <summary>
	/// Nothing random happens here; each stat is drawn on the first read of its property.
	/// </summary>
	public EnemyStatInitializer(int level, Enemy.EnemyDifficulty difficulty, Enemy.EnemyType enemyType){
		_level = level;
		_enemyDifficulty = difficulty;
		_enemyType = enemyType;

		_rolledStr = -1;
		_rolledDex = -1;
		_rolledInt = -1;
		_rolledVit = -1;
		_rolledDmg = new Vector2(-1, -1);
		_rolledArmor = -1;
		InitializeStats();
	}

	public Enemy.EnemyType EnemyType{
		get{
			return _enemyType;
		}
	}

	public Enemy.EnemyDifficulty Difficulty{
		get{
			return _enemyDifficulty;
		}
	}

	public int Level{
		get{
			return _level;
		}
	}

	/// <summary>
	/// Not cached: each read draws again between two curves. At level 4 with _xpMod 1 (a
	/// normal-rank Melee), 4^1.5 = 8, so the range is 42 to 47 before rounding. Callers that need a
	/// stable figure must read it once, as EnemyStats does.
	/// </summary>
	public int XP{
		get{
			return Mathf.RoundToInt(Random.Range((34 + Mathf.Pow(_level, 1.5f)) * _xpMod, (39 + Mathf.Pow(_level, 1.5f)) * _xpMod));
		}
	}

	/// <summary>
	/// On the first read, any rank other than Boss multiplies the vitality multiplier by 1.8. The
	/// cached roll keeps this from happening twice. The test is on rank, not type, so a boss type
	/// at Normal rank also gets the factor. Example for a level 10, normal-rank Melee on the Normal
	/// table: 0.72 × 1.8 = 1.296. The lower bound is (1 + 10^2.24 ≈ 174.8) × 1.296 ≈ 226.5 and the
	/// upper is (3 + 10^2.34 ≈ 221.8) × 1.296 ≈ 287.4, rounded after the draw.
	/// </summary>
	public int Vitality{
		get{
			if(_rolledVit < 0){
				if(_enemyDifficulty != Enemy.EnemyDifficulty.Boss)
					_vitalityMod = _vitalityMod * 1.8f;
				_rolledVit = Mathf.RoundToInt(Random.Range((1 + Mathf.Pow(_level, 2.24f)) * _vitalityMod, (3 + Mathf.Pow(_level, 2.34f)) * _vitalityMod));
			}
			return _rolledVit;
		}
	}

	/// <summary>
	/// Uses the same curve as Dexterity and Intelligence. For a level 10 Melee with multiplier 0.5:
	/// (23 + 10^2.075 ≈ 141.9) × 0.5 ≈ 70.9 up to (29 + 10^2.1 ≈ 154.9) × 0.5 ≈ 77.4, so 71 to 77
	/// after rounding.
	/// </summary>
	public int Strength{
		get{
			if(_rolledStr < 0)
				_rolledStr = Mathf.RoundToInt(Random.Range((23 + Mathf.Pow(_level, 2.075f)) * _strengthMod, (29 + Mathf.Pow(_level, 2.1f)) * _strengthMod));
			return _rolledStr;
		}
	}

	public int Dexterity{
		get{
			if(_rolledDex < 0)
				_rolledDex = Mathf.RoundToInt(Random.Range((23 + Mathf.Pow(_level, 2.075f)) * _dexterityMod, (29 + Mathf.Pow(_level, 2.1f)) * _dexterityMod));
			return _rolledDex;
		}
	}

	/// <summary>
	/// Eight of the eleven types get a multiplier of 0. Both bounds are then 0, so the cached value
	/// is 0, not the -1 sentinel, and it is never rerolled.
	/// </summary>
	public int Intelligence{
		get{
			if(_rolledInt < 0)
				_rolledInt = Mathf.RoundToInt(Random.Range((23 + Mathf.Pow(_level, 2.075f)) * _intelligenceMod, (29 + Mathf.Pow(_level, 2.1f)) * _intelligenceMod));
			return _rolledInt;
		}
	}

	/// <summary>
	/// Returns a fixed pair, not a random one: min = 3 + level^1.5 × multiplier and max = 7 +
	/// level^1.65 × multiplier. As in Vitality, any rank other than Boss first scales the
	/// multiplier by 1.6, once. For a level 10 normal-rank Melee: 0.54 × 1.6 = 0.864, min ≈ 3 +
	/// 31.62 × 0.864 ≈ 30.3, max ≈ 7 + 44.67 × 0.864 ≈ 45.6, with both left unrounded.
	/// </summary>
	public Vector2 Damage{
		get{
			// The constant terms keep both components positive after the first computation, so
			// this test is true only on the first read.
			if(_rolledDmg.x < 0 && _rolledDmg.y < 0){
				if(_enemyDifficulty != Enemy.EnemyDifficulty.Boss)
					_damageMod = _damageMod * 1.6f;
				_rolledDmg = new Vector2(3 + Mathf.Pow(_level, 1.5f) * _damageMod, 7 + Mathf.Pow(_level, 1.65f) * _damageMod);
			}
			return _rolledDmg;
		}
	}

	/// <summary>
	/// Attack speed and crit chance come straight from the table as fractions such as 0.2;
	/// EnemyStats multiplies both by 100 when it stores them.
	/// </summary>
	public float AttackSpeed{
		get{
			return _attackSpeed;
		}
	}

	public float CritChance{
		get{
			return _critChance;
		}
	}

	/// <summary>
	/// No rank factor is applied here. Its exponents are the largest of any stat: at level 10,
	/// 10^2.4489 ≈ 281, giving (119 + 281) × multiplier up to about (129 + 283) × multiplier.
	/// </summary>
	public int Armor{
		get{
			if(_rolledArmor < 0)
				_rolledArmor = Mathf.RoundToInt(Random.Range((119 + Mathf.Pow(_level, 2.4489f)) * _armorMod, (129 + Mathf.Pow(_level, 2.4518f)) * _armorMod));
			return _rolledArmor;
		}
	}

	/// <summary>
	/// Worked out on each read from the shared default multiplier and the type's factor; it is
	/// never random.
	/// </summary>
	public float CritDamage{
		get{
			return Constants.DEFAULT_CRIT_MULTIPLIER * _critDmgMod;
		}
	}

	/// <summary>
	/// The game difficulty is read only here, at construction. Changing that setting later does not
	/// affect an initializer that already exists.
	/// </summary>
	void InitializeStats(){
		switch(Constants.gameDifficulty){
		case Constants.Difficulty.NORMAL:
			InitializeStats_Normal();
			break;
		case Constants.Difficulty.HARD:
			InitializeStats_Hard();
			break;
		case Constants.Difficulty.VERY_HARD:
			InitializeStats_VeryHard();
			break;
		}
	}

	/// <summary>
	/// Sets every multiplier for the type. For the six non-boss types, it then adds elite
	/// increments on top when the rank is Elite. Boss types have no elite branch, and FinalBoss
	/// instead picks between two full sets.
	/// </summary>
	void InitializeStats_Normal(){
		switch(_enemyType){
		case Enemy.EnemyType.Alpha:
			_vitalityMod = 1.035f;
			_strengthMod = 0.9f;
			_dexterityMod = 0.1f;
			_intelligenceMod = 0f;
			_damageMod = 0.675f;
			_attackSpeed = 0.675f;
			_armorMod = 0.675f;
			_critChance = 0.2f;
			_critDmgMod = 0.6f;
		
			_xpMod = 1.05f;
			
			// The increments are additive. An elite Alpha's vitality multiplier is 1.035 + 4 =
			// 5.035, about 9.06 after Vitality's 1.8 factor. Its attack speed drops, while the
			// Ranged and Swarm elite branches raise theirs.
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 4;
				_strengthMod += 0.1f;
				_damageMod += 0.45f;
				_attackSpeed -= 0.1f;
				_armorMod += 0.25f;
				_critChance += 0.2f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.35f;
			}
			break;
		
		case Enemy.EnemyType.CaveBoss:
			_vitalityMod = 35f;
			_strengthMod = 1f;
			_dexterityMod = 0.2f;
			_intelligenceMod = 0f;
			_damageMod = 1.25f;
			_attackSpeed = 0.75f;
			_armorMod = 0.8f;
			_critChance = 0.3f;
			_critDmgMod = 0.75f;
		
			_xpMod = 15f;
			break;

		case Enemy.EnemyType.DesertBoss:
			_vitalityMod = 25f;
			_strengthMod = 0.6f;
			_dexterityMod = 1f;
			_intelligenceMod = 0f;
			_damageMod = 0.9f;
			_attackSpeed = 0.7f;
			_armorMod = 0.6f;
			_critChance = 0.25f;
			_critDmgMod = 0.5f;
			_xpMod = 10f;
			break;
		
		case Enemy.EnemyType.FinalBoss:
			// Only Normal rank uses the small set; Elite and Boss ranks both take the large one. A
			// Boss-rank FinalBoss also skips the 1.8 and 1.6 factors in Vitality and Damage.
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Normal){
				_vitalityMod = 5f;
				_strengthMod = 0f;
				_dexterityMod = 0.5f;
				_intelligenceMod = 0.8f;
				_damageMod = 0.7f;
				_attackSpeed = 1.2f;
				_armorMod = 0.3f;
				_critChance = 0.3f;
				_critDmgMod = 0.75f;

				_xpMod = 2.5f;
			}else{
				_vitalityMod = 50f;
				_strengthMod = 0f;
				_dexterityMod = 0.5f;
				_intelligenceMod = 0.8f;
				_damageMod = 1.23f;
				_attackSpeed = 1.2f;
				_armorMod = 0.8f;
				_critChance = 0.3f;
				_critDmgMod = 0.75f;

				_xpMod = 20f;
			}
			break;
		
		case Enemy.EnemyType.JungleBoss:
			_vitalityMod = 20f;
			_strengthMod = 1f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 1f;
			_attackSpeed = 0.8f;
			_armorMod = 0.8f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
		
			_xpMod = 5f;
			break;
		
		// Holds the same values as JungleBoss but is set separately, so editing one case leaves
		// the other as it is.
		case Enemy.EnemyType.ArcticBoss:
			_vitalityMod = 20f;
			_strengthMod = 1f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 1f;
			_attackSpeed = 0.8f;
			_armorMod = 0.8f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;

			_xpMod = 5f;
			break;
		 
		case Enemy.EnemyType.Magic:
			_vitalityMod = 0.36f;
			_strengthMod = 0f;
			_dexterityMod = 0.2f;
			_intelligenceMod = 0.5f;
			_damageMod = 0.615f;
			_attackSpeed = 1f;
			_armorMod = 0.36f;
			_critChance = 0.15f;
			_critDmgMod = 0.6f;

			_xpMod = 1f;
			
			// Magic elites leave armor and attack speed at their base values.
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 3;
				_damageMod += 0.35f;
				_critChance += 0.15f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
		case Enemy.EnemyType.Melee:
			_vitalityMod = 0.72f;
			_strengthMod = 0.5f;
			_dexterityMod = 0.333f;
			_intelligenceMod = 0f;
			_damageMod = 0.54f;
			_attackSpeed = 1.17f;
			_armorMod = 0.54f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
		
			_xpMod = 1f;

			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 4;
				_damageMod += 0.3f;
				_armorMod += 0.15f;
				_critChance += 0.15f;
				_critDmgMod += 0.25f;

				_xpMod += 0.3f;
			}
			break;
		
		case Enemy.EnemyType.Pack:
			_vitalityMod = 0.45f;
			_strengthMod = 0.4f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 0.36f;
			_attackSpeed = 1.44f;
			_armorMod = 0.45f;
			_critChance = 0.2f;
			_critDmgMod = 0.45f;
			
			_xpMod = 0.8f;
			
			// 0.45 + 2 gives the elite a vitality multiplier of 2.45, over five times the normal
			// rank's.
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 2;
				_damageMod += 0.45f;
				_armorMod += 0.15f;
				_critChance += 0.1f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.4f;
			}
			break;
		
		case Enemy.EnemyType.Ranged:
			_vitalityMod = 0.63f;
			_strengthMod = 0.333f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 0.45f;
			_attackSpeed = 1.8f;
			_armorMod = 0.45f;
			_critChance = 0.2f;
			_critDmgMod = 0.45f;
		
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 3.5f;
				_damageMod += 0.5f;
				_attackSpeed += 0.25f;
				_armorMod += 0.15f;
				_critChance += 0.2f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
		
		// Has the highest base attack speed in this table and one of only three non-zero
		// intelligence multipliers, with Magic and FinalBoss.
		case Enemy.EnemyType.Swarm:
			_vitalityMod = 0.27f;
			_strengthMod = 0.225f;
			_dexterityMod = 0.333f;
			_intelligenceMod = 0.25f;
			_damageMod = 0.225f;
			_attackSpeed = 2.2f;
			_armorMod = 0.315f;
			_critChance = 0.1f;
			_critDmgMod = 0.4f;
			
			_xpMod = 0.7f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 1.5f;
				_damageMod += 0.1f;
				_attackSpeed += 0.25f;
				_armorMod += 0.15f;
				_critChance += 0.1f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.5f;
			}
			break;
		}
	}
	
	/// <summary>
	/// Same layout as the Normal table. Each multiplier is equal to or above its Normal value,
	/// while the elite increments and XP multipliers are unchanged. The same XP formula therefore
	/// pays for tougher enemies, and the elite bonus becomes smaller relative to the base.
	/// </summary>
	void InitializeStats_Hard(){
		switch(_enemyType){
		case Enemy.EnemyType.Alpha:
			_vitalityMod = 1.71925f;
			_strengthMod = 0.9f;
			_dexterityMod = 0.1f;
			_intelligenceMod = 0f;
			_damageMod = 1.12125f;
			_attackSpeed = 0.75f;
			_armorMod = 0.975f;
			_critChance = 0.2f;
			_critDmgMod = 0.6f;
			
			_xpMod = 1.05f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 4;
				_strengthMod += 0.1f;
				_damageMod += 0.45f;
				_attackSpeed -= 0.1f;
				_armorMod += 0.25f;
				_critChance += 0.2f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.35f;
			}
			break;
			
		case Enemy.EnemyType.CaveBoss:
			_vitalityMod = 45.325f;
			_strengthMod = 1f;
			_dexterityMod = 0.2f;
			_intelligenceMod = 0f;
			_damageMod = 1.86875f;
			_attackSpeed = 0.75f;
			_armorMod = 1.04f;
			_critChance = 0.3f;
			_critDmgMod = 0.75f;
			
			_xpMod = 15f;
			break;
			
		case Enemy.EnemyType.DesertBoss:
			_vitalityMod = 37.375f;
			_strengthMod = 0.6f;
			_dexterityMod = 1f;
			_intelligenceMod = 0f;
			_damageMod = 1.4445f;
			_attackSpeed = 1f;
			_armorMod = 0.78f;
			_critChance = 0.25f;
			_critDmgMod = 0.5f;
			_xpMod = 10f;
			break;
			
		case Enemy.EnemyType.FinalBoss:
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Normal){
				_vitalityMod = 7.475f;
				_strengthMod = 0f;
				_dexterityMod = 0.5f;
				_intelligenceMod = 0.8f;
				_damageMod = 1.096f;
				_attackSpeed = 1.2f;
				_armorMod = 0.39f;
				_critChance = 0.3f;
				_critDmgMod = 0.75f;
				
				_xpMod = 2.5f;
			}else{
				_vitalityMod = 55f;
				_strengthMod = 0f;
				_dexterityMod = 0.5f;
				_intelligenceMod = 0.8f;
				_damageMod = 1.5f;
				_attackSpeed = 1.2f;
				_armorMod = 1.04f;
				_critChance = 0.3f;
				_critDmgMod = 0.75f;
				
				_xpMod = 20f;
			}
			break;
			
		case Enemy.EnemyType.JungleBoss:
			_vitalityMod = 29.9f;
			_strengthMod = 1f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 1.5445f;
			_attackSpeed = 0.8f;
			_armorMod = 1.04f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
			
			_xpMod = 5f;
			break;
			
		case Enemy.EnemyType.ArcticBoss:
			_vitalityMod = 29.9f;
			_strengthMod = 1f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 1.5445f;
			_attackSpeed = 0.8f;
			_armorMod = 1.04f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
			
			_xpMod = 5f;
			break;
			
		case Enemy.EnemyType.Magic:
			_vitalityMod = 0.598f;
			_strengthMod = 0f;
			_dexterityMod = 0.2f;
			_intelligenceMod = 0.5f;
			_damageMod = 1f;
			_attackSpeed = 1.1f;
			_armorMod = 0.52f;
			_critChance = 0.15f;
			_critDmgMod = 0.6f;
			
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 3;
				_damageMod += 0.35f;
				_critChance += 0.15f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
		case Enemy.EnemyType.Melee:
			_vitalityMod = 1.196f;
			_strengthMod = 0.5f;
			_dexterityMod = 0.333f;
			_intelligenceMod = 0f;
			_damageMod = 0.897f;
			_attackSpeed = 1.3f;
			_armorMod = 0.78f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
			
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 4;
				_damageMod += 0.3f;
				_armorMod += 0.15f;
				_critChance += 0.15f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
			
		case Enemy.EnemyType.Pack:
			_vitalityMod = 0.7475f;
			_strengthMod = 0.4f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 0.598f;
			_attackSpeed = 1.6f;
			_armorMod = 0.65f;
			_critChance = 0.2f;
			_critDmgMod = 0.45f;
			
			_xpMod = 0.8f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 2;
				_damageMod += 0.45f;
				_armorMod += 0.15f;
				_critChance += 0.1f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.4f;
			}
			break;
			
		case Enemy.EnemyType.Ranged:
			_vitalityMod = 1.0465f;
			_strengthMod = 0.333f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 0.7475f;
			_attackSpeed = 2f;
			_armorMod = 0.65f;
			_critChance = 0.2f;
			_critDmgMod = 0.45f;
			
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 3.5f;
				_damageMod += 0.5f;
				_attackSpeed += 0.25f;
				_armorMod += 0.15f;
				_critChance += 0.2f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
			
		case Enemy.EnemyType.Swarm:
			_vitalityMod = 0.4485f;
			_strengthMod = 0.225f;
			_dexterityMod = 0.333f;
			_intelligenceMod = 0.25f;
			_damageMod = 0.37375f;
			_attackSpeed = 2.25f;
			_armorMod = 0.455f;
			_critChance = 0.1f;
			_critDmgMod = 0.4f;
			
			_xpMod = 0.7f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 1.5f;
				_damageMod += 0.1f;
				_attackSpeed += 0.25f;
				_armorMod += 0.15f;
				_critChance += 0.1f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.5f;
			}
			break;
		}
	}
	
	/// <summary>
	/// Vitality, damage and armor multipliers rise again over Hard for every type, while attack
	/// speeds, elite increments and XP multipliers match Hard. For example, an elite Alpha's
	/// vitality multiplier is 2.12 + 4 = 6.12.
	/// </summary>
	void InitializeStats_VeryHard(){
		switch(_enemyType){
		case Enemy.EnemyType.Alpha:
			_vitalityMod = 2.12f;
			_strengthMod = 0.9f;
			_dexterityMod = 0.1f;
			_intelligenceMod = 0f;
			_damageMod = 1.35f;
			_attackSpeed = 0.75f;
			_armorMod = 1.125f;
			_critChance = 0.2f;
			_critDmgMod = 0.6f;
			
			_xpMod = 1.05f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 4;
				_strengthMod += 0.1f;
				_damageMod += 0.45f;
				_attackSpeed -= 0.1f;
				_armorMod += 0.25f;
				_critChance += 0.2f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.35f;
			}
			break;
			
		case Enemy.EnemyType.CaveBoss:
			_vitalityMod = 55f;
			_strengthMod = 1f;
			_dexterityMod = 0.2f;
			_intelligenceMod = 0f;
			_damageMod = 2.25f;
			_attackSpeed = 0.75f;
			_armorMod = 1.2f;
			_critChance = 0.3f;
			_critDmgMod = 0.75f;
			
			_xpMod = 15f;
			break;
			
		case Enemy.EnemyType.DesertBoss:
			_vitalityMod = 45f;
			_strengthMod = 0.6f;
			_dexterityMod = 1f;
			_intelligenceMod = 0f;
			_damageMod = 1.88f;
			_attackSpeed = 1f;
			_armorMod = 0.9f;
			_critChance = 0.25f;
			_critDmgMod = 0.5f;
			
			_xpMod = 10f;
			break;
			
		case Enemy.EnemyType.FinalBoss:
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Normal){
				_vitalityMod = 9f;
				_strengthMod = 0f;
				_dexterityMod = 0.5f;
				_intelligenceMod = 0.8f;
				_damageMod = 1.2f;
				_attackSpeed = 1.2f;
				_armorMod = 0.45f;
				_critChance = 0.3f;
				_critDmgMod = 0.75f;
				
				_xpMod = 2.5f;
			}else{
				_vitalityMod = 70f;
				_strengthMod = 0f;
				_dexterityMod = 0.5f;
				_intelligenceMod = 0.8f;
				_damageMod = 1.75f;
				_attackSpeed = 1.2f;
				_armorMod = 1.2f;
				_critChance = 0.3f;
				_critDmgMod = 0.75f;
				
				_xpMod = 20f;
			}
			break;
			
		case Enemy.EnemyType.JungleBoss:
			_vitalityMod = 36f;
			_strengthMod = 1f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 1.88f;
			_attackSpeed = 0.8f;
			_armorMod = 1.2f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
			
			_xpMod = 5f;
			break;
			
		case Enemy.EnemyType.ArcticBoss:
			_vitalityMod = 36f;
			_strengthMod = 1f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 1.88f;
			_attackSpeed = 0.8f;
			_armorMod = 1.2f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
			
			_xpMod = 5f;
			break;
			
		case Enemy.EnemyType.Magic:
			_vitalityMod = 0.77f;
			_strengthMod = 0f;
			_dexterityMod = 0.2f;
			_intelligenceMod = 0.5f;
			_damageMod = 1.2f;
			_attackSpeed = 1.1f;
			_armorMod = 0.6f;
			_critChance = 0.15f;
			_critDmgMod = 0.6f;
			
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 3;
				_damageMod += 0.35f;
				_critChance += 0.15f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
		case Enemy.EnemyType.Melee:
			_vitalityMod = 1.49f;
			_strengthMod = 0.5f;
			_dexterityMod = 0.333f;
			_intelligenceMod = 0f;
			_damageMod = 1.08f;
			_attackSpeed = 1.3f;
			_armorMod = 0.9f;
			_critChance = 0.15f;
			_critDmgMod = 0.5f;
			
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 4;
				_damageMod += 0.3f;
				_armorMod += 0.15f;
				_critChance += 0.15f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
			
		case Enemy.EnemyType.Pack:
			_vitalityMod = 1.04f;
			_strengthMod = 0.4f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 0.72f;
			_attackSpeed = 1.6f;
			_armorMod = 0.75f;
			_critChance = 0.2f;
			_critDmgMod = 0.45f;
			
			_xpMod = 0.8f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 2;
				_damageMod += 0.45f;
				_armorMod += 0.15f;
				_critChance += 0.1f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.4f;
			}
			break;
			
		case Enemy.EnemyType.Ranged:
			_vitalityMod = 1.3f;
			_strengthMod = 0.333f;
			_dexterityMod = 0.5f;
			_intelligenceMod = 0f;
			_damageMod = 0.9f;
			_attackSpeed = 2f;
			_armorMod = 0.75f;
			_critChance = 0.2f;
			_critDmgMod = 0.45f;
			
			_xpMod = 1f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 3.5f;
				_damageMod += 0.5f;
				_attackSpeed += 0.25f;
				_armorMod += 0.15f;
				_critChance += 0.2f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.3f;
			}
			break;
			
		case Enemy.EnemyType.Swarm:
			_vitalityMod = 0.59f;
			_strengthMod = 0.225f;
			_dexterityMod = 0.333f;
			_intelligenceMod = 0.25f;
			_damageMod = 0.45f;
			_attackSpeed = 2.25f;
			_armorMod = 0.525f;
			_critChance = 0.1f;
			_critDmgMod = 0.4f;
			
			_xpMod = 0.7f;
			
			if(_enemyDifficulty == Enemy.EnemyDifficulty.Elite){
				_vitalityMod += 1.5f;
				_damageMod += 0.1f;
				_attackSpeed += 0.25f;
				_armorMod += 0.15f;
				_critChance += 0.1f;
				_critDmgMod += 0.25f;
				
				_xpMod += 0.5f;
			}
			break;
		}
	}
}
