using System.Collections.Generic;

using UnityEngine;
using AI;

///-------------------------------------------------------------------------------------------------
///  Automatically handles and manages cutscene slap. Slap it ooon. You know, when a cutscene needs to happen. That sort of thing.
///-------------------------------------------------------------------------------------------------

/// <summary>
/// Automatically handles and manages cutscene slap.
/// </summary>
public class CutSceneManager : MonoBehaviour
{
    #region Members
    /// <summary>
    /// Scene cutscenes are gathered once by Initialize; ids must be unique or Dictionary.Add
    /// throws.
    /// </summary>
    static CutSceneManager _instance;
    bool _initialized = false;
    Dictionary<string, CutScene> _cutSceneDictionary;
    CutScene _activeCutScene;
    DelegateBank.Void_NoParam _onCutsceneEnd = null;
    #endregion
    
    #region Static Methods (non client-facing
    public static bool HasActiveCutScene
    {
        get { return GetInstance()._activeCutScene != null; }
    }
    #endregion
    
    #region Instance Init

    /// <summary>
    /// Static instance request. Finds a preexisting component (for dev mode) or creates one if non exists
    /// </summary>
    /// <returns></returns>
    public static CutSceneManager GetInstance()
    {
        if (!_instance)
        {
            _instance = (CutSceneManager)FindObjectOfType(typeof(CutSceneManager));
            if (!_instance)
            {
                _instance = new GameObject("CutScene Manager").AddComponent<CutSceneManager>();
            }
        }
        
        return _instance;
    }
    
    
    /// <summary>
    /// Initialize the cutscene manager. The CutSceneManager will auto-collect all cutscenes in the scene. Make sure all the cutscenes put probes where they need to go on their awake methods.
    /// </summary>
    public void Initialize()
    {
        if (!_initialized)
        {
            _cutSceneDictionary = new Dictionary<string, CutScene>();
            CutScene[] cutScenes = (CutScene[])FindObjectsOfType(typeof(CutScene));
            if (cutScenes != null && cutScenes.Length > 0)
            {
                for (int i = 0; i < cutScenes.Length; i++)
                {
                    _cutSceneDictionary.Add(cutScenes[i].id, cutScenes[i]);
                }
            }
            _initialized = true;
        }
    }
    #endregion

    #region Play Cutscenes
    /// <summary>
    /// Play a cutscene by ID. CutScene needs to exist within the scene currently being played. Currently plays a cutscene in the active scene.
    /// </summary>
    /// <param name="cutSceneId">The Cutscene ID. It's kinda important</param>
    /// <param name="onCutsceneEnd">On cutscene end is the delegate that happens after the cutscene is over, if any. It's possible to call several starting when a cutscene ends.</param>
    public void PlayCutScene(string cutSceneId, DelegateBank.Void_NoParam onCutsceneEnd = null)
    {
        // Replaying the active id is ignored; a different id stops the current one, running its
        // end callback, before switching.
        if (_activeCutScene != null)
        {
            if (_activeCutScene.id != cutSceneId)
            {
                StopActiveCutScene();
            }
            else
            {
                return;
            }
        }
        else
        {
            // Non-boss enemies are removed only when no cutscene was already running.
            Enemy[] enemies = ActorManager.GetInstance().GetActiveEnemies();
            if (enemies != null && enemies.Length > 0)
            {
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (enemies[i].difficulty != Enemy.EnemyDifficulty.Boss)
                    {
                        enemies[i].InstaGib(false);
                    }
                }
            }
        }
        
        // Hide the particle effect
        InterfaceManager.GetInstance().HUD.HidePotionParticle();

        // Initialize info and objects
        _cutSceneDictionary.TryGetValue(cutSceneId, out _activeCutScene);
        if (_activeCutScene != null)
        {
            
            InterfaceManager.GetInstance().ClearMenuStack();
            InterfaceManager.GetInstance().HUD.Show(false);
            InterfaceManager.GetInstance().questAlert.PauseAlert();
            InterfaceManager.GetInstance().saveAlert.PauseAlert();
            InterfaceManager.GetInstance().HUD.DisableJoystick();
            ActorManager.GetInstance().PutAllActiveEnemiesInState("Leash");
            // Each step here has its undo in StopActiveCutScene; changes to one side must be
            // mirrored.
            Constants.playerIsImmortal = true;
            ActorManager.Player.NavAgent.avoidancePriority = 50;
            ActorManager.Player.StopAllMovement();
            ActorManager.Player.DequeueAbility();
            LootManager.GetInstance().renderLoot = false;
            _activeCutScene.Play();
            _onCutsceneEnd = onCutsceneEnd;
        }
    }

    /// <summary>
    /// Stop the active cutscene that's playing, if any. This is done automatically once the cutscene is over. This is also done outside the CS through other means, such as in the area management.
    /// </summary>
    public void StopActiveCutScene()
    {
        if (_activeCutScene)
        {
            Constants.playerIsImmortal = false;
            InterfaceManager.GetInstance().HUD.EnableJoystick();
            InterfaceManager.GetInstance().HUD.Show(true);
            InterfaceManager.GetInstance().questAlert.ResumeAlert();
            InterfaceManager.GetInstance().saveAlert.ResumeAlert();
            _activeCutScene.Stop();
            _activeCutScene.Kill();

            // Cleared before the callback so the callback can start another cutscene without being
            // treated as a replay.
            _activeCutScene = null;
            LootManager.GetInstance().renderLoot = true;
            ActorManager.Player.NavAgent.avoidancePriority = 52;
            
            if (_onCutsceneEnd != null)
            {
                // Cleared before invoking so a nested PlayCutScene can store its own callback.
                DelegateBank.Void_NoParam d = _onCutsceneEnd;
                _onCutsceneEnd = null;
                d();
            }

            // Show the particle effect
            if (ActorManager.Player.Potion.CanConsume())
            {
                InterfaceManager.GetInstance().HUD.ShowPotionParticle();
            }
        }
    }
    #endregion

    #region GamePlay Loop

    /// <summary>
    /// Tick the Cutscene manager, which ticks the active cutscene.
    /// </summary>
    /// <param name="deltaTime">Time since last tick.</param>
    public void Tick(float deltaTime)
    {
        if (_activeCutScene != null)
        {
            // Are you ready for a cutscene to play out?
            if (_activeCutScene.isFinished)
            {
                // Checked before ticking, so a finished cutscene ends on the next Tick without
                // another update.
                StopActiveCutScene();
            }
            else
            {
                _activeCutScene.Tick(deltaTime);
            }
        }
    }
    #endregion
}
