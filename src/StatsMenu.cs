/*
 * Shows the player's lifetime statistics. Open hooks up the UI, opens the menu, then writes each
 * counter from the player's stats into its label with N0 digit grouping, and CloseMenu pops it.
 */
using UnityEngine;

public class StatsMenu : BaseMenu 
{
	public UILabel deathsLabel;
	public UILabel enemiesLabel;
	public UILabel elitesLabel;
	public UILabel jungleBossLabel;
	public UILabel desertBossLabel;
	public UILabel caveBossLabel;
	public UILabel finalBossLabel;
	public UILabel goldLabel;
	public UILabel epicLabel;
	public UILabel rareLabel;
	public UILabel nonCritLabel;
	public UILabel critLabel;
	
	public override void Open()
	{
		SoldaTia.UpdateUIHooks(gameObject);
		
		base.Open();
		
		// update labels
		deathsLabel.text = ActorManager.Player.PlayerStats.TotalDeaths.ToString("N0");
		enemiesLabel.text = ActorManager.Player.PlayerStats.TotalEnemiesKilled.ToString("N0");
		elitesLabel.text = ActorManager.Player.PlayerStats.TotalElitesKilled.ToString("N0");
		jungleBossLabel.text = ActorManager.Player.PlayerStats.TotalJungleBossKills.ToString("N0");
		desertBossLabel.text = ActorManager.Player.PlayerStats.TotalDesertBossKills.ToString("N0");
		caveBossLabel.text = ActorManager.Player.PlayerStats.TotalCaveBossKills.ToString("N0");
		finalBossLabel.text = ActorManager.Player.PlayerStats.TotalFinalBossKills.ToString("N0");
		goldLabel.text = ActorManager.Player.PlayerStats.TotalGoldAcquired.ToString("N0");
		epicLabel.text = ActorManager.Player.PlayerStats.TotalEpicItemsDropped.ToString("N0");
		rareLabel.text = ActorManager.Player.PlayerStats.TotalRareItemsDropped.ToString("N0");
		nonCritLabel.text = ActorManager.Player.PlayerStats.HighestNonCrit.ToString("N0");
		critLabel.text = ActorManager.Player.PlayerStats.HighestCrit.ToString("N0");
	}
	public override void Close()
	{
		// Adds nothing to the base Close.
		base.Close();
	}
	
	void CloseMenu()
	{
		// Pops only this menu, returning to whatever lies beneath it on the stack.
		InterfaceManager.GetInstance().PopMenu();
	}
}
