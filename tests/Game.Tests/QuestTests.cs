using UnityEngine;
using Xunit;
using Objective = QuestManager.QuestObjective;

/// <summary>
/// Quests: QuestManager's objective chain, its checkpoints per difficulty, scene
/// triggers and the cut scenes that hand one objective on to the next.
/// </summary>
public class QuestTests : GameTest
{
	/// <summary>Level levelId with the given cut scenes in it, the core world and the cut scene HUD prefab.</summary>
	private static PlayerActor BuildLevel(int levelId, string name, params string[] cutScenes)
	{
		if (!World.IsRegistered("GUI/CutScenes/CutSceneHUD"))
		{
			World.AutoWire<CutSceneHeadsUpDisplay>(Resources.CreatePrefab("GUI/CutScenes/CutSceneHUD"));
		}
		World.EnterLevel(levelId, name, () =>
		{
			foreach (string id in cutScenes)
			{
				new GameObject(id).AddComponent<CutScene>().id = id;
			}
		});
		return World.CreateCoreWorld();
	}

	// Rule: a pass-through objective completes itself and begins the next one, whose checkpoint and
	// prompt are kept; the next town load plays its cut scene, and when that ends the chain moves on.
	[Fact]
	public void PassThroughObjectiveHandsOnAndTheTownLoadPlaysTheCutSceneThatContinuesTheChain()
	{
		BuildLevel(Constants.JUNGLE_01, "jungle_01_01");
		QuestManager.BeginObjective(Objective.TALK_TO_NEZNARF_04);
		Assert.Equal(Objective.ENTER_JUNGLE_LVL_01_02, QuestManager.currentQuestObjective);
		Assert.Equal(Objective.TALK_TO_NEZNARF_04, QuestManager.previousObjective);
		Assert.Equal(Objective.ENTER_JUNGLE_LVL_01_02, QuestManager.checkpointObjective_normal);
		Assert.Equal("questPrompt19", QuestManager.currentQuestText);

		// What a level load does: the town scene comes up with its managers, then PostLevelLoad.
		BuildLevel(Constants.TOWN_SCENE, "town_01_01", "TalkToNeznarf_03_Setup", "EnterJungle_01_02");
		GameManager.PostLevelLoad();
		Assert.True(CutSceneManager.HasActiveCutScene);

		GameManager.CreateInstance();
		EngineLoop.RunFrames(5);
		Assert.False(CutSceneManager.HasActiveCutScene);
		Assert.Equal(Objective.FIND_PLANT, QuestManager.currentQuestObjective);
		Assert.Equal(Objective.FIND_PLANT, QuestManager.checkpointObjective_normal);
		Assert.Equal("questPrompt21", QuestManager.currentQuestText);
		AssertNoErrors();
	}

	// Rule: a quest trigger acts only while its objective is current, and checkpoints are kept per
	// difficulty (HARD leaves the NORMAL one alone).
	[Fact]
	public void TriggerCompletesOnlyItsOwnObjectiveAndHardKeepsItsOwnCheckpoint()
	{
		PlayerActor player = BuildLevel(Constants.JUNGLE_04, "jungle_01_04", "ApproachJungleBoss_End");
		Objective normal = QuestManager.checkpointObjective_normal;
		Constants.gameDifficulty = Constants.Difficulty.HARD;
		QuestManager.BeginObjective(Objective.APPROACH_JUNGLE_BOSS);
		Assert.Equal(Objective.APPROACH_JUNGLE_BOSS, QuestManager.checkpointObjective_hard);
		Assert.Equal(normal, QuestManager.checkpointObjective_normal);

		QuestTrigger other = Trigger(Objective.KILL_JUNGLE_BOSS);
		QuestTrigger boss = Trigger(Objective.APPROACH_JUNGLE_BOSS);
		other.SendMessage("OnTriggerEnter", player.collider);
		Assert.False(CutSceneManager.HasActiveCutScene);
		Assert.True(other);

		boss.SendMessage("OnTriggerEnter", player.collider);
		Assert.True(CutSceneManager.HasActiveCutScene);
		GameManager.CreateInstance();
		EngineLoop.RunFrames(3);
		Assert.False(boss);
		Assert.Equal(Objective.KILL_JUNGLE_BOSS, QuestManager.currentQuestObjective);
		Assert.Equal("questPrompt39", QuestManager.currentQuestText);
		AssertNoErrors();
	}

	// Rule: the item pickup tutorial needs a gem AND a piece of equipment in storage before it moves on.
	[Fact]
	public void PickupObjectiveWaitsForBothAGemAndEquipment()
	{
		// The next objective points at the character portrait with the highlight arrow.
		World.Child(Resources.CreatePrefab("GUI/HighlightArrow"), "Sprite").AddComponent<UISprite>();
		PlayerActor player = BuildLevel(Constants.JUNGLE_01, "jungle_01_01");
		QuestManager.BeginObjective(Objective.PICKUP_ITEMS);
		Assert.True(LootManager.canPickupLoot);

		player.PickUpItem(LootManager.RollNewGem(1, LootManager.ItemQuality.Common), false);
		Assert.Equal(Objective.PICKUP_ITEMS, QuestManager.currentQuestObjective);

		player.PickUpItem(LootManager.RollNewArmorItem(1, LootManager.ItemQuality.Magic, LootManager.ItemSlot.Chest), false);
		Assert.Equal(Objective.OPEN_MAIN_MENU, QuestManager.currentQuestObjective);
		Assert.Equal(Objective.OPEN_MAIN_MENU, QuestManager.checkpointObjective_normal);
		AssertNoErrors();
	}

	private static QuestTrigger Trigger(Objective objective)
	{
		QuestTrigger trigger = new GameObject("QuestTrigger " + objective).AddComponent<QuestTrigger>();
		trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		trigger.requiresActiveObjective = objective;
		trigger.actionToPerform = QuestTrigger.QuestAction.COMPLETE_ACTIVE_OBJECTIVE;
		trigger.onComplete = QuestTrigger.CompletedActionResponse.DESTROY_GAMEOBJECT;
		return trigger;
	}
}
