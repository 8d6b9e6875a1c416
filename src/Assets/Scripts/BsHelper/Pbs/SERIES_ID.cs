/// <summary>
/// Single series id, BASE at 1, so the zero default has no name.
/// </summary>
public enum SERIES_ID
{
    BASE = 1
}
