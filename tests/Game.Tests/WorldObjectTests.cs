using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using MaterialType = BreakableObject.MaterialType;

/// <summary>
/// Things in the levels the player acts on or walks into: breakable props (BreakableObject, listed in
/// ObjectManager while on screen) that the player's attacks smash for loot, a mini-quest and the map's
/// count, and damage zones (WorldDamageParent with its WorldDamageTrigger children) that hurt the player
/// at an interval while they stand in them.
/// </summary>
public class WorldObjectTests : GameTest
{
	private const string PotPieces = "Breakables/Prefabs/Pot_Broken1";

	// Rule: an attack smashes every breakable on screen in its range once: each drops loot of about the
	// player's level (gold 2x..7x level), counts once for the smash mini-quest and the level's tally (also
	// when struck again in the same frame), and is gone from the range queries; one out of range stays whole.
	[Fact]
	public void SmashingBreakablesInRangeDropsTheirLootAndCountsEachOnce()
	{
		PlayerActor player = CreateJungleWorld();
		Vector3 at = player.transform.position;
		List<BreakableObject> near = Enumerable.Range(0, 40)
			.Select(i => Breakable(at + new Vector3(i % 8 - 4f, 0f, i / 8 - 2f), MaterialType.CLAY, PotPieces)).ToList();
		BreakableObject far = Breakable(at + new Vector3(30f, 0f, 0f), MaterialType.WOOD, PotPieces);

		// What an area ability does (e.g. Whirlwind, Obliterate).
		player.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(at, 10f));

		Assert.All(near, b => Assert.False(b.wholeObject.activeSelf));
		Assert.True(far.wholeObject.activeSelf);
		Assert.Equal(40, SmashProgress());
		Assert.Equal(40, GameManager.GetCurrentMapDataContainer().breakablesBroken);
		Assert.Empty(ObjectManager.GetInstance().GetAllBreakablesInRange(at, 10f));
		Assert.Same(far, Assert.Single(ObjectManager.GetInstance().GetAllBreakablesInRange(far.transform.position, 1f)));

		int min = Constants.GetEnemyMinLevel(), max = Constants.GetEnemyMaxLevel();
		LootManager.DroppedGoldContainer[] gold = LootManager.GetInstance().GetGoldDropArray();
		Assert.NotEmpty(gold);
		Assert.All(gold, g => Assert.InRange(g.amount, (uint)(2 * min), (uint)(7 * max - 1)));
		Assert.All(LootManager.GetInstance().GetLootDropArray(), l => Assert.InRange(l.item.itemLevel, min, max));

