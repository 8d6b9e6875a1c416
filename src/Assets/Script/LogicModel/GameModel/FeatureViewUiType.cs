// Reward types (REWARD_TYPE numbers) a wild tile shows apart.
public enum FeatureViewUiType
{
    /// <summary>
    /// Takes the number of REWARD_TYPE.GEM, so a cast either way keeps the two equal.
    /// </summary>
    GEM = REWARD_TYPE.GEM,
}
