/*
 * Spawns particle effects by resource path, pooling ReuseableParticle instances per path so that a
 * free instance is replayed instead of a new one being instantiated, and picks blood effect sizes
 * by enemy type. Initialize must run before spawning. It creates the pool dictionary, instantiates
 * the single level-up effect at the dead zone, starts an ambient coroutine on desert or
 * dimensional-rift maps and sets the static throttle rate from the device type. PreLevelLoad stops
 * the ambient coroutine, which alternates short emission bursts at random points under the camera
 * with short rests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleManager : MonoBehaviour 
{
	#region Singleton
	private static ParticleManager _instance;
	public static ParticleManager GetInstance()
	{
		if(!_instance)
		{
			_instance = (ParticleManager) FindObjectOfType(typeof(ParticleManager));
			
			if (!_instance)
			{
				GameObject container = new GameObject("ParticleManager");
				_instance = container.AddComponent<ParticleManager>();
			}
		}
		
		return _instance;
	}

    void OnApplicationQuit()
    {
        _instance = null;
    }
	#endregion
	
	/// <summary>
	/// Set by Initialize: 0.5 on iPad, iPhone and iPhone_Retina, and 1 on iPad_Retina,
	/// iPhone_Retina_Wide and Console; any other device type keeps the previous value.
	/// </summary>
	public static float particleThrottleRate = 1f;
	
	/// <summary>
	/// A single instance, made in Initialize and reused by every SpawnLevelUpParticle call.
	/// </summary>
	private ReuseableParticle _levelUpParticle;
	
	private ManagedCoroutine _ambientRoutine;
	
	//Core Particles
	public Object StunResource {get{return ResourceManager.GetResource("Particles/Stunned");}}
	public Object BloodResource_Small {get{return ResourceManager.GetResource("Particles/BloodParticle_Small");}}
	public Object BloodResource_Medium {get{return ResourceManager.GetResource("Particles/BloodParticle_Medium");}}
	public Object BloodResource_Large {get{return ResourceManager.GetResource("Particles/BloodParticle_Large");}}
	public Object SleepResource {get{return ResourceManager.GetResource("Particles/Sleep");}}
	
	//Map Specific Particles
	public Object AmbientResource 
	{
		get
		{
			if(Constants.IsDesertMap())
			{
				return ResourceManager.GetResource("Particles/Desert_Ambient");
			}
			if(Constants.IsDimensionalRiftMap())
			{
				return ResourceManager.GetResource("Particles/DimensionalRift_Ambient");
			}
			
			// Maps that are neither desert nor rift give null, which the Object overload of
			// SpawnParticle turns into no spawn.
			return null;
		}
	}

	
	//Internal Lists
	private SortedDictionary<string, List<ReuseableParticle>> _particleDictionary;
	
	#region Initialization
	public void Initialize()
	{
		// Keys are resource paths; each list holds every pooled instance created for that path,
		// free or playing.
		_particleDictionary = new SortedDictionary<string, List<ReuseableParticle>>();
		// Loaded with Resources.Load directly and parked at the dead zone until
		// SpawnLevelUpParticle plays it.
		_levelUpParticle = ((GameObject) GameObject.Instantiate(Resources.Load("Particles/Jane_LevelUp"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ReuseableParticle>();
		
		if(Constants.IsDesertMap() || Constants.IsDimensionalRiftMap())
		{
			// The ambient effect goes through the Object overload, so it is a plain unpooled
			// instance that the coroutine moves around until PreLevelLoad kills it.
			_ambientRoutine = ManagedCoroutine.Create(WorldParticleRoutine(ParticleManager.GetInstance().SpawnParticle(ParticleManager.GetInstance().AmbientResource, Constants.Instance.deadZone.position, Quaternion.identity)));
		}

        switch (GameManager.Device)
        {
            case GameManager.DeviceType.iPad:
            case GameManager.DeviceType.iPhone_Retina:
            case GameManager.DeviceType.iPhone:
                particleThrottleRate = .5f;
                break;
            case GameManager.DeviceType.iPad_Retina:
            case GameManager.DeviceType.iPhone_Retina_Wide:
            case GameManager.DeviceType.Console:
                particleThrottleRate = 1;
                break;
        }
	}
	
	/// <summary>
	/// Kills the ambient coroutine and clears the handle, so the effect stops being moved and
	/// toggled and a later Initialize can start a new routine.
	/// </summary>
	public void PreLevelLoad()
	{
		if(_ambientRoutine != null)
		{
			_ambientRoutine.Kill();
			_ambientRoutine = null;
		}
	}
	#endregion
	
	public void SpawnBloodParticle(Vector3 spawnPos)
	{
		if(Constants.ENABLE_BLOOD)
		{
			// Without an enemy the medium effect is used; nothing spawns while
			// Constants.ENABLE_BLOOD is off.
			ParticleManager.GetInstance().SpawnParticle("Particles/BloodParticle_Medium", spawnPos, Quaternion.identity);
		}
	}
	
	public void SpawnBloodParticle(Vector3 spawnPos, Enemy enemy)
	{
		if(Constants.ENABLE_BLOOD && enemy != null)
		{
			// Effect size follows enemy type: Alpha and the Jungle, Desert and Cave bosses get the
			// large effect, Ranged, Melee and Magic the medium one, and Pack and Swarm the small
			// one.
			switch(enemy.enemyType)
			{
				case Enemy.EnemyType.Alpha:
				case Enemy.EnemyType.JungleBoss:
				case Enemy.EnemyType.DesertBoss:
				case Enemy.EnemyType.CaveBoss:
					ParticleManager.GetInstance().SpawnParticle("Particles/BloodParticle_Large", spawnPos, Quaternion.identity);
					break;
				case Enemy.EnemyType.Ranged:
				case Enemy.EnemyType.Melee:
				case Enemy.EnemyType.Magic:
					ParticleManager.GetInstance().SpawnParticle("Particles/BloodParticle_Medium", spawnPos, Quaternion.identity);
					break;
				case Enemy.EnemyType.Pack:
				case Enemy.EnemyType.Swarm:
					ParticleManager.GetInstance().SpawnParticle("Particles/BloodParticle_Small", spawnPos, Quaternion.identity);
					break;
				case Enemy.EnemyType.FinalBoss:
                    // On a final boss only the Boss difficulty (the shades) swaps blood for its own hit
                    // effect; other enemy types not listed spawn nothing.
                    if (enemy.difficulty == Enemy.EnemyDifficulty.Boss)
					{
						ParticleManager.GetInstance().SpawnParticle("Particles/FinalBoss_Shade_OnHit", spawnPos, Quaternion.identity);
					}
					else
					{
						ParticleManager.GetInstance().SpawnParticle("Particles/BloodParticle_Medium", spawnPos, Quaternion.identity);
					}
					break;		
			}
		}
	}
	
	public void SpawnLevelUpParticle(Transform parentTransform)
	{
		// Reactivates the shared instance and plays it attached to parentTransform, 0.25 units up;
		// a second call reuses that same instance rather than creating another.
		_levelUpParticle.gameObject.SetActive(true);
		_levelUpParticle.Play(parentTransform, new Vector3(0, .25f, 0));
	}
	
	public GameObject SpawnParticle(Object particleRef, Vector3 spawnPos, Quaternion spawnRot, Transform parent = null)
	{
		// The Unity bool test rejects null and destroyed references and returns null; otherwise
		// this is a plain Instantiate with no pooling and no Play call.
		if(particleRef)
		{
			GameObject objectRef = (GameObject) GameObject.Instantiate(particleRef, spawnPos, spawnRot);
			
			if(parent)
			{
				objectRef.transform.parent = parent;
			}

			return objectRef;
		}
		
		return null;
	}
	
	public GameObject SpawnParticle(string particleRef, Vector3 spawnPos) { return SpawnParticle(particleRef, spawnPos, Quaternion.identity); }
	
	/// <summary>
	/// With doAutoRemove true, instances are pooled per resource path and the first free one is
	/// reused; otherwise each call makes an unpooled copy.
	/// </summary>
	public GameObject SpawnParticle(string particleRef, Vector3 spawnPos, Quaternion spawnRot, bool doAutoRemove = true, Transform parent = null, bool limitMaxSimultaneous = true)
	{
		if(!string.IsNullOrEmpty(particleRef))
		{
			if(doAutoRemove)
			{
				List<ReuseableParticle> pool = null;
				_particleDictionary.TryGetValue(particleRef, out pool);
				
				ReuseableParticle particleRefToUse = null;
				bool needsNew = true;
				
				if(pool != null)
				{
					if(pool.Count > 0)
					{
						int count = pool.Count;
						
						// Linear scan: the first non-null entry marked free is reused, and
						// destroyed entries stay in the list and are skipped.
						for(int i = 0; i < count; ++i)
						{
							if(pool[i] != null && pool[i].isFree)
							{
								particleRefToUse = pool[i];
								needsNew = false;
								break;
							}
						}
					}
				}
				else
				{
					pool = new List<ReuseableParticle>();
					// The empty list is registered before instantiating, so a path whose resource
					// lacks ReuseableParticle keeps an empty pool and instantiation is tried again
					// on each call.
					_particleDictionary.Add(particleRef, pool);
				}
				
				if(needsNew)
				{
					GameObject newObj = (GameObject) GameObject.Instantiate(ResourceManager.GetResource(particleRef), spawnPos, spawnRot);
					particleRefToUse = newObj.GetComponent<ReuseableParticle>();
					if(particleRefToUse)
					{
						particleRefToUse.Play(spawnPos, spawnRot, parent);
						particleRefToUse.lastUsed = Time.timeSinceLevelLoad;
						pool.Add(particleRefToUse);
					}
					else
					{
						GameObject.Destroy(newObj);
					}
				}
				else
				{
					particleRefToUse.lastUsed = Time.timeSinceLevelLoad;
					particleRefToUse.Play(spawnPos, spawnRot, parent);
				}
				
				return particleRefToUse != null ? particleRefToUse.gameObject : null;
			}
			else
			{
				// Unpooled copy: it is played but never added to the dictionary, so later calls do
				// not find it.
				GameObject objectRef = (GameObject) GameObject.Instantiate(ResourceManager.GetResource(particleRef), spawnPos, spawnRot);
				ReuseableParticle particleReference = objectRef.GetComponent<ReuseableParticle>();
				if(particleReference)
				{
					particleReference.Play(spawnPos, spawnRot, parent);
					particleReference.lastUsed = Time.timeSinceLevelLoad;
				}
				else
				{
					GameObject.Destroy(objectRef);
				}
				
				return objectRef;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Runs one frame at a time until killed: an emission burst of 0.2 to 0.4 seconds, then a rest
	/// of 0.25 to 0.5 seconds, then a new burst at a fresh point. With a null effect the routine
	/// ends at once.
	/// </summary>
	private IEnumerator WorldParticleRoutine(GameObject desertPart)
    {
        if (desertPart != null)
        {
            ParticleSystem part = desertPart.GetComponentInChildren<ParticleSystem>();
            Vector3 partPos = Vector3.zero;

            float emitTime = 0;
            float restTime = 0;

            bool emitting = false;
            while (true)
            {
                if (emitting)
                {
                    if (emitTime <= 0)
                    {
                        part.enableEmission = false;
                        emitting = false;
                        restTime = Random.Range(0.25f, 0.5f);
                    }
                    else
                    {
                        emitTime -= Time.deltaTime;
                    }
                }
                else
                {
                    if (restTime <= 0)
                    {
                        // While the camera is disabled or the ray misses, restTime stays at or
                        // below zero, so a new point is tried on the next frame.
                        if (Constants.Instance.mainCam.enabled)
                        {
                            Ray mainCamRay = Constants.Instance.mainCam.ScreenPointToRay(new Vector3(Random.Range(0, Screen.width), Random.Range(0, Screen.height), 0));

                            RaycastHit hit;
                            // The mask 1 << 22 restricts the ray to layer 22, and the ray starts
                            // from a random pixel on screen.
                            if (Physics.Raycast(mainCamRay, out hit, float.PositiveInfinity, 1 << 22))
                            {
                                partPos = hit.point;
                                part.transform.position = partPos;
                                part.enableEmission = true;
                                emitting = true;
                                emitTime = Random.Range(0.2f, 0.4f);
                            }
                        }
                    }
                    else
                    {
                        restTime -= Time.deltaTime;
                    }
                }

                yield return null;
            }
        }
    }
}