		// Struck again in the same frame (several projectiles of one volley): counted once.
		player.SmashBreakables(near.ToArray());
		Assert.Equal(40, SmashProgress());
		Assert.Equal(40, GameManager.GetCurrentMapDataContainer().breakablesBroken);
		AssertNoErrors();
	}

	// Rule: only a breakable on screen can be hit by area attacks; leaving the screen takes it out of
	// the queries, and a smashed one never comes back into them.
	[Fact]
	public void OnlyBreakablesOnScreenAreInReachAndASmashedOneNeverReturns()
	{
		PlayerActor player = CreateJungleWorld();
		Vector3 at = player.transform.position + Vector3.forward;
		BreakableObject pot = Breakable(at, MaterialType.METAL, PotPieces, false);
		ObjectManager objects = ObjectManager.GetInstance();
		Assert.Empty(objects.GetAllBreakablesInRange(at, 5f));

		pot.SendMessage("OnBecameVisible");
		pot.SendMessage("OnBecameVisible");
		Assert.Same(pot, Assert.Single(objects.GetAllBreakablesInLineOfSight(player.transform.position, Vector3.forward, 0.5f, 5f)));
		pot.SendMessage("OnBecameInvisible");
		Assert.Empty(objects.GetAllBreakablesInRange(at, 5f));

		pot.SendMessage("OnBecameVisible");
		player.SmashBreakable(pot);
		pot.SendMessage("OnBecameInvisible");
		pot.SendMessage("OnBecameVisible");
		Assert.Empty(objects.GetAllBreakablesInRange(at, 5f));
		AssertNoErrors();
	}

	// Rule: with breakable physics (a device with 512 MB or more) the prop turns into its broken pieces,
	// which are frozen after 1 s, sink 8 units during seconds 4..8 and are then removed.
	[Fact]
	public void BrokenPiecesFreezeThenSinkAndAreRemoved()
	{
		PlayerActor player = CreateJungleWorld();
		Assert.True(Constants.USE_BREAKABLE_PHYSICS);
		Vector3 at = player.transform.position + new Vector3(2f, 0f, 0f);
		BreakableObject pot = Breakable(at, MaterialType.CLAY, PotPieces);

		player.SmashBreakable(pot);
		EngineLoop.RunFrame();
		Assert.False(pot);
		Transform broken = BrokeParent().GetChild(0);
		Assert.Equal(at, broken.position);
		Rigidbody[] bodies = broken.GetComponentsInChildren<Rigidbody>();
		Assert.All(bodies, b => Assert.True(b.velocity.magnitude > 0f && !b.isKinematic, "the pieces are blown apart"));

		EngineLoop.RunFor(1.1f);
		Assert.All(bodies, b => Assert.True(b.isKinematic && !b.useGravity));
		Assert.All(broken.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));

		EngineLoop.RunFor(5f);
		Assert.InRange(broken.position.y, at.y - 6f, at.y - 2f);
		EngineLoop.RunFor(2.1f);
		Assert.Null(BrokeParent());
		AssertNoErrors();
	}

	// Rule: without breakable physics the prop is replaced at once by the effect of its material, picked by
	// the broken prefab's name (wood crate 3, wood "..1" 1; clay "..2" 2, other clay 3; metal crate 1, metal
	// "..1" 2), played at its epicentre.
	[Fact]
	public void WithoutPhysicsEachMaterialShowsTheEffectItsPrefabNamePicks()
	{
		PlayerActor player = CreateJungleWorld();
		Constants.USE_BREAKABLE_PHYSICS = false;
		var cases = new (MaterialType material, string broken, string effect)[]
		{
			(MaterialType.WOOD, "Breakables/Crate_Broken", "Wood_03"),
			(MaterialType.WOOD, "Breakables/Barrel_Broken1", "Wood_01"),
			(MaterialType.CLAY, "Breakables/Vase_Broken2", "Ceramic_02"),
			(MaterialType.CLAY, "Breakables/Vase_Broken4", "Ceramic_03"),
			(MaterialType.METAL, "Breakables/MetalCrate_Broken", "Metal_01"),
			(MaterialType.METAL, "Breakables/Urn_Broken1", "Metal_02"),
		};
		foreach (var c in cases)
		{
			World.RegisterParticlePrefab("Particles/Breakable_" + c.effect);
		}

		for (int i = 0; i < cases.Length; i++)
		{
			BreakableObject prop = Breakable(player.transform.position + new Vector3(i, 0f, 0f), cases[i].material, cases[i].broken);
			prop.epicenter.position += Vector3.up;
			player.SmashBreakable(prop);
			EngineLoop.RunFrame();
			Assert.False(prop);
			ReuseableParticle effect = ((ReuseableParticle[])Object.FindObjectsOfType(typeof(ReuseableParticle)))
				.Single(p => p.transform.position == player.transform.position + new Vector3(i, 1f, 0f));
			Assert.StartsWith("Breakable_" + cases[i].effect, effect.name);
		}
		Assert.Equal(cases.Length, GameManager.GetCurrentMapDataContainer().breakablesBroken);
		AssertNoErrors();
	}

	// Rule: standing in a damage zone hurts the player by its share of max health each interval (the first
	// hit one interval after entering), also while inside two of its overlapping triggers and after leaving
	// only one; leaving the last trigger stops it.
	[Fact]
	public void DamageZoneHurtsEachIntervalUntilThePlayerLeavesItsLastTrigger()
	{
		PlayerActor player = CreateJungleWorld();
		List<int> hits = CountHits(player);
		Vector3 a = player.transform.position + new Vector3(20f, 0f, 0f), b = a + new Vector3(3f, 0f, 0f);
		DamageZone(10f, true, 1f, a, b);
		EngineLoop.RunFrame();

		player.transform.position = a;
		EngineLoop.RunFor(0.9f);
		Assert.Empty(hits);
		EngineLoop.RunFor(0.2f);
		int share = Mathf.RoundToInt(0.1f * player.Stats.MaxHealth);
		Assert.Equal(new[] { share }, hits);

		player.transform.position = a + new Vector3(1.5f, 0f, 0f);
		EngineLoop.RunFor(0.5f);
		player.transform.position = b;
		EngineLoop.RunFor(1.5f);
		Assert.Equal(3, hits.Count);

		player.transform.position = b + new Vector3(10f, 0f, 0f);
		EngineLoop.RunFor(3f);
		Assert.Equal(3, hits.Count);
		AssertNoErrors();
	}

	// Rule: leaving a zone holds the time to the next hit and re-entering resumes it (no hit on entry, no
	// fresh interval); other actors' colliders in the zone do nothing.
	[Fact]
	public void ReenteringADamageZoneResumesTheHeldIntervalAndOthersAreIgnored()
	{
		PlayerActor player = CreateJungleWorld();
		List<int> hits = CountHits(player);
		Vector3 zone = player.transform.position + new Vector3(20f, 0f, 0f);
		DamageZone(7f, false, 2f, zone);
		GameObject other = new GameObject("Enemy");
		other.AddComponent<SphereCollider>();
		other.AddComponent<Rigidbody>().isKinematic = true;
		other.transform.position = zone;
		EngineLoop.RunFrame();

		player.transform.position = zone;
		EngineLoop.RunFor(2.5f);
		Assert.Equal(new[] { 7 }, hits);
		player.transform.position = zone + new Vector3(10f, 0f, 0f);
		EngineLoop.RunFor(5f);
		player.transform.position = zone;
		EngineLoop.RunFor(1.3f);
		Assert.Single(hits);
		EngineLoop.RunFor(0.4f);
		Assert.Equal(new[] { 7, 7 }, hits);
		AssertNoErrors();
	}

	/// <summary>A damage zone as a level holds it: the parent with its settings and, under it, trigger boxes
	/// (4 units wide) carrying WorldDamageTrigger.</summary>
	private static WorldDamageParent DamageZone(float damage, bool percent, float interval, params Vector3[] triggers)
	{
		WorldDamageParent zone = null;
		EngineLoop.Build(() =>
		{
			zone = new GameObject("DamageZone").AddComponent<WorldDamageParent>();
			zone.uniqueID = "thorns";
			zone.damageType = BaseAbility.DmgType.UNMITIGATABLE;
			zone.damage = damage;
			zone.damageIsPercent = percent;
			zone.damageInterval = interval;
			foreach (Vector3 at in triggers)
			{
				GameObject trigger = World.Child(zone.gameObject, "Trigger");
				trigger.transform.position = at;
				BoxCollider box = trigger.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(4f, 4f, 4f);
				trigger.AddComponent<WorldDamageTrigger>();
			}
		});
		return zone;
	}

	/// <summary>The player's body as physics sees it (a kinematic body with a collider), and the damage it takes.</summary>
	private static List<int> CountHits(PlayerActor player)
	{
		player.gameObject.AddComponent<SphereCollider>();
		player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		List<int> hits = new List<int>();
		player.onDamageReceivedEvent += (ref int dmg, bool crit) => hits.Add(dmg);
		return hits;
	}

	/// <summary>A breakable prop as a level holds it: the whole mesh, the epicentre, a NavMeshAgent child;
	/// by default on screen (the renderer's OnBecameVisible).</summary>
	private static BreakableObject Breakable(Vector3 position, MaterialType material, string broken, bool visible = true)
	{
		GameObject go = new GameObject("Breakable");
		World.Child(go, "NavObstacle").AddComponent<NavMeshAgent>();
		BreakableObject breakable = World.AutoWire<BreakableObject>(go);
		go.transform.position = position;
		breakable.wholeObject.AddComponent<MeshRenderer>();
		breakable.materialType = material;
		breakable.brokenPrefabReference = broken;
		if (visible)
		{
			breakable.SendMessage("OnBecameVisible");
		}
		return breakable;
	}

	private static Transform BrokeParent()
	{
		return ((Transform[])Object.FindObjectsOfType(typeof(Transform))).SingleOrDefault(t => t.name == "BrokeParent");
	}

	private static int SmashProgress()
	{
		return MiniQuestManager.GetMiniQuestsToSave().Single(q => q.name == "janeSmash_rank1").progress;
	}

	/// <summary>The core world in the first jungle level after its load (map data made), with GameManager
	/// ticking, the drop prefabs and the pot's broken pieces (three rigid, collidable shards).</summary>
	private static PlayerActor CreateJungleWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		World.RegisterDropPrefabs();
		GameObject pieces = Resources.CreatePrefab(PotPieces);
		for (int i = 0; i < 3; i++)
		{
			GameObject shard = World.Child(pieces, "Shard" + i);
			shard.transform.localPosition = new Vector3(0.3f * (i - 1), 0.3f, 0f);
			shard.AddComponent<Rigidbody>().isKinematic = true;
			shard.AddComponent<BoxCollider>();
			shard.AddComponent<MeshRenderer>();
		}
		PlayerActor player = World.CreateCoreWorld();
		GameManager.PostLevelLoad();
		GameManager.CreateInstance();
		return player;
	}
}
