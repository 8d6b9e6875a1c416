/// <summary>
/// Edit types of the map model; only the zero value, CHAT_2_FAIRY, is defined.
/// </summary>
public enum EditType
{
	CHAT_2_FAIRY = 0,
}
