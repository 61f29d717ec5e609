/*
 * A breakable prop that registers with ObjectManager while it is on screen and breaks once when
 * Activate is called. Breaking hides the whole model, spawns loot near the player's level, plays a
 * sound for its material and adds to the map's broken count. If Constants.USE_BREAKABLE_PHYSICS is
 * off, it spawns a particle effect and destroys itself at once. If it is on, ShatterRoutine swaps
 * in a broken prefab whose pieces are blown apart, frozen, moved down and then removed. The
 * _visible and _shattered flags stop it from registering or breaking twice.
 */
using UnityEngine;
using System.Collections;

public class BreakableObject : BaseObject
{
    public enum MaterialType
    {
        CLAY = 0,
        METAL,
        WOOD
    }

    private bool _visible;
    private bool _shattered;
    private NavMeshAgent _navAgent;

    public float explosionRadius = 1f;
    public float explosiveForce = 200f;
    public GameObject wholeObject;
    public Transform epicenter;
    public string brokenPrefabReference;
    public MaterialType materialType;

    void Awake()
    {
        _navAgent = GetComponentInChildren<NavMeshAgent>();

        // navAgent is not found
        if (_navAgent == null)
        {
            // An object with no NavMeshAgent in its children is removed outright, so the
            // visibility callbacks never touch a null agent.
            Destroy(this.gameObject);
            return;
        }

        _navAgent.enabled = false;
        // The agent starts disabled and never drives the transform; it is switched on only while
        // the object is visible.
        _navAgent.updatePosition = false;
        _navAgent.updateRotation = false;

        if (this.rigidbody)
        {
            rigidbody.Sleep();
        }
    }

    void OnBecameVisible()
    {
        if (!_visible && !_shattered)
        {
            ObjectManager.GetInstance().AddActiveObject(this);

            _navAgent.enabled = true;
            _navAgent.updatePosition = false;
            _navAgent.updateRotation = false;
            _visible = true;
        }
    }

    void OnBecameInvisible()
    {
        if (_visible && !_shattered)
        {
            ObjectManager.GetInstance().RemoveActiveObject(this);

            _navAgent.enabled = false;
            _visible = false;
        }
    }

