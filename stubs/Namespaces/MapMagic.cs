// Stand-in for the MapMagic plug-in's namespace: the game only names it in a using line.
// A namespace with no type is not visible from another assembly, so it holds one internal marker.
namespace MapMagic
{
	internal static class NamespaceMarker
	{
	}
}
