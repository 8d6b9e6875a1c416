// Stand-in for SimpleJSON: src/ imports the namespace (using SimpleJSON;) and calls nothing in it, so the
// stand-in only declares the namespace, through the library's node class.
namespace SimpleJSON
{
	public class JSONNode
	{
	}
}
