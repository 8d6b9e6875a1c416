// An asset of a package in the asset list of the server (or of the local copy).
public class AssetInfo
{
    /// <summary>
    /// Plain public fields with no logic: strings stay null and numbers stay zero until code fills
    /// them.
    /// </summary>
    public string m_pkg_name;
    public string m_asset_name;
    public string m_param;
    public string m_md5;
    public int m_size;
    public long m_timestamp;
    public int m_priority;
    public int m_retry_times;
}
