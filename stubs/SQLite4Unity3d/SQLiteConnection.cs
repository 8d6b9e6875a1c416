// Stand-in for SQLite4Unity3d: src/ imports the namespace (using SQLite4Unity3d;) and calls nothing in it,
// so the stand-in only declares the namespace, through the library's connection class (no database is opened).
namespace SQLite4Unity3d
{
	public class SQLiteConnection
	{
	}
}
