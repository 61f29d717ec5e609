/*
 * A pooled gold pickup built on BaseDrop. Initialize takes a gold mesh from LootManager's pool,
 * attaches it and, if asked, starts the landing arc. Once the drop has existed for a second, Tick
 * slides it toward the player's chest whenever the player is within Constants.GOLD_PICKUP_RANGE on
 * the ground plane. It pays out when it comes within 0.5 units. Kill returns the mesh to the pool
 * and resets the per-drop state, so the same object can be initialized again.
 */
using UnityEngine;
using AI;

public class GoldDrop : BaseDrop
{
    #region Private Variables
    const string GOLD_MESH_REF = "LootDrops/Meshes/Gold/gold_01";

    uint _goldAmount;
    /// <summary>
    /// Reset in Kill, not in Initialize, so a reused drop relies on Kill having run first.
    /// </summary>
    float _timeAlive;

    //Slide animation vars
    float _slideTime;
    Vector3 _originalSlidePos;
    /// <summary>
    /// Marks that _originalSlidePos has been captured; cleared in Initialize and Kill.
    /// </summary>
    bool _initializedSliding;
    #endregion

    public override void Initialize(uint goldAmount, Vector3 spawnPos, Quaternion rotation, int id, bool usePhysics)
    {
        _id = id;
        needFree = false;
        _goldAmount = goldAmount;

        _slideTime = 0;
        _initializedSliding = false;

        this.transform.position = spawnPos;
        this.transform.rotation = rotation;

        _meshObj = LootManager.GetInstance().GetLootDropMesh(GOLD_MESH_REF);

        if (_meshObj)
        {
            _meshObj.layer = gameObject.layer;
            _meshObj.transform.parent = transform;
            _meshObj.transform.localPosition = Vector3.zero;
            // The light probe anchor moves under the mesh, 2 units above it, so lighting follows
            // the mesh as it flies and slides.
            lightProbeAnchor.transform.parent = _meshObj.transform;
            lightProbeAnchor.transform.localPosition = new Vector3(0f, 2f, 0f);

            MeshRenderer renderer = _meshObj.GetComponentInChildren<MeshRenderer>();
            renderer.lightProbeAnchor = lightProbeAnchor;
            renderer.useLightProbes = true;
            LootDropMessenger messenger = _meshObj.GetComponentInChildren<LootDropMessenger>();
            if (messenger != null)
            {
                messenger.receiver = this.gameObject;
            }
        }

        // Without physics or without a mesh, the drop counts as already landed, and base Tick
        // skips the arc.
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

    public override void Tick(float deltaTime)
    {
        if (needFree)
        {
            return;
        }

        _timeAlive += deltaTime;

        if (_timeAlive > 1.0f) //Wait til we're somewhat settled down
        {
            if (_meshObj)
            {
                Vector2 meshPos, playerPos;
                // Distances use X and Z only: a mesh at (3, y, 4) and a player at the origin are 5
                // apart whatever their heights.
                meshPos.x = _meshObj.transform.position.x; meshPos.y = _meshObj.transform.position.z;
                playerPos.x = ActorManager.Player.transform.position.x; playerPos.y = ActorManager.Player.transform.position.z;

                if (Vector2.Distance(meshPos, playerPos) <= Constants.GOLD_PICKUP_RANGE)
                {
                    _slideTime += deltaTime;

                    //Should only happen once when we first get close
                    if (!_initializedSliding)
                    {
                        // The start point is captured once, but the target is read from the chest
                        // every frame, so the gold follows a moving player.
                        _originalSlidePos = _meshObj.transform.position;
                        _initializedSliding = true;
                    }

                    // The slide lasts 0.3 seconds of time spent in range, with each axis eased by
                    // EaseInOutQuad from the start point toward the chest.
                    float fuzzyTime = FuzzyLogic.IsItMax(_slideTime, 0.0f, 0.3f, true);

                    Vector3 pos = Vector3.zero;
                    pos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalSlidePos.x,
                        ActorManager.Player.chest.position.x - _originalSlidePos.x, fuzzyTime);
                    pos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalSlidePos.y,
                        ActorManager.Player.chest.position.y - _originalSlidePos.y, fuzzyTime);
                    pos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalSlidePos.z,
                        ActorManager.Player.chest.position.z - _originalSlidePos.z, fuzzyTime);
                    _meshObj.transform.position = pos;

                    meshPos.x = _meshObj.transform.position.x; meshPos.y = _meshObj.transform.position.z;
                    playerPos.x = ActorManager.Player.chest.transform.position.x; playerPos.y = ActorManager.Player.chest.transform.position.z;
                    // Pickup needs the mesh within 0.5 of the chest on X and Z, not of the
                    // player's root.
                    if (Vector2.Distance(meshPos, playerPos) <= 0.5f)
                    {
                        OnPickup();
                    }
                }
                else
                {
                    // Leaving range resets the timer but keeps _originalSlidePos, so coming back
                    // restarts the slide from the first recorded start point.
                    _slideTime = 0.0f;
                }
            }

