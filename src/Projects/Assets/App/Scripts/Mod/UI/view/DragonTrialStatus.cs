// DragonTrialBaseInfo.m_dragon_trial_status, as DragonTrailTip shows it (the trial running opens DragonTrial instead):
// not begun yet, or waiting for its start time (DRAGON_TRIAL_STATUS numbers).
public enum DragonTrialStatus
{
    /// <summary>
    /// Only these two values get their own text in DragonTrailTipView; other statuses leave its
    /// labels unchanged.
    /// </summary>
    DragonTrialPreparing = 0,
    DragonTrialOpen = DRAGON_TRIAL_STATUS.DRAGON_TIRAL_WAIT,
}
