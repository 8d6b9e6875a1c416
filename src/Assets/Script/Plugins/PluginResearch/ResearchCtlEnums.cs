// Pages of the research window (m_page_status)
public enum Page_status
{
    /// <summary>
    /// Page_status skips 1; its detail value 2 equals Page_Status.Detail.
    /// </summary>
    tree = 0,
    detail = 2,
}

// Pages of the research window (m_status)
public enum Page_Status
{
    List = 0,
    Tree = 1,
    Detail = 2,
}
