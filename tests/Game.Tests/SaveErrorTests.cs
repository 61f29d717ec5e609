#pragma warning disable SYSLIB0050 // the key dropper writes packs as an older version would, with the save's own formatter
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// Save &amp; load error paths: no save, a damaged main file with the backup to fall back on,
/// loaded data that must not go stale, and saves written before some keys existed.
/// </summary>
public class SaveErrorTests : GameTest
{
	// With no save on the device nothing loads, the failure is reported and the world starts a new character.
	[Fact]
	public void WithoutASaveNothingLoadsAndANewCharacterStarts()
	{
		Assert.False(SaveData.localSaveFileExists);

		SaveData.LoadFromLocal();
		Assert.True(SaveData.hadErrorWhileLoading);
		Assert.False(SaveData.successfullyLoadedGame);
		Assert.Null(SaveData.statsData);
		Assert.Null(SaveData.inventoryData);
		Assert.StartsWith("Failed To Load", SaveData.backupDataMessage);
		Assert.Contains("Player Stats", SaveData.backupDataMessage);

		PlayerActor player = World.CreateCoreWorld();
		Assert.Equal(1, player.PlayerStats.CurrentLevel);
		Assert.Equal(0u, player.GetGold());
		AssertNoErrors();
	}

	// A broken pack of the main file comes from the backup alone; an unreadable main file wholly from the backup.
	[Fact]
	public void DamagedMainFileFallsBackToTheBackup()
	{
		PlayerActor player = World.CreateCoreWorld();
		player.AddGold(100u);
		SaveData.Save(true, false);
		player.AddGold(400u);
		player.AddXP(player.GetXpToNextLevel(), 1);
		SaveData.Save(false, false);

		Dictionary<string, string> main = ES2.LoadDictionary<string, string>(MainFileName);
		main["Inventory"] = Convert.ToBase64String(new byte[] { 1, 2, 3, 4 });
		ES2.Save(main, MainFileName);

		SaveData.ClearAllLoadedInfo();
		SaveData.LoadFromLocal();
		Assert.True(SaveData.hadErrorWhileLoading);
		Assert.True(SaveData.localDataIsValid);
		Assert.Equal(2, SaveData.statsData.level);
		Assert.Equal(100u, SaveData.inventoryData.gold);
		Assert.Contains("Player Inventory", SaveData.errorMessage);
		Assert.DoesNotContain("Player Stats", SaveData.errorMessage);
		Assert.Equal("Successfully Loaded The Following Data From Backup File:\n\nPlayer Inventory", SaveData.backupDataMessage);

		File.WriteAllText(Path.Combine(dataPath, MainFileName), "not a save");
		SaveData.ClearAllLoadedInfo();
		SaveData.LoadFromLocal();
		Assert.True(SaveData.localDataIsValid);
		Assert.Equal(1, SaveData.statsData.level);
		Assert.Equal(100u, SaveData.inventoryData.gold);
		Assert.Contains("Player Stats", SaveData.backupDataMessage);
		Assert.Contains("Options Menu Settings", SaveData.backupDataMessage);
		AssertNoErrors();
	}

	// Skipping the tutorial saves and reloads the save it just wrote, not the packs the title had loaded.
	[Fact]
	public void SkipTutorialReloadsTheNewSaveNotTheDataLoadedAtTheTitle()
	{
		World.CreateCoreWorld();
		SaveData.Save(true, false);
		NewSession();
		SaveData.LoadFromLocal();
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		Assert.DoesNotContain(4, SaveData.statsData.normalWaypointsFound);

		InterfaceManager.GetInstance().HUD.gameObject.SendMessage("SkipTutorial");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");

		Assert.Contains(4, SaveData.statsData.normalWaypointsFound);
		Assert.Contains(5, SaveData.statsData.normalWaypointsFound);
		Assert.Equal(QuestManager.QuestObjective.ENTER_JUNGLE_LVL_03, SaveData.statsData.savedObjective);
		AssertNoErrors();
	}

