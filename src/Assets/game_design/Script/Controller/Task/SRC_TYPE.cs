// Help ids of the HelpInfo window ("src_type") for the tasks
public enum SRC_TYPE
{
    /// <summary>
    /// TASK is 10 in the same src_type numbering that the HelpInfo window reads.
    /// </summary>
    TASK = 10,
}
