/*
 * Loads scenes by name or build index through a coroutine on a single hidden LevelLoader object
 * that persists across scene loads. Each load first goes to "LoadingScene", then loads the target
 * asynchronously and feeds its progress to the first UISlider found there. In trial builds some
 * targets are swapped for a different scene before loading. GameManager.PreLevelLoad runs inside
 * LoadLevel itself and PostLevelLoad runs after the target finishes, unless the caller asks to
 * skip both.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Created on the first LoadLevel call and kept with DontDestroyOnLoad, so the coroutines it
    /// runs survive the scene change they start.
    /// </summary>
    static LevelLoader _instance;
    /// <summary>
    /// Shared by all loads and read only when a load finishes. If a second LoadLevel call comes
    /// before the first load completes, the first load's post-load step follows the second call's
    /// setting.
    /// </summary>
    static bool _skipPreAndPostLoad;

    /// <summary>
    /// skipPreAndPostLoad defaults to true, so a plain LoadLevel("name") calls neither GameManager
    /// hook.
    /// </summary>
    static public void LoadLevel(string levelToLoad, bool skipPreAndPostLoad = true, float delay = 0f)
    {
        //Need an object that can coroutine to load a level, so we can pause the current level
        if (!_instance)
        {
            // Unity's bool test on an object is false for a destroyed object as well as for null,
            // so a destroyed loader is replaced here too.
            _instance = new GameObject("LevelLoader").AddComponent<LevelLoader>();
            DontDestroyOnLoad(_instance.gameObject);
        }

        _skipPreAndPostLoad = skipPreAndPostLoad;

        if (!_skipPreAndPostLoad)
        {
            GameManager.PreLevelLoad();
        }

        _instance.StartCoroutine(_instance.LevelLoadRoutine(levelToLoad, delay));
    }

    static public void LoadLevel(int levelToLoad, bool skipPreAndPostLoad, float delay = 0f)
    {
        //Need an object that can coroutine to load a level, so we can pause the current level
        if (!_instance)
        {
            _instance = new GameObject("LevelLoader").AddComponent<LevelLoader>();
            DontDestroyOnLoad(_instance.gameObject);
        }

        _skipPreAndPostLoad = skipPreAndPostLoad;
        if (!_skipPreAndPostLoad)
        {
            GameManager.PreLevelLoad();
        }

        _instance.StartCoroutine(_instance.LevelLoadRoutine(levelToLoad, delay));
    }
    
    IEnumerator LevelLoadRoutine(string levelToLoad, float delay)
    {
        if (Constants.isTrial)
        {
            // Names are matched with Contains, so any scene name that includes one of these
            // substrings is redirected as well.
            if (levelToLoad.Contains("Jungle_01_02") || levelToLoad.Contains("Jungle_01_03") || levelToLoad.Contains("Jungle_01_04") ||
                levelToLoad.Contains("Desert_01_01") || levelToLoad.Contains("Desert_01_02") || levelToLoad.Contains("Desert_01_03") ||
                levelToLoad.Contains("Desert_01_04") || levelToLoad.Contains("Cave_01_01") || levelToLoad.Contains("Cave_01_02") ||
                levelToLoad.Contains("Cave_01_03") || levelToLoad.Contains("Cave_01_04") || levelToLoad.Contains("DR_01"))
            {
                // Events are cleared and the GameManager object is destroyed before the swap, so
                // EndTrialScene starts without it.
                GameManager.ClearEvents();

                if (GameManager.hasInstance)
                {
                    Destroy(GameManager.GetInstance().gameObject);
                }

                levelToLoad = "EndTrialScene";
            }
        }

        // Delays of 0.001 seconds or less count as none, and the loading scene is requested
        // without yielding first.
        if (delay > 0.001f)
        {
            yield return new WaitForSeconds(delay);
        }
        
        AsyncOperation lvl = Application.LoadLevelAsync("LoadingScene");
        // Waiting for the loading scene to finish means the FindObjectOfType below searches that
        // scene.
        yield return lvl;

        // Null when the loading scene has no UISlider, and in that case progress is simply not
        // shown.
        UISlider progressBar = (UISlider)GameObject.FindObjectOfType(typeof(UISlider));
        lvl = Application.LoadLevelAsync(levelToLoad);
        
        while (!lvl.isDone)
        {
            if (progressBar)
            {
                // Clamped from below so the bar never reads exactly zero: a progress of 0 shows as
                // 0.001.
                progressBar.sliderValue = Mathf.Max(lvl.progress, 0.001f);
            }

            yield return null;
        }

        OnFinishedLoading();
    }

    IEnumerator LevelLoadRoutine(int levelToLoad, float delay)
    {
        // In trial builds any build index of 5 or more is replaced by index 23.
        if (Constants.isTrial && levelToLoad >= 5)
        {
            GameManager.ClearEvents();

            if (GameManager.hasInstance)
            {
                Destroy(GameManager.GetInstance().gameObject);
            }

            levelToLoad = 23;
        }

        float sinceStart = Time.realtimeSinceStartup;
        while (delay > 0f)
        {
            delay -= Time.realtimeSinceStartup - sinceStart;
        }
        
        AsyncOperation lvl = Application.LoadLevelAsync("LoadingScene");
        yield return lvl;

        UISlider progressBar = (UISlider)GameObject.FindObjectOfType(typeof(UISlider));
        lvl = Application.LoadLevelAsync(levelToLoad);
        
        while (!lvl.isDone)
        {
            if (progressBar)
            {
                progressBar.sliderValue = Mathf.Max(lvl.progress, 0.001f);
            }

            yield return null;
        }

        // Post-load is skipped whenever the final index is 23, whether the caller asked for it or
        // the trial check substituted it.
        if (levelToLoad != 23)
        {
            OnFinishedLoading();
        }
    }

    /// <summary>
    /// The string routine calls this after every load.
    /// </summary>
    void OnFinishedLoading()
    {
        if (!_skipPreAndPostLoad)
        {
            GameManager.PostLevelLoad();
        }
    }
}
