using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;
using Objective = QuestManager.QuestObjective;

/// <summary>
/// The town's people (InteractableActor on NonCombatActor): tapping a vendor (Merchant, Blacksmith, Gypsy,
/// ArenaMaster) opens its shop once the story has reached it and it goes back to idle when the shop closes;
/// tapping the person a talk objective names (Gretchen, Neznarf, a vendor) moves the story on instead, and
/// nobody answers while a cut scene plays. Neznarf also leaves town when the story has him elsewhere.
/// </summary>
public class NpcTests : GameTest
{
	private readonly Vector3 _merchantAt = new Vector3(5f, 0f, 5f);

	public NpcTests()
	{
		World.RegisterMenuPrefab<VendorMenu_Merchant>("GUI/Menus/VendorMenu/Merchant/VendorMenu_Merchant");
		World.AutoWire<VendorWidget_Merchant>(Resources.CreatePrefab("GUI/Menus/VendorMenu/Merchant/MerchantWidget_Equipment"));
		World.RegisterMenuPrefab<VendorMenu_Blacksmith>("GUI/Menus/VendorMenu/Blacksmith/VendorMenu_Blacksmith");
		World.RegisterMenuPrefab<ArmorReforgeConfirmationMenu>("GUI/Menus/VendorMenu/Blacksmith/ArmorReforgeConfirmationMenu");
		World.AutoWire<ReforgeWidget>(Resources.CreatePrefab("GUI/Menus/VendorMenu/Blacksmith/ReforgeWidget"));
		World.RegisterMenuPrefab<VendorMenu_Gypsy>("GUI/Menus/VendorMenu/Gypsy/VendorMenu_Gypsy");
		World.AutoWire<GypsyWidget_PotionUpgrade>(Resources.CreatePrefab("GUI/Menus/VendorMenu/Gypsy/GypsyWidget_PotionUpgrade"));
		Resources.CreatePrefab("Particles/PotionBottleFull").AddComponent<ParticleSystem>();
		World.RegisterMenuPrefab<ArenaMenu>("GUI/Menus/ArenaMenu/ArenaMenu");
		World.AutoWire<ArenaMenuWidget_Level>(Resources.CreatePrefab("GUI/Menus/ArenaMenu/ArenaWidget_Arena"));
		World.AutoWire<ArenaMenuWidget_Reward>(Resources.CreatePrefab("GUI/Menus/ArenaMenu/ArenaWidget_Reward"));
		World.AutoWire<CutSceneHeadsUpDisplay>(Resources.CreatePrefab("GUI/CutScenes/CutSceneHUD"));
		World.AutoWire<GuideWisp>(Resources.CreatePrefab("Particles/GuideWisp"));
		World.Child(Resources.CreatePrefab("GUI/HighlightArrow"), "Sprite").AddComponent<UISprite>();
	}

	// Rule: once the story is past the merchant's introduction, tapping him opens his shop (camera on him,
	// a second tap changes nothing); closing the shop puts him back to idle, so the next tap opens it again.
	[Fact]
	public void TappingTheMerchantOpensHisShopUntilItIsClosed()
	{
		Town(Objective.FIND_PLANT);
		Merchant merchant = Npc<Merchant>("Merchant");
		InterfaceManager ui = InterfaceManager.GetInstance();

		UICamera.Tap(merchant.gameObject);
		Assert.Equal(MenuType.Vendor_Merchant, ui.currentMenuType);
		Assert.True(merchant.IsInState("Interact"));
		Assert.Equal(_merchantAt + Vector3.up * 2f - Camera.main.transform.right * 2.5f, merchant.zoomTargetTransform.position);
		UICamera.Tap(merchant.gameObject);
		EngineLoop.RunFrame();
		Assert.Equal(MenuType.Vendor_Merchant, ui.currentMenuType);

		ui.vendorMenu_Merchant.SendMessage("CloseMenu");
		Assert.Equal(MenuType.None, ui.currentMenuType);
		Assert.True(merchant.IsInState("Idle"));
		UICamera.Tap(merchant.gameObject);
		Assert.Equal(MenuType.Vendor_Merchant, ui.currentMenuType);
		AssertNoErrors();
	}

