// Label ids (DocmData.GetLabel) of the chat pop menu.
public enum ChatLabel
{
	/// <summary>
	/// The values are the label ids themselves, so changing one shows a different label.
	/// </summary>
	ADD_TO_BLACKLIST = 231,
	ADD_TO_BLACKLIST_DETAIL = 232,
}
