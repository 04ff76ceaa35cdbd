/*
 * Gives a street a signed speed, baseSpeed times the level's OneWayStreetsPushDir, and uses its
 * sign to refuse cart entry at one end.
 */
using UnityEngine;

public class OneWayStreet : Street , ISerializableData<OneWayStreetData>{

	private float baseSpeed;

	public float Speed {
		get {  return baseSpeed * levelRef.OneWayStreetsPushDir; }
	}

	/// <summary>
	/// Example: baseSpeed 2 with push direction -1 gives Speed -2, so entry near loc 0 is refused
	/// and entry near loc 1 is allowed. A speed of 0 refuses both ends.
	/// </summary>
	public bool CanCartEnterFromLoc(float entryLoc){
		if (Speed <= 0 && entryLoc < 0.01f) return false;
		if (Speed >= 0 && entryLoc > 0.99f) return false;
		return true;
	}

	/*
	 * Serialization
	 */
	public void Initialize(Level _levelRef, Transform _streetsLayerTF, string _streetName, OneWayStreetData data ) {
		// baseSpeed is set after the base Initialize, so Speed is not valid until this returns.
		base.Initialize(_levelRef, _streetsLayerTF, _streetName, data);
		this.baseSpeed = data.baseSpeed;
	}

	/// <summary>
	/// Saves endpoints and baseSpeed; the push direction belongs to the level and is not stored.
	/// </summary>
	public OneWayStreetData SerializeAsData (){
		return new OneWayStreetData {
			cartSpeedScale = CartSpeedScale,
			doAllowEnemy = DoAllowEnemy,
			doAllowPlayer = DoAllowPlayer,
			doFadeOutToEnd = DoFadeOutToEnd,
			hasEverBeenLit = hasEverBeenLit,
			isFlourishStreet = IsFlourishStreet,
			isSecretStreet = IsSecretStreet,

			startPos = StartPos,
			endPos = EndPos,
			baseSpeed = baseSpeed,
		};
	}
}
