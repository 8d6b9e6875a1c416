// DragonTrialBaseInfo.m_dragon_trial_status (DRAGON_TRIAL_STATUS numbers).
public enum DragonTrialStatus
{
    DragonTrialPreparing = DRAGON_TRIAL_STATUS.DRAGON_TIRAL_WAIT,
    DragonTrialOpen = DRAGON_TRIAL_STATUS.DRAGON_TIRAL_OPEN,
}
