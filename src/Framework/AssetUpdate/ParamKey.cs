// Field names of the asset meta data and of the asset list entries
public static class ParamKey
{
    /// <summary>
    /// Each value equals its member name, so changing a value changes the field name used
    /// everywhere these keys appear.
    /// </summary>
    public const string url = "url";
    public const string url_bak = "url_bak";
    public const string pkg = "pkg";
    public const string key = "key";
    public const string md5 = "md5";
    public const string size = "size";
    public const string ts = "ts";
    public const string log_content = "log_content";
}
