/*
 * Implements a pooled item drop in the world. Initialize attaches the item, borrows a pooled mesh
 * from LootManager, spawns the ring and spire for the item's quality, and can start an arcing
 * fall. Tick advances that fall by moving the NavMeshAgent horizontally and placing the mesh on
 * the arc height. When the fall time is reached, it disables the agent and plays the drop sound.
 * OnPickup sends the item to the player or to the loot cache and removes the drop. Kill returns
 * the mesh to the pool, destroys the effects and parks the drop in the dead zone for reuse.
 */
using Renronex;
using System.Collections;
using UnityEngine;

public class LootDrop : BaseDrop
{
    #region Vars and Properties =======================================================================================
    /// <summary>
    /// Set in Initialize and cleared in Kill. OnPickup does nothing while this is null.
    /// </summary>
    private InvBaseItem _attachedItem = null;

    /// <summary>
    /// Fetched once and reused across pool cycles. Initialize re-enables it after Kill has disabled
    /// it.
    /// </summary>
    private NavMeshAgent _navAgent = null;      // The NavMeshAgent attached to the _meshObj

    // Quality Effects (rings / spires)
    private GameObject _spire = null;
    private GameObject _ring = null;

    // Updating position without navigation / CC.
    Vector3 pos;
    /// <summary>
    /// Scratch value recomputed each Tick from _currentFallTime against the range 0 to _fallTime,
    /// and used as the easing time for X and Z.
    /// </summary>
    float fuzzyTime;
    #endregion
    #region Init & Update =============================================================================================
    /// <summary>
    /// Constructor
    /// </summary>
    public LootDrop()
    {
    }

    /// <summary>
    /// Resets needFree so Tick and OnPickup act again on a recycled drop.
    /// </summary>
    public override void Initialize(InvBaseItem itemToUse, Vector3 spawnPos, Quaternion rotation, int id, bool usePhysics)
    {
        _attachedItem = itemToUse;
        _id = id;
        needFree = false;

        // The drop is moved before the mesh is parented, so the mesh's zero local position puts it
        // at spawnPos.
        transform.position = spawnPos;

        // Get a reference to our NavMeshAgent
        if(!_navAgent)
            _navAgent = GetComponent<NavMeshAgent>();
        if (_navAgent)
            _navAgent.enabled = true;

        // Get a mesh to use for this Item
        if (itemToUse.lootDropMeshRef != null)
        {
            // Meshes are pooled by lootDropMeshRef. Kill returns the mesh under the same key.
            _meshObj = LootManager.GetInstance().GetLootDropMesh(itemToUse.lootDropMeshRef);

            if (_meshObj != null)
            {
                _meshObj.layer = gameObject.layer;
                _meshObj.transform.parent = transform;
                _meshObj.transform.localPosition = Vector3.zero;
                // The light probe anchor is moved under the mesh, 2 units up. Kill moves it back
                // under this transform before the mesh goes back to the pool.
                lightProbeAnchor.transform.parent = _meshObj.transform;
                lightProbeAnchor.transform.localPosition = new Vector3(0, 2, 0);
                _meshObj.GetComponentInChildren<Renderer>().lightProbeAnchor = lightProbeAnchor;
                _meshObj.GetComponentInChildren<Renderer>().useLightProbes = true;
                LootDropMessenger dropMessenger = _meshObj.GetComponentInChildren<LootDropMessenger>();
                if (dropMessenger != null)
                {
                    // The receiver is reassigned on every use, so a pooled mesh's messenger
                    // targets the drop currently holding it.
                    dropMessenger.receiver = gameObject;
                }

                // The effects sit 0.05 above the mesh origin. A quality outside these five cases
                // gets no ring or spire, and the null checks below cover that.
                Vector3 qualityEffectPos = _meshObj.transform.position;
                qualityEffectPos.y += 0.05f;

                switch (itemToUse.quality)
                {
                    case LootManager.ItemQuality.Common:
                        _ring    = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Ring_Common"), qualityEffectPos, Quaternion.identity) as GameObject;
                        _spire   = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Spire_Common"), qualityEffectPos, Quaternion.identity) as GameObject;     
                        break;
                    case LootManager.ItemQuality.Magic:
                        _ring    = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Ring_Magic"), qualityEffectPos, Quaternion.identity) as GameObject;
                        _spire   = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Spire_Magic"), qualityEffectPos, Quaternion.identity) as GameObject;
                        break;
                    case LootManager.ItemQuality.Rare:
                        _ring    = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Ring_Rare"), qualityEffectPos, Quaternion.identity) as GameObject;
                        _spire   = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Spire_Rare"), qualityEffectPos, Quaternion.identity) as GameObject;
                        break;
                    case LootManager.ItemQuality.Epic:
                        _ring    = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Ring_Epic"), qualityEffectPos, Quaternion.identity) as GameObject;
                        _spire   = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Spire_Epic"), qualityEffectPos, Quaternion.identity) as GameObject;
                        break;
                    case LootManager.ItemQuality.Legendary:
                        _ring    = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Ring_Legendary"), qualityEffectPos, Quaternion.identity) as GameObject;
                        _spire   = GameObject.Instantiate(ResourceManager.GetResource("LootDrops/Prefabs/LootDrop_Spire_Legendary"), qualityEffectPos, Quaternion.identity) as GameObject;
                        break;
                }

                // Parenting the effects to the mesh makes them follow it along the arc. Kill
                // destroys them.
                if (_ring)
                    _ring.transform.parent = _meshObj.transform;

                if (_spire)
                    _spire.transform.parent = _meshObj.transform;
            }
        }

        // The fall only runs when physics is requested and a mesh exists. Otherwise
        // _removedPhysics is set, so Tick skips the arc entirely.
        if (usePhysics && _meshObj)
        {
            if (_meshObj)
            {
                _removedPhysics = false;
                AddPhysics();
            }
        }
        else
        {
            _removedPhysics = true;
        }
    }

