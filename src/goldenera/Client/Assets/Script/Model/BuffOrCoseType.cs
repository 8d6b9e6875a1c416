// Buffs of the forge's time and cost (BUFF_TYPE numbers).
public class BuffOrCoseType
{
    /// <summary>
    /// Cast to int so they compare directly with int buff ids.
    /// </summary>
    public const int FORGE_TIME = (int)BUFF_TYPE.EQUIPMENT_CRAFT_SPEED;
    public const int FORGE_GOLD = (int)BUFF_TYPE.EQUIPMENT_CRAFT_COST;
}
