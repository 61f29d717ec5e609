/*
 * Swaps the main texture of this object's renderer for that of the first setting listing the
 * current device, leaving PC and unmatched devices as they are. The component removes itself after
 * Start.
 */
using UnityEngine;

public class UISetTextureByPlatform : MonoBehaviour
{
    #region Data Structs ---------------------------------------------------------
    [System.Serializable]
    public class TextureSetting
    {
        public GameManager.DeviceType[] device;
        public Texture2D texture;
    }
    #endregion
    
    public TextureSetting[] textureSettings;

    private void Start()
    {
        Initialize();
        // Removal happens here, not in Initialize, so calling Initialize directly leaves the
        // component in place.
        Destroy(this);
    }
    public void Initialize()
    {
        if (GameManager.Device != GameManager.DeviceType.PC)
        {
            bool breakCheck = false;
            for (int i = 0; i < textureSettings.Length; i++)
            {
                for (int j = 0; j < textureSettings[i].device.Length; j++)
                {
                    if (textureSettings[i].device[j] == GameManager.Device)
                    {
                        // The sharedMaterial is changed, so every renderer using this material
                        // shows the new texture.
                        renderer.sharedMaterial.mainTexture = textureSettings[i].texture;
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
    }
}
