/*
 * Thin platform bridge: app version and exit go straight to Unity's Application, the advertising
 * id comes from AndroidSetting, and GoogleConversionTracking forwards a conversion event to a Java
 * proxy class through Unity's Android interop, caching the current activity for later calls.
 */
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class ExportFunction
{
	private const string LIB_NAME_PREFIX = "symera.android.notification.";

	private static string m_device_id = string.Empty;

	private static StringBuilder sb_device_id = new StringBuilder(string.Empty, 200);

	private static string m_ad_id = string.Empty;

	/// <summary>
	/// Cached current Android activity, fetched on the first GoogleConversionTracking call and
	/// reused afterwards.
	/// </summary>
	private static AndroidJavaObject activityContext = null;

	private static AndroidJavaClass sNewhandTrack = null;

	[DllImport("__Internal")]
	private static extern void getUniqDeviceId(StringBuilder pszOut, int dwMaxOutLen);

	[DllImport("__Internal")]
	private static extern void setUniqDeviceId(string deviceId);

	[DllImport("__Internal")]
	private static extern float getOSVersion();

	[DllImport("__Internal")]
	private static extern void getAdvertiseId(StringBuilder pszOut, int dwMaxOutLen);

	public static string GetUniqDeviceId()
	{
		return string.Empty;
	}

	public static void SetUniqDeviceId(string deviceId)
	{
	}

	public static float GetOSVersion()
	{
		return 0f;
	}

	public static string AdvertiseId()
	{
		return AndroidSetting.GetIdfa();
	}

	public static void SafeExit()
	{
		Application.Quit();
	}

	public static string GetAppVersion()
	{
		// Const.CLIENT_AD_VERSION caches this value.
		return Application.version;
	}

	public static void GoogleConversionTracking(string stat_id, string stat_label, string stat_value, bool stat_is_repeatable)
	{
		if (ExportFunction.activityContext == null)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (androidJavaClass != null)
			{
				// The activity is read only while the cache is null, so a failed read is tried
				// again on the next call.
				ExportFunction.activityContext = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			}
			else
			{
				Debug.LogError("Android Player Null!");
				return;
			}
		}
		if (ExportFunction.activityContext == null)
		{
			Debug.LogError("Android Context Null!");
			return;
		}
		// Only the proxy call sits inside the try; an AndroidJavaException raised while fetching
		// the activity above is not caught here.
		try
		{
			AndroidJavaClass androidJavaClass2 = new AndroidJavaClass("symera.android.notification.GoogleConversionTrackingProxy");
			if (androidJavaClass2 != null)
			{
				// The Java method receives the activity first, then id, label, value and repeat
				// flag in this order, so its signature has to match.
				androidJavaClass2.CallStatic("_GoogleConversionTracking", new object[]
				{
					ExportFunction.activityContext,
					stat_id,
					stat_label,
					stat_value,
					stat_is_repeatable
				});
			}
			else
			{
				Debug.LogError("Android GoogleConversionTrackingProxy NULL!");
			}
		}
		catch (AndroidJavaException ex)
		{
			Debug.LogError("AndroidJavaException:" + ex.Message);
		}
	}
}
