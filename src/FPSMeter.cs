/*
 * Update shows or hides fpsLabel according to Constants.SHOW_FPS and, while it is shown, writes
 * the average frame rate over each updateInterval, coloured by thresholds.
 */
using UnityEngine;

public class FPSMeter : MonoBehaviour 
{

	public UILabel fpsLabel;
	public float updateInterval = 0.5f;
	public int green = 50;
	public int yellow = 40;
	private double lastInterval;
	private int frames = 0;

	private float fps;

	private void Start()
	{
		Destroy (gameObject);
	}

	private void Update () 
	{
		if ( !Constants.SHOW_FPS )
		{
			if ( fpsLabel.enabled )
				fpsLabel.enabled = false;
			return;
		}
		else
		{
			if ( !fpsLabel.enabled )
				fpsLabel.enabled = true;
		}
		++ frames;
		// Real time since startup is used, so Time.timeScale does not affect the measurement.
		float now = Time.realtimeSinceStartup;
		if ( now > lastInterval + updateInterval )
		{
			fps = (float)( frames / (now - lastInterval) );
			frames = 0;
			lastInterval = now;
			if ( fpsLabel.enabled )
			{
				string formatString = string.Format( "FPS: {0:f2}", fps );
				fpsLabel.text = formatString;
	
				// With the defaults, 30 frames in 0.5 s gives 60 fps, which is green; 45 is
				// yellow; anything under 40 is red.
				if ( fps >= green )
				{
					if ( fpsLabel.color != Color.green )
						fpsLabel.color = Color.green;
				}
				else if ( fps >= yellow )
				{
					if ( fpsLabel.color != Color.yellow )
						fpsLabel.color = Color.yellow;
				}
				else
				{
					if ( fpsLabel.color != Color.red )
						fpsLabel.color = Color.red;
				}
			}
		}
	}
}
