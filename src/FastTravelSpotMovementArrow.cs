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
		float d = Mathf.Abs(Mathf.Sin(Time.time * 6f));
		base.transform.localPosition += Vector3.Lerp(this.posOffsetClose, this.posOffsetFar, Mathf.Sqrt(d)) / this.cameraZoomAmount;
	}

	private void UpdateArrowSpriteSize()
	{
		GameUtils.SizeSprite(this.arrowSprite, 26f / this.cameraZoomAmount, 26f / this.cameraZoomAmount, false);
	}

	public void OnSetSelectedFastTravelSpot(Vector3 _spotPos, int arrowIndex, bool isAvailable)
	{
		float d = (float)arrowIndex * 3.14159274f * 0.5f;
		this.spotPos = _spotPos;
		this.posOffsetClose = new Vector3(Mathf.Sin(d) * 34f, Mathf.Cos(d) * 34f);
		this.posOffsetFar = new Vector3(Mathf.Sin(d) * 40f, Mathf.Cos(d) * 40f);
		base.transform.localEulerAngles = new Vector3(0f, 0f, -d * 57.29578f);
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
