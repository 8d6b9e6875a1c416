// Stand-in for JsonFx (JsonFx.Json): src/ imports the namespace (using JsonFx.Json;) and calls nothing in it,
// so the stand-in only declares the namespace, through the library's reader class.
namespace JsonFx.Json
{
	/// <summary>
	/// Empty here, unlike JsonFx's JsonReader, which parses JSON text.
	/// </summary>
	public class JsonReader
	{
	}
}
