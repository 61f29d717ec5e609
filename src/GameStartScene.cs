/*
 * Loads the town_01_01 level as soon as this scene starts.
 */
using UnityEngine;

public class GameStartScene : MonoBehaviour
{
    private void Start()
    {
        LevelLoader.LoadLevel("town_01_01", true, 0f);
    }
}
