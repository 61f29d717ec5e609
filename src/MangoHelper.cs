/*
 * Wraps static calls into an Android Java class through AndroidJavaClass. Init must run before any
 * Show method, because each one does nothing while the handle is null. CleanUp disposes the handle
 * and clears it, so Init can create it again.
 */
using UnityEngine;

public static class MangoHelper
{
    static AndroidJavaClass _jc;

    public static void Init()
    {
        if (_jc == null)
        {
            _jc = new AndroidJavaClass("com.mangopub.adlooper.AdlooperActivity");
        }
    }

    public static void CleanUp()
    {
        if (_jc != null)
        {
            _jc.Dispose();
            _jc = null;
        }
    }

    public static void ShowXPromo()
    {
        if (_jc != null)
        {
            _jc.CallStatic("showXpromoAd", 0);
        }
    }

    public static void ShowAd()
    {
        if (_jc != null)
        {
            _jc.CallStatic("showAd", "default", string.Empty, 1);
        }
    }

    public static void ShowRateGame()
    {
        if (_jc != null)
        {
            _jc.CallStatic("showRating", 1);
        }
    }
}
