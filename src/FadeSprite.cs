using UnityEngine;

public class FadeSprite : IgnoreTimeScale {

	public UISprite sprite; // The sprite
	public float fadeTo = 1; // The final value of the sprites alpha
	public float duration = 1; // The total time it should last, in seconds
	public float fadeFrom; // The starting value of the sprites alpha
	public float delay; // Allows for a delay before this script works, in seconds
	public SoldaTia.EasingMode easingMode;
	public bool ignoreTimeScale;

	private float _currentTime;

	void Start () {
		// Without a sprite the component removes itself, so Update never touches a null sprite.
		if(sprite==null){
			Destroy(this);
			return;
		}
	}
	
	void Update () {
		if(ignoreTimeScale){
			// realTimeDelta is only refreshed here, so it is only valid when ignoring time scale.
			UpdateRealTimeDelta();
		}
		
		// if (delay seconds have passed)
		if(delay <= 0){
			// Keep track to the total time this script has been running for
			if(!ignoreTimeScale){
				_currentTime += Time.deltaTime;
			}
			else{
				_currentTime += realTimeDelta;
			}
			float a = AI.FuzzyLogic.IsItMax(_currentTime, 0f, duration, true);
			// Scale between fadeFrom and fadeTo
			sprite.alpha = SoldaTia.Ease(easingMode, fadeFrom, fadeTo - fadeFrom, a);
			
			// Destroy this script once scale duration has passed
			if(_currentTime >= duration){
				Destroy(this);
			}
		}
		else{
			// The public delay itself is consumed, so the delay only applies once per component.
			if(!ignoreTimeScale){
				delay -= Time.deltaTime;
			}
			else{
				delay -= realTimeDelta;
			}
		}
	}

}
