public enum REPORT_CATEGORY
{
    ALL = 0,
    OUTGOING = 1,
    INCOMING = 2,
    RESOURCE = 3,
}
