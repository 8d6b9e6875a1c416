// Action types of the server (ACTION_TYPE numbers) whose actions have sub types.
public enum ActionCategory
{
    /// <summary>
    /// Its only member takes its number from ACTION_TYPE.ITEM, so it changes whenever that value
    /// does.
    /// </summary>
    ITEM_EFFECT = ACTION_TYPE.ITEM,
}
