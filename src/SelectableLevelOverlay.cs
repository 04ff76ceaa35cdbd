/*
 * A level-select button whose image reflects its selected state. Initialize must run first: it
 * stores the controller and level key, finds the child image and subscribes to zoom changes, which
 * OnDestroy removes. Selected buttons pulse every frame; deselecting or choosing the level
 * restores the resting look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SelectableLevelOverlay : Button
{
	private Image bodyImage;

	private bool isSelected;

	private string levelKey;
	
	private LevelSelectController levelSelectControllerRef;
	
	/// <summary>
	/// Setting it always redraws the image, even when the value is unchanged.
	/// </summary>
	public bool IsSelected
	{
		get => this.isSelected;

		set
		{
			this.isSelected = value;
			UpdateBodySpriteVisuals();
		}
	}

	private Level MyLevelRef => levelSelectControllerRef.GetLevel(levelKey);
	
	public string LevelKey => levelKey;

	public void Initialize(LevelSelectController _levelSelectControllerRef, string _levelKey)
	{
		this.levelSelectControllerRef = _levelSelectControllerRef;
		this.levelKey = _levelKey;
		
		this.bodyImage = GetComponentInChildren<Image>(true);
		
		IsSelected = false;

		GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
	}

	protected override void OnDestroy()
	{
		GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
		
		base.OnDestroy();
	}

	public override void OnSelect(BaseEventData eventData)
	{
		IsSelected = true;

		base.OnSelect(eventData);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		IsSelected = false;

		base.OnDeselect(eventData);
	}

	public void ChooseThisLevel()
	{
		levelSelectControllerRef.SelectLevel(MyLevelRef);

		IsSelected = false;
	}
	
	private void OnCameraZoomChanged(float zoomAmount)
	{
		// Keeps the overlay over its level's screen point after the camera zoom changes.
		transform.localPosition = this.levelSelectControllerRef.WorldToScreenPoint(MyLevelRef.AbsolutePos);
	}

	private void Update()
	{
		if (isSelected)
		{
			// Nice visual updated when the level is selected.
			UpdateBodySpriteVisuals();
		}
	}

	private void UpdateBodySpriteVisuals()
	{
		if (isSelected)
		{
			GameUtils.SetUIGraphicAlpha(bodyImage, 0.7f);
			
				// Size swings between 40 and 50 with unscaled time, so the pulse keeps running
				// even when time scale is zero.
				float size = 40f + Mathf.Abs(Mathf.Sin(Time.unscaledTime * 3f)) * 10f;
				GameUtils.SizeUIGraphic(this.bodyImage, size, size);
		}
		else
		{
			GameUtils.SetUIGraphicAlpha(bodyImage, 0.5f);
			GameUtils.SizeUIGraphic(this.bodyImage, 28, 28);
		}
	}
}
