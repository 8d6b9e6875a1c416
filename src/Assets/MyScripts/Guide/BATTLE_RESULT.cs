/// <summary>
/// Battle outcome codes; BR_WIN, 0, is also the enum's default value.
/// </summary>
public enum BATTLE_RESULT
{
	BR_WIN = 0,
}
