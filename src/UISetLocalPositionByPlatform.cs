/*
 * Once at start, moves the object to the local position of the first setting listing the current
 * device, then removes this component. On PC, or with no match, the position is kept.
 */
using UnityEngine;

public class UISetLocalPositionByPlatform : MonoBehaviour
{
    #region Data Structs ---------------------------------------------------------
    [System.Serializable]
    public class PositionSetting
    {
        public GameManager.DeviceType[] device;
        public Vector3 localPos;
    }
    #endregion

    public PositionSetting[] posSettings;

    private void Start()
    {
        Initialize();
    }
    public void Initialize()
    {
        if (GameManager.Device != GameManager.DeviceType.PC)
        {
            bool breakCheck = false;
            for (int i = 0; i < posSettings.Length; i++)
            {
                for (int j = 0; j < posSettings[i].device.Length; j++)
                {
                    if (posSettings[i].device[j] == GameManager.Device)
                    {
                        // Later settings that also list this device are never reached.
                        gameObject.transform.localPosition = posSettings[i].localPos;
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
        Destroy(this);
    }
}
