/// <summary>
/// Sends a log line as parameter key0 of an asynchronous operate_log request to the server URL with
/// a 15-second timeout, and also prints it in the macOS editor.
/// </summary>
public class LogUtil
{
	public static void OperateLog(string log_content)
	{
        MdNetParam netParam = new MdNetParam(Const.s_server_url, "operate_log", 12, false, false, false, false, false);

        netParam.m_time_out = 15.0f;
        netParam.AddParam("key0", log_content);

        NetProtocol.AsyncRequest(netParam);

		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
		{
			UnityEngine.Debug.LogError(log_content);
		}
	}
}
