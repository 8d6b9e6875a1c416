// Reward types (REWARD_TYPE numbers) of the gem mine: its gems.
public enum Enum_Reward
{
	/// <summary>
	/// Takes its number from REWARD_TYPE.GEM, so a cast either way keeps the value.
	/// </summary>
	Reward_Crystal = REWARD_TYPE.GEM,
}
