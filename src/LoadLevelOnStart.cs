/*
 * Loads the scene named in levelToLoad on Start and skips both GameManager load hooks.
 */
using UnityEngine;

public class LoadLevelOnStart : MonoBehaviour
{
    public string levelToLoad;

    void Start()
    {
        LevelLoader.LoadLevel(levelToLoad, true);
    }
}
