// Event types (EventBrief.m_event_type, FEType numbers) of the alliance mission.
public class ElementType
{
	/// <summary>
	/// ELEMENT_TYPE_ALLIANCE is FEType.FE_Alliance as an int, for direct comparison with
	/// m_event_type.
	/// </summary>
	public const int ELEMENT_TYPE_ALLIANCE = (int)FEType.FE_Alliance;
}
