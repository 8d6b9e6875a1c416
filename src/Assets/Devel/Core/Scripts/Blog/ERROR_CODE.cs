// Error descriptions (err_info ids of DocmData) of the web page window.
public enum ERROR_CODE
{
    /// <summary>
    /// The number is fixed explicitly, so reordering or adding members cannot shift it.
    /// </summary>
    WEB_LOAD_ERROR = 10501,
}
