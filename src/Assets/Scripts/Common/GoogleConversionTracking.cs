/*
 * Reports registration and in-app purchase conversions through
 * ExportFunction.GoogleConversionTracking, passing the tracking id, an event label and a value.
 * Registrations always send "0.0" with false as the last argument; purchases send the given value
 * with true.
 */
using UnityEngine;

public class GoogleConversionTracking
{
	// static variables
	private const string TRACKING_ID = "YOUR_CONVERSION_ID";
	private const string REGIST_LABEL = "YOUR_REGISTRATION_LABEL";
	private const string IN_APP_PURCHASE_LABEL = "YOUR_PURCHASE_LABEL";

	public static void ReportIAP(string stat_value)
	{
		ExportFunction.GoogleConversionTracking(TRACKING_ID, IN_APP_PURCHASE_LABEL, stat_value, true);
		Debug.Log("[Google Conversion Track]iap:" + stat_value);
	}

	public static void ReportRegist()
	{
		ExportFunction.GoogleConversionTracking(TRACKING_ID, REGIST_LABEL, "0.0", false);
		Debug.Log("[Google Conversion Track]regist");
	}

}
