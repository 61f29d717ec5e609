/*
 * Shows a HUD icon for one timed buff or debuff. Its owner calls Tick each frame to count the time
 * down, and under three seconds left a managed coroutine makes the icon flash. When time runs out
 * the icon only raises needFree and leaves removal to its owner. Subclasses hold the concrete
 * effect type and reset all state through Initialize, so an icon can be reused.
 */
using UnityEngine;
using System.Collections;

//This class was created because there's gotta be an icon for each Buff class and it's a do not repeat yourself principle.
public abstract class StatusEffectIcon : MonoBehaviour {

	protected const float MIN_DURATION_BEFORE_FLASHING = 3;
	protected const float FLASH_INTERVAL = 0.4f;
	
	public UISprite icon;
	public bool needFree;
	
	protected ManagedCoroutine _flashRoutine;
	protected float _duration;
	protected bool _permanentBuff;

	public virtual Buff.BuffType BuffType { get { return Buff.BuffType.NONE; } }
	public virtual Debuff.DebuffType DebuffType { get { return Debuff.DebuffType.NONE; } }
	
	public float Duration 
	{
		get { return _duration; }
		// Setting a time above the flash limit stops a running flash, and the kill callback then
		// puts the alpha back to 1.
		set {
			_duration = value;
			if(_flashRoutine != null && _duration > MIN_DURATION_BEFORE_FLASHING) {
				_flashRoutine.Kill();
				_flashRoutine = null;
			}
		}
	}
	
	public void Tick (float deltaTime) {
		if(_permanentBuff) return;
		if(_duration > 0) {
			// This decrements the field, not the property, so counting down never cancels the
			// flash.
			_duration -= deltaTime;
			if(_duration < MIN_DURATION_BEFORE_FLASHING && _flashRoutine == null) {
				_flashRoutine = ManagedCoroutine.Create(FlashRoutine());
				_flashRoutine.onFinished += OnFlashFinished;			
			}
		}
		else needFree = true;
	}
	
	/// <summary>
	/// A killed flash means the time was extended, so the icon stays visible; a flash that ends
	/// because time reached zero leaves it hidden.
	/// </summary>
	protected void OnFlashFinished(bool killed) {
		if(killed) icon.alpha = 1.0f;
		else icon.alpha = 0f;
	}
	
	protected IEnumerator FlashRoutine() {
		float currentFlashInterval = 0;
		bool brighten = false;
		
		while(Duration > 0) {
			if(brighten)
				icon.alpha = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, 0, 1, AI.FuzzyLogic.IsItMax(currentFlashInterval, 0, FLASH_INTERVAL, true));
			else
				icon.alpha = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, 1, -1, AI.FuzzyLogic.IsItMax(currentFlashInterval, 0, FLASH_INTERVAL, true));
						
			currentFlashInterval += Time.deltaTime;
			if(currentFlashInterval >= FLASH_INTERVAL) {
				// brighten starts false, so the first 0.4 s dims the icon, and every later 0.4 s
				// flips the direction and restarts the counter.
				brighten = !brighten;
				currentFlashInterval = 0;
			}
			yield return null;
		}
	}
}

public class StatusEffectIcon_Buff : StatusEffectIcon {
	private Buff.BuffType _buffType;
	public override Buff.BuffType BuffType { get { return _buffType; } }
	
	public void Initialize (Buff.BuffType buffType, string iconName, float duration, bool permanentBuff) {
		needFree = false;
		_buffType = buffType;
		Duration = duration;
		_permanentBuff = permanentBuff;
		icon.alpha = 1;
		icon.spriteName = iconName;
	}
}

public class StatusEffectIcon_Debuff : StatusEffectIcon {
	private Debuff.DebuffType _debuffType;
	public override Debuff.DebuffType DebuffType { get { return _debuffType; } }
	
	public void Initialize (Debuff.DebuffType debuffType, string iconName, float duration, bool permanentDebuff) {
		needFree = false;
		_debuffType = debuffType;
		Duration = duration;
		_permanentBuff = permanentDebuff;
		icon.alpha = 1;
		icon.spriteName = iconName;
	}
}
