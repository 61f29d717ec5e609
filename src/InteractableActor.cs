/*
 * Base for clickable NPCs. It adds an Interact state, with empty hooks that subclasses fill in, to
 * NonCombatActor's idle and wander machine. It also manages two overhead markers: a regular icon
 * and a spawned quest icon. During cut scenes the regular icon is hidden; afterwards it returns
 * only if no quest icon exists.
 */
using UnityEngine;

public class InteractableActor : NonCombatActor {

	public Transform iconTransform;
	public GameObject icon;
	public GameObject minimapIcon;
	
	protected GameObject _questIcon;
	
	protected bool _hidingIcon = false;
	
	protected override void InitializeStates() {
		base.InitializeStates();
		_stateMachine.PushState(new State("Interact", InteractBeginState, InteractEndState, InteractTick));
	}
	
	public override void Tick(float deltaTime) {
		base.Tick(deltaTime);
		
		if (CutSceneManager.HasActiveCutScene) {
			if (_hidingIcon == false) {
				DisableIcon();
			}			
		}
		else if (_hidingIcon && !_questIcon){
			EnableIcon();
		}				
	}
	
	protected virtual void OnClick() {
		if (!IsInState("Interact")) {
			GoToState("Interact");
		}
	}
		
	public void EnableIcon() {
		if (icon) {
			icon.SetActive(true);
			// _hidingIcon changes only when an icon is assigned. Without one it stays false, and
			// Tick never tries to re-enable anything.
			_hidingIcon = false;
		}			
	}
	
	public void DisableIcon() {
		if (icon) {
			icon.SetActive(false);
			_hidingIcon = true;
		}
	}
	
	public void SpawnQuestIcon() {
		if (!_questIcon) {
			_questIcon = InterfaceManager.GetInstance().SpawnQuestIcon(iconTransform.position);
			if (_questIcon) {
				_questIcon.transform.parent = iconTransform;
			}
			
			// The regular icon is hidden while a quest icon is out; if spawning returned nothing,
			// Tick shows it again.
			DisableIcon();
			
			
		}
	}
	
	public void DestroyQuestIcon() {
		if (_questIcon) {
			// Unity reports a destroyed object as false, so once the destroy takes effect, Tick
			// can bring the regular icon back.
			Destroy(_questIcon);
		}
	}
	
	public override void SetVisible () {
		if (_isVisible == false) {
			_isVisible = true;
		
			SoldaTia.SetLayerRecursively(this.gameObject, Constants.NPC_LAYER);
			
			if (minimapIcon) {
				// Unlike NonCombatActor.SetVisible, this also moves the minimap icon back onto the
				// minimap layer.
				minimapIcon.layer = Constants.MINIMAP_LAYER;
			}
			
			if (blobShadow) {
				blobShadow.layer = Constants.PARTICLE_LAYER;
			}
		}
	}
	
	public override void SetInvisible() {
		if (_isVisible == true) {
			_isVisible = false;
			
			SoldaTia.SetLayerRecursively(this.gameObject, Constants.CULLED_LAYER);
		}
	}
	
	
	public virtual void InteractBeginState(string prevStateName) {
		
	}
	
	public virtual void InteractTick(float deltaTime) {
		
	}
	
	public virtual void InteractEndState(string nextStateName) {
		
	}
}
