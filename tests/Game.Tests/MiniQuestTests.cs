using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Mini-quests: MiniQuestManager counts the player's deeds toward ranked side tasks, the
/// HUD flags a finished one, a widget of the mini-quest menu pays its gold once, and progress is saved.
/// </summary>
public class MiniQuestTests : GameTest
{
	private const string MenuPath = "GUI/Menus/MiniQuests/MiniQuestMenu";
	private const string WidgetPath = "GUI/Menus/MiniQuests/MiniQuestWidget";

	// Rule: the tenth elite kill completes "eliter_rank1" and flags the HUD; claiming it in the menu
	// pays its 1000 gold once and saves it as claimed.
	[Fact]
	public void TenEliteKillsCompleteTheTaskWhichTheMenuPaysOnce()
	{
		PlayerActor player = BuildWorld();
		Enemy elite = SpawnEnemy(Enemy.EnemyType.Melee, Enemy.EnemyDifficulty.Elite);
		for (int i = 0; i < 9; i++)
		{
			player.OnEnemyKilled(elite);
		}
		Assert.False(MiniQuestManager.MiniQuestIsComplete("eliter_rank1"));
		player.OnEnemyKilled(elite);
		Assert.True(MiniQuestManager.MiniQuestIsComplete("eliter_rank1"));
		Assert.True(MiniQuestManager.AnyMiniQuestsCompletedAndNotClaimed());
		Assert.True(InterfaceManager.GetInstance().HUD.miniQuestNewParent.activeSelf);

		uint gold = player.GetGold();
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.MiniQuest);
		MiniQuestWidget widget = Object.FindObjectsOfType(typeof(MiniQuestWidget)).Cast<MiniQuestWidget>()
			.Single(w => w.titleLabel.text == "miniQuest_name_5");
		Assert.True(widget.instructionLabel.enabled);
		widget.SendMessage("Claim");
		widget.SendMessage("Claim");
		Assert.Equal(gold + 1000u, player.GetGold());
		Assert.True(MiniQuestManager.MiniQuestIsCompleteAndClaimed("eliter_rank1"));
		Assert.True(widget.completedLabel.enabled);
		DataPack_Stats.MiniQuestContainer saved = MiniQuestManager.GetMiniQuestsToSave().Single(q => q.name == "eliter_rank1");
		Assert.Equal(MiniQuest.Status.CLAIMED, saved.currentStatus);
		AssertNoErrors();
	}

	// Rule: a boss task counts a kill only on the difficulty of its current rank (rank 0 = NORMAL).
	[Fact]
	public void BossKillCountsOnlyOnTheDifficultyOfTheTasksRank()
	{
		PlayerActor player = BuildWorld();
		Enemy boss = SpawnEnemy(Enemy.EnemyType.JungleBoss, Enemy.EnemyDifficulty.Boss);

		Constants.gameDifficulty = Constants.Difficulty.HARD;
		player.OnEnemyKilled(boss);
		Assert.False(MiniQuestManager.MiniQuestIsComplete("overthrowTheEmperor"));

		Constants.gameDifficulty = Constants.Difficulty.NORMAL;
		player.OnEnemyKilled(boss);
		Assert.True(MiniQuestManager.MiniQuestIsComplete("overthrowTheEmperor"));
		AssertNoErrors();
	}

	// Rule: progress is saved and restored in a new session: a finished, unclaimed task flags the HUD at
	// load, and the handlers are bound once (one kill counts one).
	[Fact]
	public void SavedProgressComesBackAndFlagsTheHudOnce()
	{
		PlayerActor player = BuildWorld();
		Enemy elite = SpawnEnemy(Enemy.EnemyType.Melee, Enemy.EnemyDifficulty.Elite);
		for (int i = 0; i < 10; i++)
		{
			player.OnEnemyKilled(elite);
		}
		SaveData.Save(false, false);

		NewSession();
		SaveData.LoadFromLocal();
		player = BuildWorld();
		Assert.True(MiniQuestManager.MiniQuestIsComplete("eliter_rank1"));
		Assert.False(MiniQuestManager.MiniQuestIsCompleteAndClaimed("eliter_rank1"));
		Assert.True(InterfaceManager.GetInstance().HUD.miniQuestNewParent.activeSelf);

		MiniQuestManager.Initialize();
		player.OnEnemyKilled(SpawnEnemy(Enemy.EnemyType.Melee, Enemy.EnemyDifficulty.Normal));
		Assert.Equal(1, MiniQuestManager.GetMiniQuestsToSave().Single(q => q.name == "over9000_rank1").progress);
		Assert.Equal(10, MiniQuestManager.GetMiniQuestsToSave().Single(q => q.name == "eliter_rank2").progress);
		AssertNoErrors();
	}

	/// <summary>A jungle level with the core world and the mini-quest menu and widget prefabs.</summary>
	private static PlayerActor BuildWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		World.RegisterMenuPrefab<MiniQuestMenu>(MenuPath);
		World.AutoWire<MiniQuestWidget>(Resources.CreatePrefab(WidgetPath));
		return World.CreateCoreWorld();
	}

	/// <summary>An enemy of that type and difficulty, spawned from a jungle melee prefab by ActorFactory.</summary>
	private static Enemy SpawnEnemy(Enemy.EnemyType type, Enemy.EnemyDifficulty difficulty)
	{
		if (!World.IsRegistered("Test/Enemy"))
		{
			GameObject prefab = Resources.CreatePrefab("Test/Enemy");
			World.AutoWire<MeleeEnemy_Jungle_Melee>(prefab);
			World.Child(prefab, "Model").AddComponent<Animation>();
		}
		return ActorFactory.SpawnEnemy(1, Resources.Load("Test/Enemy"), type, difficulty, new Vector3(2f, 0f, 0f));
	}
}
