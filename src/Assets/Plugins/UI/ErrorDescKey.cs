// Error descriptions (err_info ids of DocmData) of the hero window.
public class ErrorDescKey
{
    /// <summary>
    /// Ids 10401 to 10405 are consecutive, but NO_ALLIANCE stands apart at 10157, so no single
    /// range test covers all six.
    /// </summary>
    public const int DRAGON_STATUS_MARCHING = 10401;
    public const int DRAGON_STATUS_CAPTURED = 10402;
    public const int FORGE_NOT_BUILD = 10403;
    public const int EQUIP_POS_LOCK = 10404;
    public const int EQUIP_NONE_EQUIP = 10405;
    public const int NO_ALLIANCE = 10157;
}
