// Stand-in for TextMesh Pro's TMPro.SpriteAssetUtilities namespace: the game only names it in a using line.
// A namespace with no type is not visible from another assembly, so it holds one internal marker.
namespace TMPro.SpriteAssetUtilities
{
	internal static class NamespaceMarker
	{
	}
}
