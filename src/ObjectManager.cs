/*
 * Keeps a list of BaseObject instances that other code registers and unregisters, and answers
 * spatial queries over it. The queries return every object within a radius, or within a radius and
 * inside a view cone given by a direction and a minimum dot product, with variants that return
 * only BreakableObject. GetInstance returns the scene's component, creating a host GameObject when
 * none is found. Initialize creates the list and has to run before any add, remove or query. Each
 * query scans the whole list, skips null or destroyed entries and returns a new array.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour 
{
	#region Singleton
	private static ObjectManager _instance;
	public static ObjectManager GetInstance()
	{
		// The Unity bool test also treats a destroyed component as missing, so the lookup runs
		// again once the old one is gone.
		if(!_instance)
		{
			_instance = (ObjectManager) FindObjectOfType(typeof(ObjectManager));
			
			if (!_instance)
			{
				GameObject container = new GameObject("ObjectManager");
				_instance = container.AddComponent<ObjectManager>();
			}
		}
		
		return _instance;
	}
	#endregion
	
	private List<BaseObject> _activeObjects;
	
	#region Initialization
	public void Initialize()
	{
		_activeObjects = new List<BaseObject>();		
	}
	#endregion
	
	public void AddActiveObject(BaseObject obj)
	{
		_activeObjects.Add(obj);
	}
	
	public void RemoveActiveObject(BaseObject obj)
	{
		_activeObjects.Remove(obj);
	}
	
	public BaseObject[] GetAllObjectsInLineOfSight(Vector3 pos, Vector3 direction, float minimumDotProduct)
	{
		return GetAllObjectsInLineOfSight(pos, direction, minimumDotProduct, Constants.MAX_SIGHT_RANGE);
	}
	
	public BaseObject[] GetAllObjectsInLineOfSight(Vector3 pos, Vector3 direction, float minimumDotProduct, float maxRange)
	{
		List<BaseObject> objectsInLineOfSight = new List<BaseObject>();

		for(int i=0; i<_activeObjects.Count; ++i)
		{
			if(_activeObjects[i] != null)
			{
				float distance = Vector3.Distance(pos, _activeObjects[i].transform.position);
				
				if(distance <= maxRange)
				{
					// With a unit-length direction the dot is the cosine of the angle to the
					// object; for example, a minimumDotProduct of 0.5 admits objects up to 60
					// degrees off the direction.
					float dotResult = Vector3.Dot(direction, Vector3.Normalize(_activeObjects[i].transform.position - pos));
	
					// Objects within 1 unit pass with any positive dot, so anything close and in
					// front is kept even outside the cone. With a unit direction, an object 0.8
					// units away and 80 degrees off has a dot of about 0.17 and is added, although
					// 0.17 is below a minimum of 0.5.
					if(dotResult > 0 && distance <= 1)
					{
						objectsInLineOfSight.Add(_activeObjects[i]);
					}
					else if(dotResult >= minimumDotProduct)
					{
						objectsInLineOfSight.Add(_activeObjects[i]);
					}
				}
			}
		}
		
		return objectsInLineOfSight.ToArray();
	}
	
	
	public BaseObject[] GetAllObjectsInRange(Vector3 pos, float maxRange)
	{
		List<BaseObject> objectsInRange = new List<BaseObject>();
		
		for(int i=0; i<_activeObjects.Count; ++i)
		{
			if(_activeObjects[i] != null)
			{
				float distance = Vector3.Distance(pos, _activeObjects[i].transform.position);
				
				if(distance <= maxRange)
				{
					objectsInRange.Add(_activeObjects[i]);
				}
			}
		}
		
		return objectsInRange.ToArray();
	}
	
	public BreakableObject[] GetAllBreakablesInRange(Vector3 pos, float maxRange)
	{
		List<BreakableObject> breakablesInRange = new List<BreakableObject>();
		
		for(int i=0; i<_activeObjects.Count; ++i)
		{
			if(_activeObjects[i] != null && _activeObjects[i] is BreakableObject)
			{
				float distance = Vector3.Distance(pos, _activeObjects[i].transform.position);
				
				if(distance <= maxRange)
				{
					breakablesInRange.Add((BreakableObject)_activeObjects[i]);
				}
			}
		}
		
		return breakablesInRange.ToArray();
	}
	
	/// <summary>
	/// Applies the same close-range and cone rules as GetAllObjectsInLineOfSight but keeps only
	/// BreakableObject entries, and has no overload with a default range.
	/// </summary>
	public BreakableObject[] GetAllBreakablesInLineOfSight(Vector3 pos, Vector3 direction, float minimumDotProduct, float maxRange)
	{
		List<BreakableObject> objectsInLineOfSight = new List<BreakableObject>();
		for(int i=0; i<_activeObjects.Count; ++i)
		{
			if(_activeObjects[i] != null && _activeObjects[i] is BreakableObject)
			{
				float distance = Vector3.Distance(pos, _activeObjects[i].transform.position);
				
				if(distance <= maxRange)
				{
					float dotResult = Vector3.Dot(direction, Vector3.Normalize(_activeObjects[i].transform.position - pos));
					
					if(dotResult > 0 && distance <= 1)
					{
						objectsInLineOfSight.Add((BreakableObject)_activeObjects[i]);
					}
					else if(dotResult >= minimumDotProduct)
					{
						objectsInLineOfSight.Add((BreakableObject)_activeObjects[i]);
					}
				}
			}
		}
		
		return objectsInLineOfSight.ToArray();
	}
}
