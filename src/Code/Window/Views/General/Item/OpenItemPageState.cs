// Pages of the OpenItem window
public enum OpenItemPageState
{
    /// <summary>
    /// view_open's switch tests its fixed page_state of 0 against this value.
    /// </summary>
    Openitem = 0,
}
