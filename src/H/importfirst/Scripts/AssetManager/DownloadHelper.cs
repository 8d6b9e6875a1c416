/*
 * Downloads one asset's bytes asynchronously with WebClient and reports the outcome only by
 * writing into the download record it was given. BeginDownLoad marks the record as in progress and
 * calls AsyDownLoad. AsyDownLoad discards any earlier client, then hooks the progress and
 * completion handlers before starting the request.
 */
using System;
using System.Net;

public class DownloadHelper
{
    // DownloadAssetInfo.m_down_load_status
    public const int DownLoadStatus_NULL = 0;
    public const int DownLoadStatus_BEGIN = 1;
    public const int DownLoadStatus_SUC = 2;
    public const int DownLoadStatus_FAIL = 3;

    private WebClient m_client;
    private AssetUpdateManager.DownloadAssetInfo m_dai;

    public void UnInit()
    {
        if (m_client != null)
        {
           m_client.CancelAsync();
           m_client.Dispose();
           m_client = null;
        }
    }

    public void BeginDownLoad(AssetUpdateManager.DownloadAssetInfo dai)
    {
        m_dai = dai;
        m_dai.m_down_load_status = 1;
        AsyDownLoad();
    }

    public void AsyDownLoad()
    {
        // Cancels and disposes any previous client first, so calling this again to retry never
        // leaves two requests writing to the same record.
        UnInit();

        string url = AssetUpdateManager.GetUrl(m_dai.m_asset_info);

        m_client = new WebClient();
        System.Uri uri = new System.Uri(url);
        m_client.DownloadProgressChanged += (sender, e) =>
        {
            try
            {
                m_dai.m_loaded_size = (int)e.BytesReceived;
            }
            catch (Exception ex)
            {
                m_dai.m_down_load_status = 3;
                Debuger.LogError("[Download] DownloadProgressChanged Error:" + ex.Message);
                BuglyAgent.ReportException(ex, "[Download] DownloadProgressChanged Error");
            }
        };

        m_client.DownloadDataCompleted += (sender, e) =>
        {
            try
            {
                // A cancelled request, including one cancelled by UnInit, ends as failed (3) and
                // not as success.
                if (e.Cancelled || e.Error != null)
                {
                    m_dai.m_down_load_status = 3;
                }
                else
                {
                    DownLoadDataCallback(e.Result);
                }
            }
            catch (Exception ex)
            {
                Debuger.LogError("[Download] DownloadDataCompleted Error:" + ex.Message);
                BuglyAgent.ReportException(ex, "[Download] DownloadDataCompleted Error");
            }
        };

        m_client.DownloadDataAsync(uri);
    }

    private void DownLoadDataCallback(byte[] rs)
    {
        try
        {
            // Copies the result into a new array before setting status 2, so the record already
            // holds its bytes when success becomes visible.
            m_dai.m_bytes = new byte[rs.Length];
            Array.Copy(rs, m_dai.m_bytes, rs.Length);
            m_dai.m_down_load_status = 2;
        }
        catch (Exception ex)
        {
            Debuger.LogError("[Download] DownLoadDataCallback Error:" + ex.Message);
            BuglyAgent.ReportException(ex, "[Download] DownLoadDataCallback Error");
        }
    }
}
