/// <summary>
/// Edit statuses of the map's edit mode; only the zero state is defined here.
/// </summary>
public enum EDIT_STATUS
{
	EDIT_BUILD_NONE = 0,
}