	// Keys older saves lack fall back to defaults; one with no fallback (sfxVolume) drops only the options pack.
	[Fact]
	public void SaveWithoutLaterKeysLoadsWithDefaultsWhereTheLoaderHasThem()
	{
		PlayerActor player = World.CreateCoreWorld();
		player.AddGold(700u);
		player.AddRoyalCoins(9u);
		Constants.joystickTransparency = 0.5f;
		Constants.ENABLE_BLOOD = false;
		AudioManager.musicVolume = 0.25f;
		SaveData.Save(false, false);
		Dictionary<string, string> saved = ES2.LoadDictionary<string, string>(MainFileName);

		Dictionary<string, string> old = new Dictionary<string, string>(saved);
		old["Inventory"] = Without(saved["Inventory"], "royalCoins");
		old["Options"] = Without(saved["Options"], "enableBlood", "joystickTransparency");
		ES2.Save(old, MainFileName);
		NewSession();
		SaveData.LoadFromLocal();
		Assert.False(SaveData.hadErrorWhileLoading, SaveData.errorMessage);
		Assert.Equal(700u, SaveData.inventoryData.gold);
		Assert.Equal(0u, SaveData.inventoryData.royalCoins);
		Assert.True(SaveData.optionsData.enableBlood);
		Assert.Equal(1f, SaveData.optionsData.joystickTransparency);
		Assert.Equal(0.25f, SaveData.optionsData.musicVolume, 3);

		old["Options"] = Without(saved["Options"], "sfxVolume");
		ES2.Save(old, MainFileName);
		NewSession();
		SaveData.LoadFromLocal();
		Assert.True(SaveData.hadErrorWhileLoading);
		Assert.Null(SaveData.optionsData);
		Assert.NotNull(SaveData.statsData);
		Assert.NotNull(SaveData.equipmentData);
		Assert.Equal(700u, SaveData.inventoryData.gold);
		Assert.EndsWith("\nOptions Menu Settings\n\nAttempting to load from backup save data...", SaveData.errorMessage);
		AssertNoErrors();
	}

	// A save whose equipment pack cannot be written leaves the backup as the last whole save.
	[Fact]
	public void IncompleteMainSaveKeepsTheBackup()
	{
		PlayerActor player = World.CreateCoreWorld();
		player.AddGold(100u);
		SaveData.Save(true, false);

		LootManager.t1GearRef = null;
		player.AddGold(400u);
		SaveData.Save(true, false);
		Assert.False(ES2.LoadDictionary<string, string>(MainFileName).ContainsKey("Equipment"));

		SaveData.ClearAllLoadedInfo();
		SaveData.LoadFromLocal();
		Assert.True(SaveData.localDataIsValid);
		Assert.NotNull(SaveData.equipmentData);
		Assert.Equal(500u, SaveData.inventoryData.gold);
		AssertNoErrors();
	}

	/// <summary>The main save file's name, as SaveData names it.</summary>
	private static string MainFileName
	{
		get { return (string)typeof(SaveData).GetField("GAMEDATA_FILENAME", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue(); }
	}

	/// <summary>A saved pack (base64, as in the save file) written again without the given keys, as an older
	/// version of the game would have written it.</summary>
	private static string Without(string base64, params string[] keys)
	{
		object pack = new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(base64)));
		SurrogateSelector selector = new SurrogateSelector();
		selector.AddSurrogate(pack.GetType(), new StreamingContext(StreamingContextStates.All), new KeyDropper(keys));
		MemoryStream stream = new MemoryStream();
		new BinaryFormatter { SurrogateSelector = selector }.Serialize(stream, pack);
		return Convert.ToBase64String(stream.ToArray());
	}

	private sealed class KeyDropper : ISerializationSurrogate
	{
		private readonly string[] _keys;

		public KeyDropper(string[] keys)
		{
			_keys = keys;
		}

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			SerializationInfo all = new SerializationInfo(obj.GetType(), new FormatterConverter());
			((ISerializable)obj).GetObjectData(all, context);
			foreach (SerializationEntry entry in all)
			{
				if (Array.IndexOf(_keys, entry.Name) < 0)
				{
					info.AddValue(entry.Name, entry.Value, entry.ObjectType);
				}
			}
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			throw new NotSupportedException();
		}
	}
}
