// Categories of buffs of GetBuffRewardCategoryById.
public class BuffRewardDisplayCategory
{
    /// <summary>
    /// Numbering starts at 1, so zero is no category.
    /// </summary>
    public const int ECONOMY = 1;
    public const int MILITARY = 2;
}
