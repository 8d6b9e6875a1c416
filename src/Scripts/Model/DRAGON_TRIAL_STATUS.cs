// "open_flag" of the server's dragon trial.
public enum DRAGON_TRIAL_STATUS
{
    DRAGON_TIRAL_WAIT = 0,
    DRAGON_TIRAL_OPEN = 1,
}
