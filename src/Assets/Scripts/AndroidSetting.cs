/*
 * Gets an identifier for the Android device through a Java class named GooglePlayServiceProxy,
 * falling back to Unity's deviceUniqueIdentifier. It can also report whether that proxy says
 * Google Play services are available. Both methods fetch the current Unity activity on first use
 * into one shared static field and pass it to every proxy call.
 */
using System;
using System.Net.Sockets;
using UnityEngine;

public class AndroidSetting
{
    /// <summary>
    /// Prepended to the class name to form the fully qualified Java class used by both methods.
    /// </summary>
    const string LIB_NAME_PREFIX = "symera.android.notification.";//包名前缀

    /// <summary>
    /// context
    /// </summary>
    static AndroidJavaObject activityContext;
	
	private static string idfa = string.Empty; //安卓设备Id
    public static string GetIdfa() {
		// A non-empty value is a cached result. Every failure path leaves the field empty, so the
		// next call queries again.
		if (idfa != string.Empty) {
			return idfa;
		}
		
        if (activityContext == null)
        {
            AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            if (actClass != null)
            {
                activityContext = actClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            else 
            {
                UnityEngine.Debug.LogError("Android Player Null!");
                return string.Empty;
            }
        }
        if (activityContext == null)
        {
            UnityEngine.Debug.LogError("Android Context Null!");
            return string.Empty;
        }

        try
        {
            AndroidJavaClass proxy = new AndroidJavaClass(LIB_NAME_PREFIX + "GooglePlayServiceProxy");
            if (proxy != null)
            {
                bool enable = proxy.CallStatic<bool>("IsGooglePlayServicescEnable", activityContext);
				if(enable) {
					idfa = proxy.CallStatic<string>("GetIdfa",activityContext);
				} else {
					idfa = UnityEngine.SystemInfo.deviceUniqueIdentifier;
				}
            }
            else
            {
				UnityEngine.Debug.LogError("Android GooglePlayServiceProxy NULL!");
                return string.Empty;
            }
        }
        catch (AndroidJavaException ex)
        {
            UnityEngine.Debug.LogError("AndroidJavaException:" + ex.Message);
            return string.Empty;
        }
		
		// A result containing "Exception" is cleared, so it is neither returned nor cached.
		if(idfa.Contains("Exception")) {
			idfa = string.Empty;
		}
        
		return idfa;
    }
	
	public static bool IsGooglePlayServiceEnabled() {
		if (activityContext == null)
        {
            AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            if (actClass != null)
            {
                activityContext = actClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            else 
            {
                UnityEngine.Debug.LogError("Android Player Null!");
                return false;
            }
        }
        if (activityContext == null)
        {
            UnityEngine.Debug.LogError("Android Context Null!");
            return false;
        }
		
		AndroidJavaClass proxy = new AndroidJavaClass(LIB_NAME_PREFIX + "GooglePlayServiceProxy");
        if (proxy == null)
            return false;
		
		// Unlike GetIdfa, there is no try/catch here, so an AndroidJavaException reaches the
		// caller.
		return proxy.CallStatic<bool>("IsGooglePlayServicescEnable", activityContext);
	}
}