	// Rule: each vendor opens its own shop: the gypsy only from the townsfolk objective on, the arena master
	// always; the blacksmith's own talk objective is completed by the tap instead of opening his shop.
	[Fact]
	public void EachVendorOpensItsOwnShopWhenTheStoryAllows()
	{
		Town(Objective.USE_POTION);
		InterfaceManager ui = InterfaceManager.GetInstance();
		Gypsy gypsy = Npc<Gypsy>("Gypsy");
		UICamera.Tap(gypsy.gameObject);
		Assert.Equal(MenuType.None, ui.currentMenuType);
		Assert.False(gypsy.IsInState("Interact"));

		QuestManager.currentQuestObjective = Objective.TALK_TO_BLACKSMITH_01;
		UICamera.Tap(Npc<Blacksmith>("Blacksmith").gameObject);
		Assert.Equal(MenuType.None, ui.currentMenuType);
		Assert.Equal(Objective.TALK_TO_NEZNARF_08, QuestManager.currentQuestObjective);

		UICamera.Tap(gypsy.gameObject);
		Assert.Equal(MenuType.Vendor_Gypsy, ui.currentMenuType);
		ui.PopMenu();
		UICamera.Tap(Npc<Blacksmith>("Blacksmith").gameObject);
		Assert.Equal(MenuType.Vendor_Blacksmith, ui.currentMenuType);
		ui.PopMenu();
		UICamera.Tap(Npc<ArenaMaster>("ArenaMaster").gameObject);
		Assert.Equal(MenuType.Arena, ui.currentMenuType);
		AssertNoErrors();
	}

	// Rule: Gretchen answers only on the townsfolk objective: the tap takes her quest icon away and plays the
	// townsfolk scene, during which no one in town opens a shop; when it ends the task menu objective begins.
	[Fact]
	public void TalkingToGretchenPlaysHerSceneDuringWhichNoOneElseAnswers()
	{
		Town(Objective.FIND_PLANT, "TalkToTownsfolk");
		Gretchen gretchen = Npc<Gretchen>("Gretchen");
		Merchant merchant = Npc<Merchant>("Merchant");
		UICamera.Tap(gretchen.gameObject);
		Assert.False(CutSceneManager.HasActiveCutScene);

		QuestManager.BeginObjective(Objective.TALK_TO_TOWNSFOLK);
		Transform icon = gretchen.iconTransform;
		Assert.Equal(1, icon.childCount);
		UICamera.Tap(gretchen.gameObject);
		Assert.True(CutSceneManager.HasActiveCutScene);
		UICamera.Tap(merchant.gameObject);
		Assert.Equal(MenuType.None, InterfaceManager.GetInstance().currentMenuType);

		EngineLoop.RunFrames(5);
		Assert.False(CutSceneManager.HasActiveCutScene);
		Assert.Equal(0, icon.childCount);
		Assert.Equal(Objective.OPEN_MINIQUEST_MENU, QuestManager.currentQuestObjective);
		AssertNoErrors();
	}

	// Rule: Neznarf steps out of town (culled, not walking) while the story is at the jungle throne and is back
	// for his next talk, which after his scene pays 3,000 gold and sends the player to the desert.
	[Fact]
	public void NeznarfLeavesTownWhileAwayAndHisTalkPaysAndMovesTheStoryOn()
	{
		PlayerActor player = Town(Objective.FIND_PLANT, "TalkToNeznarf_11");
		Neznarf neznarf = Npc<Neznarf>("Neznarf");
		Assert.Equal(Constants.NPC_LAYER, neznarf.gameObject.layer);

		QuestManager.BeginObjective(Objective.APPROACH_THRONE);
		Assert.Equal(Constants.CULLED_LAYER, neznarf.gameObject.layer);
		Assert.False(neznarf.NavAgent.enabled);

		QuestManager.BeginObjective(Objective.TALK_TO_NEZNARF_11);
		Assert.Equal(Constants.NPC_LAYER, neznarf.gameObject.layer);
		Assert.True(neznarf.NavAgent.enabled);
		uint gold = player.GetGold();
		UICamera.Tap(neznarf.gameObject);
		EngineLoop.RunFrames(5);
		Assert.Equal(gold + 3000u, player.GetGold());
		Assert.Equal(Objective.ENTER_DESERT_LVL_01, QuestManager.currentQuestObjective);
		AssertNoErrors();
	}

