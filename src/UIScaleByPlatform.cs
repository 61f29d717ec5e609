/*
 * Once at start, applies the scale of the first setting whose device list contains the current
 * device, then removes itself. On PC, or when no setting matches, the existing scale is kept.
 */
using UnityEngine;

public class UIScaleByPlatform : MonoBehaviour
{
    #region Data Structs ---------------------------------------------------------
    [System.Serializable]
    public class ScaleSetting
    {
        public GameManager.DeviceType[] device;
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
        if (GameManager.Device != GameManager.DeviceType.PC)
        {
            bool breakCheck = false;
            for (int i = 0; i < scaleSettings.Length; i++)
            {
                for (int j = 0; j < scaleSettings[i].device.Length; j++)
                {
                    if (scaleSettings[i].device[j] == GameManager.Device)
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
        }
        // Destroys only this component, not the GameObject, so the scale is set once.
        Destroy(this);
    }
}