    /// <summary>
    /// X and Z are eased from _originPos toward _endPos and applied through the agent's Move, which
    /// keeps the drop on the navmesh. Only the mesh is then lifted to the arc height for the
    /// reached position. The fall ends on the first Tick where _currentFallTime has reached
    /// _fallTime. For example, with _fallTime 0.5 and deltaTime 0.2, the times are 0, 0.2, 0.4 and
    /// 0.6, so it ends on the fourth Tick.
    /// </summary>
    public override void Tick(float deltaTime)
    {
        if (needFree)
            return;

        if (!_removedPhysics)
        {
            if (_meshObj)
            {
                fuzzyTime = AI.FuzzyLogic.IsItMax(_currentFallTime, 0f, _fallTime, true);

                pos = transform.position;
                pos.x = SoldaTia.Ease(SoldaTia.EasingMode.None, _originPos.x, _endPos.x - _originPos.x, fuzzyTime);
                pos.z = SoldaTia.Ease(SoldaTia.EasingMode.None, _originPos.z, _endPos.z - _originPos.z, fuzzyTime);
                GetComponent<NavMeshAgent>().Move(pos - transform.position);                

                // Now fetch the height directly on the arc using the positions we know to interpolate.
                pos = transform.position;
                pos.y = SoldaTia.GetArcHeight(_modOrigin, _modEnd, pos, _maxHeight, _originPos.y, _endPos.y);
                _meshObj.transform.position = pos;
                if (_currentFallTime >= _fallTime)
                {
                    _removedPhysics = true;
                    _navAgent.enabled = false;
                    AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_lootDrop_01"), 1.5f, 1, 0f);
                }
                else
                {
                    _currentFallTime += deltaTime;
                }
            }
            else
            {
                // Without a mesh there is nothing to animate, so the fall is marked finished.
                _removedPhysics = true;
            }
        }
    }

