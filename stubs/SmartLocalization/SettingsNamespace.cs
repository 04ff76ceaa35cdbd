// Stand-in for Smart Localization's namespace SmartLocalization.Settings: the game only names it in a using line.
// A namespace with no type is not visible from another assembly, so it holds one internal marker.
namespace SmartLocalization.Settings
{
	internal static class NamespaceMarker
	{
	}
}
