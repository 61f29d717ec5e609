using UnityEngine;
using Xunit;
using Objective = QuestManager.QuestObjective;

/// <summary>
/// Cut scenes: a scene's CutScene object (its segments are the scene's assets) played by CutSceneManager
/// when the game asks for it, each segment running in turn from the manager's tick, with the HUD, the
/// player's input and immortality handed over to the scene and back at its end.
/// </summary>
public class CutSceneTests : GameTest
{
	private const string TalkId = "TalkToNeznarf_02";

	// Rule: reaching the pylon hands on to TALK_TO_NEZNARF_02, whose cut scene runs its segments in order
	// (camera, walks, turning, animation, dialogue held until a tap, a spawned actor walking off, the guide
	// wisp) with the HUD hidden and the player immortal; at its end the HUD is back and the quest moves on.
	[Fact]
	public void TheQuestPlaysItsCutSceneSegmentBySegmentAndMovesOnAtTheEnd()
	{
		Localization.instance.Load("English", "neznarf02 = The pylon is waking.");
		Localization.instance.currentLanguage = "English";
		Transform spot = null, walkTo = null, gate = null;
		CutScene scene = null;
		PlayerActor player = BuildLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			spot = Point("Spot", 6f, 0f);
			walkTo = Point("WalkTo", 0f, 12f);
			gate = Point("Gate", -20f, 0f);
			scene = Scene(TalkId, false,
				new CutSceneSegment_FocusCamera { uniqueActorName = "Neznarf", moveSpeedCoeff = 0.5f },
				new CutSceneSegment_MovePlayer { moveLocation = spot },
				new CutSceneSegment_FaceActorToward { uniqueActorName = "Neznarf", timeToTurn = 0.3f },
				new CutSceneSegment_PlayAnimation { uniqueActorName = "Neznarf", animationToPlay = "Talk", wrapMode = WrapMode.Loop },
				new CutSceneSegment_ShowDialogue { localized = true, localizationKey = "neznarf02", portraitName = "Neznarf" },
				new CutSceneSegment_SpawnActor { prefabRef = "Characters/NPC/Pet", uniqueName = "Pet", spawnPos = spot },
				new CutSceneSegment_MoveActor { uniqueActorName = "Pet", moveLocation = walkTo, speed = 6f },
				new CutSceneSegment_SpawnGuideWisp { destination = gate });
			scene.useBottomBorder = scene.useTopBorder = true;
		});
		HeadsUpDisplay hud = InterfaceManager.GetInstance().HUD;
		CutSceneHeadsUpDisplay cutSceneHud = InterfaceManager.GetInstance().cutSceneHUD;
		BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
		QuestManager.BeginObjective(Objective.APPROACH_JUNGLE_PYLON);
		GameManager.CreateInstance();

		// The pylon's quest trigger completes the objective.
		QuestManager.CompleteMainObjective(Objective.APPROACH_JUNGLE_PYLON);
		Assert.True(CutSceneManager.HasActiveCutScene);
		Assert.False(hud.basicAttackParent.activeSelf);
		Assert.True(Constants.playerIsImmortal);

		EngineLoop.RunFor(3f);
		Assert.True(Vector3.Distance(spot.position, player.transform.position) < 0.5f);
		Assert.True(Vector3.Dot(neznarf.transform.forward, (player.transform.position - neznarf.transform.position).normalized) > 0.99f);
		Assert.True(neznarf.AnimationComponent.IsPlaying("Talk"));
		Assert.Equal("The pylon is waking.", cutSceneHud.dialogueLabel.text);
		Assert.Equal("Neznarf", cutSceneHud.portraitSprite.spriteName);
		Assert.Equal(-234.4014f, cutSceneHud.blackBorder_bottom_pivot.localPosition.y, 3);
		Assert.Equal(234.4014f, cutSceneHud.blackBorder_top_pivot.localPosition.y, 3);
		Assert.Null(ActorManager.GetInstance().GetActorByName("Pet"));

		cutSceneHud.SendMessage("OnAnyInput");
		EngineLoop.RunFor(4f);
		Assert.Equal("", cutSceneHud.dialogueLabel.text);
		BaseActor pet = ActorManager.GetInstance().GetActorByName("Pet");
		Assert.NotNull(pet);
		Assert.True(Vector3.Distance(walkTo.position, pet.transform.position) < 0.5f);

		GuideWisp wisp = (GuideWisp)Object.FindObjectOfType(typeof(GuideWisp));
		Assert.Equal(gate.position, wisp.GetComponent<NavMeshAgent>().destination);
		Assert.False(CutSceneManager.HasActiveCutScene);
		Assert.False(scene);
		Assert.Equal(-400f, cutSceneHud.blackBorder_bottom_pivot.localPosition.y, 3);
		Assert.Equal(Constants.Instance.deadZone.position, cutSceneHud.transform.position);
		Assert.True(hud.basicAttackParent.activeSelf);
		Assert.False(Constants.playerIsImmortal);
		Assert.Equal(Objective.ENTER_JUNGLE_LVL_01_01, QuestManager.currentQuestObjective);
		Assert.False(InterfaceManager.genericMenuIsOpen);
		AssertNoErrors();
	}

	// Rule: the staging segments do their work on the scene (an enemy spawned and held, actors placed,
	// attached, hidden, set wandering and removed, props spawned, moved, switched off and destroyed, slow
	// motion undone, the quest completed and begun); a one-shot cut scene is gone afterwards and asking for
	// it again plays nothing.
	[Fact]
	public void StagingSegmentsChangeTheSceneAndAOneShotCutSceneIsNotReplayed()
	{
		GameObject banner = null, torch = null, rubble = null;
		Transform ambush = null, bench = null, crateAt = null, bannerTo = null, playerAt = null;
		CutScene scene = null;
		PlayerActor player = BuildLevel(Constants.JUNGLE_01, "jungle_01_01", () =>
		{
			ambush = Point("Ambush", 0f, 15f);
			bench = Point("Bench", -6f, 4f);
			crateAt = Point("CrateAt", 3f, 3f);
			bannerTo = Point("BannerTo", 0f, -10f);
			playerAt = Point("PlayerAt", 20f, 20f);
			banner = new GameObject("Banner");
			torch = new GameObject("Torch");
			rubble = new GameObject("Rubble");
			((NonCombatActor)Object.FindObjectOfType(typeof(NonCombatActor))).wanderLocations = new[] { Point("WellSide", -6f, 6f), Point("Gatepost", -4f, 4f) };
			scene = Scene("Ambush", false,
				new CutSceneSegment_SpawnEnemy { enemyType = Enemy.EnemyType.Melee, enemyDifficulty = Enemy.EnemyDifficulty.Normal, level = 1, spawnPos = ambush, uniqueName = "Ambusher" },
				new CutSceneSegment_PutEnemyInState { uniqueEnemyName = "Ambusher", stateName = "leash" },
				new CutSceneSegment_PutAllActiveEnemiesInState { stateName = "puppet" },
				new CutSceneSegment_SpawnActor { prefabRef = "Characters/NPC/Pet", uniqueName = "Pet", spawnPos = bench },
				new CutSceneSegment_AttachActorToActor { attachToActorName = "Neznarf", attacheeActorName = "Pet", attachPoint = CutSceneSegment_AttachActorToActor.AttachOptions.HEAD, localPos = Vector3.up },
				new CutSceneSegment_SetActorPosition { uniqueActorName = "Neznarf", moveLocation = bench },
				new CutSceneSegment_SetActorVisibility { uniqueActorName = "Neznarf", isVisible = false },
				new CutSceneSegment_PutNPCInState { uniqueNPCName = "Neznarf", stateName = "Wander" },
				new CutSceneSegment_SpawnPrefab { prefabRef = "Props/Crate", spawnPos = crateAt, gameObjectName = "Crate" },
				new CutSceneSegment_SpawnParticle { particleRef = "Particles/Dust", spawnPos = crateAt, offset = Vector3.up },
				new CutSceneSegment_MoveGameObject { obj = banner, movPos = bannerTo, duration = 0.5f },
				new CutSceneSegment_EnableOrDisableGameObject { obj = torch, makeActive = false },
				new CutSceneSegment_DestroyGameObject { toDestroy = rubble },
				new CutSceneSegment_SetTimeScale { timeScale = 0.5f, duration = 0.3f },
				new CutSceneSegment_ZoomCamera { zoomValue = 0.6f, zoomSpeedCoeff = 0.5f },
				new CutSceneSegment_ShakeCamera { numShakes = 3, velocity = 0.2f, duration = 0.3f },
				new CutSceneSegment_SetPlayerPosition { moveLocation = playerAt, autoCenterCamera = true },
				new CutSceneSegment_DestroyActor { uniqueActorName = "Ambusher" },
				new CutSceneSegment_CompleteQuestObjective { objectiveToComplete = Objective.TALK_TO_NEZNARF_04 },
				new CutSceneSegment_BeginQuestObjective { objectiveToBegin = Objective.APPROACH_JUNGLE_BOSS },
				new CutSceneSegment_DestroyGuideWisp());
		});
		// The scene's enemies are jungle ones.
		Constants.Instance.enemyStyle = Constants.EnemyStyle.JUNGLE;
		BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
		GameManager.CreateInstance();
		// The scene's starter plays it when its objective is current.
		QuestManager.BeginObjective(Objective.TALK_TO_NEZNARF_04);
		PlayCutSceneOnStart starter = new GameObject("Starter").AddComponent<PlayCutSceneOnStart>();
		starter.cutSceneId = "Ambush";
		starter.requiresQuest = true;
		starter.requiredObjective = Objective.ENTER_JUNGLE_LVL_01_02;
		Enemy ambusher = null;
		bool leashed = false, hidden = false, slowed = false;
		for (float t = 0f; t < 3f && (ambusher is null || CutSceneManager.HasActiveCutScene); t += 1f / 60f)
		{
			EngineLoop.RunFrame();
			if (ambusher is null && (ambusher = (Enemy)ActorManager.GetInstance().GetActorByName("Ambusher")) is object)
			{
				// The camera sees the enemy spawned in front of it.
				ambusher.SendMessage("OnBecameVisible");
			}
			leashed |= ambusher is object && ambusher.IsInState("leash");
			slowed |= Time.timeScale == 0.5f;
			hidden |= neznarf.gameObject.layer == Constants.CULLED_LAYER;
		}

		Assert.False(CutSceneManager.HasActiveCutScene);
		Assert.False(scene);
		Assert.False(starter);
		Assert.NotNull(ambusher);
		Assert.True(leashed);
		Assert.True(ambusher.IsInState("puppet"));
		Assert.Null(ActorManager.GetInstance().GetActorByName("Ambusher"));
		BaseActor pet = ActorManager.GetInstance().GetActorByName("Pet");
		Assert.Same(neznarf.transform, pet.transform.parent);
		Assert.Equal(Vector3.up, pet.transform.localPosition);
		// Set down at the bench, Neznarf wanders between the two spots beside it.
		Assert.True(Vector3.Distance(bench.position, neznarf.transform.position) <= 2f);
		// Hidden during the scene (the invisible layer), shown again when the quest moved on.
		Assert.True(hidden);
		Assert.Equal(Constants.NPC_LAYER, neznarf.gameObject.layer);
		Assert.Contains(neznarf.NavAgent.destination, new[] { new Vector3(-6f, 0f, 6f), new Vector3(-4f, 0f, 4f) });
		Assert.Contains(Object.FindObjectsOfType(typeof(GameObject)), o => o.name == "Crate");
		Assert.Contains(Object.FindObjectsOfType(typeof(ParticleSystem)), p => ((ParticleSystem)p).transform.position == crateAt.position + Vector3.up);
		Assert.Equal(bannerTo.position, banner.transform.position);
		Assert.False(torch.activeSelf);
		Assert.False(rubble);
		Assert.True(slowed);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(playerAt.position, player.transform.position);
		Assert.Equal(Objective.ENTER_JUNGLE_LVL_01_02, QuestManager.previousObjective);
		Assert.Equal(Objective.APPROACH_JUNGLE_BOSS, QuestManager.currentQuestObjective);

		// Asked for again, the one-shot cut scene plays nothing: the player stays mortal and the quest does not move.
		QuestManager.BeginObjective(Objective.KILL_JUNGLE_BOSS);
		CutSceneManager.GetInstance().PlayCutScene("Ambush");
		EngineLoop.RunFrames(30);
		Assert.False(CutSceneManager.HasActiveCutScene);
		Assert.False(Constants.playerIsImmortal);
		Assert.Equal(Objective.KILL_JUNGLE_BOSS, QuestManager.currentQuestObjective);
		Assert.False(InterfaceManager.genericMenuIsOpen);
		AssertNoErrors();
	}

	// Rule: a dialogue ignores taps during its 0.5 s input delay; a repeatable cut scene starts over from its
	// first segment each time it is played; asking for the playing one again changes nothing, while another
	// cut scene cuts it short and its end callback still runs.
	[Fact]
	public void RepeatableCutScenesStartOverAndANewOneCutsTheActiveOneShort()
	{
		Transform fire = null;
		QuestManager.Initialize();
		QuestManager.currentQuestObjective = Objective.FIND_PLANT;
		BuildLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			fire = Point("Fire", -3f, 3f);
			Scene("Campfire", true,
				new CutSceneSegment_ShowDialogue { dialogueText = "Rest a while." },
				new CutSceneSegment_SpawnGuideWisp { destination = fire, delay = 1f },
				new CutSceneSegment_MoveActor { uniqueActorName = "Neznarf", moveLocation = fire, speed = 10f },
				new CutSceneSegment_DestroyGuideWisp());
			Scene("Sunset", false, new CutSceneSegment_ZoomCamera { zoomValue = 0.5f, delay = 10f });
		});
		CutSceneHeadsUpDisplay cutSceneHud = InterfaceManager.GetInstance().cutSceneHUD;
		BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
		GameManager.CreateInstance();
		int ended = 0;
		foreach (int round in new[] { 1, 2 })
		{
			neznarf.transform.position = new Vector3(10f, 0f, 0f);
			CutSceneManager.GetInstance().PlayCutScene("Campfire", () => ended++);
			EngineLoop.RunFor(0.2f);
			cutSceneHud.SendMessage("OnAnyInput");
			EngineLoop.RunFor(0.2f);
			Assert.Equal("Rest a while.", cutSceneHud.dialogueLabel.text);
			EngineLoop.RunFor(0.2f);
			cutSceneHud.SendMessage("OnAnyInput");
			Assert.Equal("", cutSceneHud.dialogueLabel.text);
			// The wisp waits out its delay on every play.
			EngineLoop.RunFor(0.5f);
			Assert.False(WispShown());
			EngineLoop.RunFor(0.7f);
			Assert.True(WispShown());
			EngineLoop.RunFor(2f);
			Assert.Equal(fire.position, neznarf.transform.position);
			Assert.False(WispShown());
			Assert.False(CutSceneManager.HasActiveCutScene);
			Assert.Equal(round, ended);
		}

		CutSceneManager.GetInstance().PlayCutScene("Campfire", () => ended++);
		EngineLoop.RunFor(0.2f);
		CutSceneManager.GetInstance().PlayCutScene("Campfire", () => ended += 10);
		EngineLoop.RunFor(0.2f);
		Assert.Equal(2, ended);
		Assert.Equal("Rest a while.", cutSceneHud.dialogueLabel.text);
		CutSceneManager.GetInstance().PlayCutScene("Sunset");
		Assert.Equal(3, ended);
		Assert.Equal("", cutSceneHud.dialogueLabel.text);
		Assert.True(CutSceneManager.HasActiveCutScene);
		Assert.True(Constants.playerIsImmortal);
		AssertNoErrors();
	}

	// A player walk with no destination set is skipped: the scene goes on to its next segment and ends.
	[Fact]
	public void AWalkWithoutADestinationIsSkippedAndTheCutSceneEnds()
	{
		Transform playerAt = null;
		PlayerActor player = BuildLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			playerAt = Point("PlayerAt", 4f, 4f);
			Scene("Nowhere", false,
				new CutSceneSegment_MovePlayer(),
				new CutSceneSegment_SetPlayerPosition { moveLocation = playerAt });
		});
		GameManager.CreateInstance();

		CutSceneManager.GetInstance().PlayCutScene("Nowhere");
		EngineLoop.RunFor(1f);
		Assert.Equal(playerAt.position, player.transform.position);
		Assert.False(CutSceneManager.HasActiveCutScene);
		AssertNoErrors();
	}

	// A cut scene trigger entered before the story reaches its objective stays, and plays its scene once it has.
	[Fact]
	public void ACutSceneTriggerWaitsForItsObjective()
	{
		Transform playerAt = null;
		PlayCutSceneTrigger trigger = null;
		PlayerActor player = BuildLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			playerAt = Point("PlayerAt", 4f, 4f);
			Scene("Gate", false, new CutSceneSegment_SetPlayerPosition { moveLocation = playerAt });
			trigger = new GameObject("GateTrigger").AddComponent<PlayCutSceneTrigger>();
			trigger.cutSceneId = "Gate";
			trigger.requiresQuest = Objective.APPROACH_TOWN;
		});
		GameManager.CreateInstance();
		QuestManager.currentQuestObjective = Objective.FIRST_PLAY;

		trigger.SendMessage("OnTriggerEnter", player.collider);
		EngineLoop.RunFor(1f);
		Assert.True(trigger);
		Assert.NotEqual(playerAt.position, player.transform.position);

		QuestManager.currentQuestObjective = Objective.APPROACH_TOWN;
		trigger.SendMessage("OnTriggerEnter", player.collider);
		EngineLoop.RunFor(1f);
		Assert.Equal(playerAt.position, player.transform.position);
		Assert.False(trigger);
		AssertNoErrors();
	}

	/// <summary>A CutScene object in the scene with its id and segments (its assets).</summary>
	private static CutScene Scene(string id, bool repeatable, params CutSceneSegment[] segments)
	{
		CutScene scene = new GameObject(id).AddComponent<CutScene>();
		scene.id = id;
		scene.isRepeatable = repeatable;
		scene.segments.AddRange(segments);
		return scene;
	}

	/// <summary>Whether the guide wisp is out (a hidden one waits at the dead zone).</summary>
	private static bool WispShown()
	{
		GuideWisp wisp = (GuideWisp)Object.FindObjectOfType(typeof(GuideWisp));
		return wisp && wisp.transform.position != Constants.Instance.deadZone.position;
	}

	private static Transform Point(string name, float x, float z)
	{
		Transform point = new GameObject(name).transform;
		point.position = new Vector3(x, 0f, z);
		return point;
	}

	/// <summary>
	/// Level index with the core world, Neznarf (a non-combat actor) standing at (10, 0, 0), what build adds to
	/// the scene, and the prefabs cut scenes load: the cut scene HUD, a pet NPC, a jungle melee enemy, a crate, a
	/// dust effect and the guide wisp.
	/// </summary>
	private static PlayerActor BuildLevel(int index, string name, System.Action build)
	{
		World.AutoWire<CutSceneHeadsUpDisplay>(Resources.CreatePrefab("GUI/CutScenes/CutSceneHUD"));
		Npc(Resources.CreatePrefab("Characters/NPC/Pet"));
		GameObject melee = Resources.CreatePrefab("Characters/Jungle/Prefabs/Melee");
		World.AutoWire<MeleeEnemy_Jungle_Melee>(melee);
		World.Child(melee, "Model").AddComponent<Animation>();
		Resources.CreatePrefab("Props/Crate");
		Resources.CreatePrefab("Particles/Dust").AddComponent<ParticleSystem>();
		GameObject wisp = Resources.CreatePrefab("Particles/GuideWisp");
		wisp.AddComponent<NavMeshAgent>();
		wisp.AddComponent<GuideWisp>();
		World.EnterLevel(index, name, () =>
		{
			GameObject neznarf = new GameObject("Neznarf");
			neznarf.transform.position = new Vector3(10f, 0f, 0f);
			Npc(neznarf);
			build();
		});
		return World.CreateCoreWorld();
	}

	private static NonCombatActor Npc(GameObject go)
	{
		go.AddComponent<NavMeshAgent>();
		World.Child(go, "Model").AddComponent<Animation>();
		return World.AutoWire<NonCombatActor>(go);
	}
}
