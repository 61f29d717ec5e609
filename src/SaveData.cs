/*
 * Stores the player's stats, inventory, equipment and options as four packs, each serialized with
 * BinaryFormatter, both in a local ES2 file and as one combined cloud object. Save stamps the
 * time, writes the local dictionary of base64 packs, refreshes the backup file only after the main
 * file reads back whole, and then optionally uploads. LoadFromLocal decodes each pack separately
 * and asks LoadFromBackup to fill only the packs that failed, leaving messages that describe what
 * was lost or recovered. LoadFromCloud races a timeout coroutine against the success and failure
 * callbacks, which kill the timeout and report through the stored callback. The useCloudData flag
 * decides which set the getters expose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveData {

	#region Constants:

	/// <summary>
	/// Main save file; the backup file is only ever a copy of it made by SaveToLocal.
	/// </summary>
	private const string GAMEDATA_FILENAME			= "pylon01.txt";
	private const string GAMEDATA_BACKUP_FILENAME	= "pylon02.txt";

	/// <summary>
	/// Keys of the saved dictionary; each value is one pack serialized with BinaryFormatter and
	/// encoded as base64, so each pack loads or fails on its own.
	/// </summary>
	private const string STATS_DICT_KEY				= "Stats";
	private const string INVENTORY_DICT_KEY			= "Inventory";
	private const string EQUIPMENT_DICT_KEY			= "Equipment";
	private const string OPTIONS_DICT_KEY			= "Options";

	#endregion

	#region Delegates:

	/// <summary>
	/// Set by LoadFromCloud and nulled after its first call, so a response arriving after success,
	/// failure or timeout has already reported does not invoke it again.
	/// </summary>
	private static Action<bool> _onFinishedCloudLoading;

	#endregion

	#region Members:

	private static string				_uniqueDeviceID	= null;
	/// <summary>
	/// Resolved lazily and cached once non-empty: the ID stored in loaded local stats wins,
	/// otherwise the system device identifier is used. If this is read before the local save loads,
	/// the system ID is cached, but LoadFromLocal and LoadFromBackup overwrite the cache with the
	/// saved ID when there is one.
	/// </summary>
	public static string uniqueDeviceID {
		get {
			if (string.IsNullOrEmpty(_uniqueDeviceID)) {
				if (_localStats != null && !string.IsNullOrEmpty(_localStats.uniqueDeviceID)) {
					_uniqueDeviceID = _localStats.uniqueDeviceID;
				}
				else {
					_uniqueDeviceID = SystemInfo.deviceUniqueIdentifier;
				}
			}
			return _uniqueDeviceID;
		}
	}

	/// <summary>
	/// Set by each Save and embedded in both the local and the cloud stats pack, so the two copies
	/// of one save carry the same stamp.
	/// </summary>
	private static string				_saveTimestamp;

	private static DataPack_Stats		_localStats;
	private static DataPack_Inventory	_localInventory;
	private static DataPack_Equipment	_localEquipment;
	private static DataPack_Options		_localOptions;

	private static DataPack_Stats		_cloudStats;
	private static DataPack_Inventory	_cloudInventory;
	private static DataPack_Equipment	_cloudEquipment;
	private static DataPack_Options		_cloudOptions;

	/// <summary>
	/// Selects which of the two pack sets the getters below return; nothing here sets it except the
	/// public setter.
	/// </summary>
	private static bool					_useCloudData;

	private static bool					_hadErrorWhileLoading;
	/// <summary>
	/// Set by LoadFromCloud and cleared only in OnCloudRoutineFinished, when the timeout routine
	/// ends.
	/// </summary>
	private static bool					_waitingForCloudResponse;
	private static ManagedCoroutine		_cloudTimeOutRoutine;
	private static string				_errorMessage;
	/// <summary>
	/// Set by LoadFromBackup; cleared only after a main-file load in which all four packs succeed.
	/// </summary>
	private static string				_backupDataMessage;

	#endregion

	#region Getters:

	/// <summary>
	/// True when at least one pack of the selected set loaded, unlike localDataIsValid and
	/// cloudDataIsValid, which need all four.
	/// </summary>
	public static bool successfullyLoadedGame {
		get {
			if (_useCloudData) {
				return (_cloudStats != null || _cloudInventory != null || _cloudEquipment != null || _cloudOptions != null);
			}
			else {
				return (_localStats != null || _localInventory != null || _localEquipment != null || _localOptions != null);
			}
		}
	}

	public static DataPack_Stats statsData {
		get {
			if (_useCloudData) {
				return _cloudStats;
			}
			else {
				return _localStats;
			}
		}
	}

	public static DataPack_Equipment equipmentData {
		get {
			if (_useCloudData) {
				return _cloudEquipment;
			}
			else {
				return _localEquipment;
			}
		}
	}

	public static DataPack_Inventory inventoryData {
		get {
			if (_useCloudData) {
				return _cloudInventory;
			}
			else {
				return _localInventory;
			}
		}
	}

	public static DataPack_Options optionsData {
		get {
			if (_useCloudData) {
				return _cloudOptions;
			}
			else {
				return _localOptions;
			}
		}
	}

	public static bool localSaveFileExists {
		get {
			return (ES2.Exists(GAMEDATA_FILENAME) || ES2.Exists(GAMEDATA_BACKUP_FILENAME));
		}
	}

	/// <summary>
	/// Needs all four packs; LoadFromLocal uses this to skip reloading.
	/// </summary>
	public static bool localDataIsValid {
		get {
			return (_localStats != null && _localInventory != null && _localEquipment != null && _localOptions != null);
		}
	}

	/// <summary>
	/// Requires local stats to be loaded; with _localStats null this throws NullReferenceException,
	/// and cloudDataTimestamp behaves the same for cloud stats.
	/// </summary>
	public static string localDataTimestamp {
		get {
			return _localStats.saveTimestamp;
		}
	}

	public static bool hadErrorWhileLoading {
		get {
			return _hadErrorWhileLoading;
		}
	}

	public static string errorMessage {
		get {
			return _errorMessage;
		}
	}

	public static string backupDataMessage {
		get {
			return _backupDataMessage;
		}
	}

	public static bool useCloudData {
		get {
			return _useCloudData;
		}
		set {
			_useCloudData = value;
		}
	}

	public static bool cloudDataIsValid {
		get {
			return (_cloudStats != null && _cloudInventory != null && _cloudEquipment != null && _cloudOptions != null);
		}
	}

	public static bool waitingForCloudResponse {
		get {
			return _waitingForCloudResponse;
		}
	}

	/// <summary>
	/// Null when no cloud stats are held or their stored ID is empty.
	/// </summary>
	public static string cloudDeviceID {
		get {
			if (_cloudStats != null && !string.IsNullOrEmpty(_cloudStats.uniqueDeviceID)) {
				return _cloudStats.uniqueDeviceID;
			}
			return null;
		}
	}

	public static string cloudDataTimestamp {
		get {
			return _cloudStats.saveTimestamp;
		}
	}

	#endregion

	#region Public Functions:

	public static void Save(bool allowBackup, bool saveToCloud)
	{
		// The stamp is taken before either write so both packs built below share it;
		// DateTime.Now.ToString() uses the current culture's format.
		_saveTimestamp = DateTime.Now.ToString();

		// The local write always happens and swallows its own errors; the cloud upload needs both
		// the caller's flag and the global constant.
		SaveToLocal(ActorManager.Player, allowBackup);

		if (saveToCloud && Constants.UPLOAD_SAVE_TO_CLOUD)
		{
			SaveToCloud(ActorManager.Player);
		}
	}

	/// <summary>
	/// Deletes the local save file and its backup, and forgets what was loaded from them.
	/// </summary>
	public static void DeleteLocalSave()
	{
		// Cloud packs and the cached device ID are left as they are.
		ES2.Delete(GAMEDATA_FILENAME);
		ES2.Delete(GAMEDATA_BACKUP_FILENAME);
		ClearLoadedLocalInfo();
	}

	public static void LoadFromLocal()
	{
		// Returns early once all four packs are loaded, so reloading from disk requires
		// ClearLoadedLocalInfo or DeleteLocalSave first; in that case the error flags and messages
		// keep their earlier values.
		if (localDataIsValid) { return; }

		// Cleared first so packs from a previous partial load cannot mix with this file's
		// contents; LoadFromBackup later fills only the ones left null.
		_localStats		= null;
		_localInventory	= null;
		_localEquipment	= null;
		_localOptions	= null;

		try
		{
			Dictionary<string, string> loadedDictData = LoadSaveData(GAMEDATA_FILENAME);

			if (loadedDictData != null)
			{
				string base64Str = null;

				loadedDictData.TryGetValue(STATS_DICT_KEY, out base64Str);
				// Each pack has its own try, so a corrupt entry leaves only that field null and
				// the remaining keys are still read.
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream statsStream = new MemoryStream(System.Convert.FromBase64String(base64Str));

						BinaryFormatter statsBinaryFormatter = new BinaryFormatter();
						DataPack_Stats dataPack_Stats = (DataPack_Stats)statsBinaryFormatter.Deserialize(statsStream);

						statsStream.Close();
						statsStream.Dispose();
						
						_localStats = dataPack_Stats;

						// A device ID saved in the stats replaces whatever uniqueDeviceID had
						// cached.
						if (_localStats != null && !string.IsNullOrEmpty(_localStats.uniqueDeviceID))
						{
							_uniqueDeviceID = _localStats.uniqueDeviceID;
						}

						statsStream			= null;
						statsBinaryFormatter= null;
						dataPack_Stats		= null;
						base64Str			= null;
					}
					catch {
						base64Str = null;
					}
				}

				loadedDictData.TryGetValue(INVENTORY_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream invStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter invBinaryFormatter = new BinaryFormatter();
						DataPack_Inventory dataPack_Inv = (DataPack_Inventory)invBinaryFormatter.Deserialize(invStream);
						
						invStream.Close();
						invStream.Dispose();

						_localInventory = dataPack_Inv;

						invStream			= null;
						invBinaryFormatter	= null;
						dataPack_Inv		= null;
						base64Str			= null;
					}
					catch {
						base64Str = null;
					}
				}

				loadedDictData.TryGetValue(EQUIPMENT_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream equipStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter equipBinaryFormatter = new BinaryFormatter();
						DataPack_Equipment dataPack_Equip = (DataPack_Equipment)equipBinaryFormatter.Deserialize(equipStream);
						
						equipStream.Close();
						equipStream.Dispose();

						_localEquipment = dataPack_Equip;

						equipStream				= null;
						equipBinaryFormatter	= null;
						dataPack_Equip			= null;
						base64Str				= null;
					}
					catch {
						base64Str = null;
					}
				}

				loadedDictData.TryGetValue(OPTIONS_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream optionsStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter optionsBinaryFormatter = new BinaryFormatter();
						DataPack_Options dataPack_Options = (DataPack_Options)optionsBinaryFormatter.Deserialize(optionsStream);
						
						optionsStream.Close();
						optionsStream.Dispose();

						_localOptions = dataPack_Options;

						optionsStream			= null;
						optionsBinaryFormatter	= null;
						dataPack_Options		= null;
						base64Str				= null;
					}
					catch {
						base64Str = null;
					}
				}

				//-- Error check.
				if (_localStats == null || _localInventory == null || _localEquipment == null || _localOptions == null)
				{
					// Example: if only the equipment entry fails to decode, the message lists
					// Player Equipment and LoadFromBackup is asked to fill just that pack.
					_hadErrorWhileLoading	= true;
					_errorMessage			= "Error while loading the following data from main save file:\n";
					if (_localStats == null) {
						_errorMessage += "\nPlayer Stats";
					}
					if (_localInventory == null) {
						_errorMessage += "\nPlayer Inventory";
					}
					if (_localEquipment == null) {
						_errorMessage += "\nPlayer Equipment";
					}
					if (_localOptions == null) {
						_errorMessage += "\nOptions Menu Settings";
					}

					_errorMessage += "\n\nAttempting to load from backup save data...";
					
					LoadFromBackup();
				}
				else
				{
					// All four packs loaded from the main file, so state from any earlier failed
					// load is reset, including the backup message.
					_hadErrorWhileLoading	= false;
					_errorMessage			= null;
					_backupDataMessage		= null;
				}
			}
			else
			{
				// No file exists or neither reader could parse it, so every pack is listed as
				// missing and the backup is tried for all four.
				_hadErrorWhileLoading	= true;
				_errorMessage			= "Error while loading the following data from main save file:\n";
				_errorMessage			+= "Player Stats\nPlayer Inventory\nPlayer Equipment\nOptions Menu Settings\n";
				_errorMessage			+= "\nAttemping to load from backup save data...";
				
				LoadFromBackup();
			}
		}
		catch
		{
			// Reached when an exception escapes the per-pack handlers; every pack is reported
			// missing and the backup is tried.
			_hadErrorWhileLoading	= true;
			_errorMessage			= "Error while loading the following data from main save file:\n";
			_errorMessage			+= "Player Stats\nPlayer Inventory\nPlayer Equipment\nOptions Menu Settings\n";
			_errorMessage			+= "\nAttemping to load from backup save data...";
			
			LoadFromBackup();
		}
	}

	public static void LoadFromCloud(Action<bool> onFinishedLoading)
	{
		// Any earlier pending callback is replaced without being called.
		_waitingForCloudResponse	= true;
		_onFinishedCloudLoading		= onFinishedLoading;

		// The timeout routine is created before the request so that a success or failure callback
		// can kill it; if it runs out first, OnCloudRoutineFinished reports failure.
		_cloudTimeOutRoutine = ManagedCoroutine.Create(CloudLoadRoutine());
		_cloudTimeOutRoutine.onFinished += OnCloudRoutineFinished;

		GooglePlayManager.LoadCloudData();
	}

	public static void OnLoadCloudDataSuccess(byte[] cloudData)
	{
		if (_cloudTimeOutRoutine != null)
		{
			// Stops the timeout so it cannot later report failure over this result.
			_cloudTimeOutRoutine.Kill();
		}

		// Null data or a pack that fails to decode leaves the previously held cloud packs
		// unchanged, yet the callback below still reports true; cloudDataIsValid tells whether
		// usable data arrived.
		if (cloudData != null)
		{
			DataPack_CloudSave dataPack_CloudSave;
			try
			{
				MemoryStream memoryStream = new MemoryStream(cloudData);
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				dataPack_CloudSave = (DataPack_CloudSave)binaryFormatter.Deserialize(memoryStream);
				memoryStream.Close();
				memoryStream.Dispose();

				memoryStream		= null;
				binaryFormatter		= null;
			}
			catch (Exception)
			{
				dataPack_CloudSave = null;
			}

			if (dataPack_CloudSave != null)
			{
				_cloudStats = dataPack_CloudSave.statsPack;
				
				_cloudInventory = dataPack_CloudSave.inventoryPack;
				
				_cloudEquipment = dataPack_CloudSave.equipmentPack;

				_cloudOptions = dataPack_CloudSave.optionsPack;
			}
		}

		if (_onFinishedCloudLoading != null)
		{
			_onFinishedCloudLoading(true);
			_onFinishedCloudLoading = null;
		}
	}
	
	public static void OnLoadCloudDataFailure()
	{
		if (_cloudTimeOutRoutine != null)
		{
			_cloudTimeOutRoutine.Kill();
		}

		// All cloud packs are dropped, so the getters in cloud mode return null after a failed
		// load.
		_cloudStats		= null;
		_cloudInventory = null;
		_cloudEquipment = null;
		_cloudOptions	= null;

		if (_onFinishedCloudLoading != null)
		{
			_onFinishedCloudLoading(false);
			_onFinishedCloudLoading = null;
		}
	}

	#endregion

	#region Private Functions:

	private static void SaveToLocal(PlayerActor player, bool allowBackup = false)
	{
		try
		{
			// Each pack goes into its own try, so a pack that fails to serialize is simply missing
			// from the dictionary while the others are still written.
			Dictionary<string, string> playerDictionary = new Dictionary<string, string>();

			MemoryStream statsStream	= null;
			BinaryFormatter statsFormatter = null;
			string statsStr				= null;
			try {
				statsStream = new MemoryStream();
				
				statsFormatter = new BinaryFormatter();
				// Reading uniqueDeviceID here also caches it if it was not yet set.
				DataPack_Stats packData = new DataPack_Stats(uniqueDeviceID, _saveTimestamp, player);
				statsFormatter.Serialize(statsStream, packData);
				
				statsStr = Convert.ToBase64String(statsStream.GetBuffer());
				
				statsStream.Close();
				statsStream.Dispose();
				
				playerDictionary.Add(STATS_DICT_KEY, statsStr);
				
				statsStr		= null;
				statsStream		= null;
				statsFormatter	= null;
			}
			catch {}

			MemoryStream invStream		= null;
			BinaryFormatter invFormatter = null;
			string invStr				= null;
			try {
				invStream = new MemoryStream();
					
				invFormatter = new BinaryFormatter();
				DataPack_Inventory packData = new DataPack_Inventory(player.storage);
				invFormatter.Serialize(invStream, packData);
					
				invStr = Convert.ToBase64String(invStream.GetBuffer());
					
				invStream.Close();
				invStream.Dispose();
					
				playerDictionary.Add(INVENTORY_DICT_KEY, invStr);

				invStr			= null;
				invStream		= null;
				invFormatter	= null;
			}
			catch {}

			MemoryStream equipStream	= null;
			BinaryFormatter equipFormatter = null;
			string equipStr				= null;
			try {
				equipStream = new MemoryStream();
					
				equipFormatter = new BinaryFormatter();
				DataPack_Equipment packData = new DataPack_Equipment(player.equipment);
				equipFormatter.Serialize(equipStream, packData);
					
				equipStr = Convert.ToBase64String(equipStream.GetBuffer());
					
				equipStream.Close();
				equipStream.Dispose();
					
				playerDictionary.Add(EQUIPMENT_DICT_KEY, equipStr);

				equipStr		= null;
				equipStream		= null;
				equipFormatter	= null;
			}
			catch {}

			MemoryStream optionsStream		= null;
			BinaryFormatter optionsFormatter = null;
			string optionsStr				= null;
			try {
				optionsStream = new MemoryStream();
					
				optionsFormatter = new BinaryFormatter();
				DataPack_Options packData = new DataPack_Options();
				optionsFormatter.Serialize(optionsStream, packData);
					
				optionsStr = Convert.ToBase64String(optionsStream.GetBuffer());
					
				optionsStream.Close();
				optionsStream.Dispose();
					
				playerDictionary.Add(OPTIONS_DICT_KEY, optionsStr);

				optionsStr			= null;
				optionsStream		= null;
				optionsFormatter	= null;
			}
			catch {}
			
			try {
				// A failed write is ignored; the integrity check below then decides whether the
				// backup is refreshed.
				ES2.Save(playerDictionary, GAMEDATA_FILENAME);
			} catch {}

			// The backup is replaced, with overwrite on, only when the main file reads back with
			// all four packs decodable, so a broken main file never overwrites the previous
			// backup.
			if (allowBackup && VerifyMainFileIntegrity())
			{
				try
				{
					File.Copy(Application.persistentDataPath+"/"+GAMEDATA_FILENAME, Application.persistentDataPath+"/"+GAMEDATA_BACKUP_FILENAME, true);
				}
				catch (Exception)
				{
				}
			}
		}
		catch {}
	}

	/// <summary>
	/// Fills only the packs still null after the main file, marking each one recovered, then builds
	/// _backupDataMessage; it does not change _hadErrorWhileLoading or _errorMessage.
	/// </summary>
	private static void LoadFromBackup()
	{
		bool loadedStatsFromBackup		= false;
		bool loadedInvFromBackup		= false;
		bool loadedEquipFromBackup		= false;
		bool loadedOptionsFromBackup	= false;

		Dictionary<string, string> loadedDictData = LoadSaveData(GAMEDATA_BACKUP_FILENAME);
		
		// The backup file is missing or unreadable, so every pack stays null.
		if (loadedDictData == null) {
			_backupDataMessage = "No backup data found!  Unable to load from backup save data!";
		}
		else
		{
			string base64Str = null;

			if (_localStats == null)
			{
				try
				{
					loadedDictData.TryGetValue(STATS_DICT_KEY, out base64Str);
					if (!string.IsNullOrEmpty(base64Str))
					{
						MemoryStream statsStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter statsBinaryFormatter = new BinaryFormatter();
						DataPack_Stats dataPack_Stats = (DataPack_Stats)statsBinaryFormatter.Deserialize(statsStream);
						
						statsStream.Close();
						statsStream.Dispose();
						
						base64Str = null;
						_localStats = dataPack_Stats;

						// Same device ID takeover as in the main load.
						if (_localStats != null && !string.IsNullOrEmpty(_localStats.uniqueDeviceID))
						{
							_uniqueDeviceID = _localStats.uniqueDeviceID;
						}
						
						loadedStatsFromBackup = true;		
						
						base64Str = null;
					}
				}
				catch {
					base64Str = null;
				}
			}

			if (_localInventory == null)
			{
				try
				{
					loadedDictData.TryGetValue(INVENTORY_DICT_KEY, out base64Str);
					if (!string.IsNullOrEmpty(base64Str))
					{
						MemoryStream invStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter invBinaryFormatter = new BinaryFormatter();
						DataPack_Inventory dataPack_Inv = (DataPack_Inventory)invBinaryFormatter.Deserialize(invStream);
						
						invStream.Close();
						invStream.Dispose();
						
						base64Str = null;
						_localInventory = dataPack_Inv;
						
						loadedInvFromBackup = true;		
						
						base64Str = null;
					}
				}
				catch {
					base64Str = null;
				}
			}

			if (_localEquipment == null)
			{
				try
				{
					loadedDictData.TryGetValue(EQUIPMENT_DICT_KEY, out base64Str);
					if (!string.IsNullOrEmpty(base64Str))
					{
						MemoryStream equipStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter equipBinaryFormatter = new BinaryFormatter();
						DataPack_Equipment dataPack_Equip = (DataPack_Equipment)equipBinaryFormatter.Deserialize(equipStream);

						equipStream.Close();
						equipStream.Dispose();
						
						base64Str = null;
						_localEquipment = dataPack_Equip;

						loadedEquipFromBackup = true;		
						
						base64Str = null;
					}
				}
				catch {
					base64Str = null;
				}
			}

			if (_localOptions == null)
			{
				try
				{
					loadedDictData.TryGetValue(OPTIONS_DICT_KEY, out base64Str);
					if (!string.IsNullOrEmpty(base64Str))
					{
						MemoryStream optionsStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter optionsBinaryFormatter = new BinaryFormatter();
						DataPack_Options dataPack_Options = (DataPack_Options)optionsBinaryFormatter.Deserialize(optionsStream);
						
						optionsStream.Close();
						optionsStream.Dispose();
						
						base64Str = null;
						_localOptions = dataPack_Options;

						loadedOptionsFromBackup = true;		
						
						base64Str = null;
					}
				}
				catch {
					base64Str = null;
				}
			}
		}
			
		// Lists the recovered packs, for example Player Equipment when only that was read from the
		// backup.
		if (loadedStatsFromBackup || loadedInvFromBackup || loadedEquipFromBackup || loadedOptionsFromBackup)
		{
			_backupDataMessage = "Successfully Loaded The Following Data From Backup File:\n";
			if (loadedStatsFromBackup) {
				_backupDataMessage += "\nPlayer Stats";
			}
			if (loadedInvFromBackup) {
				_backupDataMessage += "\nPlayer Inventory";
			}
			if (loadedEquipFromBackup) {
				_backupDataMessage += "\nPlayer Equipment";
			}
			if (loadedOptionsFromBackup) {
				_backupDataMessage += "\nOptions Menu Settings";
			}
		}

		// Any pack still missing replaces the whole message, so the success list and the no-backup
		// text are lost; for example, equipment recovered but options still missing yields a
		// message naming only Options Menu Settings.
		if (_localStats == null && !loadedStatsFromBackup ||
			_localInventory == null && !loadedInvFromBackup ||
			_localEquipment == null && !loadedEquipFromBackup ||
			_localOptions == null && !loadedOptionsFromBackup)
		{
			_backupDataMessage = "Failed To Load The Following Data From Backup File:\n";
			if (_localStats == null && !loadedStatsFromBackup) {
				_backupDataMessage += "\nPlayer Stats";
			}
			if (_localInventory == null && !loadedInvFromBackup) {
				_backupDataMessage += "\nPlayer Inventory";
			}
			if (_localEquipment == null && !loadedEquipFromBackup) {
				_backupDataMessage += "\nPlayer Equipment";
			}
			if (_localOptions == null && !loadedOptionsFromBackup) {
				_backupDataMessage += "\nOptions Menu Settings";
			}
		}
	}

	/// <summary>
	/// Builds the same four packs as SaveToLocal but in one combined object; there is no exception
	/// handling here, so a failure while building a pack propagates to Save.
	/// </summary>
	private static void SaveToCloud(PlayerActor player)
	{
		DataPack_Stats packStats			= new DataPack_Stats(uniqueDeviceID, _saveTimestamp, player);
		DataPack_Inventory packInventory	= new DataPack_Inventory(player.storage);
		DataPack_Equipment packEquip		= new DataPack_Equipment(player.equipment);
		DataPack_Options packOptions		= new DataPack_Options();

		DataPack_CloudSave packCloudSave = new DataPack_CloudSave(packStats, packInventory, packEquip, packOptions);

		GooglePlayManager.SaveCloudData(packCloudSave);
	}

	/// <summary>
	/// Adds up frame time until it reaches GOOGLE_PLAY_TIMEOUT, preferring the GameManager's
	/// realTimeDelta when one exists and otherwise using Time.deltaTime; for example, a limit of 10
	/// at 60 frames per second ends after about 600 frames.
	/// </summary>
	private static IEnumerator CloudLoadRoutine()
	{
		float totalTimeMax = Constants.GOOGLE_PLAY_TIMEOUT;
		float time = 0f;
		while (time < totalTimeMax)
		{
			time += GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Runs when the timeout routine ends: both outcomes clear the waiting state, but only a
	/// routine that ran out, not one killed by a cloud callback, reports failure.
	/// </summary>
	private static void OnCloudRoutineFinished(bool killed)
	{
		_waitingForCloudResponse	= false;
		_cloudTimeOutRoutine		= null;

		if (!killed)
		{
			if (Constants.IsMainMenuScene())
			{
				OnLoadCloudDataFailure();
			}
			else
			{
				OnLoadCloudDataFailure();
			}
		}
	}

	/// <summary>
	/// Re-reads the main file and tries to decode all four packs in turn; an unreadable file, an
	/// absent or empty entry or a decode error returns false at the first problem. The decoded
	/// packs are discarded.
	/// </summary>
	private static bool VerifyMainFileIntegrity()
	{
		Dictionary<string, string> loadedDictData = LoadSaveData(GAMEDATA_FILENAME);
		
		if (loadedDictData != null)
		{
			//-- Check to make sure that file was saved properly.
			{
				string base64Str = null;
				loadedDictData.TryGetValue(INVENTORY_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream invStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter invBinaryFormatter = new BinaryFormatter();
						DataPack_Inventory dataPack_Inv = (DataPack_Inventory)invBinaryFormatter.Deserialize(invStream);
						
						invStream.Close();
						invStream.Dispose();
					}
					catch {
						return false;
					}
				}
				
				else {
					return false;
				}

				base64Str = null;
				loadedDictData.TryGetValue(EQUIPMENT_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream equipStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter equipBinaryFormatter = new BinaryFormatter();
						DataPack_Equipment dataPack_Equip = (DataPack_Equipment)equipBinaryFormatter.Deserialize(equipStream);

						equipStream.Close();
						equipStream.Dispose();						
					}
					catch {
						return false;
					}	
				}
				
				else {
					return false;
				}

				base64Str = null;
				loadedDictData.TryGetValue(STATS_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream statsStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter statsBinaryFormatter = new BinaryFormatter();
						DataPack_Stats dataPack_Stats = (DataPack_Stats)statsBinaryFormatter.Deserialize(statsStream);
						
						statsStream.Close();
						statsStream.Dispose();
					}
					catch {
						return false;
					}
				}
				
				else {
					return false;
				}

				base64Str = null;
				loadedDictData.TryGetValue(OPTIONS_DICT_KEY, out base64Str);
				if (!string.IsNullOrEmpty(base64Str))
				{
					try
					{
						MemoryStream optionsStream = new MemoryStream(System.Convert.FromBase64String(base64Str));
						
						BinaryFormatter optionsBinaryFormatter = new BinaryFormatter();
						DataPack_Options dataPack_Options = (DataPack_Options)optionsBinaryFormatter.Deserialize(optionsStream);

						optionsStream.Close();
						optionsStream.Dispose();
					}
					catch {
						return false;
					}
				}
				else {
					return false;
				}
			}
					
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null when the file is absent or neither reader can parse it; if ES2's dictionary
	/// load throws, EasySave.loadDictionary is tried on the same file.
	/// </summary>
	private static Dictionary<string, string> LoadSaveData(string fileName)
	{
		Dictionary<string, string> loadedDictData = null;
		if (ES2.Exists(fileName))
		{
			try
			{
				loadedDictData = ES2.LoadDictionary<string, string>(fileName);
			}
			catch
			{
				try
				{
					loadedDictData = EasySave.loadDictionary(fileName);
				}
				catch {}
			}
		}
		return loadedDictData;
	}

	#endregion

	#region Clear Functions:

	public static void ClearAllLoadedInfo()
	{
		ClearLoadedLocalInfo();
		ClearLoadedCloudInfo();
	}
	
	/// <summary>
	/// Needed before LoadFromLocal can read the disk again, since it returns early while all four
	/// packs are set; the cached device ID is kept.
	/// </summary>
	public static void ClearLoadedLocalInfo()
	{
		_localStats		= null;
		_localInventory	= null;
		_localEquipment	= null;
		_localOptions	= null;
	}
	
	public static void ClearLoadedCloudInfo()
	{
		_cloudStats		= null;
		_cloudInventory = null;
		_cloudEquipment = null;
		_cloudOptions	= null;
	}

	#endregion
}
