using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using DmgType = BaseAbility.DmgType;
using ItemQuality = LootManager.ItemQuality;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Arena: the arena master's menu sells entry to a wave for gold and gem chests for arena points; in
/// the arena each wave spawns after a lead-in, and once all of it is dead the player gets 5 points per wave
/// number and the next wave follows.
/// </summary>
public class ArenaTests : GameTest
{
	private const string ArenaName = "arenaTest";

	public ArenaTests()
	{
		// The jungle enemies of waves 1 to 4: the types the wave table rolls, and the pack an alpha brings.
		RegisterEnemy<RangedEnemy_Jungle_Ranged>("Ranged");
		RegisterEnemy<MeleeEnemy_Jungle_Melee>("Melee");
		RegisterEnemy<RangedEnemy_Jungle_Magic>("Magic");
		RegisterEnemy<MeleeEnemy_Jungle_Alpha>("Alpha");
		RegisterEnemy<MeleeEnemy_Jungle_Pack>("Pack");
		RegisterEnemy<MeleeEnemy_Jungle_Swarm>("Swarm");
		World.AutoWire<Arena_WaveCompleteMessage>(Resources.CreatePrefab("GUI/Arenas/WaveCompleteMessage"));
		World.RegisterMenuPrefab<ArenaMenu>("GUI/Menus/ArenaMenu/ArenaMenu");
		World.AutoWire<ArenaMenuWidget_Level>(Resources.CreatePrefab("GUI/Menus/ArenaMenu/ArenaWidget_Arena"));
		World.AutoWire<ArenaMenuWidget_Reward>(Resources.CreatePrefab("GUI/Menus/ArenaMenu/ArenaWidget_Reward"));
	}

	// A wave spawns 7 s after it begins; it ends only with its last enemy (an alpha counts with its pack), pays
	// 5 points per wave number, records the best wave, and 5.41 s later the next wave begins.
	[Fact]
	public void ClearingAWavePaysPointsAndStartsTheNextWave()
	{
		World.EnterLevel(Constants.ARENA, ArenaName, BuildArena);
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		Assert.Equal(1, ArenaManager.waveNum);
		EngineLoop.RunFrames(414); // 6.9 s at 60 frames a second
		Assert.Empty(LiveEnemies());

		EngineLoop.RunFrames(12); // 7.1 s
		List<Enemy> wave = LiveEnemies();
		Assert.True(wave.Count >= 2, "wave 1 has two entries");
		foreach (Enemy enemy in wave.Skip(1))
		{
			enemy.TakeDamage(player, enemy.GetCurrentHealth(), DmgType.UNMITIGATABLE);
		}
		EngineLoop.RunFrame();
		Assert.Equal(0u, player.GetArenaPoints());

		wave[0].TakeDamage(player, wave[0].GetCurrentHealth(), DmgType.UNMITIGATABLE);
		EngineLoop.RunFrame();
		Assert.Equal(5u, player.GetArenaPoints());
		Assert.Equal(1, player.highestArenaWave);
		Assert.Equal(1, ArenaManager.waveNum);

		EngineLoop.RunFrames(330); // 5.5 s
		Assert.Equal(2, ArenaManager.waveNum);
		AssertNoErrors();
	}

	// Entry to a wave costs gold: without enough nothing happens but a notice; with enough the gold is taken and
	// the arena starts at that wave, whatever wave an earlier run ended on.
	[Fact]
	public void BuyingWaveEntryTakesTheGoldAndStartsTheArenaAtThatWave()
	{
		PlayerActor player = Town();
		ArenaManager.waveNum = 37;
		ArenaMenu menu = OpenArenaMenu();
		ArenaMenuWidget_Level wave1 = menu.table.GetComponentInChildren<ArenaMenuWidget_Level>();

		wave1.SendMessage("Buy");
		Assert.False(InterfaceManager.GetInstance().confirmationMenu.isOpen);
		CloseNotice("informative4");
		Assert.Equal(Constants.TOWN_SCENE, Application.loadedLevel);

		player.AddGold(150u);
		wave1.SendMessage("Buy");
		InterfaceManager.GetInstance().confirmationMenu.SendMessage("Confirm");
		Assert.Equal(50u, player.GetGold());
		EngineLoop.RunFrames(4);

		Assert.Equal(ArenaName, Application.loadedLevelName);
		Assert.Same(player, ActorManager.Player);
		Assert.Equal(1, ArenaManager.waveNum);
		AssertNoErrors();
	}

