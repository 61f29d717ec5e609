/*
 * Pools projectile instances per resource path and keeps a list of active projectiles, advancing
 * each one whenever Tick is called. Each launch method takes a free pooled projectile of that path
 * or instantiates a new one, launches it with its movement settings and trigger callback, and adds
 * it to the active list. AddActiveProjectile and RemoveActiveProjectile change that list directly.
 * Initialize creates both collections and must run first, and because the static members use
 * _instance directly, GetInstance has to have run before them.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProjectileManager : MonoBehaviour 
{
	#region Singleton
	private static ProjectileManager _instance;
	public static ProjectileManager GetInstance()
	{
		if(!_instance)
		{
			_instance = (ProjectileManager) FindObjectOfType(typeof(ProjectileManager));
			
			if (!_instance)
			{
				GameObject container = new GameObject("ProjectileManager");
				_instance = container.AddComponent<ProjectileManager>();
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
	/// Projectiles advanced by Tick; within this class only RemoveActiveProjectile takes entries
	/// out.
	/// </summary>
	private List<Projectile> _activeProjectiles;
	
	//Projectile References
	private SortedDictionary<string, List<Projectile>> _projectilePool;
	
	#region Initialization
	public void Initialize()
	{
		_activeProjectiles = new List<Projectile>();
		// Keys are resource paths; each list holds every instance created for that path, free or
		// in flight.
		_projectilePool = new SortedDictionary<string, List<Projectile>>();
	}
	#endregion
	
	// Core
	public void Tick(float deltaTime)
	{
		// The null check lets Tick run before Initialize without effect.
		if(_activeProjectiles != null && _activeProjectiles.Count > 0)
		{
			// Count is read on each pass, so a projectile added while the loop runs is advanced in
			// the same call.
			for(int i = 0; i < _activeProjectiles.Count; ++i)
			{
				_instance._activeProjectiles[i].Tick(deltaTime);
			}
		}
	}
	
	public static Projectile LaunchProjectile(string particleRef, Vector3 spawnPos, Quaternion spawnRot, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles, int layer, bool isPenetratingShot = false, float maxDistance = Constants.MAX_PROJECTILE_DISTANCE)
    {
		if(!string.IsNullOrEmpty(particleRef))
		{
			Projectile newProjectile = GetFreeProjectile(particleRef, spawnPos, spawnRot);
			
			if(newProjectile)
			{
                // Sets the layer on the whole hierarchy, while the homing launches set it only on
                // the root object.
                SoldaTia.SetLayerRecursively(newProjectile.gameObject, layer);
				newProjectile.Launch(direction, speed, triggerEnter, legacyParticles, isPenetratingShot, maxDistance);
				_instance._activeProjectiles.Add(newProjectile);
				
				return newProjectile;
			}

			// Null here means the resource at particleRef has no Projectile component.
			return null;
		}
		
		return null;
	}
	
	public static bool LaunchHomingProjectile(HomingProjectile projectile, CombatActor homingTarget, float homingFactor, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles, int physicsLayer)
    {
		// A null actor gives a null target transform; otherwise the actor's chest transform is
		// homed on.
		Transform chest = homingTarget != null ? homingTarget.chest : null;
        return LaunchHomingProjectile(projectile, chest, homingFactor, direction, speed, triggerEnter, legacyParticles, physicsLayer);
    }
	
	
	/// <summary>
	/// Launches a projectile the caller already holds, so this overload bypasses the pool.
	/// </summary>
	public static bool LaunchHomingProjectile(HomingProjectile projectile, Transform homingTarget, float homingFactor, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles, int physicsLayer)
    {
		if(projectile != null)
		{
            projectile.gameObject.layer = physicsLayer;
			projectile.Launch(direction, speed, homingFactor, homingTarget, triggerEnter, legacyParticles);
			_instance._activeProjectiles.Add(projectile);
			return true;
		}
		
		return false;
    }
	
	public static HomingProjectile LaunchHomingProjectile(CombatActor homingTarget, float homingFactor, Vector3 spawnPos, Quaternion spawnRot, string particleReference, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles, int physicsLayer)
	{
		Transform chest = homingTarget != null ? homingTarget.chest : null;
		return LaunchHomingProjectile(chest, homingFactor, spawnPos, spawnRot, particleReference, direction, speed, triggerEnter, legacyParticles, physicsLayer);
	}
	
	
	/// <summary>
	/// Defaults put the projectile on Constants.ENEMY_ATTACK_LAYER without legacy particles.
	/// </summary>
	public static HomingProjectile LaunchHomingProjectile(Transform homingTarget, float homingFactor, Vector3 spawnPos, Quaternion spawnRot, string particleReference, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles = false, int physicsLayer = Constants.ENEMY_ATTACK_LAYER)
    {
		if(!string.IsNullOrEmpty(particleReference))
		{
			// The resource at particleReference must carry a HomingProjectile component for this
			// explicit cast to succeed.
			HomingProjectile newProjectile = (HomingProjectile) GetFreeProjectile(particleReference, spawnPos, spawnRot);
			
			if(newProjectile)
			{
				newProjectile.gameObject.layer = physicsLayer;
				newProjectile.Launch(direction, speed, homingFactor, homingTarget, triggerEnter, legacyParticles);
				_instance._activeProjectiles.Add(newProjectile);
				
				return newProjectile;
			}

			return null;
		}
		
		return null;
	}
	
	public static HomingProjectile_Timed LaunchHomingProjectile_Timed(CombatActor homingTarget, float homingFactor, float duration, Vector3 spawnPos, Quaternion spawnRot, string particleReference, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles)
    {
		Transform chest = homingTarget != null ? homingTarget.chest : null;
		return LaunchHomingProjectile_Timed(chest, homingFactor, duration, spawnPos, spawnRot, particleReference, direction, speed, triggerEnter, legacyParticles);
	}
	
	public static HomingProjectile_Timed LaunchHomingProjectile_Timed(Transform homingTarget, float homingFactor, float duration, Vector3 spawnPos, Quaternion spawnRot, string particleReference, Vector3 direction, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles)
    {
		if(!string.IsNullOrEmpty(particleReference))
		{
			HomingProjectile_Timed newProjectile = (HomingProjectile_Timed) GetFreeProjectile(particleReference, spawnPos, spawnRot);
			
			if(newProjectile)
			{
				// Unlike the other launches, the timed variant leaves the layer as the pooled or
				// prefab object already has it.
				newProjectile.Launch(direction, speed, homingFactor, duration, homingTarget, triggerEnter, legacyParticles);
				_instance._activeProjectiles.Add(newProjectile);
				
				return newProjectile;
			}

			return null;
		}
		
		return null;
	}
    
    public static bool LaunchTargetProjectile_Arcing(string particleReference, Vector3 spawnPos, Quaternion spawnRot, Vector3 endPos, float speed, float maxHeight, DelegateBank.Void_GameObject triggerEnter, DelegateBank.Void_Vector3 onReachedDestination, bool legacyParticles = false)
    {
		if(!string.IsNullOrEmpty(particleReference))
		{
			// The resource must carry a TargetedProjectile_Arcing component. spawnPos is passed to
			// Launch along with endPos, and the return value only reports whether a projectile was
			// launched.
			TargetedProjectile_Arcing newProjectile = (TargetedProjectile_Arcing) GetFreeProjectile(particleReference, spawnPos, spawnRot);

			if(newProjectile)
			{
				newProjectile.Launch(spawnPos, endPos, speed, maxHeight, triggerEnter, onReachedDestination, legacyParticles);
				_instance._activeProjectiles.Add(newProjectile);
				return true;
			}

			return false;
		}
		
		return false;
	}
	
	private static Projectile GetFreeProjectile(string projectileRef, Vector3 spawnPos, Quaternion spawnRot)
	{
		List<Projectile> pool = null;
		_instance._projectilePool.TryGetValue(projectileRef, out pool);
		
		Projectile projectileRefToUse = null;
		bool needsNew = true;
		
		if(pool != null)
		{
			if(pool.Count > 0)
			{
				// Linear scan: the first non-null free entry is reused and moved to the spawn pose
				// here, because only newly instantiated ones get that pose from Instantiate.
				for(int i = 0; i < pool.Count; ++i)
				{
					if(pool[i] != null && pool[i].isFree)
					{
						pool[i].transform.position = spawnPos;
						pool[i].transform.rotation = spawnRot;
						projectileRefToUse = pool[i];
						needsNew = false;
						break;
					}
				}
			}
		}
		else
		{
			pool = new List<Projectile>();
			_instance._projectilePool.Add(projectileRef, pool);
		}
		
		if(needsNew)
		{
			GameObject newObj = (GameObject)GameObject.Instantiate(ResourceManager.GetResource(projectileRef), spawnPos, spawnRot);
			projectileRefToUse = newObj.GetComponent<Projectile>();
			if(projectileRefToUse)
			{
				// Initialize runs once per instance, at creation, and reused instances skip it.
				projectileRefToUse.Initialize();
				pool.Add(projectileRefToUse);
			}
			else
			{
				// A resource without a Projectile component is destroyed and null is returned,
				// while its empty pool list stays registered.
				GameObject.Destroy(newObj);
			}
		}
		
		return projectileRefToUse;
	}
	
	public static void AddActiveProjectile(Projectile toAdd)
	{
		// There is no duplicate check, so a projectile added twice is advanced twice per Tick.
		_instance._activeProjectiles.Add(toAdd);
	}
	
	public static void RemoveActiveProjectile(Projectile toKill)
	{
		// List.Remove drops only the first matching entry and does nothing when the projectile is
		// absent.
		_instance._activeProjectiles.Remove(toKill);
	}
}
