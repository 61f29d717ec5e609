/*
 * Supplies one shared MonoBehaviour to host coroutines, found in the scene or created on first
 * request; the cached reference is cleared when the application quits.
 */
using UnityEngine;

public class CoroutineManager : MonoBehaviour 
{
	private static CoroutineManager _instance;

	public static CoroutineManager GetInstance()
	{
		if ( !_instance )
		{
			_instance = (CoroutineManager)GameObject.FindObjectOfType( typeof(CoroutineManager) );

			if ( !_instance )
			{
				GameObject go = new GameObject( "CoroutineManager" );
				_instance = go.AddComponent<CoroutineManager>();
			}
		}
		return _instance;
	}

	void OnApplicationQuit()
	{
		_instance = null;
	}
}
