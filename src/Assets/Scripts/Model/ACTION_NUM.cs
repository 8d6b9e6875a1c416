/// <summary>
/// Declares a single action number, AN_0, with the value zero.
/// </summary>
public enum ACTION_NUM
{
    AN_0 = 0,
}
