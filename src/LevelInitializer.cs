using UnityEngine;

/// <summary>
/// When you put the Main scene as your initial scene, change the scene to the Game.unity.
/// When Main is your initial scene, the GameManager (below) will first be instantiated in the 
/// Main scene before switching to the Game scene (or it might not, because it is already preloaded
/// in the Menu as soon as you play in Unity).
/// 
/// If you remove GameManager from the Main scene, the scripts that require the GameManager
/// instance reference will be breaking, and this will act randomly dependent on the scene 
/// initialization and script loading order. Most of the time GameManager should be removed from 
/// Main. However, if GameManager is removed from Main, and the user initially plays from Game.unity,
/// the GameManager will not get instantiated and therefore Game.unity will be broken. This should not
/// happen if you want to play from a Game.Unity scene, because there is a lot of useful settings
/// in GameManager.cs already set for that map and script.
/// </summary>

public class LevelInitializer : MonoBehaviour 
{

	private void Awake() 
	{
		// Makes sure a GameManager exists before this scene's other scripts use it, then removes
		// this helper object.
		GameManager.CreateInstance();
		Destroy (gameObject);
	}
}
