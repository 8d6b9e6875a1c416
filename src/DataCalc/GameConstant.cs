/// <summary>
/// Holds game-wide numeric constants; SECONDS_PERDAY is 24 × 60 × 60 = 86400, fixed at compile
/// time.
/// </summary>
public class GameConstant
{
    public const int SECONDS_PERDAY = 24 * 60 * 60;
}
