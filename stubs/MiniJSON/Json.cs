// Stand-in for MiniJSON: src/ imports the namespace (using MiniJSON;) and calls nothing in it, so the
// stand-in only declares the namespace, through the library's entry class.
namespace MiniJSON
{
	/// <summary>
	/// Empty here, unlike MiniJSON's Json, which has Serialize and Deserialize.
	/// </summary>
	public static class Json
	{
	}
}
