using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using DebuffType = Debuff.DebuffType;
using BuffType = Buff.BuffType;

/// <summary>
/// The player's abilities, each a job of its own: every active ability is unlocked, equipped and used from
/// its HUD button through the frame loop against an enemy in reach; every passive's trigger fires; every
/// legendary item's proc shows once the item is equipped through InvEquipment.
/// </summary>
public class PlayerAbilityCatalogTests : GameTest
{
	private PlayerActor _player;
	private Enemy _enemy;
	private GameObject _enemyPrefab;
	private int _health, _hitCount;
	private int _energyAfterStart;
	private readonly List<PlayerAbility_Active> _hits = new List<PlayerAbility_Active>();

	// Smash and Swift Strike, the strength and dexterity primaries: a free swing that hits the enemy in front.
	[Theory]
	[InlineData(typeof(PlayerAbility_Active_Str_MightyStrike))]
	[InlineData(typeof(PlayerAbility_Active_Dex_SwiftStrike))]
	public void PrimaryHitsTheEnemyInFront(System.Type primary)
	{
		PlayerAbility_Active swing = Learn(primary, 2.5f);
		int health = _enemy.GetCurrentHealth();

		Use(swing);
		Assert.Equal(new[] { swing }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.Equal(Max, _energyAfterStart);
		Assert.True(swing.IsOffCooldown);
		AssertNoErrors();
	}

	// Fireball, the intelligence primary: a homing projectile that burns the enemy it reaches.
	[Fact]
	public void FireballFliesToTheEnemyAndHitsIt()
	{
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/Jane_Fireball");
		PlayerAbility_Active fireball = Learn<PlayerAbility_Active_Int_Fireball>(8f);
		int health = _enemy.GetCurrentHealth();

		Use(fireball);
		Assert.Equal(new[] { fireball }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		AssertNoErrors();
	}

	// Whirlwind spins while held: energy drains by the second and every enemy within 6 is hit each tick.
	[Fact]
	public void WhirlwindDrainsEnergyWhileHeldAndHitsAround()
	{
		PlayerAbility_Active whirlwind = Learn<PlayerAbility_Active_Str_Whirlwind>(-4f);
		int health = _enemy.GetCurrentHealth();

		Use(whirlwind, 1.5f, 0f);
		Assert.True(_hits.Count >= 2, "hits: " + _hits.Count);
		Assert.True(_enemy.GetCurrentHealth() < health);
		// 15 energy a second at the first level, for the 1.5 seconds held.
		Assert.InRange(Max - _player.GetCurrentEnergy(), 15f * 1.4f, 15f * 1.6f);
		AssertNoErrors();
	}

	// Charge dashes 10 at the enemy, hits and stuns it on the way, and armours the player.
	[Fact]
	public void ChargeDashesIntoTheEnemyAndStunsIt()
	{
		PlayerAbility_Active charge = Learn<PlayerAbility_Active_Str_Charge>(9.5f);
		Vector3 start = _player.transform.position;
		int health = _enemy.GetCurrentHealth();

		Use(charge, 0f, 0.3f);
		Assert.InRange(Vector3.Distance(start, _player.transform.position), 9f, 10f);
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.STUN));
		Assert.True(Effects.ActorHasBuff(_player, BuffType.ARMOR));
		AssertSpentAndCooling(charge);
		AssertNoErrors();
	}

