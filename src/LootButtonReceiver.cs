/*
 * Spawns loot at the player's position when clicked, but never on a town map. Either it asks for a
 * random drop with the BossEnemy spawner kind, or it rolls one item per inspector entry, picking
 * the armor, gem or held-item roll by item type. Every roll and drop uses the player's current
 * level.
 */
using UnityEngine;

public class LootButtonReceiver : MonoBehaviour {
	
	/// <summary>
	/// Only the fields the entry's item type reads matter: slot for armor, socketType for gems,
	/// heldType for held items, and quality for all three.
	/// </summary>
	[System.Serializable]
	public class LootInfoContainer {
		public LootManager.ItemType itemType;
		public LootManager.ItemSlot slot;
		public LootManager.ItemQuality quality;
		public LootManager.SocketType socketType;
		public InvHeldEquipmentItem.HeldItemType heldType;
	}
	public LootInfoContainer[] lootInfo;
	
	/// <summary>
	/// When true, lootInfo is ignored and one random drop is spawned instead.
	/// </summary>
	public bool spawnRandomLoot = true;
	
	void OnClick() {
		if(!Constants.IsTownMap()) {
			if(spawnRandomLoot) {
				LootManager.SpawnLoot(ActorManager.Player.transform.position, LootManager.LootSpawner.BossEnemy, ActorManager.Player.PlayerStats.CurrentLevel);
			}
			else {
				// A null array spawns nothing. Any item type other than the three cases falls
				// through the switch without spawning.
				if(lootInfo != null) {
					for(int i=0;i<lootInfo.Length;i++) {
						switch(lootInfo[i].itemType) {
							case LootManager.ItemType.Armor:
								// Armor is rolled only for slots other than MainHand, OffHand,
								// HeldItem, None and _LastDoNotUse; entries with those slots spawn
								// nothing.
								if(lootInfo[i].slot != LootManager.ItemSlot.MainHand && lootInfo[i].slot != LootManager.ItemSlot.OffHand && lootInfo[i].slot != LootManager.ItemSlot.HeldItem && lootInfo[i].slot != LootManager.ItemSlot.None && lootInfo[i].slot != LootManager.ItemSlot._LastDoNotUse) {
									InvEquipmentItem newItem = LootManager.RollNewArmorItem(ActorManager.Player.PlayerStats.CurrentLevel, lootInfo[i].quality, lootInfo[i].slot);
									LootManager.SpawnLoot(new InvBaseItem[]{newItem}, null, ActorManager.Player.transform.position);
								}
								break;
							
							case LootManager.ItemType.Gem:
								InvGem newGem = LootManager.RollNewGem(ActorManager.Player.PlayerStats.CurrentLevel, lootInfo[i].quality, lootInfo[i].socketType);
								LootManager.SpawnLoot(new InvBaseItem[]{newGem}, null, ActorManager.Player.transform.position);
								break;
							
							case LootManager.ItemType.HeldItem:
								// Each entry becomes its own one-item drop, so several entries
								// give several separate drops at the same spot.
								InvHeldEquipmentItem newHeldItem = LootManager.RollNewHeldItem(ActorManager.Player.PlayerStats.CurrentLevel,lootInfo[i].quality,lootInfo[i].heldType,-1);
								LootManager.SpawnLoot(new InvBaseItem[]{newHeldItem}, null, ActorManager.Player.transform.position);
								break;
						}
					}
				}
			}
		}
	}
}
