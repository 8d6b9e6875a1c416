// Action types of the dragon (ACTION_TYPE numbers).
public enum EActionType
{
    /// <summary>
    /// Takes its number from ACTION_TYPE.HERO_ASSIGN, so the two compare equal after a cast.
    /// </summary>
    COPYHERO = ACTION_TYPE.HERO_ASSIGN,
}
