/*
 * Moves dropped loot in a short arc from its spawn point to a spot on the ground, where it stays
 * until it is picked up. A subclass's Initialize calls AddPhysics, which picks the landing point,
 * the peak height and the flight time. Tick then moves the mesh along that arc each frame and
 * plays a landing sound once. OnPickup sets needFree, and after that every Tick returns at once.
 */
using UnityEngine;
using AI;

public abstract class BaseDrop : MonoBehaviour
{
    protected const float _maxTorque = 0f;
    public static int zOffset = 0;
    public static float zStep = 0.05f;

    public Transform lightProbeAnchor;

    /// <summary>
    /// Set by OnPickup; once true, Tick returns before doing anything, and GoldDrop's Initialize
    /// clears it when the object is reused.
    /// </summary>
    [HideInInspector]
    public bool needFree = false;

    #region Private Variables
    protected GameObject _meshObj;
    /// <summary>
    /// False while the drop is in flight; Tick sets it true on landing or when there is no mesh,
    /// and from then on the arc code is skipped.
    /// </summary>
    protected bool _removedPhysics = false;

    protected int _id;
    protected float _fallTime;
    protected float _currentFallTime;
    protected float _maxHeight;

    protected Vector3 _torque;
    protected Vector3 _endPos;
    protected Vector3 _originPos;
    #endregion

    #region Public Properties
    public int LootId { get { return _id; } }
    public GameObject LootMesh { get { return _meshObj; } }

    //Use these in calcs where we don't want Y to factor in
    protected Vector3 _modOrigin { get { return new Vector3(_originPos.x, 0, _originPos.z); } }
    protected Vector3 _modEnd { get { return new Vector3(_endPos.x, 0, _endPos.z); } }
    #endregion

    /// <summary>
    /// Both overloads do nothing here; GoldDrop overrides the one that takes a gold amount.
    /// </summary>
    public virtual void Initialize(InvBaseItem itemToUse, Vector3 spawnPos, Quaternion rotation, int id, bool usePhysics) {}
    public virtual void Initialize(uint goldAmount, Vector3 spawnPos, Quaternion rotation, int id, bool usePhysics){}

    #region Physics Functions
    protected void AddPhysics()
    {
        if (_meshObj)
        {
            // The mesh's current position becomes the arc start, so the mesh must already be
            // placed when this runs.
            _originPos = _meshObj.transform.position;

            Vector3 rayOrigin;
            rayOrigin = _meshObj.transform.position + SoldaTia.RandomVector3(new Vector3(5, 0, 5));

            RaycastHit rayHit;
            //4194304 = 1 << 22
            if (Physics.Raycast(rayOrigin, new Vector3(0, -1, 0), out rayHit, 10f, 4194304))
            {
                _endPos = rayHit.point;
            }
            else
            {
                // If nothing is hit within 10 units below the offset point, the drop lands at that
                // point but at the player's height.
                _endPos = rayOrigin;
                _endPos.y = ActorManager.Player.transform.position.y;
            }

            _endPos.y += 0.3f;

            // The start-to-offset distance is passed with a 0–5 range, and that one value feeds
            // both Defuzzify calls. So the peak (0 to 4 above the start) and the flight time (0.2
            // to 0.4 seconds) are set together from the distance.
            float fuzzyDistTime =
                FuzzyLogic.IsItMax(Vector3.Distance(_meshObj.transform.position, rayOrigin), 0, 5, true);
            _maxHeight = _meshObj.transform.position.y + FuzzyLogic.Defuzzify(fuzzyDistTime, 0, 4);
            _fallTime = FuzzyLogic.Defuzzify(fuzzyDistTime, 0.2f, 0.4f);

            _currentFallTime = 0f;
        }
    }
    #endregion

    #region Main Loops
    public virtual void Tick(float deltaTime)
    {
        if (needFree)
        {
            return;
        }

        if (!_removedPhysics)
        {
            if (_meshObj)
            {
                // X and Z ease between the stored start and end by this progress value. Y comes
                // from GetArcHeight, which is given the start and end flattened to Y 0 plus the
                // peak and both real heights.
                float fuzzyDecimalTime = FuzzyLogic.IsItMax(_currentFallTime, 0, _fallTime, true);

                Vector3 pos = _meshObj.transform.position;
                pos.x = SoldaTia.Ease(SoldaTia.EasingMode.None, _originPos.x,
                    _endPos.x - _originPos.x, fuzzyDecimalTime);
                pos.y = SoldaTia.GetArcHeight(_modOrigin, _modEnd, pos, _maxHeight, _originPos.y, _endPos.y);
                pos.z = SoldaTia.Ease(SoldaTia.EasingMode.None, _originPos.z,
                    _endPos.z - _originPos.z, fuzzyDecimalTime);

                _meshObj.transform.position = pos;

                // The position is written before this check, so the frame that reaches _fallTime
                // still places the mesh.
                if (_currentFallTime >= _fallTime)
                {
                    _removedPhysics = true;

                    //The FIRST Thing that should happen when a drop is on the ground
                    if (this is GoldDrop)
                    {
                        AudioManager.GetInstance().PlaySound(transform,
                            (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01"), 0.5f);
                    }
                    else if (this is LootDrop)
                    {
                        AudioManager.GetInstance().PlaySound(transform,
                            (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_lootDrop_01"), 1.5f);
                    }
                }
                else
                {
                    _currentFallTime += deltaTime;
                }
            }
            else
            {
                // Without a mesh there is nothing to move, so the drop counts as landed right
                // away.
                _removedPhysics = true;
            }
        }
    }
    #endregion

    protected virtual void OnPickup()
    {
        needFree = true;
    }

    public abstract void Kill();
}
