/*
 * Keeps one shared manager, found in the scene or created on demand, that holds the
 * AutoTransparent components currently visible; its Tick passes the time step to each of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoTransparentManager : MonoBehaviour 
{
	private static AutoTransparentManager _instance;
	private List<AutoTransparent> _activeList;

	public static AutoTransparentManager GetInstance()
	{
		if ( !_instance )
		{
			_instance = (AutoTransparentManager)GameObject.FindObjectOfType( typeof( AutoTransparentManager ) );
			
			if ( !_instance )
			{
				GameObject go = new GameObject( "AutoTransparentManager" );
				_instance = go.AddComponent<AutoTransparentManager>();
			}
			_instance._activeList = new List<AutoTransparent>();
		}


		return _instance;
	}

	/// <summary>
	/// There is no duplicate check, so adding the same component twice makes it tick twice, and
	/// Remove drops only one entry.
	/// </summary>
	public void Add( AutoTransparent at )
	{
		if ( at )
		{
			_activeList.Add( at );
		}
	}

	public void Remove( AutoTransparent at )
	{
		if ( at )
		{
			_activeList.Remove( at );
		}
	}

	public void Tick( float deltaTime )
	{
		if ( _activeList.Count > 0 )
		{
			for ( int i = 0; i < _activeList.Count; ++i )
			{
				_activeList[i].Tick( deltaTime );
			}
		}
	}
}
