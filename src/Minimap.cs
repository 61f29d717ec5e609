/*
 * Scrolls a clipped minimap so it follows the player. Initialize must run first, once the player
 * exists: it shifts the map so the spawn marker sits in the clip area, then records the starting
 * positions of the map, the player and the clip. Each Tick moves the map by the player's
 * displacement since then and shifts the clip range the opposite way in panel space, so the
 * visible window stays still on screen.
 */
using UnityEngine;

public class Minimap : MonoBehaviour {
	public UIPanel clippingPanel;
	
	public GameObject minimapSprite;
	public GameObject minimapBG;
	
	public Transform wayPointPos;
	public Transform nextLevelPos;
	public Transform prevLevelPos;
	
	private Vector3 _originalPlayerPos;
	private Vector3 _originalMapPos;
	private Vector2 _originalClippingPos;	
	
	/// <summary>
	/// These are reused on each Tick instead of being created anew.
	/// </summary>
	private Vector2 pos = new Vector2();
	private Vector4 clip = new Vector4();
	
	//we offset the whole clipping by -NL.localPos.x and -NL.localPos.y so we can keep the clipping centered on NL.local pos
	public void Initialize ()
	{
		clippingPanel.transform.localPosition = Vector3.zero;

		// If the spawn point matches none of the three markers, the panel stays at its zeroed
		// position.
		if(ActorManager.SpawnPoint == Constants.SpawnLocation.NEXT_LEVEL_BORDER)
			clippingPanel.transform.localPosition+= new Vector3(-nextLevelPos.transform.localPosition.x - minimapBG.transform.localScale.x/2,
				-nextLevelPos.transform.localPosition.y - minimapBG.transform.localScale.y/2, 0);
		else if(ActorManager.SpawnPoint == Constants.SpawnLocation.PREV_LEVEL_BORDER)
			clippingPanel.transform.localPosition+= new Vector3(-prevLevelPos.transform.localPosition.x - minimapBG.transform.localScale.x/2,
				-prevLevelPos.transform.localPosition.y - minimapBG.transform.localScale.y/2, 0);
		else if(ActorManager.SpawnPoint == Constants.SpawnLocation.WAYPOINT)
			clippingPanel.transform.localPosition+= new Vector3(-wayPointPos.transform.localPosition.x - minimapBG.transform.localScale.x/2,
				-wayPointPos.transform.localPosition.y - minimapBG.transform.localScale.y/2, 0);
		
		_originalMapPos = clippingPanel.transform.position;					
		_originalPlayerPos = ActorManager.Player.transform.position;
		
		_originalClippingPos = new Vector2(clippingPanel.clipRange.x, clippingPanel.clipRange.y);		
	}
	
	public void Tick() {
		// World x and z become map x and y. The displacement is divided by the gameboard scale and
		// multiplied by the UI root scale to give UI world units.
		pos.x = (ActorManager.Player.transform.position.x - _originalPlayerPos.x)/ Constants.Instance.gameboardScale * Constants.Instance.uiRoot.transform.localScale.x;
		pos.y = (ActorManager.Player.transform.position.z - _originalPlayerPos.z)/ Constants.Instance.gameboardScale * Constants.Instance.uiRoot.transform.localScale.y;
		clippingPanel.transform.position = _originalMapPos + new Vector3(pos.x, pos.y, 0);
		
		clip = clippingPanel.clipRange;
		clip.x = _originalClippingPos.x - clippingPanel.transform.localPosition.x;
		clip.y = _originalClippingPos.y - clippingPanel.transform.localPosition.y;
		clippingPanel.clipRange = clip;
	}
}
