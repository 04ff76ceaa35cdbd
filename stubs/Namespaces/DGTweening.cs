// Stand-in for the DOTween plug-in's namespace DG.Tweening: the game only names it in a using line.
// A namespace with no type is not visible from another assembly, so it holds one internal marker.
namespace DG.Tweening
{
	internal static class NamespaceMarker
	{
	}
}
