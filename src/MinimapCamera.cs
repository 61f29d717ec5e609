/*
 * Drives an orthographic camera that renders only the minimap layers, either into a render texture
 * or straight to a viewport rect on screen. Initalize must run before anything else: it caches the
 * Camera, sets the culling mask, rebuilds the target texture and works out the map's world-space
 * corners from boundsTransform. SetStandardMode gives a small view that follows the player through
 * Tick, and SetMenuMode enlarges the view for the map menu and stops following. OnPress and OnDrag
 * track up to two touch IDs: one finger pans through DragCamera, and two fingers pinch through
 * ZoomCamera, with both keeping the view inside the map corners.
 */
using UnityEngine;
using AI;

[RequireComponent( typeof( Camera ) )]
public class MinimapCamera : MonoBehaviour
{
	/// <summary>
	/// Ortho size for the map menu, and also the upper limit that ZoomCamera clamps to.
	/// </summary>
	private const int MENU_ORTHO_SIZE = 120;
	
	/// <summary>
	/// When false, DragCamera does nothing unless the caller passes overrideScrollable, as
	/// SetMenuMode does.
	/// </summary>
	public bool mapIsScrollable = true;
	private static MinimapCamera _instance;
	/// <summary>
	/// Its position is the map centre and its localScale x/z is the full map width and depth, so
	/// Initalize adds and subtracts half of each.
	/// </summary>
	public Transform boundsTransform;
	
	private Camera _cam;
	private bool _followPlayer;
	private Vector3[] _cameraBounds; // Position of the bottom-left corner (0) and top-right corner (1) of the map area, relative to the camera.
	/// <summary>
	/// Multiplies each one-finger drag delta before it reaches DragCamera.
	/// </summary>
	private float _dragDamping;
	private Vector2 _touchA_pos;
	private Vector2 _touchB_pos;
	/// <summary>
	/// Finger distance at the previous pinch step; each new distance is compared against it to get
	/// the zoom amount.
	/// </summary>
	private float _lastPinchDist;
	private float _zoomDamping;
	/// <summary>
	/// False until one pinch step has set a baseline distance, so the first movement never zooms by
	/// a jump.
	/// </summary>
	private bool _canZoom = false;
	private Vector3 newPos;
	/// <summary>
	/// -10 marks a free touch slot; the same sentinel is used for _touchID_b.
	/// </summary>
	private int _touchID_a = -10;
	private int _touchID_b = -10;

	public Camera cachedCamera { get { return _cam; } }

	public static MinimapCamera GetInstance()
	{
		// See if the current minimap camera is initialized.
		if( !_instance )
		{
			// If no instance exists the error is logged and null is returned, and the lookup is
			// tried again on the next call.
			_instance = (MinimapCamera) FindObjectOfType( typeof( MinimapCamera ) );
			if( !_instance ) Debug.LogError( "You must have one instance of MinimapCamera on a gameObject somewhere in your scene!" );
		}

		// Return the current minimap camera.
		return _instance;
	}

	public void Initalize()
	{
		// Every other method reads _cam, so they all depend on this running first.
		_cam = camera;
		// The mask renders exactly the minimap icon and minimap layers.
		_cam.cullingMask = (1 << Constants.MINIMAP_ICONS_LAYER) + (1 << Constants.MINIMAP_LAYER);
		_cam.orthographicSize = Constants.MinimapOrthoSize;

		_followPlayer = true;

		// With render textures disabled the camera draws to the screen, and every later
		// targetTexture check takes the screen branch.
		if( !Constants.USE_RENDER_TEXTURE ) _cam.targetTexture = null;
		if( _cam.targetTexture )
		{
			_cam.targetTexture.DiscardContents();
			// The texture is released before its format and size are changed, because Unity does
			// not allow a created RenderTexture to be resized.
			_cam.targetTexture.Release();
			_cam.targetTexture.format = RenderTextureFormat.Default;
			_cam.targetTexture.depth = 0;
			_cam.targetTexture.useMipMap = false;
			_cam.targetTexture.isCubemap = false;
			_cam.targetTexture.isVolume = false;
			_cam.targetTexture.width = 128;
			_cam.targetTexture.height = 128;
			_cam.targetTexture.Create();
		}

		_cameraBounds = new Vector3[2];
		// Example: position (0,0,0) with scale (200,1,100) gives corners (-100,0,-50) and
		// (100,0,50).
		_cameraBounds[0] = new Vector3( boundsTransform.position.x - boundsTransform.localScale.x / 2, boundsTransform.position.y, boundsTransform.position.z - boundsTransform.localScale.z / 2 );
		_cameraBounds[1] = new Vector3( boundsTransform.position.x + boundsTransform.localScale.x / 2, boundsTransform.position.y, boundsTransform.position.z + boundsTransform.localScale.z / 2 );
		
		_dragDamping = .2f;
		_zoomDamping = 0.2f;
	}

