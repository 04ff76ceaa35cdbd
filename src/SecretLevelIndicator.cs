/*
 * Places a faint marker just outside the edge of a level that faces a neighbouring level, rotated
 * to point that way, and keeps its size steady on screen as the camera zooms. Initialize stores
 * the neighbour's key, sets position and rotation, and subscribes to zoom events. OnDestroy
 * unsubscribes from those events.
 */
using UnityEngine;

public class SecretLevelIndicator : MonoBehaviour {
	Color bodySpriteColor = new Color(1f, 1f, 1f, 0.3f);
	
	[SerializeField] SpriteRenderer bodySprite;
	
	
	string otherLevelKey;

	public string OtherLevelKey {
		get {
			return otherLevelKey;
		}
	}
	
	
	public void Initialize (Level _myLevelRef, LevelData _otherLevelData) {
		otherLevelKey = _otherLevelData.LevelKey;
		int otherLevelSide = GameMathUtils.GetSideRectIsOn(_myLevelRef.LevelDataRef.BoundsGlobalFlush, _otherLevelData.BoundsGlobalFlush);
		Rect levelRectLocal = _myLevelRef.LevelDataRef.BoundsLocalFlush;

		transform.localScale = Vector3.one;

		// Side values 0 to 3 mean top, right, bottom and left, and each one turns the marker a
		// further 90° clockwise. Any other value leaves the marker at the level's local origin.
		float rotZ = otherLevelSide * -90;
		float distFromEdge = 50f;
		Vector2 posLocal = Vector2.zero;
		if (otherLevelSide == 0) {
			posLocal = new Vector2(0, levelRectLocal.yMax + distFromEdge);
		} else if (otherLevelSide == 1) {
			posLocal = new Vector2(levelRectLocal.xMax + distFromEdge, 0);
		} else if (otherLevelSide == 2) {
			posLocal = new Vector2(0, levelRectLocal.yMin - distFromEdge);
		} else if (otherLevelSide == 3) {
			posLocal = new Vector2(levelRectLocal.xMin - distFromEdge, 0);
		}
		transform.localPosition = posLocal;
		transform.localEulerAngles = new Vector3(0f, 0f, rotZ);

		bodySprite.color = bodySpriteColor;

		OnCameraZoomChanged(1f);
		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
	}


	void OnDestroy () {
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
	}
	
	
	void OnCameraZoomChanged (float zoomAmount) {
		const float SIZE_GLOBAL = 0.4f;
		// The size is inversely proportional to the zoom, so it is 4 units at zoom 1 and 2 units
		// at zoom 2.
		float spriteSize = SIZE_GLOBAL * 10 / zoomAmount;
		GameUtils.SizeSprite(bodySprite, spriteSize, spriteSize, true);
	}
	
	
	public void SetAlpha (float _alpha) {
		// This scales the base alpha of 0.3 rather than replacing it, so an input of 1 gives 0.3.
		GameUtils.SetSpriteAlpha(bodySprite, bodySpriteColor.a * _alpha);
	}
}
