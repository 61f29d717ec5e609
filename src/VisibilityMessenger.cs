/*
 * Forwards renderer visibility changes to a target as messages; it drops invisibility while
 * GameManager.IsBusy is true.
 */
using UnityEngine;

public class VisibilityMessenger : MonoBehaviour {

	public GameObject target;
	
	void OnBecameVisible ()
	{
		if(target)
			target.SendMessage("OnBecameVisible",SendMessageOptions.DontRequireReceiver);
	}
	
	void OnBecameInvisible ()
	{
		if(GameManager.IsBusy) return;
		
		if(target)
			target.SendMessage("OnBecameInvisible",SendMessageOptions.DontRequireReceiver);
	}
}
