/*
 * Lets the player choose between local and cloud save data. Open reads both sets through the same
 * SaveData properties by switching useCloudData, and shows the level, royal coins and gold of
 * each. The chosen button fixes the flag. Outside the main-menu scene it pops the menu; in that
 * scene it closes the menu and runs the callback given to Open(Action) once.
 */
using UnityEngine;
using System;

public class SyncConflictMenu : BaseMenu
{
	public UILabel localDataBodyLabel;
	public UILabel cloudDataBodyLabel;
	
	private Action _onCloseMenu = null;
	
	public override void Initialize()
	{
		SoldaTia.UpdateUIHooks(gameObject);
	}
	
	public override void Open()
	{
		base.Open();
		
		// useCloudData is set before each read so the same properties give the local and then the
		// cloud values. It is left true until the player chooses.
		SaveData.useCloudData = false;
		string localData = string.Empty;
		// A side with missing stats or inventory data shows an empty body.
		if( SaveData.statsData != null &&
		    SaveData.inventoryData != null )
		{
			localData = "Time Saved: " + SaveData.localDataTimestamp;
			localData += "\n\nLevel: " + SaveData.statsData.level.ToString("N0");
			localData += "\nRoyal Coins: " + SaveData.inventoryData.royalCoins.ToString("N0");
			localData += "\nGold Coins: " + SaveData.inventoryData.gold.ToString("N0");
		}
		
		SaveData.useCloudData = true;
		string cloudData = string.Empty;
		if( SaveData.statsData != null &&
		    SaveData.inventoryData != null )
		{
			cloudData = "Time Saved: " + SaveData.cloudDataTimestamp;
			cloudData += "\n\nLevel: " + SaveData.statsData.level.ToString("N0");
			cloudData += "\nRoyal Coins: " + SaveData.inventoryData.royalCoins.ToString("N0");
			cloudData += "\nGold Coins: " + SaveData.inventoryData.gold.ToString("N0");
		}

		localDataBodyLabel.text = localData;
		cloudDataBodyLabel.text = cloudData;
	}
	
	public void Open(Action onClose)
	{
		_onCloseMenu = onClose;
		
		Open();
	}
	
	void UseLocalData()
	{
		SaveData.useCloudData = false;
		
		if( !Constants.IsMainMenuScene() )
			InterfaceManager.GetInstance().PopMenu();
		else
		{
			Close();
			
			if( _onCloseMenu != null )
			{
				_onCloseMenu();
				// Cleared after the call so the callback runs at most once per Open(Action).
				_onCloseMenu = null;
			}
		}
	}
	void UseCloudData()
	{
		SaveData.useCloudData = true;
		
		if( !Constants.IsMainMenuScene() )
			InterfaceManager.GetInstance().PopMenu();
		else
		{
			Close();
			
			if( _onCloseMenu != null )
			{
				_onCloseMenu();
				_onCloseMenu = null;
			}
		}
	}
}
