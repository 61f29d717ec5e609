using UnityEngine;

public class Android_TabletOrPhone
{

    // Constants used in building.
    private const int ORIENTATION_UNDEFINED = 0;
    private const int ORIENTATION_PORTRAIT = 1;
    private const int ORIENTATION_LANDSCAPE = 2;
    private const int ROTATION_0 = 0;
    private const int ROTATION_180 = 2;
    private const int ROTATION_270 = 3;
    private const int ROTATION_90 = 1;
 
    private const int UNKNOWN = -1;
    private const int PORTRAIT = 0;
    private const int PORTRAIT_UPSIDEDOWN = 1;
    private const int LANDSCAPE = 2;
    private const int LANDSCAPE_LEFT = 3;

    private static AndroidJavaObject mConfig;
    private static AndroidJavaObject mWindowManager;
    private static AndroidDeviceType _deviceType;
    private static bool _checkedDevice = false;

    public static AndroidDeviceType androidDeviceType
    {
        get
        {
            // An UNKNOWN result is not treated as settled, so every read retries the Java query
            // until it yields TABLET or PHONE.
            if( !_checkedDevice || _deviceType == AndroidDeviceType.UNKNOWN )
            {
                int deviceOrientation = GetDeviceDefaultOrientation();

                // GetDeviceDefaultOrientation only returns 2 (landscape), 0 (portrait) or -1; -1
                // falls through to UNKNOWN.
                if( deviceOrientation == ORIENTATION_LANDSCAPE
                    || deviceOrientation == LANDSCAPE_LEFT )
                {
                    _deviceType = AndroidDeviceType.TABLET;
                }
                else if( deviceOrientation == PORTRAIT
                    || deviceOrientation == PORTRAIT_UPSIDEDOWN )
                {
                    _deviceType = AndroidDeviceType.PHONE;
                }
                else
                {
                    _deviceType = AndroidDeviceType.UNKNOWN;
                }

                _checkedDevice = true;
            }
            // This logs on every read, cached or not.
            Debug.Log("DETECTED DEVICE: " + _deviceType);

            return _deviceType;
        }
    }

    public enum AndroidDeviceType
    {
        UNKNOWN,
        TABLET,
        PHONE
    }

    // Gets the device's default orientation.
    // Note: This will take into account the device rotation in order to predict the native orientation.
    // If native landscape, return Landscape, otherwise, Portrait.
    public static int GetDeviceDefaultOrientation()
		{

		try
			{

			// The Java objects are fetched once and kept in statics for all later calls.
			if (mWindowManager == null || mConfig == null)
					{

					AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					{

					// get the windowManager service
					mWindowManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "window");

					// get the resource configuration
					mConfig =  currentActivity.Call<AndroidJavaObject>("getResources")
						.Call<AndroidJavaObject> ("getConfiguration");
					}
					}

			int rotation = mWindowManager.Call<AndroidJavaObject>("getDefaultDisplay").Call<int>("getRotation");

			int configOrientation = mConfig.Get<int>("orientation");

			// ALWAYS use the current rotation to predict whether we're landscape or portrait...
			// http://stackoverflow.com/questions/7112588/incorrect-screen-orientation-on-samsung-galaxy-tab-android-3-x-check-code
			if ((rotation == ROTATION_0 || rotation == ROTATION_180) && configOrientation == ORIENTATION_LANDSCAPE)
					{
					// return that we are native-landscape...
					return ORIENTATION_LANDSCAPE;
					}
			else if ((rotation == ROTATION_90 || rotation == ROTATION_270) && configOrientation == ORIENTATION_PORTRAIT)
					{
					// return that we are native-landscape...
					return ORIENTATION_LANDSCAPE;
					}
			else
					{
					//default goes to portrait
					return PORTRAIT;
					}
		}
		catch
		{
			// Any Java exception becomes -1, which the property maps to UNKNOWN.
			return UNKNOWN;
		}
    }
}
