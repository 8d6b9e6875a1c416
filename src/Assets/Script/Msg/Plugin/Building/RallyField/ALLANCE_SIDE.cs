// Which rally slot is bought: the alliance's or the player's own
public enum ALLANCE_SIDE
{
	UNDER_GUILD = 0,
	UNDER_UNIT = 1,
}