	public void SetStandardMode()
	{
		_cam.orthographicSize = Constants.MinimapOrthoSize;
		if( _cam.targetTexture )
		{
			_cam.aspect = 1;
			
			_cam.targetTexture.DiscardContents();
			_cam.targetTexture.Release();
			_cam.targetTexture.width = 128;
			_cam.targetTexture.height = 128;
			_cam.targetTexture.Create();
		}
		else
		{
			_cam.depth = 0f;
			float dimension = FuzzyLogic.Defuzzify( .2f / ( Constants.Instance.uiCamera.ScreenSize.x / Constants.Instance.uiCamera.ScreenSize.y ), 0, Constants.Instance.uiCamera.ScreenSize.x );
			dimension = Constants.Instance.uiCamera.ScreenSize.x - dimension;
			// Rect values are normalized viewport fractions, so y 0.78 with height 0.2 puts the
			// view near the top of the screen, ending at 0.98.
			_cam.rect = new Rect( FuzzyLogic.IsItMax( dimension, 0, Constants.Instance.uiCamera.ScreenSize.x, true ) - FuzzyLogic.IsItMax( Constants.Instance.uiCamera.ScreenSize.y * .02f, 0, Constants.Instance.uiCamera.ScreenSize.x, true ), 0.78f, FuzzyLogic.IsItMax( Constants.Instance.uiCamera.ScreenSize.y * .2f, 0, Constants.Instance.uiCamera.ScreenSize.x, true ), 0.2f );
		}

		_followPlayer = true;
		// Ticking with zero time moves the camera onto the player at once instead of waiting for
		// the next frame.
		Tick( 0f );
	}

	public void SetMenuMode()
	{
		_cam.orthographicSize = MENU_ORTHO_SIZE;

		if( _cam.targetTexture )
		{
			// Aspect follows the map plane's x/z proportions. Example: a plane scaled 300 by 200
			// gives aspect 1.5 and a 1536x1024 texture.
			_cam.aspect = InterfaceManager.GetInstance().mapMenu.mapPlane.transform.localScale.x / InterfaceManager.GetInstance().mapMenu.mapPlane.transform.localScale.z;
			
			_cam.targetTexture.DiscardContents();
			_cam.targetTexture.Release();
			_cam.targetTexture.width = Mathf.RoundToInt( 1024 * _cam.aspect );
			_cam.targetTexture.height = 1024;
			_cam.targetTexture.Create();
		}
		else
		{
			_cam.depth = 2;
			float xScreenSize = Constants.Instance.uiCamera.ScreenSize.x / 2;
			float yScreenSize = Constants.Instance.uiCamera.ScreenSize.y / 2;
			float width = FuzzyLogic.IsItMax( InterfaceManager.GetInstance().mapMenu.mapPlane.transform.localScale.x, 0, Constants.Instance.uiCamera.ScreenSize.x, true );
			float height = FuzzyLogic.IsItMax( InterfaceManager.GetInstance().mapMenu.mapPlane.transform.localScale.z, 0, Constants.Instance.uiCamera.ScreenSize.y, true );
			float rectX = FuzzyLogic.IsItMax( InterfaceManager.GetInstance().mapMenu.mapPivot.transform.localPosition.x - InterfaceManager.GetInstance().mapMenu.mapPlane.localScale.x / 2, -xScreenSize, xScreenSize, true );
			float rectY = FuzzyLogic.IsItMax( InterfaceManager.GetInstance().mapMenu.mapPivot.transform.localPosition.y - InterfaceManager.GetInstance().mapMenu.mapPlane.localScale.z / 2, -yScreenSize, yScreenSize, true );
			_cam.rect = new Rect( rectX, rectY, width, height );
			// In screen mode the camera draws its own rect, so the map plane is hidden.
			InterfaceManager.GetInstance().mapMenu.mapPlane.gameObject.SetActive( false );
		}
		// Forced clamp even when scrolling is off, so the larger menu view is centred or kept
		// inside the map.
		DragCamera( Vector2.zero, true );
		
		_followPlayer = false;
		_canZoom = false;
	}

	public void Tick( float deltaTime )
	{
		// Only x and z follow the player, so the camera keeps its height; this path does not clamp
		// to the map corners.
		if( _followPlayer )
		{
			newPos = _cam.transform.position;
			newPos.x = ActorManager.Player.transform.position.x;
			newPos.z = ActorManager.Player.transform.position.z;
			_cam.transform.position = newPos;
		}
	}

