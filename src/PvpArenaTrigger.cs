/*
 * Entering the trigger flags the PvP arena menu, which the next Update pushes once unless it is
 * already open.
 */
using UnityEngine;

public class PvpArenaTrigger : MonoBehaviour
{
	private bool _show = false;
	
	void Update()
	{
		if(_show)
		{
			_show = false;
			
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.PvpArena, null, null);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if( !InterfaceManager.GetInstance().pvpArenaMenu.isOpen )
			_show = true;
	}
}