    /// <summary>
    /// Pickup requires that the drop is live and that LootManager.canPickupLoot is set. A treasure
    /// chest is recognized by its exact mesh path and goes straight into the loot cache, with no
    /// capacity check. Any other item is removed only if PickUpItem returns true, so a refused
    /// pickup leaves the drop in the world.
    /// </summary>
    protected override void OnPickup()
    {
        if (!needFree && LootManager.canPickupLoot)
        {
            if (_attachedItem != null)
            {
                if (_attachedItem.lootDropMeshRef == "LootDrops/Meshes/TreasureChest/treasureChest_dropMesh")
                {
                    if (Constants.showNotificationsText)
                    {
                        // The boolean argument is true only for Epic and Legendary chests.
                        Transform tempTextTransform = InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player,
                                                                        _attachedItem.color, "+" + _attachedItem.quality.ToString() + " Treasure Chest",
                                                                        (_attachedItem.quality == LootManager.ItemQuality.Legendary || _attachedItem.quality == LootManager.ItemQuality.Epic) ? true : false, null, null).transform;
                        // Add a delayed series of particles and sounds
                        if (_attachedItem.quality == LootManager.ItemQuality.Legendary)
                        {
                            ManagedCoroutine.Create(legendaryLootParticleRoutine(tempTextTransform));
                        }
                        else if (_attachedItem.quality == LootManager.ItemQuality.Epic)
                        {
                            ParticleManager.GetInstance().SpawnParticle("Particles/ItemLoot_Epic", tempTextTransform.position + Vector3.forward * 0.1f, Quaternion.identity, true);
                            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_legendaryLoot"), 0.5f, 1, 0f);
                        }
                    }

                    InterfaceManager.GetInstance().HUD.AnimateLootCacheText(_attachedItem.quality);

                    // This is everything that Player.PickUpItem would have done.
                    AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_lootDrop_01"), 1.5f, 1, 0f);
                    ActorManager.Player.lootCache.AddItem(_attachedItem);
                    // The start point is passed as a Vector3 value, so the routine does not touch
                    // this drop's mesh after the drop is recycled.
                    ManagedCoroutine.Create(PickupChestRoutine(_meshObj.transform.position));

                    // Remove & Recycle ourselves
                    LootManager.GetInstance().RemoveLootDrop(_id);
                    base.OnPickup();
                }
                else if (ActorManager.Player.PickUpItem(_attachedItem, false))
                {
                    // Remove & Recycle ourselves
                    LootManager.GetInstance().RemoveLootDrop(_id);

                    AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_lootDrop_01"), 1.5f, 1, 0f);
                    base.OnPickup();
                }
            }
        }
    }

    /// <summary>
    /// Spawns a particle at the chest's screen-space point and moves it toward the HUD cache at 5
    /// units per second until it is within 0.05, then stops it. For example, a distance of 2 takes
    /// about 0.4 seconds.
    /// </summary>
    private IEnumerator PickupChestRoutine(Vector3 originPos)
    {
        Vector3 origin = SoldaTia.WorldToInterfacePoint(originPos);
        Vector3 destination = InterfaceManager.GetInstance().HUD.treasureCacheParent.transform.position;
        GameObject particleObj = ParticleManager.GetInstance().SpawnParticle("Particles/ChestPickupParticle", origin, Quaternion.identity, true);
        ReuseableParticle r = particleObj.GetComponent<ReuseableParticle>();
        while (true)
        {
            r.transform.position = Vector3.MoveTowards(r.transform.position, destination, Time.deltaTime * 5.0f);
            if (Vector3.Distance(r.transform.position, destination) <= 0.05f)
                break;
            yield return null;
        }
        r.Stop();
    }

    /// <summary>
    /// Plays three bursts 0.33 seconds apart: small at the left, medium at the right and large at
    /// the center. The text position is re-read before each burst, so the bursts follow the moving
    /// text.
    /// </summary>
    private IEnumerator legendaryLootParticleRoutine(Transform textTransform)
    {
        yield return new WaitForSeconds(0.33f);
        ParticleManager.GetInstance().SpawnParticle("Particles/ItemLoot_Legendary_small", textTransform.position + new Vector3(-0.25f, 0f, -0.1f), Quaternion.identity, true);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_legendaryLoot"), 0.5f, 1.5f, 0f);
        yield return new WaitForSeconds(0.33f);
        ParticleManager.GetInstance().SpawnParticle("Particles/ItemLoot_Legendary_medium", textTransform.position + new Vector3(0.25f, 0f, -0.1f), Quaternion.identity, true);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_legendaryLoot"), 1f, 1, 0f);
        yield return new WaitForSeconds(0.33f);
        ParticleManager.GetInstance().SpawnParticle("Particles/ItemLoot_Legendary_large", textTransform.position + new Vector3(0f, 0f, -0.1f), Quaternion.identity, true);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_legendaryLoot"), 1.5f, 0.5f, 0f);
    }
    #endregion
    #region Helper Functions ==========================================================================================
    #endregion
    #region Serialization Helpers =====================================================================================
    /// <summary>
    /// Dereferences _navAgent, so Initialize must have run on a GameObject that has an agent.
    /// </summary>
    public override void Kill()
    {
        // Disable the NavMeshAgent BEFORE teleporting
        _navAgent.enabled = false;

        // Return the meshObj to the pool
        if (_meshObj)
        {
            lightProbeAnchor.transform.parent = transform;
            // Uses _attachedItem's mesh ref as the pool key, so this must run before _attachedItem
            // is cleared at the end.
            LootManager.GetInstance().AddLootDropMeshToPool(_attachedItem.lootDropMeshRef, _meshObj);
            _meshObj = null;
        }

        // Return the ring and spire
        if(_ring)
        {
            GameObject.Destroy(_ring);
            _ring = null;
        }
        if(_spire)
        {
            GameObject.Destroy(_spire);
            _spire = null;
        }

        // Lastly, teleport back to the dead zone.
        transform.position = Constants.Instance.deadZone.position;
        _attachedItem = null;
    }
    #endregion
}
