/// <summary>
/// Whether a bookmark entry may be edited: zero no, one yes.
/// </summary>
public enum BOOKMARK_EDIT
{
    NOT_EDITABLE = 0,
    EDITABLE = 1,
}