	// Roar slows the enemies in its growing sphere and strips their armour.
	[Fact]
	public void RoarSlowsAndWeakensTheEnemiesAround()
	{
		PlayerAbility_Active roar = Learn<PlayerAbility_Active_Str_Intimidate>(5f);
		int armor = _enemy.Stats.Armor;

		Use(roar);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.SLOW));
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.ARMOR));
		Assert.True(_enemy.Stats.Armor < armor);
		AssertSpentAndCooling(roar);
		AssertNoErrors();
	}

	// Against All Odds can't be used above half health; below it the player gets its damage buff and healing bomb.
	[Fact]
	public void AgainstAllOddsOnlyAtHalfHealthBuffsDamage()
	{
		PlayerAbility_Active odds = Learn<PlayerAbility_Active_Str_AgainstAllOdds>(5f);
		Use(odds);
		Assert.Equal(Max, _player.GetCurrentEnergy());
		Assert.False(Effects.ActorHasBuff(_player, "AgainstAllOdds_Damage"));

		_player.TakeDamage(null, _player.GetCurrentHealth() - _player.Stats.MaxHealth / 3, BaseAbility.DmgType.UNMITIGATABLE);
		Vector2 damage = _player.Stats.Damage;
		Use(odds);
		Assert.True(Effects.ActorHasBuff(_player, "AgainstAllOdds_Damage"));
		Assert.True(Effects.ActorHasBuff(_player, "AgainstAllOdds_HealBomb"));
		Assert.True(_player.Stats.Damage.x > damage.x);
		AssertSpentAndCooling(odds);
		AssertNoErrors();
	}

	// Obliterate leaps onto the enemy, hits everything around the landing and stuns it.
	[Fact]
	public void ObliterateLeapsOntoTheEnemyAndStunsIt()
	{
		PlayerAbility_Active obliterate = Learn<PlayerAbility_Active_Str_Obliterate>(8f);
		Vector3 start = _player.transform.position;
		int health = _enemy.GetCurrentHealth();

		Use(obliterate, 0f, 0.7f);
		Assert.True(Vector3.Distance(start, _player.transform.position) > 6f);
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.STUN));
		AssertSpentAndCooling(obliterate);
		AssertNoErrors();
	}

	// Evasion rolls 7 forward and gives the player dodge and sprint.
	[Fact]
	public void EvasionRollsForwardWithDodgeAndSprint()
	{
		PlayerAbility_Active evasion = Learn<PlayerAbility_Active_Dex_Evasion>(-5f);
		Vector3 start = _player.transform.position;
		float dodge = _player.Stats.DodgeChance;

		Use(evasion, 0f, 0.5f);
		Assert.InRange(Vector3.Distance(start, _player.transform.position), 6f, 7f);
		Assert.True(Effects.ActorHasBuff(_player, BuffType.DODGE));
		Assert.True(Effects.ActorHasBuff(_player, BuffType.SPRINT));
		Assert.True(_player.Stats.DodgeChance > dodge);
		AssertSpentAndCooling(evasion);
		AssertNoErrors();
	}

	// Flurry channels while held: energy drains by the second and the enemy in the cone is hit and slowed.
	[Fact]
	public void FlurryDrainsEnergyAndSlowsTheEnemyInFront()
	{
		World.RegisterProjectilePrefab<Projectile>("Particles/Flurry");
		PlayerAbility_Active flurry = Learn<PlayerAbility_Active_Dex_Flurry>(5f);
		int health = _enemy.GetCurrentHealth();

		Use(flurry, 1.2f, 0f);
		Assert.True(_hits.Count >= 2, "hits: " + _hits.Count);
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.SLOW));
		// 15 energy a second at the first level, for the 1.2 seconds held.
		Assert.InRange(Max - _player.GetCurrentEnergy(), 15f * 1.1f, 15f * 1.3f);
		AssertNoErrors();
	}

	// Sleeping Dart flies to the enemy and puts it to sleep, without damage.
	[Fact]
	public void SleepingDartPutsTheEnemyToSleep()
	{
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/Jane_SleepingDart");
		PlayerAbility_Active dart = Learn<PlayerAbility_Active_Dex_SleepingDart>(8f);
		int health = _enemy.GetCurrentHealth();

		Use(dart);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.SLEEP));
		Assert.Equal(health, _enemy.GetCurrentHealth());
		AssertSpentAndCooling(dart);
		AssertNoErrors();
	}

	// Poison Dagger flies to the enemy, hits it and poisons it.
	[Fact]
	public void PoisonDaggerHitsAndPoisonsTheEnemy()
	{
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/PoisonDagger");
		PlayerAbility_Active dagger = Learn<PlayerAbility_Active_Dex_PoisonDagger>(8f);
		int health = _enemy.GetCurrentHealth();

		Use(dagger);
		Assert.Equal(new[] { dagger }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.POISON));
		AssertSpentAndCooling(dagger);
		AssertNoErrors();
	}

	// Blur stuns every enemy within 15 while the player runs the hexagon, then hits them all.
	[Fact]
	public void BlurRunsAroundAndHitsEveryEnemyInRange()
	{
		PlayerAbility_Active blur = Learn<PlayerAbility_Active_Dex_Blur>(10f);
		int health = _enemy.GetCurrentHealth();

		Use(blur, 0f, 3f);
		Assert.Equal(new[] { blur }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.False(_enemy.IsStunned());
		AssertSpentAndCooling(blur);
		AssertNoErrors();
	}

	// Backstab warps behind the enemy and stabs it; with no enemy in reach it costs nothing.
	[Fact]
	public void BackstabWarpsBehindTheEnemyAndStabs()
	{
		PlayerAbility_Active backstab = Learn<PlayerAbility_Active_Dex_Backstab>(30f);
		Use(backstab);
		Assert.Equal(Max, _player.GetCurrentEnergy());
		Assert.True(backstab.IsOffCooldown);

		_enemy.transform.position = _player.transform.position + _player.transform.forward * 10f;
		int health = _enemy.GetCurrentHealth();
		Vector3 behind = _enemy.transform.position - _enemy.transform.forward * 2f;
		Use(backstab, 0f, 1.5f);
		Assert.True(Vector3.Distance(behind, _player.transform.position) < 0.5f);
		Assert.Equal(new[] { backstab }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		AssertSpentAndCooling(backstab);
		AssertNoErrors();
	}

	// Heal gives back 20% of the player's health (plus 0.01% per intelligence point).
	[Fact]
	public void HealRestoresAShareOfMaxHealth()
	{
		// The enemy stays out of reach, so nothing but the heal changes the player's health.
		PlayerAbility_Active heal = Learn<PlayerAbility_Active_Int_Heal>(40f);
		_player.TakeDamage(null, _player.Stats.MaxHealth / 2, BaseAbility.DmgType.UNMITIGATABLE);
		int health = _player.GetCurrentHealth();
		int healing = Mathf.RoundToInt(_player.Stats.MaxHealth * (0.2f + _player.Stats.Intelligence * 0.01f / 100f));

		// Two frames: the heal lands on the one after the start (health regenerates meanwhile, by less than 1).
		Use(heal, 0f, 1f / 60f);
		Assert.InRange(_player.GetCurrentHealth(), health + healing, health + healing + 1);
		EngineLoop.RunFor(1f);
		AssertSpentAndCooling(heal);
		AssertNoErrors();
	}

	// Acid Burn hits every enemy within 10 at once, and none farther.
	[Fact]
	public void AcidBurnHitsTheEnemiesAround()
	{
		PlayerAbility_Active acid = Learn<PlayerAbility_Active_Int_AcidBurn>(-8f);
		Enemy far = SpawnEnemy(_player.transform.position + _player.transform.forward * 11f);
		int health = _enemy.GetCurrentHealth(), farHealth = far.GetCurrentHealth();

		Use(acid, 0f, 0f);
		Assert.Equal(new[] { acid }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.Equal(farHealth, far.GetCurrentHealth());
		EngineLoop.RunFrame();
		AssertSpentAndCooling(acid);
		AssertNoErrors();
	}

	// Icicles throws a fan of shards; the one straight ahead hits the enemy and slows it.
	[Fact]
	public void IciclesHitAndSlowTheEnemyAhead()
	{
		World.RegisterProjectilePrefab<Projectile>("Particles/Jane_Icicles");
		PlayerAbility_Active icicles = Learn<PlayerAbility_Active_Int_Icicles>(8f);
		int health = _enemy.GetCurrentHealth();

		Use(icicles);
		Assert.Contains(icicles, _hits);
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.SLOW));
		Assert.Equal(Max - icicles.EnergyCost, _energyAfterStart);
		AssertNoErrors();
	}

	// Wind Storm hits every enemy within 12, throws it 8 back and stuns it when it lands.
	[Fact]
	public void WindStormThrowsTheEnemiesBackAndStunsThem()
	{
		PlayerAbility_Active storm = Learn<PlayerAbility_Active_Int_WindStorm>(4f);
		int health = _enemy.GetCurrentHealth();

		Use(storm, 0f, 0.5f);
		Assert.Equal(new[] { storm }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		Assert.InRange(Vector3.Distance(_player.transform.position, _enemy.transform.position), 10f, 12f);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.STUN));
		AssertSpentAndCooling(storm);
		AssertNoErrors();
	}

	// Death Vial is thrown onto the enemy and leaves a pool that poisons it.
	[Fact]
	public void DeathVialPoisonsTheEnemyWhereItBreaks()
	{
		World.RegisterProjectilePrefab<TargetedProjectile_Arcing>("Particles/DeathVial");
		PlayerAbility_Active vial = Learn<PlayerAbility_Active_Int_DeathVial>(8f);
		int health = _enemy.GetCurrentHealth();

		Use(vial, 0f, 1.5f);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.POISON));
		EngineLoop.RunFor(2f);
		Assert.True(_enemy.GetCurrentHealth() < health);
		AssertSpentAndCooling(vial);
		AssertNoErrors();
	}

	// Vortex pulls the enemies near its landing point in, holds them stunned, then blasts them.
	[Fact]
	public void VortexPullsTheEnemyInAndBlastsIt()
	{
		World.RegisterParticlePrefab("Particles/Jane_Vortex_Projectile");
		World.RegisterParticlePrefab("Particles/Jane_Vortex_AoE");
		PlayerAbility_Active vortex = Learn<PlayerAbility_Active_Int_Vortex>(9f);
		_enemy.transform.position += _player.transform.right * 3f;
		Vector3 start = _enemy.transform.position;
		int health = _enemy.GetCurrentHealth();

		Use(vortex, 0f, 1f);
		Assert.True(_enemy.IsStunned());
		Assert.True(Vector3.Distance(start, _enemy.transform.position) > 1f);
		EngineLoop.RunFor(2f);
		Assert.Equal(new[] { vortex }, _hits.ToArray());
		Assert.True(_enemy.GetCurrentHealth() < health);
		AssertSpentAndCooling(vortex);
		AssertNoErrors();
	}

	// Riddle of Steel turns 1% of the armour (+0.01% per strength point) into damage, and follows armour changes.
	[Fact]
	public void RiddleOfSteelAddsDamageFromArmour()
	{
		Enter(5f);
		float baseDamage = _player.Stats.Damage.x;
		_player.EquipPassiveAbility(0, Unlocked<PlayerAbility_Passive_Str_RiddleOfSteel>());
		EngineLoop.RunFrame();
		float share = 0.01f + _player.Stats.Strength * 0.01f / 100f;
		Assert.Equal(_player.PlayerStats.Armor * share, _player.Stats.Damage.x - baseDamage, 0.01f);

		int armor = _player.PlayerStats.Armor;
		_player.equipment.Equip(LootManager.RollNewArmorItem(10, LootManager.ItemQuality.Epic, LootManager.ItemSlot.Chest), LootManager.ItemSlot.Chest);
		EngineLoop.RunFrames(2);
		Assert.True(_player.PlayerStats.Armor > armor);
		Assert.Equal(_player.PlayerStats.Armor * share, _player.Stats.Damage.x - baseDamage, 0.01f);
		AssertNoErrors();
	}

	// Bloodlust adds up to 25% (+0.02% per strength point) to the player's hits, the more the lower the player's health.
	[Fact]
	public void BloodlustHitsHarderAtLowHealth()
	{
		LearnPassive<PlayerAbility_Passive_Str_Bloodlust>(3f);
		Assert.Equal(100, Hit(null, 100));

		_player.TakeDamage(null, _player.Stats.MaxHealth / 2, BaseAbility.DmgType.UNMITIGATABLE);
		float missing = 1f - _player.GetCurrentHealth() / (float)_player.PlayerStats.MaxHealth;
		Assert.Equal(100 + Mathf.RoundToInt(100f * (0.25f + _player.Stats.Strength * 0.02f / 100f) * missing), Hit(null, 100));
		AssertNoErrors();
	}

	// No Mercy adds 20% (+0.01% per strength point) to hits on a stunned enemy only.
	[Fact]
	public void NoMercyHitsStunnedEnemiesHarder()
	{
		LearnPassive<PlayerAbility_Passive_Str_NoMercy>(3f);
		Assert.Equal(100, Hit(null, 100));

		Effects.AddDebuff(_enemy, DebuffType.STUN, 5f);
		EngineLoop.RunFrame();
		Assert.Equal(100 + Mathf.RoundToInt(100f * (0.2f + _player.Stats.Strength * 0.01f / 100f)), Hit(null, 100));
		AssertNoErrors();
	}

	// Open Wounds makes the primary attack's hits bleed; other abilities' hits don't.
	[Fact]
	public void OpenWoundsBleedsEnemiesHitByThePrimary()
	{
		LearnPassive<PlayerAbility_Passive_Dex_OpenWounds>(2.5f);
		Hit(Unlocked<PlayerAbility_Active_Dex_Backstab>(), 10);
		EngineLoop.RunFrame();
		Assert.False(Effects.ActorHasDebuff(_enemy, DebuffType.BLEED));

		Use(_player.GetActiveAbility(0), 0f, 0.5f);
		Assert.NotEmpty(_hits);
		Assert.True(Effects.ActorHasDebuff(_enemy, DebuffType.BLEED));
		int health = _enemy.GetCurrentHealth();
		EngineLoop.RunFor(2f);
		Assert.True(_enemy.GetCurrentHealth() < health);
		AssertNoErrors();
	}

	// Death Dance: a kill speeds the player's attacks and slows the attacks of the enemies around.
	[Fact]
	public void DeathDanceSpeedsThePlayerUpOnAKill()
	{
		LearnPassive<PlayerAbility_Passive_Dex_DeathDance>(3f);
		Enemy other = SpawnEnemy(_player.transform.position - _player.transform.forward * 5f);
		float speed = _player.PlayerStats.AttackSpeed;

		_enemy.TakeDamage(_player, _enemy.GetCurrentHealth(), BaseAbility.DmgType.UNMITIGATABLE);
		EngineLoop.RunFrames(3);
		Assert.True(Effects.ActorHasBuff(_player, BuffType.ATTACK_SPEED));
		Assert.True(_player.PlayerStats.AttackSpeed > speed);
		Assert.True(Effects.ActorHasDebuff(other, DebuffType.ATTACK_SPEED));
		AssertNoErrors();
	}

	// Cunning: a dodged attack cuts the player's energy costs and cooldowns by 25% for a while.
	[Fact]
	public void CunningCutsCostsAfterADodge()
	{
		LearnPassive<PlayerAbility_Passive_Dex_Cunning>(3f);
		float energy = _player.PlayerStats.EnergyReduction, cooldown = _player.PlayerStats.CooldownReduction;
		_player.Stats.ModifyStat(LootManager.AffixType.Dodge_Chance, 100f, false);

		Assert.False(_player.WillTakeDamage(_enemy));
		EngineLoop.RunFrame();
		Assert.Equal(energy + 25f, _player.PlayerStats.EnergyReduction);
		Assert.Equal(cooldown + 25f, _player.PlayerStats.CooldownReduction);
		AssertNoErrors();
	}

	// Quick Recovery: a blocked attack raises the player's energy regeneration for a while.
	[Fact]
	public void QuickRecoveryRegeneratesEnergyFasterAfterABlock()
	{
		LearnPassive<PlayerAbility_Passive_Int_QuickRecovery>(3f);
		float regen = _player.PlayerStats.Energy_Regen;
		_player.Stats.ModifyStat(LootManager.AffixType.Block_Chance, 100f, false);

		Assert.False(_player.WillTakeDamage(_enemy, false, true));
		EngineLoop.RunFrame();
		Assert.True(Effects.ActorHasBuff(_player, BuffType.ENERGY_REGEN));
		Assert.True(_player.PlayerStats.Energy_Regen > regen);
		AssertNoErrors();
	}

	// Clarity: after an ability with a cooldown the next one cools 25% faster and gives back 5 energy (+0.02 per intelligence point).
	[Fact]
	public void ClarityShortensTheNextCooldownAndRestoresEnergy()
	{
		LearnPassive<PlayerAbility_Passive_Int_Clarity>(6f);
		PlayerAbility_Active acid = Unlocked<PlayerAbility_Active_Int_AcidBurn>(), storm = Unlocked<PlayerAbility_Active_Int_WindStorm>();
		_player.EquipActiveAbility(1, acid);
		_player.EquipActiveAbility(2, storm);
		_player.DisableEnergyRegen(true);
		float reduction = _player.PlayerStats.CooldownReduction;

		Use(acid, 0f, 0.1f);
		Assert.Equal(reduction + 25f, _player.PlayerStats.CooldownReduction);
		int energy = _player.GetCurrentEnergy();

		Use(storm, 0f, 0.1f);
		Assert.InRange(storm.RemainingCooldown, storm.Cooldown * 0.75f - 0.2f, storm.Cooldown * 0.75f);
		Assert.Equal(energy - storm.EnergyCost + Mathf.FloorToInt(5 + _player.Stats.Intelligence * 0.02f), _player.GetCurrentEnergy());
		Assert.Equal(reduction, _player.PlayerStats.CooldownReduction);
		AssertNoErrors();
	}

	// Harmony adds 10% (+0.02% per intelligence point) to primary hits while energy is short, to other hits at full energy.
	[Fact]
	public void HarmonyBoostsPrimaryOrAbilityHitsByEnergy()
	{
		LearnPassive<PlayerAbility_Passive_Int_Harmony>(3f);
		PlayerAbility_Active primary = _player.GetActiveAbility(0), other = Unlocked<PlayerAbility_Active_Int_AcidBurn>();
		int boosted = 100 + Mathf.RoundToInt(100f * (0.1f + _player.Stats.Intelligence * 0.02f / 100f));
		Assert.Equal(100, Hit(primary, 100));
		Assert.Equal(boosted, Hit(other, 100));

		_player.ConsumeEnergy(30f);
		Assert.Equal(boosted, Hit(primary, 100));
		Assert.Equal(100, Hit(other, 100));
		AssertNoErrors();
	}

	// Torrent: a hit may refill the player's energy.
	[Fact]
	public void TorrentRefillsEnergy()
	{
		Wield(LootManager.LegendaryAffix.Torrent, 3f);
		_player.DisableEnergyRegen(true);
		_player.ConsumeEnergy(80f);
		Assert.True(HitUntil(() => _player.GetCurrentEnergy() == Max));
		AssertNoErrors();
	}

	// Frenzy: a hit may speed the player's attacks up for 6 seconds.
	[Fact]
	public void FrenzySpeedsAttacksUp()
	{
		Wield(LootManager.LegendaryAffix.Frenzy, 3f);
		float speed = _player.PlayerStats.AttackSpeed;
		Assert.True(HitUntil(() => Effects.ActorHasBuff(_player, BuffType.ATTACK_SPEED)));
		Assert.True(_player.PlayerStats.AttackSpeed > speed);
		AssertNoErrors();
	}

	// Spark: a hit may call a lightning bolt down on the enemy for three times a weapon hit.
	[Fact]
	public void SparkStrikesTheEnemyWithLightning()
	{
		World.Child(World.RegisterParticlePrefab("Particles/JungleMagic_Lightning").gameObject, "Bolt").AddComponent<ChildPositionJitter>();
		Wield(LootManager.LegendaryAffix.Spark, 3f);
		Assert.True(HitUntil(() => _enemy.GetCurrentHealth() < _health - _hitCount));
		AssertNoErrors();
	}

	// Arctic: a hit may freeze (stun) the enemy.
	[Fact]
	public void ArcticFreezesTheEnemy()
	{
		Wield(LootManager.LegendaryAffix.Arctic, 3f);
		Assert.True(HitUntil(() => Effects.ActorHasDebuff(_enemy, DebuffType.STUN)));
		AssertNoErrors();
	}

	// Fissure: a hit may crack the ground ahead, hitting the enemies in front and throwing them back.
	[Fact]
	public void FissureHitsAndThrowsBackTheEnemiesInFront()
	{
		Wield(LootManager.LegendaryAffix.Fissure, 3f);
		Assert.True(HitUntil(() => _enemy.GetCurrentHealth() < _health - _hitCount));
		EngineLoop.RunFor(0.3f);
		Assert.True(Vector3.Distance(_player.transform.position, _enemy.transform.position) > 6f);
		AssertNoErrors();
	}

	// Juggernaut: a hit may end every cooldown of the player's abilities.
	[Fact]
	public void JuggernautEndsCooldowns()
	{
		Wield(LootManager.LegendaryAffix.Juggernaut, 3f);
		PlayerAbility_Active acid = Unlocked<PlayerAbility_Active_Int_AcidBurn>();
		_player.EquipActiveAbility(1, acid);
		Use(acid, 0f, 0.1f);
		Assert.False(acid.IsOffCooldown);
		Assert.True(HitUntil(() => acid.IsOffCooldown));
		AssertNoErrors();
	}

	// Twister: a hit may send a tornado ahead that hits and slows the enemies it meets.
	[Fact]
	public void TwisterSendsATornadoThatSlows()
	{
		World.RegisterProjectilePrefab<Projectile>("Particles/Legendary_Tornado");
		Wield(LootManager.LegendaryAffix.Twister, 3f);
		Assert.True(HitUntil(() => Effects.ActorHasDebuff(_enemy, DebuffType.SLOW)));
		Assert.True(_enemy.GetCurrentHealth() < _health - _hitCount);
		AssertNoErrors();
	}

	// Thrash: a hit may knock the enemy 5 back.
	[Fact]
	public void ThrashKnocksTheEnemyBack()
	{
		Wield(LootManager.LegendaryAffix.Thrash, 3f);
		Assert.True(HitUntil(() => Vector3.Distance(_player.transform.position, _enemy.transform.position) > 6f));
		AssertNoErrors();
	}

	// Spiral: a hit may pull the other enemies around to the one hit.
	[Fact]
	public void SpiralPullsTheOtherEnemiesIn()
	{
		Wield(LootManager.LegendaryAffix.Spiral, 3f);
		Enemy other = SpawnEnemy(_enemy.transform.position + _player.transform.right * 8f);
		Assert.True(HitUntil(() => Vector3.Distance(other.transform.position, _enemy.transform.position) < 2f));
		AssertNoErrors();
	}

	// Split: a hit may deal five times a weapon hit more. Scathe: a hit may burn every enemy within 10 with acid.
	[Theory]
	[InlineData(LootManager.LegendaryAffix.Split)]
	[InlineData(LootManager.LegendaryAffix.Scathe)]
	public void SplitAndScatheDealExtraDamage(LootManager.LegendaryAffix affix)
	{
		Wield(affix, 3f);
		Assert.True(HitUntil(() => _enemy.GetCurrentHealth() < _health - _hitCount));
		AssertNoErrors();
	}

	// Undying: a hit may fill the potion.
	[Fact]
	public void UndyingRefillsThePotion()
	{
		Resources.CreatePrefab("Particles/PotionBottleFull").AddComponent<ParticleSystem>();
		Wield(LootManager.LegendaryAffix.Undying, 3f);
		InvRechargeablePotion potion = _player.GetPotionInstance();
		_player.ActivatePotion();
		Assert.False(potion.CanConsume());
		Assert.True(HitUntil(() => potion.CanConsume()));
		AssertNoErrors();
	}

	// Destroyer: a hit may slay a (non-boss) enemy outright.
	[Fact]
	public void DestroyerSlaysTheEnemy()
	{
		Wield(LootManager.LegendaryAffix.Destroyer, 3f);
		Assert.True(HitUntil(() => _enemy.IsDead()));
		AssertNoErrors();
	}

	// Tumult: a hit may blow the enemies within 12 back and stun them when they land.
	[Fact]
	public void TumultBlowsTheEnemiesBackAndStunsThem()
	{
		Wield(LootManager.LegendaryAffix.Tumult, 3f);
		Assert.True(HitUntil(() => Effects.ActorHasDebuff(_enemy, DebuffType.STUN)));
		Assert.True(Vector3.Distance(_player.transform.position, _enemy.transform.position) > 8f);
		Assert.True(_enemy.GetCurrentHealth() < _health - _hitCount);
		AssertNoErrors();
	}

	// Remedy: a hit may heal the player by half of max health.
	[Fact]
	public void RemedyHealsHalfTheHealth()
	{
		Wield(LootManager.LegendaryAffix.Remedy, 3f);
		_player.TakeDamage(null, _player.Stats.MaxHealth * 9 / 10, BaseAbility.DmgType.UNMITIGATABLE);
		Assert.True(HitUntil(() => _player.GetCurrentHealth() > _player.Stats.MaxHealth * 0.45f));
		AssertNoErrors();
	}

	// A legendary shield procs on blocked attacks instead of hits.
	[Fact]
	public void LegendaryShieldProcsOnBlocks()
	{
		Enter(100f);
		_player.equipment.Equip(new InvHeldEquipmentItem_Legendary(LootManager.LegendaryAffix.Torrent, InvHeldEquipmentItem.HeldItemType.SHIELD, 10, LootManager.ItemQuality.Legendary, 5), LootManager.ItemSlot.OffHand);
		_player.DisableEnergyRegen(true);
		_player.ConsumeEnergy(80f);
		Assert.False(HitUntil(() => _player.GetCurrentEnergy() == Max));

		_player.Stats.ModifyStat(LootManager.AffixType.Block_Chance, 100f, false);
		bool refilled = false;
		for (int i = 0; i < 300 && !refilled; i++)
		{
			Assert.False(_player.WillTakeDamage(_enemy, false, true));
			refilled = _player.GetCurrentEnergy() == Max;
		}
		Assert.True(refilled);
		AssertNoErrors();
	}

	private static StatusEffectManager Effects
	{
		get { return StatusEffectManager.GetInstance(); }
	}

	private int Max
	{
		get { return _player.PlayerStats.MaxEnergy; }
	}

	/// <summary>The ability's energy went when it started and its cooldown runs now that it has ended.</summary>
	private void AssertSpentAndCooling(PlayerAbility_Active ability)
	{
		Assert.True(ability.EnergyCost > 0);
		Assert.Equal(Max - ability.EnergyCost, _energyAfterStart);
		Assert.True(ability.Cooldown > 0f);
		Assert.False(ability.IsOffCooldown);
	}

	/// <summary>
	/// A level 10 player past the tutorial in a desert level (enemies of levels 10 to 12) with the managers
	/// ticking, and a jungle melee enemy at the given distance straight ahead. The hits the player deals are
	/// recorded in _hits.
	/// </summary>
	private void Enter(float distance)
	{
		World.RegisterTriggerPrefab<SphereCollider>("AbilityFX/Generic/SphereTrigger");
		World.RegisterTriggerPrefab<BoxCollider>("AbilityFX/Generic/CapsuleTrigger");
		World.RegisterSlashPrefabs();
		World.EnterLevel(Constants.DESERT_02, "desert02");
		_player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		QuestManager.currentQuestObjective = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_01_03;
		InterfaceManager.GetInstance().HUD.Show(true);
		for (int i = 1; i < 10; i++)
		{
			_player.LevelUp();
		}
		_enemy = SpawnEnemy(_player.transform.position + _player.transform.forward * distance);
		_player.onDamageInflictedEvent += (CombatActor target, PlayerAbility_Active used, ref int dmg, bool crit) => _hits.Add(used);
	}

	/// <summary>The player's ability of type T, unlocked as the ability menu does.</summary>
	private T Unlocked<T>() where T : PlayerAbility
	{
		return (T)Unlocked(typeof(T));
	}

	/// <summary>The player's ability of the given type (or a subclass), unlocked as the ability menu does.</summary>
	private PlayerAbility Unlocked(System.Type type)
	{
		PlayerAbility ability = _player.GetAllStrAbilities().Concat(_player.GetAllDexAbilities()).Concat(_player.GetAllIntAbilities()).Single(type.IsInstanceOfType);
		if (!ability.IsUnlocked)
		{
			ability.Unlock();
		}
		return ability;
	}

	/// <summary>Enter, then the active ability of type T unlocked and equipped (a primary in slot 0, any other in slot 1).</summary>
	private T Learn<T>(float distance) where T : PlayerAbility_Active
	{
		return (T)Learn(typeof(T), distance);
	}

	/// <summary>Learn&lt;T&gt; for a type given as a value (a theory's row).</summary>
	private PlayerAbility_Active Learn(System.Type type, float distance)
	{
		Enter(distance);
		PlayerAbility_Active ability = (PlayerAbility_Active)Unlocked(type);
		_player.EquipActiveAbility(1, ability);
		return ability;
	}

	/// <summary>Enter, then the passive ability of type T unlocked and equipped in the first passive slot.</summary>
	private T LearnPassive<T>(float distance) where T : PlayerAbility_Passive
	{
		Enter(distance);
		T ability = Unlocked<T>();
		_player.EquipPassiveAbility(0, ability);
		return ability;
	}

	/// <summary>
	/// Presses the HUD button of the ability's slot and lets go after hold seconds (at least the frame the
	/// ability starts in; _energyAfterStart is the energy then), then runs the frame loop for the seconds after.
	/// </summary>
	private void Use(PlayerAbility_Active ability, float hold = 0f, float after = 1f)
	{
		HeadsUpDisplay hud = InterfaceManager.GetInstance().HUD;
		GameObject button = new[] { hud.basicAttackParent, hud.ability1Parent, hud.ability2Parent, hud.ability3Parent }[System.Array.IndexOf(_player.GetEquippedActives(), ability)];
		_hits.Clear();
		UICamera.Press(button, Vector2.zero);
		EngineLoop.RunFrame();
		_energyAfterStart = _player.GetCurrentEnergy();
		EngineLoop.RunFor(hold);
		UICamera.Release();
		EngineLoop.RunFor(after);
	}

	/// <summary>
	/// Enter, then a legendary two-hand sword with the given affix (as the loot roll draws it) equipped
	/// through the player's equipment in place of the sword and shield. _health is the enemy's health then.
	/// The enemy's blows miss the player (as during a dash), so its answer to the hits can't weaken or kill
	/// the player while the test waits for the proc.
	/// </summary>
	private void Wield(LootManager.LegendaryAffix affix, float distance)
	{
		Enter(distance);
		_player.CannotBeHit = true;
		_player.equipment.Equip(null, LootManager.ItemSlot.OffHand);
		_player.equipment.Equip(new InvHeldEquipmentItem_Legendary(affix, InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD, 10, LootManager.ItemQuality.Legendary, 5), LootManager.ItemSlot.MainHand);
		EngineLoop.RunFrame();
		_health = _enemy.GetCurrentHealth();
	}

	/// <summary>
	/// Hits the enemy (1 physical damage, not mitigated, as an ability reports its hit to the player) one
	/// frame at a time until the proc's effect shows; _hitCount counts the hits. A two-hander procs on 6% of
	/// the hits: 300 hits all miss about once in 10^8 runs.
	/// </summary>
	private bool HitUntil(System.Func<bool> effect)
	{
		for (_hitCount = 1; _hitCount <= 300; _hitCount++)
		{
			int dmg = 1;
			_player.OnDamageInflicted(_enemy, BaseAbility.DmgType.UNMITIGATABLE, ref dmg, false);
			EngineLoop.RunFrame();
			if (effect())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A hit of dmg on the enemy as an ability reports it to the player (used: the ability, or null for a
	/// physical hit); returns the damage the hit carried after the player's listeners (passives) had it.
	/// </summary>
	private int Hit(PlayerAbility_Active used, int dmg)
	{
		int carried = 0;
		DelegateBank.AttackHandler after = (CombatActor target, PlayerAbility_Active ability, ref int d, bool crit) => carried = d;
		_player.onDamageInflictedEvent += after;
		_player.OnDamageInflicted(_enemy, used, ref dmg, false);
		_player.onDamageInflictedEvent -= after;
		return carried;
	}

	/// <summary>A jungle melee enemy from its prefab (on the enemy layer, with its body collider), spawned by ActorFactory.</summary>
	private Enemy SpawnEnemy(Vector3 position)
	{
		if (!_enemyPrefab)
		{
			_enemyPrefab = Resources.CreatePrefab("Test/JungleMelee");
			_enemyPrefab.layer = Constants.ENEMY_LAYER;
			World.AutoWire<MeleeEnemy_Jungle_Melee>(_enemyPrefab);
			World.Child(_enemyPrefab, "Model").AddComponent<Animation>();
			BoxCollider body = _enemyPrefab.AddComponent<BoxCollider>();
			body.size = new Vector3(1f, 3f, 1f);
			body.center = new Vector3(0f, 1.5f, 0f);
		}
		Enemy enemy = ActorFactory.SpawnEnemy(10, _enemyPrefab, Enemy.EnemyType.Melee, Enemy.EnemyDifficulty.Normal, position);
		// Comes into the camera's view (Unity's renderer callback; the stand-in renders nothing).
		enemy.OnBecameVisible();
		return enemy;
	}
}
