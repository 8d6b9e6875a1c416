// Stand-in for the libraries that the A* Pathfinding Project bundles under its own namespaces (DotNetZip as
// Pathfinding.Ionic.Zip, JsonFx as Pathfinding.Serialization.JsonFx): src/ imports these namespaces and calls
// nothing in them, so the stand-in only declares them, through each library's main class.
namespace Pathfinding.Ionic.Zip
{
	public class ZipFile
	{
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	/// <summary>
	/// No members here, unlike JsonFx's JsonReader, which reads JSON text.
	/// </summary>
	public class JsonReader
	{
	}
}
