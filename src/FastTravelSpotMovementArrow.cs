/*
 * Points one arrow out from the selected fast-travel spot in one of four directions, bouncing
 * along that direction and fading with the fast-travel zoom. Selection sets the spot and
 * direction. Update animates the position while the sprite is enabled. Camera zoom events rescale
 * the sprite and the bounce distance.
 */
using UnityEngine;

public class FastTravelSpotMovementArrow : MonoBehaviour
{
	private const float distClose = 34f;
	private const float distFar = 40f;
	private const float bounceSpeed = 6f;
	private const float width = 26f;
	private const float height = 26f;

	private Color ARROW_COLOR = new Color(210f/255, 160f/255, 1f);

	private SpriteRenderer arrowSprite;
	private float cameraZoomAmount;

	private Vector3 spotPos;

	private Vector3 posOffsetClose;
	private Vector3 posOffsetFar;

	private void Awake()
	{
		this.arrowSprite = base.GetComponent<SpriteRenderer>();
		this.cameraZoomAmount = 1f;
		this.arrowSprite.color = ARROW_COLOR;
		// These subscriptions last until OnDestroy, so events still arrive while the object is
		// inactive; that lets a zoomLoc above 0 reactivate it.
		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
		GameManagers.Instance.EventManager.FastTravelZoomLocChangedEvent += OnFastTravelZoomLocChanged;
	}

	private void Update()
	{
		if (this.arrowSprite.enabled)
		{
			this.UpdatePos();
		}
	}

	private void UpdatePos()
	{
		base.transform.localPosition = this.spotPos;
		// |sin| repeats in the range 0 to 1. Taking its square root below keeps the arrow near the
		// far offset longer.
		float bounceLoc = Mathf.Abs(Mathf.Sin(Time.time * bounceSpeed));
		// Dividing by zoom shrinks the offset as zoom grows: at zoom 2, the 34-to-40 bounce
		// becomes 17-to-20.
		base.transform.localPosition += Vector3.Lerp(this.posOffsetClose, this.posOffsetFar, Mathf.Sqrt(bounceLoc)) / this.cameraZoomAmount;
	}

	private void UpdateArrowSpriteSize()
	{
		GameUtils.SizeSprite(this.arrowSprite, width / this.cameraZoomAmount, height / this.cameraZoomAmount, false);
	}

	public void OnSetSelectedFastTravelSpot(Vector3 _spotPos, int arrowIndex, bool isAvailable)
	{
		// Index 0 points up, with offsets (0, 34) and (0, 40); index 1 points right with a -90°
		// rotation; indexes repeat every 4.
		float angle = arrowIndex * Mathf.PI * 0.5f;
		this.spotPos = _spotPos;
		this.posOffsetClose = new Vector3(Mathf.Sin(angle) * distClose, Mathf.Cos(angle) * distClose);
		this.posOffsetFar = new Vector3(Mathf.Sin(angle) * distFar, Mathf.Cos(angle) * distFar);
		base.transform.localEulerAngles = new Vector3(0f, 0f, -angle * Mathf.Rad2Deg);
		this.UpdatePos();
		this.arrowSprite.enabled = isAvailable;
	}

	public void OnCameraZoomChanged(float zoomAmount)
	{
		this.cameraZoomAmount = zoomAmount;
		this.UpdateArrowSpriteSize();
	}

	public void OnFastTravelZoomLocChanged(bool isFastTravelOpening, float zoomLoc)
	{
        // The arrow is inactive at zoomLoc 0. InverseLerp clamps, so the arrow fades in from 0.14
        // to 0.3 when opening and from 0.7 to 0.9 when closing.
        this.gameObject.SetActive(zoomLoc > 0f);
		float alpha;
		if (isFastTravelOpening)
		{
			alpha = Mathf.InverseLerp(0.14f, 0.3f, zoomLoc);
		}
		else
		{
			alpha = Mathf.InverseLerp(0.7f, 0.9f, zoomLoc);
		}
		GameUtils.SetSpriteAlpha(this.arrowSprite, alpha);
	}

	private void OnDestroy()
	{
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
		GameManagers.Instance.EventManager.FastTravelZoomLocChangedEvent -= OnFastTravelZoomLocChanged;
	}
}
