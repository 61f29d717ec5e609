/*
 * Runs the full-screen map. Initialize routes the drag messenger to the minimap camera, and
 * Open/Close switch that camera between menu and standard mode, play open/close sounds, and set
 * the map name label.
 */
using UnityEngine;

public class MapMenu : BaseMenu
{
	private const float MAP_MOVE_SPEED = 20;
	
	public UIPanel mainPanel;

	public GameObject InfoButton;

	public Transform mapPivot;
	public Transform legendPivot;
	public Transform mapPlane;

	public UILabel mapNameLabel;

	public UIButtonMessenger dragCameraMessenger;
	
	public override void Initialize()
	{
		// Drag events on the map's messenger are sent to the minimap camera object, which pans the
		// view.
		dragCameraMessenger.target = MinimapCamera.GetInstance().gameObject;
		InfoButton.SetActive(false);
	}
	
	public override void Open()
	{
		// Scaling is refreshed before the camera is switched and the base menu opens.
		UpdateScaling();
		
		MinimapCamera.GetInstance().SetMenuMode();
		
		mapNameLabel.text = Constants.GetLevelName();
		
		base.Open();
		
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_mapOpen"));
	}
	public override void Close()
	{
		base.Close();
		
		// The minimap camera goes back to standard mode after the base close, the reverse of the
		// order in Open.
		MinimapCamera.GetInstance().SetStandardMode();

		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_mapClose"));
	}
	
	private void CloseMenu() {
		InterfaceManager.GetInstance().PopMenu();
	}

	private void Info()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo);
		
		InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.MapMenu);
	}

	private void UpdateScaling()
	{
		SoldaTia.UpdateUIHooks( gameObject );
		SoldaTia.UpdateScaleBetweenTransforms( gameObject );
	}
}
