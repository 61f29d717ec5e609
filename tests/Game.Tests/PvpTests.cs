using System.Linq;
using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// PvP arena: the arena menu rolls a random opponent (PlayerEnemy) near the player's level,
/// BeginMatch hands it to ArenaManager and loads the arena, where ArenaManager spawns it and decides
/// the match when either fighter dies.
/// </summary>
public class PvpTests : GameTest
{

	// Rule: the menu's roll gives an opponent within one level of the player; BeginMatch makes the next
	// arena a PvP match against exactly that opponent and loads it.
	[Fact]
	public void TheArenaMenuRollsAnOpponentAndBeginMatchLoadsTheArenaAgainstIt()
	{
		PlayerActor player = BuildLevel(Constants.TOWN_SCENE, "town_01_01");
		player.AddXP(player.GetXpToNextLevel(), 1);
		World.AutoWire<PaperDoll>(World.RegisterMenuPrefab<PvpArenaMenu>("GUI/Menus/PvpArena/pvpArenaMenu").paperDoll.gameObject);
		InterfaceManager ui = InterfaceManager.GetInstance();
		ui.PushMenu(MenuType.PvpArena);
		PvpArenaMenu menu = ui.pvpArenaMenu;
		EngineLoop.RunFrames(2);
		Assert.Equal("ROLLING NEW OPPONENT...", menu.statsLabel.text);
		EngineLoop.RunFrames(80);
		Assert.NotEqual("ROLLING NEW OPPONENT...", menu.statsLabel.text);

		Application.RegisterScene(Constants.PVP_ARENA, "pvpArena", () => World.BuildSceneCore());
		menu.SendMessage("BeginMatch");
		Assert.Equal(0, ui.numActiveMenus);
		PlayerEnemy.PlayerEnemyDataContainer opponent = ArenaManager.pvpOpponentData;
		Assert.InRange(opponent.level, 1, 3);
		EngineLoop.RunFrames(5);
		Assert.Equal("pvpArena", Application.loadedLevelName);

		// The arena scene's own objects start: the match is against the opponent rolled in the menu.
		World.InitializeCoreManagers();
		BuildArena();
		EngineLoop.RunFrame();
		PlayerEnemy enemy = (PlayerEnemy)Object.FindObjectOfType(typeof(PlayerEnemy));
		Assert.Equal(opponent.level, enemy.Stats.CurrentLevel);
		Assert.False(ArenaManager.matchIsOver);
		AssertNoErrors();
	}

	// Rule: killing the opponent wins the match and, after the end banner, the end-of-match menu shows
	// the win.
	[Fact]
	public void KillingTheOpponentWinsTheMatch()
	{
		PlayerActor player = StartMatch();
		PlayerEnemy enemy = (PlayerEnemy)Object.FindObjectOfType(typeof(PlayerEnemy));

		enemy.TakeDamage(player, 100000, BaseAbility.DmgType.UNMITIGATABLE, false);
		Assert.True(enemy.IsDead());
		EngineLoop.RunFrame();
		Assert.True(ArenaManager.matchIsOver);
		Assert.True(ArenaManager.matchWon);

		EngineLoop.RunFor(7f);
		InterfaceManager ui = InterfaceManager.GetInstance();
		Assert.Equal(MenuType.PvpArenaEndMatch, ui.currentMenuType);
		Assert.Equal("[00FF00]YOU WON[-]", ui.pvpArenaEndMatchMenu.victoryLabel.text);
		AssertNoErrors();
	}

	// Rule: in the arena the player takes damage scaled by PVP_DAMAGE_COEFFICIENT (0.55 at level 1); a
	// player who dies first loses, and no death menu opens there.
	[Fact]
	public void PlayerDamageIsScaledAndDyingFirstLosesWithoutTheDeathMenu()
	{
		PlayerActor player = StartMatch();

		int health = player.GetCurrentHealth();
		Assert.Equal(11, player.TakeDamage(null, 20, BaseAbility.DmgType.UNMITIGATABLE));
		Assert.Equal(health - 11, player.GetCurrentHealth());

		player.TakeDamage(null, 100000, BaseAbility.DmgType.UNMITIGATABLE);
		EngineLoop.RunFrame();
		Assert.True(ArenaManager.matchIsOver);
		Assert.False(ArenaManager.matchWon);
		Assert.NotEqual(MenuType.Death, InterfaceManager.GetInstance().currentMenuType);
		AssertNoErrors();
	}

	// Rule: a random opponent is within one level of the player, clamped to 1..40, wears every weapon
	// and armour slot, and has each gem in a socket of its type (or a prismatic gem).
	[Fact]
	public void RandomOpponentsAreNearThePlayersLevelFullyGearedAndSocketedByType()
	{
		World.EnterLevel(Constants.TOWN_SCENE, "town_01_01");
		World.CreateCoreWorld();
		foreach (int level in new[] { 1, 1, 10, 10, 40, 40 })
		{
			PlayerEnemy.PlayerEnemyDataContainer data = PlayerEnemy.GetRandomOpponent(level);
			Assert.InRange(data.level, Mathf.Max(1, level - 1), Mathf.Min(40, level + 1));
			InvEquipmentItem[] gear = { data.mainHand, data.helm, data.chest, data.gloves, data.legs, data.boots };
			Assert.All(gear, Assert.NotNull);
			Assert.True(data.offHand != null || data.mainHand.RequiresTwoHands());
			foreach (InvEquipmentItem.Socket socket in gear.Concat(new InvEquipmentItem[] { data.offHand }).Where(i => i != null && i.sockets != null).SelectMany(i => i.sockets))
			{
				if (socket.socketedGem != null)
				{
					Assert.True(socket.socketedGem.socketType == socket.socketType || socket.socketedGem.isPrismatic);
				}
			}
		}
		AssertNoErrors();
	}

	/// <summary>A level-1 player in the PvP arena against a random opponent, the match started (GameManager ticking).</summary>
	private static PlayerActor StartMatch()
	{
		PlayerActor player = BuildLevel(Constants.PVP_ARENA, "pvpArena");
		ArenaManager.SetAsPvpMatch();
		ArenaManager.SetOpponent(PlayerEnemy.GetRandomOpponent(1));
		BuildArena();
		GameManager.CreateInstance();
		EngineLoop.RunFrame();
		return player;
	}

	/// <summary>The level with the core world and the PvP prefabs: opponent, notification label, end menu.</summary>
	private static PlayerActor BuildLevel(int levelId, string name)
	{
		World.EnterLevel(levelId, name);
		World.RegisterGearMeshes();
		World.RegisterPvpPrefabs();
		return World.CreateCoreWorld();
	}

	/// <summary>What the arena scene holds: the ArenaManager and the opponent's spawn point (they start next frame).</summary>
	private static void BuildArena()
	{
		new GameObject("ArenaManager").AddComponent<ArenaManager>();
		GameObject spawn = new GameObject("PlayerEnemySpawn");
		spawn.transform.position = new Vector3(5f, 0f, 0f);
		spawn.AddComponent<SpawnPlayerEnemyMessenger>();
	}
}
