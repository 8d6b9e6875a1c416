// Indexes of the tables' arrays.
public enum ARRAY_INDEX
{
    /// <summary>
    /// Each member's value equals the position it names, so a cast to int indexes the array
    /// directly.
    /// </summary>
    AI_0 = 0,
    AI_1 = 1,
}
