/*
 * Places a pulsing aura sprite just past the camera's visible edge beside a level and fades it in
 * slowly. Initialize must run first: it parents the aura to the level, positions it, zeroes its
 * alpha and starts a three-second countdown in unscaled time. After that, Update eases the alpha
 * upward and wobbles the size on every frame.
 */
using UnityEngine;

public class FutureAdventureAura : MonoBehaviour {
	///// CONST
	const float DIAMETER_NEUTRAL = 2600f;


	///// REFS
	[SerializeField] SpriteRenderer auraSprite;


	///// VARIABLES
	float masterAlpha;
	float timeUntilAppear;


	///// METHODS
	public void Initialize (GameCameraController _cameraControllerRef, Level _levelRef) {
		transform.SetParent(_levelRef.transform);
		transform.localScale = Vector3.one;

		if (GameProperties.UseMobileLevels()) {
			// On mobile layouts the aura sits centred horizontally, 400 units above the top of the
			// view. Otherwise it sits 500 units right of the view's right edge, centred
			// vertically. Both positions become level-local by subtracting the level's absolute
			// position.
			float posX = _cameraControllerRef.ViewRect_Actual.center.x - _levelRef.AbsolutePos.x;
			float posY = (_cameraControllerRef.ViewRect_Actual.yMax - _levelRef.AbsolutePos.y) + 400;
			transform.localPosition = new Vector3(posX, posY, 0);
		} else {
			float posX = (_cameraControllerRef.ViewRect_Actual.xMax - _levelRef.AbsolutePos.x) + 500;
			float posY = _cameraControllerRef.ViewRect_Actual.center.y - _levelRef.AbsolutePos.y;
			transform.localPosition = new Vector3(posX, posY, 0);
		}

		masterAlpha = 0f;
		ApplyAlpha();

		ApplyDiameter();

		timeUntilAppear = 3f;
	}


	void ApplyAlpha () {
		GameUtils.SetSpriteAlpha(auraSprite, masterAlpha);
	}

	void ApplyDiameter () {
		// The diameter swings ±5% around 2600, from 2470 to 2730, with a period of about 4.5
		// seconds of game time.
		float diameter = DIAMETER_NEUTRAL * (1 + (Mathf.Sin(Time.time * 1.4f) * 0.05f));
		GameUtils.SizeSprite(auraSprite, diameter, diameter);
	}


	void Update () {
		if (timeUntilAppear > 0f) {
			timeUntilAppear -= Time.unscaledDeltaTime;
		} else {
			const float TARGET_ALPHA = 0.34f;

			// Each frame closes 1/200 of the remaining gap to the target, so the first step from 0
			// gives 0.0017. The approach is asymptotic and depends on frame rate.
			masterAlpha += (TARGET_ALPHA - masterAlpha) / 200;
			ApplyAlpha();

			ApplyDiameter();
		}
	}
}
