// Bookmark.m_type of no bookmark.
public class BookmarkType
{
    /// <summary>
    /// A const, so each use compiles the -1 in; changing it needs those callers rebuilt.
    /// </summary>
    public const int BOOKMARK_INVALID = -1;
}
