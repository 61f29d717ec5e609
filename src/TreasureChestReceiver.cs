/*
 * A chest that opens when clicked within 30 units of the player. Opening plays a sound, spawns
 * loot, runs Deactivate, counts the chest in the current map data and raises onChestOpenedEvent.
 * SetOpenedState restores an already opened chest without loot.
 */
using UnityEngine;

public class TreasureChestReceiver : MonoBehaviour {
	public static event System.Action onChestOpenedEvent;
	
	public int uniqueId = 0;
	public ParticleSystem particle;
	public GameObject minimapIcon;
	public bool opened = false;

	public void SetOpenedState(bool alreadyOpened) {
		opened = alreadyOpened;

		if(opened) {
			Deactivate();
		}
	}

	void OnClick() {
		if(!opened) {
			if(Vector3.Distance(transform.position, ActorManager.Player.transform.position) > 30f) {
				return;
			}

			opened = true;


			AudioManager.GetInstance ().PlaySound (ActorManager.Player.transform,
				(AudioClip)(ResourceManager.GetResource("Sounds/Global/all_action_sfx_treasureChest_01")), 0.5f, 1.0f, 0f);

			// The loot level is drawn from player level -2 to +2 and clamped to the enemy level
			// range. A level-10 player rolls between 8 and 12.
			LootManager.SpawnLoot(transform.position, LootManager.LootSpawner.TreasureChest,
				Mathf.Clamp(NGUITools.RandomRange(
					ActorManager.Player.PlayerStats.CurrentLevel - 2,
					ActorManager.Player.PlayerStats.CurrentLevel + 2),
					Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel()));

			Deactivate();

			// Get the map data so we can record how many floor chests were collected
			BaseMapData.MapDataContainer container = GameManager.GetCurrentMapDataContainer();
			if(container != null) {
				container.chests++;
			}

			if(onChestOpenedEvent != null)
				onChestOpenedEvent();
		}
	}

	/// <summary>
	/// Plays the open animation at double speed, hides the minimap icon, destroys the particle and
	/// disables the collider so further clicks stop.
	/// </summary>
	void Deactivate() {
		Animation thisAnim = GetComponentInChildren<Animation>();
		if(thisAnim) {
			thisAnim["Open"].speed = 2;
			thisAnim.Play("Open");
		}

		minimapIcon.SetActive(false);

		if(particle != null) {
			particle.enableEmission = false;
			Destroy(particle.gameObject);
		}

		collider.enabled = false;
	}
}
