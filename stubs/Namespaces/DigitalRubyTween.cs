// Stand-in for the Digital Ruby tween plug-in's namespace DigitalRuby.Tween: the game only names it in a using line.
// A namespace with no type is not visible from another assembly, so it holds one internal marker.
namespace DigitalRuby.Tween
{
	internal static class NamespaceMarker
	{
	}
}
