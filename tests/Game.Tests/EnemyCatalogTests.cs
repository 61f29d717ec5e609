using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using AffixType = LootManager.AffixType;
using DebuffType = Debuff.DebuffType;
using Difficulty = Enemy.EnemyDifficulty;
using DmgType = BaseAbility.DmgType;
using EnemyType = Enemy.EnemyType;
using Style = Constants.EnemyStyle;

/// <summary>
/// The enemy catalogue: every enemy type, spawned from its realm's prefab by ActorFactory as the level spawners do,
/// takes the player as its target once seen, lands each of its abilities (the frame loop runs its own choice of
/// ability; the test only makes one ability at a time ready and stands the player where it reaches), dies to
/// enough damage and pays its XP and loot once. Every elite affix shows its effect on an elite that carries it.
/// </summary>
public class EnemyCatalogTests : GameTest
{
	/// <summary>What an ability left on the player, the enemy or the scene while it ran.</summary>
	[Flags]
	private enum Mark
	{
		None = 0, Hurt = 1, Stun = 2, Slow = 4, Root = 8, Poison = 16, Bleed = 32, Armor = 64, Frozen = 128,
		Knocked = 256, Shot = 512, Summons = 1024, Buffed = 2048, Moves = 4096, Healed = 8192
	}

	/// <summary>One ability of an enemy: where the player stands when it is made ready, and what it must leave.</summary>
	private sealed class Move
	{
		public Type ability;
		public float range;
		public Mark marks;
		/// <summary>Runs once the ability is ready, before the frames (the player's blow an enemy answers, ...).</summary>
		public Action<Enemy, PlayerActor> begin;
		/// <summary>Runs once the ability is under way (the player stepping into a charge, ...).</summary>
		public Action<Enemy, PlayerActor> during;
		/// <summary>Asserts, as the ability ends, what it left on the enemy itself (a shield, ...).</summary>
		public Action<Enemy, PlayerActor> check;

		public Move Then(Action<Enemy, PlayerActor> assert)
		{
			check = assert;
			return this;
		}
	}

	private sealed class Kind
	{
		public string realm;
		public EnemyType type;
		public Difficulty difficulty;
		public int level;
		public Move[] moves;
		/// <summary>What its death leaves on the player standing at deathRange (its helpers' last act, a pool...).</summary>
		public Mark death;
		public float deathRange = 3f;
		/// <summary>The prefab an ability spawns it from, where no level spawner does (the final boss's shades).</summary>
		public string prefab;
		/// <summary>Whether its death pays XP and drops loot (the boss's shades pay nothing).</summary>
		public bool pays = true;
		/// <summary>Whether its death enrages its helpers (they attack faster).</summary>
		public bool enrages;

		public Kind From(string path)
		{
			prefab = path;
			difficulty = Difficulty.Normal;
			pays = false;
			return this;
		}

		public Kind Enrages()
		{
			enrages = true;
			return this;
		}

		public Kind Dies(Mark marks, float range)
		{
			death = marks;
			deathRange = range;
			return this;
		}
	}

