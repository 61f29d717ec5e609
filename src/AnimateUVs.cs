/*
 * Plays a sprite-sheet animation: it scales the main texture down to one tile, then moves its
 * offset from tile to tile across the grid at fps tiles per second.
 */
using UnityEngine;

class AnimateUVs : MonoBehaviour
{
	public int uvTieX = 1;
	public int uvTieY = 1;
	public int fps = 10;
	public bool clampAtEnd = false;
	
	private Vector2 _size;
	private int _lastIndex = -1;
	private float _timeActivated = 0;
	
	// Use this for initialization
	void Start () 
	{
		if(renderer == null)
		{
			enabled = false;
			return;
		}
		
		_size = new Vector2 ( 1.0f / uvTieX, 1.0f / uvTieY );
        renderer.material.SetTextureScale ( "_MainTex", _size );
		
		_timeActivated = Time.timeSinceLevelLoad;
	}
	
	void Update ()
	{
	    // Counts whole frames since Start and wraps them over the grid; with 4x2 tiles at 10 fps,
	    // 1.25 s gives 12 % 8 = 4.
	    int index = (int)((Time.timeSinceLevelLoad - this._timeActivated) * fps) % (uvTieX * uvTieY);
        if (index != _lastIndex) 
		{
			int u = index % uvTieX;
			int v = index / uvTieX;
			
	        // Rows count down from the top because the offset's y grows upward; tile 4 of a 4x2
	        // grid is u 0, v 1, which gives offset (0, 1 - 0.5 - 0.5) = (0, 0).
	        Vector2 offset = new Vector2 (u * _size.x, 1.0f - _size.y - v * _size.y);
	        renderer.material.SetTextureOffset ("_MainTex", offset);
			_lastIndex = index;
			
			// End of animation
			if(clampAtEnd == true && index == uvTieX * uvTieY - 1)
			{
				enabled = false;
			}
		}
	}
}