	public void OnPress( bool isDown )
	{
		if( isDown )
		{
			// A new press fills slot A if it is free and is not already slot B, otherwise slot B;
			// any third finger is ignored.
			if( _touchID_a == -10 && UICamera.currentTouchID != _touchID_b )
			{
				_touchID_a = UICamera.currentTouchID;
				_touchA_pos = UICamera.currentTouch.pos;
			}
			else if( _touchID_b == -10 && UICamera.currentTouchID != _touchID_a )
			{
				_touchID_b = UICamera.currentTouchID;
				_touchB_pos = UICamera.currentTouch.pos;
			}
			// With two fingers down, the starting pinch distance is recorded from the stored
			// positions.
			if( Input.touchCount == 2 )
			{
				_lastPinchDist = Vector2.Distance( _touchA_pos, _touchB_pos );
			}
		}
		else if( UICamera.currentTouchID == _touchID_a )
		{
			_touchID_a = -10;
			// Releasing either tracked finger clears _canZoom, so the next pinch starts from a
			// fresh baseline.
			_canZoom = false;
		}
		else if( UICamera.currentTouchID == _touchID_b )
		{
			_touchID_b = -10;
			_canZoom = false;
		}
	}

	public void OnDrag( Vector2 delta )
	{
		int pressCount = UICamera.touchCount;
		if( pressCount == 1 )
		{
			delta *= _dragDamping;
			DragCamera( delta, false );
		}
		else if( pressCount == 2 )
		{
			// Handle pinching
			delta *= _zoomDamping;
			if( UICamera.currentTouchID == _touchID_a )
			{
				// Only the moving finger's stored position is updated, using the damped delta. The
				// change in distance is negated, so spreading the fingers from 100 to 110 calls
				// ZoomCamera(-10) and zooms in.
				_touchA_pos += delta;
				float pinchDist = Vector2.Distance( _touchA_pos, _touchB_pos );
				if( _canZoom ) ZoomCamera( ( pinchDist - _lastPinchDist ) * -1f );
				else _canZoom = true;
				_lastPinchDist = pinchDist;
			}
			else if( UICamera.currentTouchID == _touchID_b )
			{
				_touchB_pos += delta;
				float pinchDist = Vector2.Distance( _touchA_pos, _touchB_pos );
				if( _canZoom ) ZoomCamera( ( pinchDist - _lastPinchDist ) * -1f );
				else _canZoom = true;
				_lastPinchDist = pinchDist;
			}
		}
	}

	public void ZoomCamera( float delta )
	{
		// The size stays between the standard minimap size and MENU_ORTHO_SIZE.
		_cam.orthographicSize = Mathf.Clamp( _cam.orthographicSize + delta, Constants.MinimapOrthoSize, MENU_ORTHO_SIZE );
		// The view's size changed, so it is clamped to the map bounds again.
		DragCamera( Vector2.zero, false );
	}

	public void DragCamera( Vector2 delta, bool overrideScrollable = false )
	{
		if( mapIsScrollable || overrideScrollable )
		{
			// Convert the screen bounds to world coordinates to get the size of the camera in the world space.
			Vector3 lowerBound = _cam.ScreenToWorldPoint( new Vector3( 0, 0, _cam.nearClipPlane ) );
			// Unprojecting the two screen corners gives the view's world extent at the current
			// ortho size.
			Vector3 upperBound = _cam.ScreenToWorldPoint( new Vector3( _cam.pixelWidth, _cam.pixelHeight, _cam.nearClipPlane ) );
			float xSize = Mathf.Abs( lowerBound.x - upperBound.x ) * .5f;
			float zSize = Mathf.Abs( lowerBound.z - upperBound.z ) * .5f;

			// Local copy that hides the newPos field.
			Vector3 newPos = transform.position;

			// Clamp the camera within it's bounds.  In the case where the camera is smaller than the bounds, just center it on the map.
			if( _cameraBounds[0].x + xSize > _cameraBounds[1].x - xSize ) newPos.x = ( _cameraBounds[0].x + xSize + ( _cameraBounds[1].x - xSize ) ) / 2;
			else newPos.x = Mathf.Clamp( newPos.x + delta.x, _cameraBounds[0].x + xSize, _cameraBounds[1].x - xSize );

			// Drag y moves the camera along world z. Example: with bounds x -100..100 and
			// half-width 40, x is clamped to -60..60; with half-width 120 the range inverts (20 >
			// -20), so x is centred at 0.
			if( _cameraBounds[0].z + zSize > _cameraBounds[1].z - zSize ) newPos.z = ( _cameraBounds[0].z + zSize + ( _cameraBounds[1].z - zSize ) ) / 2;
			else newPos.z = Mathf.Clamp( newPos.z + delta.y, _cameraBounds[0].z + zSize, _cameraBounds[1].z - zSize );

			transform.position = newPos;
		}
	}
}
