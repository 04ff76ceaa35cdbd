// Tags.cs


public class Tags {

	/// <summary>
	/// Each value has to match a tag name exactly, including case.
	/// </summary>
	public static string FAST_TRAVEL_SPOT = "FastTravelSpot";
	public static string GAME_WORLD = "GameWorld";
	public static string MAIN_CAMERA = "MainCamera";
	public static string STREET = "Street";
}
