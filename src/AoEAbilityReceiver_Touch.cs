/*
 * Once armed, hands the hit point of the next press on this object to a callback, then removes
 * itself.
 */
using UnityEngine;

public class AoEAbilityReceiver_Touch : MonoBehaviour {

	private bool _isActive = false;
	private DelegateBank.Void_Vector3 _triggerFunc = null;
	
	public void Activate(DelegateBank.Void_Vector3 triggerFunction) {
		_isActive = true;
		
		this._triggerFunc = triggerFunction;
	}
	
	void OnPress(bool isDown) {
		if(_isActive) {
			if(isDown) {
				
				if(_triggerFunc != null) {
					_triggerFunc(UICamera.lastHit.point);
				}
				
				// Destroys only this component, so the callback fires at most once per Activate.
				Destroy(this);
			}
		}
	}
}
