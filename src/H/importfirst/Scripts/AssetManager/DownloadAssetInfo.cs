/// <summary>
/// A per-asset download record: the download helper writes the received bytes, the progress size
/// and a 0–3 status code into it.
/// </summary>
public class DownloadAssetInfo {
    public DownloadAssetInfo() {
    }

    public AssetInfo m_asset_info;
    public DownloadHelper m_download_helper;

    public byte[] m_bytes;
    public int m_loaded_size;
    public int m_last_loaded_size;
    public long m_begin_time;
    public long m_last_begin_time;

    public int m_down_load_status;//0未下载，1正在下载,2下载成功，3下载失败
}
