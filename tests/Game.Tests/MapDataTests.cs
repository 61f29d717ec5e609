using UnityEngine;
using Xunit;
using Container = BaseMapData.MapDataContainer;

/// <summary>
/// The realm map data (BaseMapData with JungleMapData, DesertMapData, CaveMapData, ArcticMapData and
/// DimensionalRiftData): each zone keeps one container per level, which a level load fills as the player leaves
/// (highest level reached, what lies there) and enters it (lowest level entered at, stored drops put back once); the
/// zone's boss level items are dropped on request and everything is discarded when the app pauses.
/// </summary>
public class MapDataTests : GameTest
{
	private static readonly Vector3 FarAway = new Vector3(300f, 0f, 300f);

	public MapDataTests()
	{
		World.RegisterCorePrefabs();
		// The quality profiles the desert levels apply (HD: the stand-in device has 1 GB).
		foreach (string profile in new[] { "Global/GlobalQuality", "EquipmentAndDrops/EquipmentAndDropsQuality", "Desert/DesertQuality",
			"Desert/DesertQuality_01", "Desert/DesertQuality_02" })
		{
			Resources.CreatePrefab("Quality/" + profile + "_HD").AddComponent<Quality_AssetList>();
		}
		// The drop objects LootManager pools and the meshes they lie on the ground as.
		World.RegisterDropPrefabs();
		Application.RegisterScene(Constants.LOADING_SCENE, "LoadingScene", () => new GameObject("Progress").AddComponent<UISlider>());
		Application.RegisterScene(Constants.DESERT_01, "desert_01_01", BuildLevel);
		Application.RegisterScene(Constants.DESERT_02, "desert_01_02", BuildLevel);
	}

	// Rule: leaving a level records the highest player level reached there, entering one the lowest level it
	// was entered at; each level has its own container in its zone's data, and other zones get none.
	[Fact]
	public void TravelRecordsEachLevelsLowestEntryAndHighestExitLevel()
	{
		Application.LoadLevel(Constants.DESERT_01);
		EngineLoop.RunFrames(2);
		PlayerActor player = ActorManager.Player;
		player.LevelUp();
		player.LevelUp();

		Travel(Constants.DESERT_02);
		Container desert1 = DesertMapData.Instance.GetMapDataContainer(Constants.DESERT_01);
		Container desert2 = DesertMapData.Instance.GetMapDataContainer(Constants.DESERT_02);
		Assert.Equal(3, desert1.endingLevel);
		Assert.Equal(3, desert2.beginningLevel);

		player.LevelUp();
		Travel(Constants.DESERT_01);
		Assert.Equal(4, desert2.endingLevel);
		Assert.Equal(4, desert1.beginningLevel);

		player.LevelUp();
		Travel(Constants.DESERT_02);
		Assert.Equal(5, desert1.endingLevel);
		Assert.Equal(3, desert2.beginningLevel);
		Assert.Null(JungleMapData.Instance);
		Assert.Equal(2, DesertMapData.Instance.mapDataDictionary.Count);
		AssertNoErrors();
	}

	// Rule: drops left lying in a level are stored as the player leaves it and laid down again where they lay
	// when it is next entered, once: the stored copy is cleared as it is put back, so later visits never double them.
	[Fact]
	public void DropsLeftInALevelComeBackOnTheNextVisitOnlyOnce()
	{
		Application.LoadLevel(Constants.DESERT_01);
		EngineLoop.RunFrames(2);
		InvEquipmentItem helm = LootManager.RollNewArmorItem(5, LootManager.ItemQuality.Rare, LootManager.ItemSlot.Helm);
		LootManager.SpawnLoot(new InvBaseItem[] { helm }, new uint[] { 77u }, FarAway);
		EngineLoop.RunFrame();
		Vector3 lay = Assert.Single(LootManager.GetInstance().GetLootDropArray()).position;

		Travel(Constants.DESERT_02);
		Travel(Constants.DESERT_01);
		LootManager.DroppedLootContainer loot = Assert.Single(LootManager.GetInstance().GetLootDropArray());
		Assert.Same(helm, loot.item);
		Assert.Equal(lay, loot.position);
		Assert.Equal(77u, Assert.Single(LootManager.GetInstance().GetGoldDropArray()).amount);

		Travel(Constants.DESERT_02);
		Travel(Constants.DESERT_01);
		Assert.Same(helm, Assert.Single(LootManager.GetInstance().GetLootDropArray()).item);
		Assert.Single(LootManager.GetInstance().GetGoldDropArray());
		AssertNoErrors();
	}

	// Rule: a request to clear item data drops, on the next load, the stored items and chests of the boss level
	// of the zone just left (its enemies stay, other levels keep theirs) and applies to that one load; the app
	// going to the background discards every zone's data.
	[Fact]
	public void BossItemDiscardClearsOnlyTheLeftZonesBossLevelOnceAndPauseDiscardsAll()
	{
		Application.LoadLevel(Constants.DESERT_01);
		EngineLoop.RunFrames(2);
		Travel(Constants.DESERT_02);
		Container boss = Stored(DesertMapData.Instance, Constants.DESERT_04);
		Container other = Stored(DesertMapData.Instance, Constants.DESERT_03);

		GameManager.GetInstance().ClearItemDataOnLevelLoad = true;
		Travel(Constants.DESERT_01);
		Assert.Null(boss.lootDrops);
		Assert.Null(boss.chestInfo);
		Assert.NotNull(boss.activeEnemies);
		Assert.NotNull(other.lootDrops);
		Assert.NotNull(other.chestInfo);
		Assert.False(GameManager.GetInstance().ClearItemDataOnLevelLoad);

		boss = Stored(DesertMapData.Instance, Constants.DESERT_04);
		Travel(Constants.DESERT_02);
		Assert.NotNull(boss.lootDrops);

		EngineLoop.SendApplicationPause(true);
		Assert.Empty(DesertMapData.Instance.mapDataDictionary);
		EngineLoop.SendApplicationPause(false);
		AssertNoErrors();
	}

	/// <summary>A container for level (replacing any) holding an item drop, an opened chest and an enemy.</summary>
	private static Container Stored(BaseMapData zone, int level)
	{
		Container container = new Container
		{
			lootDrops = new[] { new Container.LootDropInfo { item = LootManager.RollNewGem(5, LootManager.ItemQuality.Magic), position = FarAway } },
			chestInfo = new[] { new Container.TreasureChestInfo { uniqueId = 3, opened = true } },
			activeEnemies = new[] { new Container.ActiveEnemyInfo { name = "Melee", location = FarAway } },
		};
		zone.mapDataDictionary[level] = container;
		return container;
	}

	/// <summary>Travel as the game's level changes do it (saving, loading scene, then the level).</summary>
	private static void Travel(int level)
	{
		LevelLoader.LoadLevel(level, false);
		EngineLoop.RunFrames(4);
		Assert.Equal(level, Application.loadedLevel);
		Assert.False(GameManager.IsBusy);
	}

	/// <summary>A gameplay scene: the scene core and the LevelInitializer.</summary>
	private static void BuildLevel()
	{
		World.BuildSceneCore();
		new GameObject("LevelInitializer").AddComponent<LevelInitializer>();
	}
}
