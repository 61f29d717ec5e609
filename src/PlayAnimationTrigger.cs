using UnityEngine;

public class PlayAnimationTrigger : MonoBehaviour {

    public Animation animationObj;
    public string onEnterAnim;
    public float onEnterAnimSpeed = 1;
    public WrapMode onEnterWrapMode;
    public float onEnterTime;
    public string onExitAnim;
    public float onExitAnimSpeed = 1;
    public WrapMode onExitWrapMode;
    public float onExitTime;
    private bool _enterAndExitAreSameAnim = false;

	// Use this for initialization
	void Start () {
	    if(animationObj == null)
        {
            Destroy(this);
        }
        if( onEnterAnim == onExitAnim )
        {
            _enterAndExitAreSameAnim = true;
        }
	}
	
	void OnTriggerEnter(Collider other)
    {
        // play animation
        if( animationObj[onEnterAnim] != null )
        {
            // set normalized time depending on if we're using the animation for enter & exit, or there
            // is a custom onEnterTime to be used:
            float normalT = 0;
            if( _enterAndExitAreSameAnim )
            {
                // for same enter & exit animation, take the normalized time of the opposite trigger...
                normalT = animationObj[onEnterAnim].normalizedTime;
            }
            else
            {
                normalT = onEnterTime;
            }
            normalT = Mathf.Clamp(normalT, 0, 1);
            
            // hard stop: if the animation is currently playing, it's too late to damage control a crossfade blend
            // so just stop it all together and play from the chosen time
            if( animationObj.IsPlaying(onEnterAnim) )
            {
                animationObj.Stop(onEnterAnim);
            }

            // set animation properties
            animationObj[onEnterAnim].wrapMode = onEnterWrapMode;
            animationObj[onEnterAnim].speed = onEnterAnimSpeed;
            animationObj[onEnterAnim].normalizedTime = normalT;

            // play animation
            animationObj.CrossFade(onEnterAnim);
        }
    }
    void OnTriggerExit(Collider other)
    {
        // playback animation
        if( animationObj[onExitAnim] != null )
        {
            // set normalized time depending on if we're using the animation for enter & exit, or there
            // is a custom onExitTime to be used:
            float normalT = 0;
            if( _enterAndExitAreSameAnim )
            {
                // for same enter & exit animation, take the normalized time of the opposite trigger...
                normalT = animationObj[onExitAnim].normalizedTime;
            }
            else
            {
                normalT = onExitTime;
            }  
            normalT = Mathf.Clamp(normalT, 0, 1);
            
            // hard stop: if the animation is currently playing, it's too late to damage control a crossfade blend
            // so just stop it all together and play from the chosen time
            if( animationObj.IsPlaying(onExitAnim) )
            {
                animationObj.Stop(onExitAnim);
            }

            // set animation properties
            animationObj[onExitAnim].wrapMode = onExitWrapMode;
            animationObj[onExitAnim].speed = onExitAnimSpeed;
            animationObj[onExitAnim].normalizedTime = normalT;

            // play animation
            animationObj.CrossFade(onExitAnim);
        }
    }
}