            else //Mesh is null, use our transform
            {
                // Same slide and pickup logic as above, applied to this object's own transform.
                Vector2 mPos, pPos;
                mPos.x = transform.position.x; mPos.y = transform.position.z;
                pPos.x = ActorManager.Player.transform.position.x; pPos.y = ActorManager.Player.transform.position.z;

                if (Vector2.Distance(mPos, pPos) <= Constants.GOLD_PICKUP_RANGE)
                {
                    _slideTime += deltaTime;

                    //Should only happen once when we first get close
                    if (!_initializedSliding)
                    {
                        _originalSlidePos = transform.position;
                        _initializedSliding = true;
                    }

                    float fuzzyTime = FuzzyLogic.IsItMax(_slideTime, 0.0f, 0.3f, true);

                    Vector3 pos = Vector3.zero;
                    pos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalSlidePos.x,
                        ActorManager.Player.chest.position.x - _originalSlidePos.x, fuzzyTime);
                    pos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalSlidePos.y,
                        ActorManager.Player.chest.position.y - _originalSlidePos.y, fuzzyTime);
                    pos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalSlidePos.z,
                        ActorManager.Player.chest.position.z - _originalSlidePos.z, fuzzyTime);
                    transform.position = pos;


                    mPos.x = transform.position.x; mPos.y = transform.position.z;
                    pPos.x = ActorManager.Player.chest.transform.position.x; pPos.y = ActorManager.Player.chest.transform.position.z;
                    if (Vector2.Distance(mPos, pPos) <= 0.5f)
                    {
                        OnPickup();
                    }
                }
                else
                {
                    _slideTime = 0.0f;
                }
            }
        }

        // Runs after the slide so the arc still advances; if OnPickup set needFree this frame, the
        // base Tick returns at once.
        base.Tick(deltaTime);
    }

    protected override void OnPickup()
    {
        // This guard stops a second call from paying the gold twice.
        if (!needFree)
        {
            ActorManager.Player.AddGold(_goldAmount);
            LootManager.GetInstance().RemoveGoldDrop(_id);

            //Play sound
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform,
                (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01"),0.5f);

            base.OnPickup();
        }
    }

    public override void Kill()
    {
        if (_meshObj)
        {
            // The anchor was parented under the mesh in Initialize, so it is moved back first;
            // otherwise it would go into the pool with the mesh.
            lightProbeAnchor.transform.parent = transform;
            LootManager.GetInstance().AddLootDropMeshToPool(GOLD_MESH_REF, _meshObj);
        }

        this._goldAmount = 0;
        this._timeAlive = 0;

        _slideTime = 0f;
        _initializedSliding = false;

        // Parks the idle object at the dead-zone transform from Constants.
        transform.position = Constants.Instance.deadZone.position;
    }
}
