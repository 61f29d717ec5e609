using System.Linq;
using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Waypoints and travel: a level's waypoint marks the level found for the difficulty
/// played, stepping on it opens the waypoint menu (levels 3-16, locked above the highest found), and a
/// widget's Port goes through the exit menu to the level load.
/// </summary>
public class WaypointTests : GameTest
{
	private const string WaypointMenuPath = "GUI/Menus/WaypointMenu/WaypointMenu";
	private const string WidgetPath = "GUI/Menus/WaypointMenu/WaypointWidget";

	// Rule: the waypoint records its level for the current difficulty only; once the story has reached
	// RETURN_TO_TOWN_01 stepping on it opens the menu with levels up to the highest found unlocked.
	[Fact]
	public void WaypointRecordsItsLevelAndOpensTheMenuWithHigherLevelsLocked()
	{
		PlayerActor player = BuildLevel(Constants.JUNGLE_03, "jungle_01_03");
		Waypoint waypoint = AddWaypoint();
		EngineLoop.RunFrame();
		Assert.True(player.HasDiscoveredWaypoint(6));
		Assert.Equal(new[] { 6 }, player.GetNormalWaypointsFound());
		Assert.Empty(player.GetHardWaypointsFound());

		QuestManager.BeginObjective(QuestManager.QuestObjective.KILL_RANGED_ENEMY);
		waypoint.SendMessage("OnTriggerEnter", player.collider);
		EngineLoop.RunFrame();
		Assert.Equal(MenuType.None, InterfaceManager.GetInstance().currentMenuType);

		QuestManager.BeginObjective(QuestManager.QuestObjective.ENTER_JUNGLE_LVL_01_02);
		waypoint.SendMessage("OnTriggerEnter", player.collider);
		EngineLoop.RunFrame();
		Assert.Equal(MenuType.Waypoint, InterfaceManager.GetInstance().currentMenuType);
		WaypointWidget[] widgets = Widgets();
		Assert.Equal(14, widgets.Length);
		Assert.All(widgets.Where(w => Level(w) <= 6), w => Assert.False(w.lockIcon.enabled));
		Assert.All(widgets.Where(w => Level(w) > 6), w => Assert.True(w.lockIcon.enabled));
		AssertNoErrors();
	}

	// Rule: from town, Port is refused while equipment storage is full and does nothing for the current
	// level; otherwise the exit menu's confirm clears the menus, arrives at the waypoint and loads the level.
	[Fact]
	public void PortFromTownChecksStorageThenTravelsToTheWaypoint()
	{
		PlayerActor player = BuildLevel(Constants.TOWN_SCENE, "town_01_01");
		player.AddLevelWaypoint(6);
		AddWaypoint();
		EngineLoop.RunFrame();
		while (player.storage.GetEquipmentCount() < player.storage.EquipmentStorageSize)
		{
			player.storage.AddItem(LootManager.RollNewArmorItem(1, LootManager.ItemQuality.Common, LootManager.ItemSlot.Helm));
		}
		InterfaceManager ui = InterfaceManager.GetInstance();
		ui.PushMenu(MenuType.Waypoint);
		WaypointWidget town = Widgets().Single(w => Level(w) == 3);
		WaypointWidget jungle = Widgets().Single(w => Level(w) == 6);

		jungle.SendMessage("Port");
		Assert.True(ui.informativeMenu.isOpen);
		Assert.Equal("waypoint_equipmentFull", ui.informativeMenu.bodyLabel.text);
		Assert.Equal(MenuType.Waypoint, ui.currentMenuType);

		player.storage.RemoveEquipment(player.storage.GetEquipmentStorage()[0]);
		town.SendMessage("Port");
		Assert.Equal(MenuType.Waypoint, ui.currentMenuType);
		jungle.SendMessage("Port");
		Assert.Equal(MenuType.ExitLevel, ui.currentMenuType);

		Application.RegisterScene(Constants.JUNGLE_03, "jungle_01_03", () => World.BuildSceneCore());
		ActorManager.SpawnPoint = Constants.SpawnLocation.PORTAL_LOCATION;
		ui.exitLevelMenu.SendMessage("ConfirmTravel");
		Assert.Equal(0, ui.numActiveMenus);
		Assert.Equal(Constants.SpawnLocation.WAYPOINT, ActorManager.SpawnPoint);
		EngineLoop.RunFrames(5);
		Assert.Equal(Constants.JUNGLE_03, Application.loadedLevel);
		AssertNoErrors();
	}

	/// <summary>The level with the core world, the waypoint menu (with its "Position" child), its widget and
	/// confirmation prefabs, and the exit menu.</summary>
	private static PlayerActor BuildLevel(int levelId, string name)
	{
		World.EnterLevel(levelId, name);
		World.Child(World.RegisterMenuPrefab<WaypointMenu>(WaypointMenuPath).gameObject, "Position");
		World.AutoWire<WaypointWidget>(Resources.CreatePrefab(WidgetPath));
		World.RegisterMenuPrefab<WaypointConfirmationMenu>("GUI/Menus/WaypointMenu/WaypointConfirmationMenu");
		World.RegisterMenuPrefab<ExitLevelMenu>("GUI/Menus/ExitLevelMenu");
		return World.CreateCoreWorld();
	}

	/// <summary>The level's waypoint marker with its particle effect (it starts on the next frame).</summary>
	private static Waypoint AddWaypoint()
	{
		GameObject marker = new GameObject("Waypoint");
		World.Child(marker, "Particles").AddComponent<ParticleSystem>();
		marker.AddComponent<BoxCollider>().isTrigger = true;
		return marker.AddComponent<Waypoint>();
	}

	private static WaypointWidget[] Widgets()
	{
		return Object.FindObjectsOfType(typeof(WaypointWidget)).Cast<WaypointWidget>().Where(w => w.transform.parent != null).ToArray();
	}

	/// <summary>The level a widget travels to, as the game named it on the widget ("level" + index).</summary>
	private static int Level(WaypointWidget widget)
	{
		string title = widget.titleLabel.text;
		return int.Parse(new string(title.Substring("level".Length).TakeWhile(char.IsDigit).ToArray()));
	}
}