	// Rule: once the story has reached Neznarf's camp he is no longer in town when it loads.
	[Fact]
	public void NeznarfIsGoneFromTownOnceHisCampIsReached()
	{
		Town(Objective.FIND_PLANT, run: false);
		Assert.NotNull(Npc<Neznarf>("Neznarf"));

		Town(Objective.APPROACH_NEZNARFS_CAMP);
		EngineLoop.RunFrame();
		Assert.Null(ActorManager.GetInstance().GetActorByName("Neznarf"));
		Assert.Empty(Object.FindObjectsOfType(typeof(Neznarf)));
		AssertNoErrors();
	}

	// Rule: a person the story has not reached yet is culled, without his nav agent, when the town loads.
	[Fact]
	public void APersonTheStoryHasNotReachedIsHiddenWhenTheTownLoads()
	{
		QuestManager.Initialize();
		QuestManager.currentQuestObjective = Objective.APPROACH_TOWN;
		Gypsy gypsy = null;
		World.EnterLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			gypsy = Person<Gypsy>("Gypsy", new Vector3(-5f, 0f, 5f));
			gypsy.minimumQuestBeforeVisible = Objective.TALK_TO_MERCHANT;
		});
		World.CreateCoreWorld();
		Assert.Equal(Constants.CULLED_LAYER, gypsy.gameObject.layer);
		Assert.False(gypsy.NavAgent.enabled);
		AssertNoErrors();
	}

	/// <summary>The town as its scene holds it (the merchant, gypsy, blacksmith, arena master, Gretchen and
	/// Neznarf, and the given cut scene), the story at the given objective, and the game running (unless not asked).</summary>
	private PlayerActor Town(Objective objective, string cutScene = null, bool run = true)
	{
		World.EnterLevel(Constants.TOWN_SCENE, "town_01_01", () =>
		{
			Person<Merchant>("Merchant", _merchantAt);
			Person<Gypsy>("Gypsy", new Vector3(-5f, 0f, 5f));
			Person<Blacksmith>("Blacksmith", new Vector3(10f, 0f, -5f));
			Person<ArenaMaster>("ArenaMaster", new Vector3(-10f, 0f, -5f));
			Person<Gretchen>("Gretchen", new Vector3(0f, 0f, 12f));
			Person<Neznarf>("Neznarf", new Vector3(0f, 0f, -12f));
			if (cutScene != null)
			{
				new GameObject(cutScene).AddComponent<CutScene>().id = cutScene;
			}
		});
		QuestManager.Initialize();
		QuestManager.currentQuestObjective = objective;
		PlayerActor player = World.CreateCoreWorld();
		if (run)
		{
			GameManager.CreateInstance();
		}
		return player;
	}

	/// <summary>A town person: the actor with its nav agent, model (Animation), icon, quest icon anchor,
	/// minimap icon, blob shadow and camera zoom target.</summary>
	private static T Person<T>(string name, Vector3 position) where T : InteractableActor
	{
		GameObject go = new GameObject(name);
		go.AddComponent<NavMeshAgent>();
		World.Child(go, "Model").AddComponent<Animation>();
		go.transform.position = position;
		return World.AutoWire<T>(go);
	}

	private static T Npc<T>(string name) where T : InteractableActor
	{
		return (T)ActorManager.GetInstance().GetActorByName(name);
	}
}
