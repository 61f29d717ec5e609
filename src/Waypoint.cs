/*
 * Handles a level waypoint marker. On Start it collects particle systems from its parent, or from
 * itself when it has no parent. It shows them if the player has already discovered this level's
 * waypoint; otherwise it registers the discovery and reveals the particles once the player moves.
 * Trigger events only set the _openMenu and _closeMenu flags or show a prompt, and Update acts on
 * those flags. Opening is deferred while a cutscene is active.
 */
using UnityEngine;
using System.Collections;

public class Waypoint : MonoBehaviour
{
	#region Vars and Properties =======================================================================================
	private bool _openMenu = false;
    private bool _closeMenu = false;
    private ParticleSystem[] _particles = null;
	#endregion
	#region Init & Update =============================================================================================
	public Waypoint()
	{
	}

    #region Unity Functions
    void Start()
    {
        // Using the parent lets sibling particle systems around the marker be toggled as well.
        if (transform.parent != null)
            _particles = transform.parent.GetComponentsInChildren<ParticleSystem>();
        else
            _particles = GetComponentsInChildren<ParticleSystem>();

        // If the player has already discovered this one, show the particle emissions.
        if (ActorManager.Player.HasDiscoveredWaypoint(Application.loadedLevel))
        {
            ShowParticles(true);
        }
        else 
        {
            // Turn off the particles for now, add the waypoint to the player's discovered set so that next time we don't do this check, and start a coroutine to wait for the player to start moving before turning on the particles.
            ShowParticles(false);
            ActorManager.Player.AddLevelWaypoint();
            StartCoroutine(ShowParticleRoutine());
        }
        
    }

    void Update()
    {
        // _openMenu stays set while a cutscene runs, so the menu opens on the first frame after
        // the cutscene ends, unless trigger exit clears the flag first.
        if (_openMenu)
        {
            // Don't open anything if we're in cutscene mode.
            if (!CutSceneManager.HasActiveCutScene)
            {
                _openMenu = false;
                InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Waypoint);
            }
        }
        else if (_closeMenu)
        {
            _closeMenu = false;
            InterfaceManager.GetInstance().ClearMenuStack();
        }
    }
    #endregion
    #region Trigger Functions
    void OnTriggerEnter(Collider other)
    {
        // The marker is inactive for objectives ordered before RETURN_TO_TOWN_01.
        if (QuestManager.currentQuestObjective >= QuestManager.QuestObjective.RETURN_TO_TOWN_01)
        {
            // With a controller, entering the trigger only shows the activation prompt and never
            // sets _openMenu. Controller types not listed show no prompt.
            if (InputManager.ControllerIsActive)
            {
                switch (InputManager.controllerType)
                {
                    case InputManager.ControllerType.OUYA:
                        InterfaceManager.GetInstance().saveAlert.ShowAlert("[00FF00]O[-]: Activate Marker");
                        break;
                    case InputManager.ControllerType.MOGA:
                        InterfaceManager.GetInstance().saveAlert.ShowAlert("[FF6600]A[-]: Activate Marker");
                        break;
                    case InputManager.ControllerType.PS3:
                        InterfaceManager.GetInstance().saveAlert.ShowAlert("[5993E5]X[-]: Activate Marker");
                        break;
                    case InputManager.ControllerType.XBOX:
                    case InputManager.ControllerType.XBOX_WIRELESS:
                    case InputManager.ControllerType.XBOX_PELICAN:
                    case InputManager.ControllerType.LOGITECH:
                    case InputManager.ControllerType.UNKNOWN_BLUETOOTH:
                        InterfaceManager.GetInstance().saveAlert.ShowAlert("[00FF00]A[-]: Activate Marker");
                        break;
                }
            }
            else
            {
                // Without a controller, the menu is queued only when it is not already open, and
                // any pending close is cancelled.
                if (!InterfaceManager.GetInstance().waypointMenu.isOpen)
                {
                    _closeMenu = false;
                    _openMenu = true;
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // A close is queued only if the waypoint menu is open and no overlay screen is active. The
        // pending open and the prompt are always cleared.
        if(!InterfaceManager.GetInstance().OverlayScreenActive() && InterfaceManager.GetInstance().waypointMenu.isOpen)
            _closeMenu = true;
        _openMenu = false;
        InterfaceManager.GetInstance().saveAlert.ShowAlert(string.Empty, false);
    }
    #endregion
	#endregion
	#region Helper Functions ==========================================================================================
    /// <summary>
    /// Does nothing when no particle systems were found.
    /// </summary>
    private void ShowParticles(bool tf)
    {
        if (_particles != null && _particles.Length > 0)
        {
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].enableEmission = tf;
            }
        }
    }

    /// <summary>
    /// Polls once per frame until the player's speed rises above zero.
    /// </summary>
    IEnumerator ShowParticleRoutine()
    {
        while (ActorManager.Player.Speed <= 0f)
            yield return null;

        ShowParticles(true);
    }
	#endregion
	#region Serialization Helpers =====================================================================================
	#endregion
}
