/*
 * Once at start, applies the scale of the first setting whose quality list contains the current
 * quality level, then removes this component. With no match the scale is left unchanged. Unlike
 * the platform variant, PC is not excluded.
 */
using UnityEngine;

public class UIScaleByQuality : MonoBehaviour
{
    #region Data Structs ---------------------------------------------------------
    [System.Serializable]
    public class ScaleSetting
    {
        public GameManager.QualityLevel[] quality;
        public Vector3 scale;
    }
    #endregion

    public ScaleSetting[] scaleSettings;

    private void Start()
    {
        Initialize();
    }
    public void Initialize()
    {
        bool breakCheck = false;
        for (int i = 0; i < scaleSettings.Length; i++)
        {
            for (int j = 0; j < scaleSettings[i].quality.Length; j++)
            {
                if (scaleSettings[i].quality[j] == GameManager.Quality)
                {
                    gameObject.transform.localScale = scaleSettings[i].scale;
                    breakCheck = true;
                    break;
                }
            }
            if (breakCheck)
            {
                break;
            }
        }
        Destroy(this);
    }
}
