// Stand-in for NGUI: the NGUI_Ex namespace of the game's NGUI extensions, which src/ imports
// (AllianceListInfoView) but of which it uses nothing. A namespace lives in an assembly only through
// a type, hence the empty marker class.
namespace NGUI_Ex
{
	internal static class NamespaceMarker
	{
	}
}
