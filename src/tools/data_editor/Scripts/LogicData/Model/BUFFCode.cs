// Buffs of the march (BUFF_TYPE numbers): the peace shield.
public enum BUFFCode
{
    /// <summary>
    /// Takes its number from BUFF_TYPE.PEACE_TIME, so it follows any change there.
    /// </summary>
    PEACE_SHEILD_BUFF = BUFF_TYPE.PEACE_TIME,
}