    public override void Activate()
    {
        if (_shattered == false)
        {
            _shattered = true;
            wholeObject.SetActive(false);
            // Unregisters here because OnBecameInvisible does nothing once _shattered is set.
            ObjectManager.GetInstance().RemoveActiveObject(this);

            // Example: at player level 10 this calls NGUITools.RandomRange(8, 12), and the result
            // is then clamped to the enemy level limits from Constants.
            int level = Mathf.Clamp(NGUITools.RandomRange(
                ActorManager.Player.PlayerStats.CurrentLevel - 2,
                ActorManager.Player.PlayerStats.CurrentLevel + 2),
                Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel());


            LootManager.SpawnLoot(transform.position, LootManager.LootSpawner.BreakableObject, level);

            // Reused below for the particle variant, where the value is read from
            // brokenPrefabReference instead of being random.
            int randomChoice = 0; //Which sound effect we should play at random
            string soundPath = "Sounds/Breakables/"; //Which folder the sound effect is in

            switch (materialType)
            {
                case MaterialType.CLAY:
                    // Clay draws from RandomRange(1, 3) while metal and wood use (1, 4); the
                    // number is appended after "0" to form the clip name.
                    randomChoice = NGUITools.RandomRange(1, 3);
                    soundPath += "breakable_sfx_clay0" + randomChoice;
                    break;
                case MaterialType.METAL:
                    randomChoice = NGUITools.RandomRange(1, 4);
                    soundPath += "breakable_sfx_metal0" + randomChoice;
                    break;
                case MaterialType.WOOD:
                    randomChoice = NGUITools.RandomRange(1, 4);
                    soundPath += "breakable_sfx_wood0" + randomChoice;
                    break;
            }

            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform,
                (AudioClip)ResourceManager.GetResource(soundPath));

            if (Constants.USE_BREAKABLE_PHYSICS == false)
            {
                string prefabPath = "Particles/Breakable_";

                switch (materialType)
                {
                    case MaterialType.CLAY:
                        // Reads the last character of brokenPrefabReference, so it must be
                        // non-empty here. A reference ending in '2' gives
                        // "Particles/Breakable_Ceramic_02", and any character other than '1' or
                        // '2' gives variant 03.
                        char fromPrefabRef = brokenPrefabReference[brokenPrefabReference.Length - 1];
                        if (fromPrefabRef == '1')
                        {
                            randomChoice = 1;
                        }
                        else if (fromPrefabRef == '2')
                        {
                            randomChoice = 2;
                        }
                        else
                        {
                            randomChoice = 3;
                        }
                        prefabPath += "Ceramic_0" + randomChoice.ToString();
                        break;
                    case MaterialType.METAL:
                        // A metal reference containing "Crate" maps to Metal_01, one ending in '1'
                        // to Metal_02, and anything else to Metal_03.
                        if (brokenPrefabReference.Contains("Crate"))
                        {
                            randomChoice = 1;
                        }
                        else
                        {
                            char typePrefabRef = brokenPrefabReference[brokenPrefabReference.Length - 1];
                            if (typePrefabRef == '1')
                            {
                                randomChoice = 2;
                            }
                            else
                            {
                                randomChoice = 3;
                            }
                        }
                        prefabPath += "Metal_0" + randomChoice.ToString();
                        break;
                    case MaterialType.WOOD:
                        // For wood the crate case maps to Wood_03, a '1' ending to Wood_01, and
                        // anything else to Wood_02.
                        if (brokenPrefabReference.Contains("Crate"))
                        {
                            randomChoice = 3;
                        }
                        else
                        {
                            char typePrefabRef = brokenPrefabReference[brokenPrefabReference.Length - 1];
                            if (typePrefabRef == '1')
                            {
                                randomChoice = 1;
                            }
                            else
                            {
                                randomChoice = 2;
                            }
                        }
                        prefabPath += "Wood_0" + randomChoice.ToString();
                        break;
                }

                ParticleManager.GetInstance().SpawnParticle(prefabPath,
                    epicenter.position, Quaternion.Euler(-90, 0, 0), true, null, false);

                Destroy(this.gameObject);
            }
            else
            {

                // ShatterRoutine destroys this GameObject partway through and keeps working on the
                // pieces afterward. So it is started with ManagedCoroutine.Create rather than this
                // component's StartCoroutine, whose routines Unity stops when the object is
                // destroyed.
                ManagedCoroutine.Create(ShatterRoutine());
            }

            // 파괴된 오브젝트 카운팅
            BaseMapData.MapDataContainer container = GameManager.GetCurrentMapDataContainer();
            // Destroy is deferred to the end of the frame, so this still runs in both branches;
            // the count changes only when a map data container exists.
            if (container != null)
            {
                ++container.breakablesBroken;
            }
        }
    }

    /// <summary>
    /// Runs for about eight seconds: the pieces fly for 1 second, sit frozen for 3, then move
    /// vertically for 4, and then the whole broken set is destroyed.
    /// </summary>
    private IEnumerator ShatterRoutine()
    {
        GameObject brokeParent = new GameObject("BrokeParent");
        brokeParent.transform.parent = wholeObject.transform;
        // BrokeParent is placed 2 units up in wholeObject's local space and then unparented, and
        // Unity keeps its world position and scale. The pieces, set to local scale one under it,
        // therefore take on wholeObject's world scale.
        brokeParent.transform.localPosition = new Vector3(0, 2f, 0);
        brokeParent.transform.localRotation = Quaternion.identity;
        brokeParent.transform.localScale = Vector3.one;

        brokeParent.transform.parent = null;

        GameObject broke = (GameObject)Instantiate(ResourceManager.GetResource(brokenPrefabReference),
            wholeObject.transform.position, wholeObject.transform.rotation);

        broke.transform.parent = brokeParent.transform;
        broke.transform.localScale = Vector3.one;

        MeshRenderer[] renderers = broke.GetComponentsInChildren<MeshRenderer>();
        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Every piece samples light probes at the single BrokeParent point rather than at
                // its own position.
                renderers[i].lightProbeAnchor = brokeParent.transform;
                renderers[i].useLightProbes = true;
            }
        }

        // Since Destroy is deferred, epicenter and the force fields are still readable below;
        // after the first yield the routine uses only its locals.
        Destroy(this.gameObject);

        //Blow particles 
        Collider[] colliders = broke.GetComponentsInChildren<Collider>();
        Rigidbody[] rigidbodies = broke.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigidbodies.Length; ++i)
        {
            rigidbodies[i].isKinematic = false;
            rigidbodies[i].useGravity = true;
            rigidbodies[i].AddExplosionForce(explosiveForce, epicenter.position, explosionRadius);
        }

        yield return new WaitForSeconds(1f);

        // After one second the pieces stop colliding and become kinematic, so they stay where they
        // landed.
        for (int i = 0; i < colliders.Length; ++i)
        {
            colliders[i].enabled = false;
        }

        for (int i = 0; i < rigidbodies.Length; ++i)
        {
            rigidbodies[i].isKinematic = true;
            rigidbodies[i].useGravity = false;
        }

        yield return new WaitForSeconds(3f);

        float origY = broke.transform.position.y;
        float duration = 4f;
        float fuzzyY = 0f;
        while (duration > 0f)
        {
            duration -= Time.deltaTime;
            // duration counts down from 4 to 0, and its IsItMax value is mapped onto the range
            // origY - 8 to origY to set the set's Y; X and Z are kept.
            fuzzyY = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(duration, 0f, 4f, true), origY - 8f, origY);
            broke.transform.position = new Vector3(broke.transform.position.x, fuzzyY, broke.transform.position.z);
            yield return null;
        }

        // Destroying BrokeParent also removes the broken prefab, which is its child.
        Destroy(brokeParent);
    }
}