	// A gem chest costs arena points only when the gem can be stored: too few points or a full gem storage give
	// a notice and keep the points; otherwise the points go and a gem of the chest's quality is stored.
	[Fact]
	public void RewardChestCostsPointsOnlyWhenItsGemIsStored()
	{
		PlayerActor player = Town();
		ArenaMenu menu = OpenArenaMenu();
		menu.SendMessage("Reward", true);
		ArenaMenuWidget_Reward magic = menu.table.GetComponentsInChildren<ArenaMenuWidget_Reward>().Single(w => w.titleLabel.text == "Magic Chest");

		magic.SendMessage("Buy");
		Assert.False(InterfaceManager.GetInstance().confirmationMenu.isOpen);
		CloseNotice("informative5");

		player.AddArenaPoints(15u);
		magic.SendMessage("Buy");
		Confirm();
		Assert.Equal(5u, player.GetArenaPoints());
		Assert.Equal(ItemQuality.Magic, Assert.Single(player.storage.GetGemStorage()).quality);

		player.AddArenaPoints(10u);
		while (player.storage.HasRoomInGemStorage())
		{
			player.storage.AddGem(LootManager.RollNewGem(1, ItemQuality.Common, LootManager.SocketType.None));
		}
		magic.SendMessage("Buy");
		Confirm();
		Assert.Equal(15u, player.GetArenaPoints());
		CloseNotice("informative3");
		AssertNoErrors();
	}

	private static void RegisterEnemy<T>(string type) where T : Enemy
	{
		GameObject prefab = Resources.CreatePrefab("Characters/Jungle/Prefabs/" + type);
		World.AutoWire<T>(prefab);
		World.Child(prefab, "Model").AddComponent<Animation>();
	}

	/// <summary>The arena scene: the scene core and the ArenaManager with its five spawn points.</summary>
	private static void BuildArena()
	{
		World.BuildSceneCore();
		ArenaManager arena = new GameObject("ArenaManager").AddComponent<ArenaManager>();
		arena.arenaSpawnPoints = new ArenaSpawnMessenger[5];
		for (int i = 0; i < 5; i++)
		{
			arena.arenaSpawnPoints[i] = World.Child(arena.gameObject, "Spawn" + i).AddComponent<ArenaSpawnMessenger>();
			arena.arenaSpawnPoints[i].transform.position = new Vector3(8f * i - 16f, 0f, 12f);
		}
	}

	/// <summary>The player in town with the game running, and the arena level (and the loading scene and quality
	/// profiles on the way there) registered for the travel.</summary>
	private static PlayerActor Town()
	{
		World.EnterLevel(Constants.TOWN_SCENE, "town_01_01");
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		Application.RegisterScene(Constants.LOADING_SCENE, "LoadingScene", () => new GameObject("Progress").AddComponent<UISlider>());
		Application.RegisterScene(Constants.ARENA, ArenaName, () =>
		{
			BuildArena();
			new GameObject("LevelInitializer").AddComponent<LevelInitializer>();
		});
		foreach (string profile in new[] { "Global/GlobalQuality", "EquipmentAndDrops/EquipmentAndDropsQuality", "Jungle/JungleQuality",
			"Arena/ArenaQuality", "Jungle/JungleQuality_04" })
		{
			Resources.CreatePrefab("Quality/" + profile + "_HD").AddComponent<Quality_AssetList>();
		}
		return player;
	}

	private static ArenaMenu OpenArenaMenu()
	{
		InterfaceManager.GetInstance().PushMenu(MenuType.Arena);
		ArenaMenu menu = InterfaceManager.GetInstance().arenaMenu;
		Assert.True(menu.isOpen);
		return menu;
	}

	private static void Confirm()
	{
		InterfaceManager.GetInstance().confirmationMenu.SendMessage("Confirm");
		EngineLoop.RunFrames(90);
	}

	/// <summary>Checks the notice shown and closes it, as its button does.</summary>
	private static void CloseNotice(string key)
	{
		InformativeMenu notice = InterfaceManager.GetInstance().informativeMenu;
		Assert.True(notice.isOpen);
		Assert.Equal(key, notice.bodyLabel.text);
		notice.SendMessage("Close");
		EngineLoop.RunFrames(90);
	}

	private static List<Enemy> LiveEnemies()
	{
		return Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().Where(e => !e.IsDead()).ToList();
	}
}
