/// <summary>
/// Server load levels from 0 to 4 in ascending order, with END after FULL.
/// </summary>
public enum SERVER_STATUS
{
    LOW = 0,
    MEDIUM = 1,
    HIGH = 2,
    FULL = 3,
    END = 4,
}
