/// <summary>
/// A plain class with only a parameterless constructor and no other members.
/// </summary>
public class GameEvent {
	///// PUBLIC CONSTRUCTORS
	public GameEvent () {
	}
}