	private static readonly Dictionary<Type, Kind> Kinds = new Dictionary<Type, Kind>
	{
		{ typeof(MeleeEnemy_Jungle_Melee), K("Jungle", EnemyType.Melee, 4,
			M<EnemyAbility_Meleesaurus_Bite>(3f, Mark.Hurt),
			M<EnemyAbility_Meleesaurus_TailSwing>(3f, Mark.Hurt),
			M<EnemyAbility_Meleesaurus_Charge>(8f, Mark.Stun | Mark.Moves)) },
		{ typeof(MeleeEnemy_Jungle_Pack), K("Jungle", EnemyType.Pack, 4, M<EnemyAbility_RaptorClaw>(3f, Mark.Hurt)) },
		{ typeof(MeleeEnemy_Jungle_Swarm), K("Jungle", EnemyType.Swarm, 4, M<EnemyAbility_MosquitoSwarm_Sting>(3f, Mark.Hurt)) },
		// Its pack of three fights with it, and its death enrages them.
		{ typeof(MeleeEnemy_Jungle_Alpha), K("Jungle", EnemyType.Alpha, 4,
			M<EnemyAbility_Triceraboss_Punch>(3f, Mark.Hurt),
			M<EnemyAbility_Triceraboss_Stomp>(3f, Mark.Hurt)).Enrages() },
		{ typeof(MeleeEnemy_Jungle_Boss), K("Jungle", EnemyType.JungleBoss, 7,
			M<EnemyAbility_Brontosaurus_Swing>(3f, Mark.Hurt),
			M<EnemyAbility_Brontosaurus_Tornado>(3f, Mark.Hurt | Mark.Slow | Mark.Knocked | Mark.Shot),
			M<EnemyAbility_Brontosaurus_WeaponSlam>(3f, Mark.Hurt | Mark.Knocked),
			M<EnemyAbility_Brontosaurus_ShieldBash>(3f, Mark.Hurt | Mark.Stun)) },
		{ typeof(RangedEnemy_Jungle_Ranged), K("Jungle", EnemyType.Ranged, 4, M<EnemyAbility_ThrowSpear>(6f, Mark.Shot | Mark.Hurt)) },
		{ typeof(RangedEnemy_Jungle_Magic), K("Jungle", EnemyType.Magic, 4,
			M<EnemyAbility_Wizardactyl_Slow>(6f, Mark.Shot | Mark.Hurt | Mark.Slow),
			M<EnemyAbility_Wizardactyl_Lightning>(6f, Mark.Hurt)) },

		{ typeof(MeleeEnemy_Desert_Melee), K("Desert", EnemyType.Melee, 8,
			M<EnemyAbility_Desert_Melee_Bite>(3f, Mark.Hurt),
			M<EnemyAbility_Desert_Melee_DoubleBite>(3f, Mark.Hurt),
			M<EnemyAbility_Desert_Melee_Dodge>(3f, Mark.Moves, begin: Dodges)) },
		// Its fireball is its attack; its death leaves a lava pool burning whoever stands in it.
		{ typeof(MeleeEnemy_Desert_Pack), K("Desert", EnemyType.Pack, 8, M<EnemyAbility_Desert_Pack_Fireball>(8f, Mark.Shot | Mark.Hurt)).Dies(Mark.Hurt, 1f) },
		{ typeof(MeleeEnemy_Desert_Swarm), K("Desert", EnemyType.Swarm, 8,
			M<EnemyAbility_Desert_Swarm_Sting>(3f, Mark.Hurt),
			M<EnemyAbility_Desert_Swarm_Web>(3f, Mark.Shot | Mark.Root)) },
		// Its death enrages its pack: each blows itself up (Desert_Pack_Explode), hurting the player near, and leaves its pool.
		{ typeof(MeleeEnemy_Desert_Alpha), K("Desert", EnemyType.Alpha, 8, M<EnemyAbility_Desert_Alpha_Punch>(3f, Mark.Hurt)).Dies(Mark.Hurt, 2f) },
		{ typeof(MeleeEnemy_Desert_Boss), K("Desert", EnemyType.DesertBoss, 11,
			M<EnemyAbility_Desert_Boss_Swipe>(3f, Mark.Hurt),
			M<EnemyAbility_Desert_Boss_PoisonSpit>(10f, Mark.Shot | Mark.Hurt | Mark.Poison),
			M<EnemyAbility_Desert_Boss_Leap>(16f, Mark.Moves | Mark.Hurt | Mark.Stun),
			M<EnemyAbility_Desert_Boss_Web>(16f, Mark.Shot | Mark.Root),
			M<EnemyAbility_Desert_Boss_Summon>(3f, Mark.Summons)) },
		{ typeof(RangedEnemy_Desert_Ranged), K("Desert", EnemyType.Ranged, 8, M<EnemyAbility_Desert_Ranged_PoisonSpit>(8f, Mark.Shot | Mark.Hurt)) },
		{ typeof(RangedEnemy_Desert_Magic), K("Desert", EnemyType.Magic, 8,
			M<EnemyAbility_Desert_Magic_Laser>(8f, Mark.Hurt),
			M<EnemyAbility_Desert_Magic_Heal>(8f, Mark.Healed, begin: (e, p) => e.TakeDamage(p, e.GetCurrentHealth() / 2, DmgType.UNMITIGATABLE))) },

		{ typeof(MeleeEnemy_Cave_Melee), K("Cave", EnemyType.Melee, 12,
			M<EnemyAbility_Cave_Melee_Bite>(3f, Mark.Hurt),
			M<EnemyAbility_Cave_Melee_TailSwipe>(3f, Mark.Hurt),
			M<EnemyAbility_Cave_Melee_Sprint>(3f, Mark.Buffed)) },
		{ typeof(MeleeEnemy_Cave_Pack), K("Cave", EnemyType.Pack, 12,
			M<EnemyAbility_Cave_Pack_Swipe>(3f, Mark.Hurt).Then(Burrowed),
			M<EnemyAbility_Cave_Pack_Shred>(3f, Mark.Bleed | Mark.Hurt)) },
		{ typeof(MeleeEnemy_Cave_Swarm), K("Cave", EnemyType.Swarm, 12,
			M<EnemyAbility_Cave_Swarm_Glob>(6f, Mark.Shot | Mark.Poison),
			M<EnemyAbility_Cave_Swarm_Growth>(6f, Mark.Buffed)) },
		{ typeof(MeleeEnemy_Cave_Alpha), K("Cave", EnemyType.Alpha, 12,
			M<EnemyAbility_Cave_Alpha_Punch>(3f, Mark.Hurt),
			M<EnemyAbility_Cave_Alpha_Stomp>(3f, Mark.Hurt | Mark.Knocked)) },
		{ typeof(MeleeEnemy_Cave_Boss), K("Cave", EnemyType.CaveBoss, 15,
			M<EnemyAbility_Cave_Boss_MeleeSwing>(3f, Mark.Hurt),
			M<EnemyAbility_Cave_Boss_KnockbackSwing>(3f, Mark.Hurt | Mark.Knocked),
			M<EnemyAbility_Cave_Boss_Devour>(3f, Mark.Hurt | Mark.Bleed | Mark.Knocked),
			M<EnemyAbility_Cave_Boss_PukeFumes>(3f, Mark.Poison | Mark.Hurt),
			M<EnemyAbility_Cave_Boss_PukeMonsters>(3f, Mark.Summons | Mark.Buffed)) },
		{ typeof(RangedEnemy_Cave_Ranged), K("Cave", EnemyType.Ranged, 12,
			M<EnemyAbility_Cave_Ranged_ThrowSpear>(8f, Mark.Shot | Mark.Hurt | Mark.Bleed),
			M<EnemyAbility_Cave_Ranged_Multishot>(8f, Mark.Shot | Mark.Hurt | Mark.Slow)) },
		{ typeof(RangedEnemy_Cave_Magic), K("Cave", EnemyType.Magic, 12,
			M<EnemyAbility_Cave_Magic_Orb>(8f, Mark.Shot | Mark.Hurt),
			M<EnemyAbility_Cave_Magic_LightningShield>(8f, Mark.None).Then(AbsorbsThreeHits)) },

		{ typeof(MeleeEnemy_Arctic_Melee), K("Arctic", EnemyType.Melee, 17,
			M<EnemyAbility_Arctic_Melee_Bite>(3f, Mark.Hurt | Mark.Armor),
			M<EnemyAbility_Arctic_Melee_TailSwipe>(3f, Mark.Hurt),
			M<EnemyAbility_Arctic_Melee_Charge>(8f, Mark.Moves | Mark.Slow)) },
		{ typeof(MeleeEnemy_Arctic_Pack), K("Arctic", EnemyType.Pack, 17,
			M<EnemyAbility_Arctic_Pack_Swipe>(3f, Mark.Hurt),
			M<EnemyAbility_Arctic_Pack_DoubleSwipe>(3f, Mark.Hurt)) },
		{ typeof(MeleeEnemy_Arctic_Swarm), K("Arctic", EnemyType.Swarm, 17,
			M<EnemyAbility_Arctic_Swarm_Sting>(3f, Mark.Hurt | Mark.Slow),
			M<EnemyAbility_Arctic_Swarm_WindChill>(3f, Mark.Hurt | Mark.Frozen)) },
		{ typeof(MeleeEnemy_Arctic_Alpha), K("Arctic", EnemyType.Alpha, 17,
			M<EnemyAbility_Arctic_Alpha_LeftPunch>(3f, Mark.Hurt).Then(SharesHitsWithItsPack),
			M<EnemyAbility_Arctic_Alpha_RightPunch>(3f, Mark.Hurt),
			M<EnemyAbility_Arctic_Alpha_DoublePunch>(3f, Mark.Hurt | Mark.Frozen)) },
		{ typeof(MeleeEnemy_Arctic_Boss), K("Arctic", EnemyType.ArcticBoss, 20,
			M<EnemyAbility_Arctic_Boss_AxeSlash>(3f, Mark.Hurt),
			M<EnemyAbility_Arctic_Boss_Boomerang>(8f, Mark.Hurt | Mark.Slow),
			M<EnemyAbility_Arctic_Boss_Charge>(8f, Mark.Hurt | Mark.Knocked | Mark.Moves, begin: WallBehind).Then(StunnedAtTheWall),
			M<EnemyAbility_Arctic_Boss_TuskSwipe>(3f, Mark.Hurt | Mark.Knocked | Mark.Stun),
			M<EnemyAbility_Arctic_Boss_Warcry>(3f, Mark.Buffed),
			M<EnemyAbility_Arctic_Boss_Whirlwind>(3f, Mark.Hurt)) },
		{ typeof(RangedEnemy_Arctic_Ranged), K("Arctic", EnemyType.Ranged, 17,
			M<EnemyAbility_Arctic_Ranged_Spear>(8f, Mark.Shot | Mark.Hurt),
			M<EnemyAbility_Arctic_Ranged_FrozenSpear>(8f, Mark.Shot | Mark.Hurt | Mark.Frozen)) },
		{ typeof(RangedEnemy_Arctic_Magic), K("Arctic", EnemyType.Magic, 17,
			M<EnemyAbility_Arctic_Magic_Snowball>(8f, Mark.Hurt),
			M<EnemyAbility_Arctic_Magic_Blizzard>(8f, Mark.Hurt | Mark.Slow)) },

		// Its shield makes it immune until both shades it raises are dead.
		{ typeof(Enemy_DimensionalRift_Boss), K("DimensionalRift", EnemyType.FinalBoss, 16,
			M<EnemyAbility_DimensionalRift_Boss_StaffSwing>(3f, Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_DarkBlast>(8f, Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_DarkOrb>(8f, Mark.Shot | Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_DarkBeam>(8f, Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_Teleport>(8f, Mark.Moves),
			M<EnemyAbility_DimensionalRift_Boss_DarkShield>(8f, Mark.None, during: ShadesShieldIt).Then((e, p) => Assert.Equal(1, e.TakeDamage(p, 1, DmgType.UNMITIGATABLE)))) },
		// The shades are raised by the boss's shield (from these prefabs, as ActorFactory spawns them there); they pay
		// neither XP nor loot.
		{ typeof(MeleeEnemy_DimensionalRift_Boss), K("DimensionalRift", EnemyType.FinalBoss, 16,
			M<EnemyAbility_DimensionalRift_Boss_StaffSwing>(3f, Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_DarkBlast>(6f, Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_Teleport>(5.5f, Mark.Moves)).From(MeleeShade) },
		{ typeof(RangedEnemy_DimensionalRift_Boss), K("DimensionalRift", EnemyType.FinalBoss, 16,
			M<EnemyAbility_DimensionalRift_Boss_DarkOrb>(10f, Mark.Shot | Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_DarkBeam>(10f, Mark.Hurt),
			M<EnemyAbility_DimensionalRift_Boss_Teleport>(10f, Mark.Moves)).From(RangedShade) },
	};

	private const string MeleeShade = "Characters/DimensionalRift/Prefabs/FinalBoss_MeleeCopy";
	private const string RangedShade = "Characters/DimensionalRift/Prefabs/FinalBoss_RangedCopy";

	// An enemy of each type goes after the player it sees, lands each of its abilities, and dies once.
	[Theory]
	[InlineData(typeof(MeleeEnemy_Jungle_Melee))]
	[InlineData(typeof(MeleeEnemy_Jungle_Pack))]
	[InlineData(typeof(MeleeEnemy_Jungle_Swarm))]
	[InlineData(typeof(MeleeEnemy_Jungle_Alpha))]
	[InlineData(typeof(MeleeEnemy_Jungle_Boss))]
	[InlineData(typeof(RangedEnemy_Jungle_Ranged))]
	[InlineData(typeof(RangedEnemy_Jungle_Magic))]
	[InlineData(typeof(MeleeEnemy_Desert_Melee))]
	[InlineData(typeof(MeleeEnemy_Desert_Pack))]
	[InlineData(typeof(MeleeEnemy_Desert_Swarm))]
	[InlineData(typeof(MeleeEnemy_Desert_Alpha))]
	[InlineData(typeof(MeleeEnemy_Desert_Boss))]
	[InlineData(typeof(RangedEnemy_Desert_Ranged))]
	[InlineData(typeof(RangedEnemy_Desert_Magic))]
	[InlineData(typeof(MeleeEnemy_Cave_Melee))]
	[InlineData(typeof(MeleeEnemy_Cave_Pack))]
	[InlineData(typeof(MeleeEnemy_Cave_Swarm))]
	[InlineData(typeof(MeleeEnemy_Cave_Alpha))]
	[InlineData(typeof(MeleeEnemy_Cave_Boss))]
	[InlineData(typeof(RangedEnemy_Cave_Ranged))]
	[InlineData(typeof(RangedEnemy_Cave_Magic))]
	[InlineData(typeof(MeleeEnemy_Arctic_Melee))]
	[InlineData(typeof(MeleeEnemy_Arctic_Pack))]
	[InlineData(typeof(MeleeEnemy_Arctic_Swarm))]
	[InlineData(typeof(MeleeEnemy_Arctic_Alpha))]
	[InlineData(typeof(MeleeEnemy_Arctic_Boss))]
	[InlineData(typeof(RangedEnemy_Arctic_Ranged))]
	[InlineData(typeof(RangedEnemy_Arctic_Magic))]
	[InlineData(typeof(Enemy_DimensionalRift_Boss))]
	[InlineData(typeof(MeleeEnemy_DimensionalRift_Boss))]
	[InlineData(typeof(RangedEnemy_DimensionalRift_Boss))]
	public void EnemyHuntsThePlayerLandsEachAbilityAndDiesOnce(Type enemyClass)
	{
		Kind kind = Kinds[enemyClass];
		PlayerActor player = Realm(kind.realm, kind.level);
		Vector3 at = player.transform.position + new Vector3(6f, 0f, 0f);
		Enemy enemy = kind.prefab == null ? ActorFactory.SpawnEnemy(1, kind.type, kind.difficulty, at, StyleOf(kind.realm))
			: ActorFactory.SpawnEnemy(1, Resources.Load(kind.prefab), kind.type, kind.difficulty, at);
		Assert.IsType(enemyClass, enemy);

		// The camera sees it: within 20 units of a living player it takes the player as its target.
		enemy.OnBecameVisible();
		EngineLoop.RunFrame();
		Assert.Same(player, enemy.GetTarget());
		Assert.False(enemy.IsInState("idle"));
		foreach (Enemy other in Enemies().Where(e => e != enemy))
		{
			other.GoToState("puppet");
		}

		foreach (Move move in kind.moves)
		{
			Mark marks = Use(enemy, player, move);
			Assert.True((marks & move.marks) == move.marks, move.ability.Name + " left " + marks + ", expected " + move.marks);
		}

		Enemy[] helpers = Enemies().Where(e => e != enemy).ToArray();
		float[] attackSpeeds = helpers.Select(e => e.Stats.AttackSpeed).ToArray();
		Stand(player, enemy, kind.deathRange);
		KillOnce(enemy, player, kind.pays);
		for (int i = 0; i < helpers.Length && kind.enrages; i++)
		{
			Assert.True(helpers[i].Stats.AttackSpeed > attackSpeeds[i], "its death left its pack calm");
		}
		if (kind.death == Mark.None)
		{
			EngineLoop.RunFrames(3);
		}
		else
		{
			Watch watch = new Watch(enemy, player);
			// The player stays by the body, or steps up to a helper its death sets acting.
			for (int frame = 0; frame < 240; frame++)
			{
				Enemy acting = helpers.FirstOrDefault(e => !e.IsDead() && e.ActiveAbility != null);
				if (acting != null)
				{
					Stand(player, acting, kind.deathRange);
				}
				EngineLoop.RunFrame();
				watch.Look();
			}
			Assert.True((watch.marks & kind.death) == kind.death, "its death left " + watch.marks + ", expected " + kind.death);
			Assert.True(helpers.All(e => e.IsDead()), "a helper its death set off still lives");
		}
		AssertRanClean();
	}

	/// <summary>An elite affix: where the player stands, what the player does to provoke it, what it must leave, and
	/// what its death leaves on the player standing 3 units away.</summary>
	private sealed class Affix
	{
		public float range;
		public Action<Enemy, PlayerActor> provoke;
		public Mark marks;
		public Mark death;
		/// <summary>Whether the elite keeps fighting (a lifesteal heals on its own hits); others stand still.</summary>
		public bool fights;
		public Action<Enemy, PlayerActor> check;
	}

	private static readonly Dictionary<Enemy.EliteAffixes, Affix> Affixes = new Dictionary<Enemy.EliteAffixes, Affix>
	{
		{ Enemy.EliteAffixes.KNOCKBACK, new Affix { range = 3f, marks = Mark.Knocked } },
		{ Enemy.EliteAffixes.FREEZING, new Affix { range = 3f, marks = Mark.Frozen } },
		{ Enemy.EliteAffixes.TELEPORT, new Affix { range = 3f, marks = Mark.Moves } },
		{ Enemy.EliteAffixes.POISON, new Affix { range = 1f, marks = Mark.Hurt } },
		{ Enemy.EliteAffixes.MAGNETIC, new Affix { range = 8f, marks = Mark.Knocked, check = (e, p) => Assert.True(Vector3.Distance(e.transform.position, p.transform.position) < 3f, "not pulled in") } },
		{ Enemy.EliteAffixes.FAST, new Affix { range = 3f, marks = Mark.Buffed, check = (e, p) => Assert.True(e.MaxMovementSpeed >= 1.3f * e.DefaultMovementSpeed - 0.01f) } },
		{ Enemy.EliteAffixes.LIFESTEAL, new Affix { range = 3f, fights = true, marks = Mark.Hurt | Mark.Healed, provoke = (e, p) => e.TakeDamage(p, e.GetCurrentHealth() / 2, DmgType.UNMITIGATABLE) } },
		{ Enemy.EliteAffixes.BURNING, new Affix { range = 3f, marks = Mark.Hurt, death = Mark.Hurt, provoke = (e, p) => e.TakeDamage(p, 1, DmgType.UNMITIGATABLE) } },
		{ Enemy.EliteAffixes.VENGEFUL, new Affix { range = 3f, marks = Mark.Buffed, provoke = (e, p) => e.TakeDamage(p, e.Stats.MaxHealth / 5, DmgType.UNMITIGATABLE) } },
		{ Enemy.EliteAffixes.RUNNER, new Affix { range = 3f, marks = Mark.Moves, check = (e, p) => Assert.True(e.IsInState("flee")),
			provoke = (e, p) => { e.TakeDamage(p, e.GetCurrentHealth() - e.Stats.MaxHealth / 5, DmgType.UNMITIGATABLE); e.TakeDamage(p, 1, DmgType.UNMITIGATABLE); } } },
		{ Enemy.EliteAffixes.SUMMONER, new Affix { range = 3f, marks = Mark.Summons } },
	};

	// An elite carrying the affix (restored from the level's saved enemies, as ActorFactory does) shows its effect;
	// it still dies once and pays its XP and loot.
	[Theory]
	[InlineData(Enemy.EliteAffixes.KNOCKBACK)]
	[InlineData(Enemy.EliteAffixes.FREEZING)]
	[InlineData(Enemy.EliteAffixes.TELEPORT)]
	[InlineData(Enemy.EliteAffixes.POISON)]
	[InlineData(Enemy.EliteAffixes.MAGNETIC)]
	[InlineData(Enemy.EliteAffixes.FAST)]
	[InlineData(Enemy.EliteAffixes.LIFESTEAL)]
	[InlineData(Enemy.EliteAffixes.BURNING)]
	[InlineData(Enemy.EliteAffixes.VENGEFUL)]
	[InlineData(Enemy.EliteAffixes.RUNNER)]
	[InlineData(Enemy.EliteAffixes.SUMMONER)]
	public void EliteShowsItsAffix(Enemy.EliteAffixes affix)
	{
		Affix effect = Affixes[affix];
		PlayerActor player = Realm("Jungle", 4);
		BaseMapData.MapDataContainer.ActiveEnemyInfo saved = new BaseMapData.MapDataContainer.ActiveEnemyInfo
		{
			enemyType = EnemyType.Melee,
			difficulty = Difficulty.Elite,
			stats = new EnemyStats(new EnemyStatInitializer(1, Difficulty.Elite, EnemyType.Melee)),
			eliteAffixes = new[] { affix },
			location = player.transform.position + new Vector3(6f, 0f, 0f)
		};
		Enemy elite = ActorFactory.SpawnEnemy(saved);
		Assert.IsType<MeleeEnemy_Jungle_Melee>(elite);
		Assert.Equal(new[] { affix }, elite.GetEliteAffixes());
		elite.OnBecameVisible();
		EngineLoop.RunFrame();
		Assert.Same(player, elite.GetTarget());
		if (!effect.fights)
		{
			elite.GoToState("puppet");
		}

		Stand(player, elite, effect.range);
		Watch watch = new Watch(elite, player);
		if (effect.provoke != null)
		{
			effect.provoke(elite, player);
		}
		for (int frame = 0; frame < 90; frame++)
		{
			EngineLoop.RunFrame();
			watch.Look();
		}
		Assert.True((watch.marks & effect.marks) == effect.marks, affix + " left " + watch.marks + ", expected " + effect.marks);
		if (effect.check != null)
		{
			effect.check(elite, player);
		}

		Enemy[] summoned = Enemies().Where(e => e != elite).ToArray();
		Stand(player, elite, 3f);
		KillOnce(elite, player, true);
		Watch death = new Watch(elite, player);
		Assert.All(summoned, e => Assert.True(e.IsDead(), "a summoned swarm outlived its summoner"));
		for (int frame = 0; frame < 30; frame++)
		{
			EngineLoop.RunFrame();
			death.Look();
		}
		Assert.True((death.marks & effect.death) == effect.death, affix + "'s death left " + death.marks + ", expected " + effect.death);
		AssertRanClean();
	}

	/// <summary>The player's blows until one is dodged; the dodge is the enemy's answer.</summary>
	private static void Dodges(Enemy enemy, PlayerActor player)
	{
		bool dodged = false;
		for (int blow = 0; blow < 40 && !dodged; blow++)
		{
			dodged = !enemy.WillTakeDamage(player);
		}
		Assert.True(dodged, "never dodged");
	}

	/// <summary>The lightning shield's three orbs each absorb a whole hit; the fourth lands.</summary>
	private static void AbsorbsThreeHits(Enemy enemy, PlayerActor player)
	{
		int health = enemy.GetCurrentHealth();
		for (int hit = 0; hit < 3; hit++)
		{
			Assert.Equal(0, enemy.TakeDamage(player, 1, DmgType.UNMITIGATABLE));
		}
		Assert.Equal(health, enemy.GetCurrentHealth());
		Assert.Equal(1, enemy.TakeDamage(player, 1, DmgType.UNMITIGATABLE));
	}

	/// <summary>Each living pack member takes a sixth of what is left of a hit on the alpha (when the health link reaches
	/// it), and the alpha keeps the rest: 120 costs it 69 and its three members 20, 17 and 14.</summary>
	private static void SharesHitsWithItsPack(Enemy alpha, PlayerActor player)
	{
		Enemy[] pack = Enemies().Where(e => e is MeleeEnemy_Arctic_Pack).ToArray();
		Assert.Equal(3, pack.Length);
		foreach (Enemy actor in pack.Concat(new[] { alpha }))
		{
			// Health enough that the hit kills none of them.
			actor.Stats.ModifyStat(AffixType.HP, 1000f, false);
			actor.ReceiveHealing(actor, actor.Stats.MaxHealth);
		}
		int health = alpha.GetCurrentHealth(), packHealth = pack.Sum(e => e.GetCurrentHealth());
		Assert.Equal(69, alpha.TakeDamage(player, 120, DmgType.UNMITIGATABLE));
		Assert.Equal(health - 69, alpha.GetCurrentHealth());
		EngineLoop.RunFrames(60);
		Assert.Equal(packHealth - 51, pack.Sum(e => e.GetCurrentHealth()));
	}

	/// <summary>The boss facing the player (as it turns to its target in combat), with a wall of the arena behind the
	/// player, where a charge ends.</summary>
	private static void WallBehind(Enemy enemy, PlayerActor player)
	{
		Vector3 on = (player.transform.position - enemy.transform.position).normalized;
		enemy.transform.rotation = Quaternion.LookRotation(on);
		GameObject wall = new GameObject("Wall");
		wall.layer = Constants.ARCHITECTURE_LAYER;
		wall.transform.position = player.transform.position + on * 6f;
		wall.transform.rotation = Quaternion.LookRotation(on);
		wall.AddComponent<BoxCollider>().size = new Vector3(60f, 20f, 1f);
	}

	/// <summary>The charge runs on past the player until the wall, where the boss stuns itself; the wall then goes.</summary>
	private static void StunnedAtTheWall(Enemy enemy, PlayerActor player)
	{
		Assert.True(enemy.IsStunned(), "the charge did not end at the wall");
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>().Single(c => c.name == "Wall").gameObject);
	}

	/// <summary>The shield makes the boss immune and raises its two shades; it holds until both are killed.</summary>
	private static void ShadesShieldIt(Enemy boss, PlayerActor player)
	{
		Assert.Equal(0, boss.TakeDamage(player, 1, DmgType.UNMITIGATABLE));
		Enemy[] shades = Enemies().Where(e => e is MeleeEnemy_DimensionalRift_Boss || e is RangedEnemy_DimensionalRift_Boss).ToArray();
		Assert.Equal(2, shades.Length);
		EngineLoop.RunFrames(30);
		Assert.Equal(0, boss.TakeDamage(player, 1, DmgType.UNMITIGATABLE));
		foreach (Enemy shade in shades)
		{
			shade.TakeDamage(player, shade.GetCurrentHealth(), DmgType.UNMITIGATABLE);
		}
	}

	/// <summary>After its attack it burrows: no blow reaches it until it comes up again.</summary>
	private static void Burrowed(Enemy enemy, PlayerActor player)
	{
		Assert.False(enemy.WillTakeDamage(player));
	}

	private static Kind K(string realm, EnemyType type, int level, params Move[] moves)
	{
		bool boss = type >= EnemyType.JungleBoss;
		return new Kind { realm = realm, type = type, difficulty = boss ? Difficulty.Boss : Difficulty.Normal, level = level, moves = moves };
	}

	private static Move M<T>(float range, Mark marks, Action<Enemy, PlayerActor> begin = null, Action<Enemy, PlayerActor> during = null) where T : EnemyAbility_Active
	{
		return new Move { ability = typeof(T), range = range, marks = marks, begin = begin, during = during };
	}

	/// <summary>
	/// Silences the enemy (the cut-scene puppet state), clears and heals the player, stands the player at the move's
	/// range, makes only that ability ready and lets the enemy's own tick choose and run it; then silences the enemy
	/// again while its projectiles and pools play out.
	/// Returns what was seen meanwhile.
	/// </summary>
	private static Mark Use(Enemy enemy, PlayerActor player, Move move)
	{
		EnemyAbility_Active[] abilities = Abilities(enemy);
		EnemyAbility_Active ability = abilities.Single(a => a.GetType() == move.ability);
		enemy.GoToState("puppet");
		StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor(player);
		EngineLoop.RunFrame();
		player.ReceiveHealing(null, player.Stats.MaxHealth);
		foreach (EnemyAbility_Active a in abilities)
		{
			a.RemainingCooldown = a == ability ? 0f : 1000f;
		}
		Stand(player, enemy, move.range);
		enemy.SetTarget(player);
		enemy.GoToState("combatIdle");
		if (move.begin != null)
		{
			move.begin(enemy, player);
		}

		Watch watch = new Watch(enemy, player);
		bool started = false;
		for (int frame = 0; frame < 600; frame++)
		{
			if (!started)
			{
				// Until it acts, the player keeps to the range (the enemy's own closing in or backing off aside).
				Stand(player, enemy, move.range);
				watch.Rebase();
			}
			EngineLoop.RunFrame();
			if (enemy.ActiveAbility == ability && !started)
			{
				started = true;
				if (move.during != null)
				{
					move.during(enemy, player);
				}
			}
			watch.Look();
			if (started && enemy.ActiveAbility != ability)
			{
				break;
			}
		}
		Assert.True(started, move.ability.Name + " was never used");
		if (move.check != null)
		{
			move.check(enemy, player);
		}
		if (!enemy.IsDead())
		{
			enemy.GoToState("puppet");
		}
		for (int frame = 0; frame < 60; frame++)
		{
			EngineLoop.RunFrame();
			watch.Look();
		}
		return watch.marks;
	}

	/// <summary>Puts the player range units from the enemy, on the side it already stands.</summary>
	private static void Stand(PlayerActor player, Enemy enemy, float range)
	{
		Vector3 away = enemy.transform.position - player.transform.position;
		away.y = 0f;
		player.transform.position = enemy.transform.position - (away.sqrMagnitude > 0.01f ? away.normalized : Vector3.left) * range;
	}

	/// <summary>Collects what happens to the player, the enemy and the scene from the moment it is made.</summary>
	private sealed class Watch
	{
		private readonly Enemy _enemy;
		private readonly PlayerActor _player;
		private readonly int _health, _enemies;
		private int _enemyHealth;
		private Vector3 _playerAt, _enemyAt;
		private readonly HashSet<Projectile> _flying;
		public Mark marks;

		public Watch(Enemy enemy, PlayerActor player)
		{
			_enemy = enemy;
			_player = player;
			_health = player.GetCurrentHealth();
			_enemyHealth = enemy.GetCurrentHealth();
			_enemies = Enemies().Count();
			_playerAt = player.transform.position;
			_enemyAt = enemy.transform.position;
			_flying = new HashSet<Projectile>(Flying());
			// Counted as the hit lands: a level-up in the same tick (XP from a kill) refills the health it took.
			player.onDamageReceivedEvent += (ref int dmg, bool crit) => marks |= dmg > 0 ? Mark.Hurt : Mark.None;
		}

		/// <summary>Measures moves from where the player and the enemy stand now.</summary>
		public void Rebase()
		{
			_playerAt = _player.transform.position;
			_enemyAt = _enemy.transform.position;
		}

		public void Look()
		{
			StatusEffectManager effects = StatusEffectManager.GetInstance();
			if (_player.GetCurrentHealth() < _health) marks |= Mark.Hurt;
			if (_player.IsStunned() || effects.ActorHasDebuff(_player, DebuffType.STUN)) marks |= Mark.Stun;
			if (effects.ActorHasDebuff(_player, DebuffType.SLOW)) marks |= Mark.Slow;
			if (effects.ActorHasDebuff(_player, DebuffType.ROOT)) marks |= Mark.Root;
			if (effects.ActorHasDebuff(_player, DebuffType.POISON)) marks |= Mark.Poison;
			if (effects.ActorHasDebuff(_player, DebuffType.BLEED)) marks |= Mark.Bleed;
			if (effects.ActorHasDebuff(_player, DebuffType.ARMOR)) marks |= Mark.Armor;
			if (effects.ActorHasDebuff(_player, DebuffType.FROZEN)) marks |= Mark.Frozen;
			if (Vector3.Distance(_player.transform.position, _playerAt) > 2f) marks |= Mark.Knocked;
			if (Flying().Any(p => !_flying.Contains(p))) marks |= Mark.Shot;
			if (Enemies().Count() > _enemies) marks |= Mark.Summons;
			if (!_enemy.IsDead() && effects.GetBuffCountOnActor(_enemy) > 0) marks |= Mark.Buffed;
			if (Vector3.Distance(_enemy.transform.position, _enemyAt) > 0.5f) marks |= Mark.Moves;
			if (_enemy.GetCurrentHealth() > _enemyHealth) marks |= Mark.Healed;
			_enemyHealth = Math.Min(_enemyHealth, _enemy.GetCurrentHealth());
		}

		/// <summary>The projectiles launched and not yet spent.</summary>
		private static IEnumerable<Projectile> Flying()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(Projectile)).Cast<Projectile>().Where(p => !p.isFree && p.gameObject.activeInHierarchy);
		}
	}

	/// <summary>Enough damage kills it: the kill is counted, XP is paid and loot dropped (where its kind pays them), all
	/// once; a second hit on the body does nothing.</summary>
	private static void KillOnce(Enemy enemy, PlayerActor player, bool pays)
	{
		int level = player.PlayerStats.CurrentLevel, xp = player.GetCurrentXp(), drops = Drops();
		uint kills = player.PlayerStats.TotalEnemiesKilled;
		Enemy[] others = Enemies().Where(e => e != enemy).ToArray();
		Assert.True(enemy.TakeDamage(player, enemy.GetCurrentHealth() * 3, DmgType.UNMITIGATABLE) > 0);
		Assert.True(enemy.IsDead());
		// Its own kill, and those its death brings about at once (a summoner takes its summons along).
		kills += 1 + (uint)others.Count(e => e.IsDead());
		Assert.Equal(kills, player.PlayerStats.TotalEnemiesKilled);
		Assert.Equal(pays, player.PlayerStats.CurrentLevel > level || player.GetCurrentXp() > xp);
		if (!pays || enemy.difficulty != Difficulty.Normal)
		{
			Assert.Equal(pays, Drops() > drops);
		}
		level = player.PlayerStats.CurrentLevel;
		xp = player.GetCurrentXp();
		drops = Drops();

		Assert.Equal(0, enemy.TakeDamage(player, 1000, DmgType.UNMITIGATABLE));
		Assert.Equal(level, player.PlayerStats.CurrentLevel);
		Assert.Equal(xp, player.GetCurrentXp());
		Assert.Equal(kills, player.PlayerStats.TotalEnemiesKilled);
		Assert.Equal(drops, Drops());
	}

	private static int Drops()
	{
		return LootManager.GetInstance().GetGoldDropArray().Length + LootManager.GetInstance().GetLootDropArray().Length;
	}

	/// <summary>No exception logged, and none caught by the game loop (it shows its error notice then).</summary>
	private void AssertRanClean()
	{
		AssertNoErrors();
		Assert.False(InterfaceManager.genericMenuIsOpen, "the game loop caught an exception: " + InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.False(EngineLoop.QuitRequested);
	}

	private static EnemyAbility_Active[] Abilities(Enemy enemy)
	{
		return (EnemyAbility_Active[])typeof(Enemy).GetField("_equippedActives", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(enemy);
	}

	private static IEnumerable<Enemy> Enemies()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().Where(e => !e.IsDead());
	}

	private static Style StyleOf(string realm)
	{
		switch (realm)
		{
			case "Desert": return Style.DESERT;
			case "Cave": return Style.CAVE;
			case "Arctic": return Style.ARCTIC;
			default: return Style.JUNGLE;
		}
	}

	/// <summary>
	/// A level of the realm with the player in it and the game running. The realm's enemy prefabs (each type, normal
	/// and elite, and its boss) carry their Enemy class, the animation model and the transforms it reads; the
	/// effects the abilities read a component from are registered as those prefabs hold them. The player is sturdy
	/// (so that every ability can be watched) and neither dodges nor blocks.
	/// </summary>
	private static PlayerActor Realm(string realm, int level)
	{
		World.EnterLevel(level, realm.ToLower() + "_" + level, () => World.BuildSceneCore().enemyStyle = StyleOf(realm));
		World.RegisterPlayerPrefab().AddComponent<SphereCollider>();
		foreach (string type in new[] { "Melee", "Pack", "Swarm", "Alpha", "Ranged", "Magic" })
		{
			Type enemyClass = typeof(Enemy).Assembly.GetType((type == "Ranged" || type == "Magic" ? "RangedEnemy_" : "MeleeEnemy_") + realm + "_" + type);
			RegisterEnemy(enemyClass, "Characters/" + realm + "/Prefabs/" + type);
			RegisterEnemy(enemyClass, "Characters/" + realm + "/Prefabs/" + type + "_Elite");
		}
		RegisterEnemy(typeof(Enemy).Assembly.GetType("MeleeEnemy_" + realm + "_Boss"), "Characters/" + realm + "/Prefabs/Boss");
		RegisterEnemy(typeof(Enemy_DimensionalRift_Boss), "Characters/DimensionalRift/Prefabs/FinalBoss");
		RegisterEnemy(typeof(MeleeEnemy_DimensionalRift_Boss), MeleeShade);
		RegisterEnemy(typeof(RangedEnemy_DimensionalRift_Boss), RangedShade);
		RegisterEffects();
		World.RegisterDropPrefabs();
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		player.Stats.ModifyStat(AffixType.HP, 1000000f, false);
		// Far below zero, so that levels gained from kills leave no chance either.
		player.Stats.ModifyStat(AffixType.Block_Chance, -1000f, false);
		player.Stats.ModifyStat(AffixType.Dodge_Chance, -1000f, false);
		player.ReceiveHealing(null, player.Stats.MaxHealth);
		return player;
	}

	private static void RegisterEnemy(Type enemyClass, string path)
	{
		if (enemyClass == null)
		{
			return;
		}
		GameObject prefab = Resources.CreatePrefab(path);
		World.Child(prefab, "Model").AddComponent<Animation>();
		Component enemy = (Component)typeof(World).GetMethod("AutoWire").MakeGenericMethod(enemyClass).Invoke(null, new object[] { prefab });
		if (enemy is RangedEnemy_Cave_Magic magic)
		{
			magic.orbPoints = new[] { World.Child(prefab, "Orb1").transform, World.Child(prefab, "Orb2").transform, World.Child(prefab, "Orb3").transform };
		}
		if (enemy is MeleeEnemy_Arctic_Boss smith)
		{
			World.Child(smith.leftAxe, "Spin").AddComponent<Rotator>();
			World.Child(smith.rightAxe, "Spin").AddComponent<Rotator>();
		}
	}

	/// <summary>The hit volumes (AbilityTrigger on a kinematic trigger body), projectiles (trigger bodies carrying
	/// their Projectile class) and the pooled effects whose components the abilities read.</summary>
	private static void RegisterEffects()
	{
		Trigger<SphereCollider>("AbilityFX/Generic/SphereTrigger");
		Trigger<BoxCollider>("AbilityFX/Generic/BoxTrigger");
		foreach (string p in new[] { "JungleRanged_Spear", "JungleRanged_Spear_Elite", "Arctic_Ranged_IceSpear", "Arctic_Ranged_IceSpear_Elite",
			"Arctic_Ranged_Spear", "Arctic_Ranged_Spear_Elite", "CaveRanged_Multishot", "CaveRanged_Spear", "DesertPack_Fireball",
			"DesertRanged_PoisonSpit", "FinalBoss_DarkOrb_Small", "FinalBoss_DarkOrb_Medium", "FinalBoss_DarkOrb_Large" })
		{
			World.RegisterProjectilePrefab<Projectile>("Particles/" + p);
		}
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/JungleMagic_Slow");
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/CaveMagic_Orb");
		World.RegisterProjectilePrefab<HomingProjectile_Timed>("Particles/JungleBoss_Tornado");
		foreach (string p in new[] { "CaveSwarm_Blob", "DesertBoss_PoisonSpit", "Web_Ball", "Web_ParticleProjectile" })
		{
			World.RegisterProjectilePrefab<TargetedProjectile_Arcing>("Particles/" + p);
		}
		foreach (string p in new[] { "Arctic_Boss_Whirlwind", "CaveMagic_LightningShield", "Arctic_Alpha_HealthLink", "Arctic_Magic_Blizzard",
			"Arctic_Swarm_Windchill", "Arctic_Magic_Snowball_Break", "Arctic_Melee_Charge" })
		{
			World.RegisterParticlePrefab("Particles/" + p);
		}
		World.Child(World.RegisterParticlePrefab("Particles/Arctic_Magic_Snowball").gameObject, "Spin").AddComponent<Rotator>();
		World.Child(World.RegisterParticlePrefab("Particles/Jane_Obliterate").gameObject, "shockwave").AddComponent<Scaler>();
		World.Child(World.RegisterParticlePrefab("Particles/JungleMagic_Lightning").gameObject, "Bolt").AddComponent<ChildPositionJitter>();
		Resources.CreatePrefab("Particles/Laser").AddComponent<LineRenderer>();
		Resources.CreatePrefab("Particles/FinalBoss_Beam").AddComponent<LineRenderer>();
		Resources.CreatePrefab("Particles/LaserEndEffect").AddComponent<ParticleSystem>();
		Resources.CreatePrefab("Particles/FinalBoss_BeamImpact").AddComponent<ParticleSystem>();
	}

	private static void Trigger<T>(string path) where T : Collider
	{
		GameObject trigger = Resources.CreatePrefab(path);
		trigger.AddComponent<T>();
		trigger.AddComponent<Rigidbody>();
		EngineLoop.Build(() => trigger.AddComponent<AbilityTrigger>());
	}
}
