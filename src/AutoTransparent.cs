/*
 * Fades a renderer's _Color alpha toward a target on each Tick: GoTransparent aims it at 0.3, and
 * unless GoTransparent is called again within 0.25 seconds the component goes back to opaque; it
 * is ticked only while it is registered, which happens when it becomes visible.
 */
using UnityEngine;

public class AutoTransparent : MonoBehaviour 
{
	public Renderer attachedRenderer;

	private float _targetAlpha;
	private Color _tintColor;
	private bool _isOpaque;
	private float _shiftTime;
	private const float DAMPING = 5f;

	// Use this for initialization
	private void Start () 
	{
		_tintColor = attachedRenderer.material.GetColor( "_Color" );
		GoOpaque();
	}

	public void Tick( float deltaTime )
	{
		// The alpha moves a fixed fraction of the remaining gap each call, so at 60 fps it closes
		// 5 × 1/60 ≈ 0.083 of the gap per frame.
		_tintColor.a = Mathf.Lerp( _tintColor.a, _targetAlpha, DAMPING * Time.deltaTime );
		attachedRenderer.material.SetColor( "_Color", _tintColor );

		if ( !_isOpaque )
		{
			_shiftTime += Time.deltaTime;
			if ( _shiftTime > 0.25f )
				GoOpaque();
		}
	}
	
	public void GoOpaque()
	{
		_isOpaque = true;
		_targetAlpha = 1f;
	}
	
	public void GoTransparent()
	{
		_isOpaque = false;
		_targetAlpha = 0.3f;
		_shiftTime = 0;
	}

	private void OnBecameVisible()
	{
		AutoTransparentManager.GetInstance().Add( this );
	}

	private void OnBecameInvisible()
	{
		AutoTransparentManager.GetInstance().Remove( this );
	}
}
