/*
 * Shows a player's equipped gear as models on a preview character. Initialize creates the
 * slot-to-model map, and ShowPaperDoll sends each item through RenderOnDoll to either a weapon
 * path or an armor path. The weapon path parents a copy under sheathedTransform and poses it by
 * held type; the armor path rebuilds a skinned mesh onto this object. Every model is stored per
 * slot through SetRenderFromSlot, which destroys whatever model that slot held, so a slot holds at
 * most one render. The idle clip starts on each show and the caller advances it through
 * TickPaperDoll.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaperDoll : MonoBehaviour {
        
	public Animation anim;
	public Transform sheathedTransform;
	/// <summary>
	/// Maps each slot to the model drawn for it; it is null until Initialize runs, so Initialize
	/// must come before any show, hide or clear call.
	/// </summary>
	private Dictionary<LootManager.ItemSlot, GameObject> _equippedRenders;
	/// <summary>
	/// Item waiting for EquipInMainHand or EquipInOffHand; each of them clears it after passing it
	/// on.
	/// </summary>
	private InvEquipmentItem _toEqup;

    public PaperDoll() {
    }

    public void Initialize() {
		this._equippedRenders = new Dictionary<LootManager.ItemSlot, GameObject>();
		this._toEqup = null;
	}
	
	/// <summary>
	/// The argument is only checked for null; the items are read from ActorManager.Player's
	/// equipment, and every existing model is destroyed first. Items whose displayAttachment is
	/// false get HideItem on their slot instead of a model.
	/// </summary>
	public void ShowPaperDoll(PlayerActor player) {
		if (player == null)
			return;
		
		anim.Play("FreeHandIdle");
		ClearRenders();

		Dictionary<LootManager.ItemSlot, InvEquipmentItem> equippedItems = ActorManager.Player.equipment.equippedDictionary;
		foreach (KeyValuePair<LootManager.ItemSlot, InvEquipmentItem> item in equippedItems) {
			if (item.Value.displayAttachment)
				ShowItem(item.Value, item.Key);
			else 
				HideItem(item.Key);
		}
	}

	/// <summary>
	/// Existing models are not cleared here: each non-null field replaces the model in its slot,
	/// while a slot whose field is null keeps any model it already had. Ring and neck are not read.
	/// </summary>
	public void ShowPaperDoll(PlayerEnemy.PlayerEnemyDataContainer playerEnemyData) {
		this.anim.Play("FreeHandIdle");

		if (playerEnemyData.mainHand != null)
			ShowItem(playerEnemyData.mainHand, LootManager.ItemSlot.MainHand);
		if (playerEnemyData.offHand != null)
			ShowItem(playerEnemyData.offHand, LootManager.ItemSlot.OffHand);
		if (playerEnemyData.helm != null)
			ShowItem(playerEnemyData.helm, LootManager.ItemSlot.Helm);
		if (playerEnemyData.chest != null)
			ShowItem(playerEnemyData.chest, LootManager.ItemSlot.Chest);
		if (playerEnemyData.gloves != null)
			ShowItem(playerEnemyData.gloves, LootManager.ItemSlot.Gloves);
		if (playerEnemyData.legs != null)
			ShowItem(playerEnemyData.legs, LootManager.ItemSlot.Legs);
		if (playerEnemyData.boots != null)
			ShowItem(playerEnemyData.boots, LootManager.ItemSlot.Boots);
    }

	/// <summary>
	/// Destroys every stored model, then empties the map so later lookups find nothing.
	/// </summary>
	public void ClearRenders() {
		foreach(GameObject item in _equippedRenders.Values) {
			UnityEngine.Object.Destroy(item);	
		}
		
		_equippedRenders.Clear();
	}
	
	/// <summary>
	/// Moves the idle clip's time forward by the given delta, so the pose advances only as the
	/// caller ticks it.
	/// </summary>
	public void TickPaperDoll(float deltaTime) {
		anim["FreeHandIdle"].time += deltaTime;
	}
	
	public void ShowItem(InvEquipmentItem item, LootManager.ItemSlot slot) {
		RenderOnDoll(item, slot);	
	}
	
	/// <summary>
	/// Destroys the slot's model if one is stored; for a slot with no model this does nothing.
	/// </summary>
	public void HideItem(LootManager.ItemSlot slot) {
		GameObject current = this.GetRenderFromSlot(slot);
		if (current) 
			UnityEngine.Object.Destroy(current);
	}

	/// <summary>
	/// Equips the item attached to the equipment menu's selected widget; nothing happens when no
	/// widget is selected or it carries no item. The dropped object itself is not read.
	/// </summary>
	private void OnDrop(GameObject drop) {
		UIInventoryWidget selected = InterfaceManager.GetInstance().equipmentMenu.GetSelectedInventoryWidget();
		if (selected != null) {
			InvEquipmentItem itemToEquip = selected.GetAttachedItem();
			if (itemToEquip != null) {
				InterfaceManager.GetInstance().equipmentMenu.EquipOnPlayer(itemToEquip);
			}
		}
	}

	/// <summary>
	/// Hand slots cast the item to InvHeldEquipmentItem to read heldType, so they require that
	/// type; legendary quality is passed on for the weapon effect changes. Ring and neck draw
	/// nothing, any other slot takes the armor path, and a null item draws nothing.
	/// </summary>
	private void RenderOnDoll(InvEquipmentItem item, LootManager.ItemSlot slot) {
		if (item != null) {
			switch (slot) {
			case LootManager.ItemSlot.MainHand:
				RenderOnDoll_Weapon(item.attachment,slot,((InvHeldEquipmentItem)item).heldType, item.quality == LootManager.ItemQuality.Legendary);
				break;
			case LootManager.ItemSlot.OffHand:
				RenderOnDoll_Weapon(item.attachment,slot,((InvHeldEquipmentItem)item).heldType, item.quality == LootManager.ItemQuality.Legendary);
				break;
			case LootManager.ItemSlot.Ring:
			case LootManager.ItemSlot.Neck:
				break;
			default:
				RenderOnDoll_Armor(item.attachment,slot);
				break;
			}
		}		
	}

	private void RenderOnDoll_Weapon(UnityEngine.Object itemAttachment, LootManager.ItemSlot slot, InvHeldEquipmentItem.HeldItemType weaponType, bool legendary) {
		GameObject weaponObject = (GameObject) UnityEngine.Object.Instantiate(itemAttachment);
		if (weaponObject != null) {
			// Parenting comes first so the local pose set below is relative to the sheathed
			// anchor.
			weaponObject.transform.parent = this.sheathedTransform;
			// Legendary weapons get a TimeScaleIndependentParticle component and lose every
			// TrailRenderer in their hierarchy.
			if (legendary) {
				weaponObject.AddComponent<TimeScaleIndependentParticle>();
				TrailRenderer[] tr = weaponObject.GetComponentsInChildren<TrailRenderer>();
				if (tr != null && tr.Length > 0) {
					for (int i = 0; i < tr.Length; i ++) {
						UnityEngine.Object.Destroy(tr[i]);
					}
				}
			}
			// The local pose comes from Constants by held type and hand. One-hand swords and wands
			// share a pose, as do two-hand maces and swords. A shield uses one pose for either
			// hand, and a held type with no case here keeps the pose it was instantiated with.
			switch (weaponType) {
			case InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD:
			case InvHeldEquipmentItem.HeldItemType.WAND:
				if (slot == LootManager.ItemSlot.MainHand) {
					weaponObject.transform.localPosition = Constants.ONE_HANDED_RIGHT_SHEATHED_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.ONE_HANDED_RIGHT_SHEATHED_ROT);
				} else if (slot == LootManager.ItemSlot.OffHand) {
					weaponObject.transform.localPosition = Constants.ONE_HANDED_LEFT_SHEATHED_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.ONE_HANDED_LEFT_SHEATHED_ROT);
				}
				break;
			case InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE:
			case InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD:
				if (slot == LootManager.ItemSlot.MainHand) {
					weaponObject.transform.localPosition = Constants.TWO_HANDED_RIGHT_SHEATHED_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.TWO_HANDED_RIGHT_SHEATHED_ROT);
				} else if (slot == LootManager.ItemSlot.OffHand) {
					weaponObject.transform.localPosition = Constants.TWO_HANDED_LEFT_SHEATHED_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.TWO_HANDED_LEFT_SHEATHED_ROT);
				}
				break;
			case InvHeldEquipmentItem.HeldItemType.STAFF:
				if (slot == LootManager.ItemSlot.MainHand) {
					weaponObject.transform.localPosition = Constants.STAFF_RIGHT_SHEATHED_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.STAFF_RIGHT_SHEATHED_ROT);
				} else if (slot == LootManager.ItemSlot.OffHand) {
					weaponObject.transform.localPosition = Constants.STAFF_LEFT_SHEATHED_POS;
					weaponObject.transform.localRotation = Quaternion.Euler(Constants.STAFF_LEFT_SHEATHED_ROT);
				}
				break;
			case InvHeldEquipmentItem.HeldItemType.SHIELD:
				weaponObject.transform.localPosition = Constants.SHIELD_SHEATHED_POS;
				weaponObject.transform.localRotation = Quaternion.Euler(Constants.SHIELD_SHEATHED_ROT);
				break;
			}
			// Scale is set after parenting, so the model ends with unit local scale under the
			// anchor.
			weaponObject.transform.localScale = Vector3.one;
			
			// The model moves to the doll's layer and gets the unlit shader before it is stored
			// for the slot, replacing any earlier model there.
			SoldaTia.SetLayerRecursively(weaponObject, this.gameObject.layer);
			SoldaTia.SetShader(weaponObject, SoldaTia.ShaderType.UNLIT, true);

			SetRenderFromSlot(slot, weaponObject);
		}
	}
	
	private void RenderOnDoll_Armor(UnityEngine.Object itemAttachment, LootManager.ItemSlot slot) {
		GameObject armorObject = (GameObject) UnityEngine.Object.Instantiate(itemAttachment);
		if (armorObject != null) {
			// The temporary copy only supplies its SkinnedMeshRenderer. ProcessBonedObject builds
			// the model against this doll's GameObject, and that result is stored and shaded
			// before the copy is destroyed.
			SkinnedMeshRenderer smr = armorObject.GetComponentInChildren<SkinnedMeshRenderer>();
			GameObject boneObject = SoldaTia.ProcessBonedObject(smr, this.gameObject, false, null);
			SetRenderFromSlot(slot, boneObject);
			SoldaTia.SetShader(boneObject, SoldaTia.ShaderType.UNLIT, true);
			UnityEngine.Object.Destroy(armorObject);
		}
	}
	
	/// <summary>
	/// Returns null for a slot with no entry.
	/// </summary>
	private GameObject GetRenderFromSlot(LootManager.ItemSlot slot) {
		GameObject render = null;
		this._equippedRenders.TryGetValue(slot, out render);
		return render;
	}
	
	/// <summary>
	/// Destroys the slot's previous model before storing the new one, so replacing a slot never
	/// leaves the old model drawn.
	/// </summary>
	private void SetRenderFromSlot(LootManager.ItemSlot slot, GameObject item) {
		if (this._equippedRenders.ContainsKey(slot)) {
			GameObject current = this._equippedRenders[slot];
			if (current != null) { 
				UnityEngine.Object.Destroy(current); 
				current = null; 
			}
			this._equippedRenders[slot] = item;
		}
		else {
			this._equippedRenders.Add(slot, item);
		}
	}

	/// <summary>
	/// Equips the pending item in the main hand and clears it so it is not equipped again.
	/// </summary>
	private void EquipInMainHand() {
		InterfaceManager.GetInstance().equipmentMenu.EquipOnPlayer(this._toEqup, LootManager.ItemSlot.MainHand);
		this._toEqup = null;
	}

	/// <summary>
	/// Same as the main-hand version, but for the off hand.
	/// </summary>
	private void EquipInOffHand() {
		InterfaceManager.GetInstance().equipmentMenu.EquipOnPlayer(this._toEqup, LootManager.ItemSlot.OffHand);
		this._toEqup = null;
	}
}
