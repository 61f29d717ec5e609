using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds what the absent scenes and prefabs would hold: blank GameObjects carrying the game's real
/// components and the fields its code reads. Prefabs are registered with the engine stand-in's Resources at
/// the paths the game loads them from; the game instantiates them itself.
/// </summary>
public static class World
{
	public const string PlayerPrefabPath = "Characters/MainCharacter/MainChar";
	public const string HudPrefabPath = "GUI/HUD/HUD";
	public const string ConfirmationMenuPath = "GUI/Menus/GenericMenus/ConfirmationMenu_Scrollable";
	public const string InformativeMenuPath = "GUI/Menus/GenericMenus/InformativeMenu";
	public const string MainMenuPath = "GUI/Menus/MainMenu";
	public const string LevelUpParticlePath = "Particles/Jane_LevelUp";

	/// <summary>The armour slots each armour tier has a model and a ground mesh for.</summary>
	private static readonly LootManager.ItemSlot[] ArmorSlots = { LootManager.ItemSlot.Helm, LootManager.ItemSlot.Chest, LootManager.ItemSlot.Gloves, LootManager.ItemSlot.Legs, LootManager.ItemSlot.Boots };

	/// <summary>
	/// Gets or adds a T on go, then gives each public field of T (inherited ones too) that is still empty
	/// and typed GameObject, Transform or a concrete Component a new child of go, named after the field,
	/// carrying that component. Other fields (arrays, values) are left alone: set them afterwards. Awake
	/// waits until the fields are filled (on a prefab nothing wakes until the game instantiates it).
	/// </summary>
	public static T AutoWire<T>(GameObject go) where T : Component
	{
		T target = null;
		EngineLoop.Build(() =>
		{
			target = go.GetComponent<T>() ?? go.AddComponent<T>();
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType;
				if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(target) is UnityEngine.Object current && current)
				{
					continue;
				}
				if (type == typeof(GameObject))
				{
					field.SetValue(target, Child(go, field.Name));
				}
				else if (type == typeof(Transform))
				{
					field.SetValue(target, Child(go, field.Name).transform);
				}
				else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				{
					field.SetValue(target, Child(go, field.Name).AddComponent(type));
				}
			}
		});
		return target;
	}

	/// <summary>A new GameObject put under parent (under a prefab it becomes part of the prefab).</summary>
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// What every gameplay scene holds: the main camera (tag MainCamera), a UIRoot with the interface camera
	/// (Camera + UICamera, set for touch only as on a phone) and the eight UIAnchors under it, the minimap
	/// camera (Camera + MinimapCamera with its bounds), and the Constants object with mainCam, minimapCam,
	/// uiCamera, uiRoot, the anchors, deadZone at (10000, 10000, 0) and the three spawn points. Built as a
	/// scene is: Awake runs once every field is set.
	/// </summary>
	public static Constants BuildSceneCore()
	{
		Constants constants = null;
		EngineLoop.Build(() =>
		{
			GameObject mainCam = new GameObject("Main Camera");
			mainCam.tag = "MainCamera";

			GameObject root = new GameObject("UI Root");
			GameObject uiCam = Child(root, "Camera");
			uiCam.layer = Constants.GUI_LAYER;
			uiCam.AddComponent<Camera>().orthographic = true;
			UICamera uiCamera = uiCam.AddComponent<UICamera>();
			uiCamera.useMouse = false;
			uiCamera.useKeyboard = false;
			uiCamera.useController = false;

			constants = new GameObject("Constants").AddComponent<Constants>();
			constants.mainCam = mainCam.AddComponent<Camera>();
			constants.uiRoot = root.AddComponent<UIRoot>();
			constants.uiCamera = uiCamera;
			constants.leftAnchor = Anchor(uiCam, UIAnchor.Side.Left);
			constants.rightAnchor = Anchor(uiCam, UIAnchor.Side.Right);
			constants.topAnchor = Anchor(uiCam, UIAnchor.Side.Top);
			constants.topLeftAnchor = Anchor(uiCam, UIAnchor.Side.TopLeft);
			constants.topRightAnchor = Anchor(uiCam, UIAnchor.Side.TopRight);
			constants.bottomAnchor = Anchor(uiCam, UIAnchor.Side.Bottom);
			constants.bottomLeftAnchor = Anchor(uiCam, UIAnchor.Side.BottomLeft);
			constants.bottomRightAnchor = Anchor(uiCam, UIAnchor.Side.BottomRight);
			GameObject minimap = new GameObject("MinimapCamera");
			constants.minimapCam = minimap.AddComponent<Camera>();
			minimap.AddComponent<MinimapCamera>().boundsTransform = Child(minimap, "Bounds").transform;
			constants.deadZone = new GameObject("DeadZone").transform;
			constants.deadZone.position = new Vector3(10000f, 10000f, 0f);
			constants.spawnPoint_waypoint = new GameObject("SpawnPoint_Waypoint").transform;
			constants.spawnPoint_levelBorder_prev = new GameObject("SpawnPoint_Prev").transform;
			constants.spawnPoint_levelBorder_next = new GameObject("SpawnPoint_Next").transform;
		});
		return constants;
	}

	private static UIAnchor Anchor(GameObject uiCam, UIAnchor.Side side)
	{
		UIAnchor anchor = Child(uiCam, side + "Anchor").AddComponent<UIAnchor>();
		anchor.side = side;
		return anchor;
	}

	/// <summary>
	/// The player prefab ActorManager.Player instantiates: PlayerActor (with its NavMeshAgent) on the
	/// player layer, the anchor transforms (head, chest, mainHand, offHand, characterCenter, aboveHead,
	/// lightprobeAnchor), blobShadow and minimapIcon objects, and a "Model" child with the Animation.
	/// </summary>
	public static GameObject RegisterPlayerPrefab()
	{
		GameObject prefab = Resources.CreatePrefab(PlayerPrefabPath);
		prefab.layer = Constants.PLAYER_LAYER;
		AutoWire<PlayerActor>(prefab);
		Child(prefab, "Model").AddComponent<Animation>();
		return prefab;
	}

	/// <summary>
	/// The HUD prefab InterfaceManager.Initialize instantiates: HeadsUpDisplay with every field wired, an
	/// AbilityButton (wired, abilityIndex 0..3) on the basic attack and ability 1..3 parents, VirtualJoystick
	/// on the joystick, a UISlider under consumeSliderParent, a UILabel under consumeTextParent, UIHook and
	/// UIPanel on dailyRewardParent, and the "CharacterStatus" child HeadsUpDisplay.Initialize looks up.
	/// </summary>
	public static HeadsUpDisplay RegisterHudPrefab()
	{
		GameObject prefab = Resources.CreatePrefab(HudPrefabPath);
		HeadsUpDisplay hud = AutoWire<HeadsUpDisplay>(prefab);
		GameObject[] buttons = { hud.basicAttackParent, hud.ability1Parent, hud.ability2Parent, hud.ability3Parent };
		for (int i = 0; i < buttons.Length; i++)
		{
			AutoWire<AbilityButton>(buttons[i]).abilityIndex = i;
		}
		AutoWire<VirtualJoystick>(hud.virtualJoystick);
		Child(hud.consumeSliderParent, "Slider").AddComponent<UISlider>();
		Child(hud.consumeTextParent, "Label").AddComponent<UILabel>();
		hud.dailyRewardParent.AddComponent<UIHook>();
		hud.dailyRewardParent.AddComponent<UIPanel>();
		Child(prefab, "CharacterStatus");
		return hud;
	}

	/// <summary>
	/// The pooled pieces InterfaceManager.Initialize instantiates: "GUI/ScrollingCombatText"
	/// (ScrollingCombatText + child UILabel), "GUI/EnemyHealthBar" (EnemyHealthBar + child UISlider whose
	/// foreground carries a UISprite), "GUI/AlertLabel" and "GUI/UpperAlertLabel" (a child UILabel).
	/// </summary>
	public static void RegisterUiPools()
	{
		GameObject text = Resources.CreatePrefab("GUI/ScrollingCombatText");
		text.AddComponent<ScrollingCombatText>();
		Child(text, "Label").AddComponent<UILabel>();

		GameObject bar = Resources.CreatePrefab("GUI/EnemyHealthBar");
		bar.AddComponent<EnemyHealthBar>();
		UISlider slider = Child(bar, "Slider").AddComponent<UISlider>();
		slider.foreground = Child(slider.gameObject, "Foreground").transform;
		slider.foreground.gameObject.AddComponent<UISprite>();

		Child(Resources.CreatePrefab("GUI/AlertLabel"), "Label").AddComponent<UILabel>();
		Child(Resources.CreatePrefab("GUI/UpperAlertLabel"), "Label").AddComponent<UILabel>();
	}

	/// <summary>
	/// Registers a menu prefab at a GUI/Menus path, as the InterfaceManager getters load it: T AutoWired,
	/// a UIPanel on the root and an "Animation" child with the Animation the menus index ("Open"/"Close").
	/// Returns the prefab's T, to patch fields before the game instantiates it.
	/// </summary>
	public static T RegisterMenuPrefab<T>(string path) where T : Component
	{
		GameObject prefab = Resources.CreatePrefab(path);
		T menu = AutoWire<T>(prefab);
		if (!prefab.GetComponent<UIPanel>())
		{
			prefab.AddComponent<UIPanel>();
		}
		Child(prefab, "Animation").AddComponent<Animation>();
		return menu;
	}

	/// <summary>A particle prefab as ParticleManager uses it: ReuseableParticle with a child ParticleSystem.
	/// ("Particles/Jane_LevelUp" is a core prefab; pooled effects without one are only skipped.)</summary>
	public static ReuseableParticle RegisterParticlePrefab(string path)
	{
		GameObject prefab = Resources.CreatePrefab(path);
		Child(prefab, "Particles").AddComponent<ParticleSystem>();
		return prefab.AddComponent<ReuseableParticle>();
	}

	/// <summary>
	/// The drop prefabs LootManager pools (LootDrop and GoldDrop, each with its nav agent) and every mesh an
	/// item, gem, chest or gold pile can lie on the ground as, from the game's own containers: a "Mesh" child
	/// with a renderer and the LootDropMessenger a tap reaches.
	/// </summary>
	public static void RegisterDropPrefabs()
	{
		AutoWire<LootDrop>(Resources.CreatePrefab("LootDrops/Prefabs/LootDrop")).gameObject.AddComponent<NavMeshAgent>();
		AutoWire<GoldDrop>(Resources.CreatePrefab("LootDrops/Prefabs/GoldDrop")).gameObject.AddComponent<NavMeshAgent>();
		LootManager.ItemContainer[] others = { LootManager.amulets, LootManager.rings, LootManager.statGems, LootManager.offensiveGems, LootManager.defensiveGems };
		IEnumerable<string> paths = Weapons().SelectMany(w => Enumerable.Range(0, w.GetNumTiers()).Select(w.GetLootDropMeshRef))
			.Concat(ArmorTiers().SelectMany(t => ArmorSlots.Select(t.GetLootDropMeshRef)))
			.Concat(others.SelectMany(c => Enumerable.Range(0, c.GetLength()).Select(c.GetLootDropMeshRef)))
			.Concat(new[] { LootManager.TreasureChest_DropMesh_Ref, "LootDrops/Meshes/Gold/gold_01" });
		foreach (string path in paths.Distinct())
		{
			GameObject mesh = Child(Resources.CreatePrefab(path), "Mesh");
			mesh.AddComponent<MeshRenderer>();
			mesh.AddComponent<LootDropMessenger>();
		}
	}

	/// <summary>
	/// The models gear points at (assets are absent): each armour tier's pieces get a skinned mesh and each
	/// weapon model a mesh renderer, on the placeholder the game loads for that path.
	/// </summary>
	public static void RegisterGearMeshes()
	{
		foreach (LootManager.ArmorTierContainer tier in ArmorTiers())
		{
			foreach (LootManager.ItemSlot slot in ArmorSlots)
			{
				Child((GameObject)tier.GetAttachment(slot), "Mesh").AddComponent<SkinnedMeshRenderer>();
			}
		}
		foreach (LootManager.WeaponContainer weapon in Weapons())
		{
			GameObject model;
			for (int tier = 0; (model = (GameObject)weapon.GetAttachment(tier)) != null; tier++)
			{
				Child(model, "Mesh").AddComponent<MeshRenderer>();
			}
		}
	}

	/// <summary>Each armour tier's container (LootManager's containers are made anew for each test, so they
	/// are read at each call).</summary>
	private static LootManager.ArmorTierContainer[] ArmorTiers()
	{
		return new[] { LootManager.defaultGearRef, LootManager.t1GearRef, LootManager.t2GearRef, LootManager.t3GearRef,
			LootManager.t4GearRef, LootManager.t5GearRef, LootManager.t6GearRef, LootManager.t7GearRef, LootManager.t8GearRef };
	}

	/// <summary>Each weapon kind's container, read at each call as ArmorTiers.</summary>
	private static LootManager.WeaponContainer[] Weapons()
	{
		return new[] { LootManager.oneHandSwords, LootManager.twoHandSwords, LootManager.twoHandMaces, LootManager.staves, LootManager.wands, LootManager.shields };
	}

	/// <summary>A projectile prefab: the projectile component on a small trigger sphere with a kinematic body.</summary>
	public static void RegisterProjectilePrefab<T>(string path) where T : Projectile
	{
		GameObject prefab = Resources.CreatePrefab(path);
		prefab.AddComponent<SphereCollider>().isTrigger = true;
		prefab.AddComponent<Rigidbody>().isKinematic = true;
		prefab.AddComponent<T>();
	}

	/// <summary>The generic ability trigger prefab at path: an AbilityTrigger on a collider of the given shape.</summary>
	public static void RegisterTriggerPrefab<T>(string path) where T : Collider
	{
		GameObject prefab = Resources.CreatePrefab(path);
		prefab.AddComponent<T>();
		prefab.AddComponent<AbilityTrigger>();
	}

	/// <summary>The primaries' slash sprites (Smash and Swift Strike, right and left), whose materials are destroyed
	/// when a primary is swapped out: a mesh renderer on a "Slash" child.</summary>
	public static void RegisterSlashPrefabs()
	{
		foreach (string slash in new[] { "Smash_Right", "Smash_Left", "SwiftStrike_Right", "SwiftStrike_Left" })
		{
			Child(Resources.CreatePrefab("Particles/Jane_" + slash), "Slash").AddComponent<MeshRenderer>();
		}
	}

	/// <summary>The prefabs a PvP match loads: the opponent (PlayerEnemy with its "Model" animation), the
	/// notification label, the wave message and the end-of-match menu with its paper doll.</summary>
	public static void RegisterPvpPrefabs()
	{
		GameObject enemy = Resources.CreatePrefab("Characters/PlayerEnemy/PlayerEnemy");
		AutoWire<PlayerEnemy>(enemy);
		Child(enemy, "Model").AddComponent<Animation>();
		Child(Resources.CreatePrefab("GUI/Menus/PvpArena/notificationLabel"), "Label").AddComponent<UILabel>();
		AutoWire<Arena_WaveCompleteMessage>(Resources.CreatePrefab("GUI/Arenas/WaveCompleteMessage"));
		AutoWire<PaperDoll>(RegisterMenuPrefab<PvpArenaEndMatchMenu>("GUI/Menus/PvpArena/endMatchMessage").paperDoll.gameObject);
	}

	/// <summary>The generic menus every job may open: ConfirmationMenu_Scrollable and InformativeMenu.</summary>
	public static void RegisterGenericMenus()
	{
		RegisterMenuPrefab<ConfirmationMenu>(ConfirmationMenuPath);
		RegisterMenuPrefab<InformativeMenu>(InformativeMenuPath);
	}

	/// <summary>Every prefab CreateCoreWorld needs: player, HUD, UI pools, generic menus, the main (pause) menu
	/// that quest text goes to (its StatsPage wired too) and the level-up effect. A path where the test has
	/// already registered a prefab with components is left as the test made it.</summary>
	public static void RegisterCorePrefabs()
	{
		if (!IsRegistered(PlayerPrefabPath))
		{
			RegisterPlayerPrefab();
		}
		if (!IsRegistered(HudPrefabPath))
		{
			RegisterHudPrefab();
		}
		if (!IsRegistered("GUI/ScrollingCombatText"))
		{
			RegisterUiPools();
		}
		if (!IsRegistered(ConfirmationMenuPath))
		{
			RegisterGenericMenus();
		}
		if (!IsRegistered(MainMenuPath))
		{
			AutoWire<StatsPage>(RegisterMenuPrefab<MainMenu>(MainMenuPath).statsPage.gameObject);
		}
		if (!IsRegistered(LevelUpParticlePath))
		{
			RegisterParticlePrefab(LevelUpParticlePath);
		}
	}

	/// <summary>True when Resources holds a prefab with components at path (not a blank placeholder).</summary>
	public static bool IsRegistered(string path)
	{
		return Resources.Load(path) is GameObject prefab && prefab.GetComponents<Component>().Length > 1;
	}

	/// <summary>
	/// The managers as GameManager.InitializeAll sets them up for a gameplay level (GameManager.cs), without
	/// the parts that reach devices or services (analytics, billing, time sync, Google Play, quality,
	/// shadows, foliage): audio, quests, cut scenes, loot, AoE, status effects, actor factory, objects,
	/// actors (ActorManager.Player is instantiated and Initialize loads SaveData's packs, or makes a new
	/// character when none is loaded), interface (HUD, pools), camera, minimap, projectiles, particles, then
	/// ActorManager.PostInitialize (mini-quests, saved quest) and the HUD shown. Exceptions are not caught:
	/// they fail the test. GameManager itself is not created: call GameManager.CreateInstance() for the
	/// managers to tick each frame.
	/// </summary>
	public static void InitializeCoreManagers()
	{
		AudioManager.GetInstance().Initialize();
		QuestManager.Initialize();
		CutSceneManager.GetInstance().Initialize();
		LootManager.GetInstance().Initialize();
		AoEManager.GetInstance().Initialize();
		StatusEffectManager.GetInstance().Initialize();
		ActorFactory.Initialize();
		ObjectManager.GetInstance().Initialize();
		ActorManager.GetInstance().Initialize();
		InterfaceManager.GetInstance().Initialize();
		CameraManager.GetInstance().Initialize();
		MinimapCamera.GetInstance().Initalize();
		ProjectileManager.GetInstance().Initialize();
		ParticleManager.GetInstance().Initialize();
		ActorManager.GetInstance().PostInitialize();
		InterfaceManager.GetInstance().HUD.Show(true);
		MinimapCamera.GetInstance().SetStandardMode();
	}

	/// <summary>
	/// A live gameplay world in the level now loaded (call EnterLevel first when the job reads
	/// Application.loadedLevel): core prefabs, the scene core (unless the scene already has a Constants),
	/// managers, then one frame so Start runs. Returns ActorManager.Player: a new character unless SaveData
	/// holds loaded packs.
	/// </summary>
	public static PlayerActor CreateCoreWorld()
	{
		RegisterCorePrefabs();
		if (!Constants.Instance)
		{
			BuildSceneCore();
		}
		InitializeCoreManagers();
		EngineLoop.RunFrame();
		return ActorManager.Player;
	}

	/// <summary>
	/// Registers level index under name (build, may be null, makes its objects) and loads it, so that
	/// Application.loadedLevel/loadedLevelName read as that level. The load destroys every object not kept
	/// by DontDestroyOnLoad: enter the level first, then build the world.
	/// </summary>
	public static void EnterLevel(int index, string name, Action build = null)
	{
		Application.RegisterScene(index, name, build);
		Application.LoadLevel(index);
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// The ability menu prefab: AbilityMenu wired, the draggable ability panel, and an AbilitySlot on the
	/// primary button (slot 0), the three active buttons (slots 1-3) and the three passive buttons
	/// (slots 0-2), each with an icon sprite on an atlas; and the two ability card prefabs, whose left,
	/// right and centre buttons carry a label and a button messenger.
	/// </summary>
	public static void RegisterAbilityMenu()
	{
		AbilityMenu menu = RegisterMenuPrefab<AbilityMenu>("GUI/Menus/AbilityMenu/AbilitiesMenu");
		menu.abilityPanel.gameObject.AddComponent<UIDraggablePanel>();
		UIAtlas atlas = Child(menu.gameObject, "Atlas").AddComponent<UIAtlas>();
		GameObject[] slots = { menu.primaryButton, menu.activeButton1, menu.activeButton2, menu.activeButton3, menu.passiveButton1, menu.passiveButton2, menu.passiveButton3 };
		for (int i = 0; i < slots.Length; i++)
		{
			AbilitySlot slot = AutoWire<AbilitySlot>(slots[i]);
			slot.abilityType = i == 0 ? AbilitySlot.AbilType.PRIMARY : i < 4 ? AbilitySlot.AbilType.ACTIVE : AbilitySlot.AbilType.PASSIVE;
			slot.slotNumber = i < 4 ? i : i - 4;
			slot.iconSprite.atlas = atlas;
		}
		foreach (string name in new[] { "AbilityCard", "AbilityCard_Primary" })
		{
			GameObject prefab = Resources.CreatePrefab("GUI/Menus/AbilityMenu/" + name);
			AbilityIcon card = AutoWire<AbilityIcon>(prefab);
			foreach (GameObject button in new[] { card.leftButton, card.rightButton, card.centerButton, card.lockParent })
			{
				Child(button, "Label").AddComponent<UILabel>();
				button.AddComponent<UIButtonMessenger>().target = prefab;
			}
		}
	}

	/// <summary>Levels the player to 4, unlocks Protection and puts it in active slot 1 with energy regeneration off;
	/// returns it.</summary>
	public static PlayerAbility_Active EquipProtection(PlayerActor player)
	{
		for (int i = 1; i < 4; i++)
		{
			player.LevelUp();
		}
		PlayerAbility_Active protection = (PlayerAbility_Active)System.Array.Find(player.GetAllStrAbilities(), a => a.Key == "Protection");
		protection.Unlock();
		player.EquipActiveAbility(1, protection);
		player.DisableEnergyRegen(true);
		return protection;
	}
}
