/*
 * Describes a rectangular camera zone inside a level: an outer rect and a nested inner rect, both
 * in level-local coordinates, plus zoom and offset values for the camera. Effect strength is 1
 * inside the inner rect, 0 outside the outer rect, and ramps between them. Every edit through the
 * main handle, the four corner handles or the bulk transforms rewrites rectOuter, then re-centers
 * the transform and rebuilds rectInner from the stored ratio so it stays centered. Initialize has
 * to run before any query, since it sets the fields, the ratio and the base level reference.
 */
using UnityEngine;
using System;

public class CameraEffectZone : Prop, ISerializableData<CameraEffectZoneData>{

	private BoxCollider2D boxColliderOuter;
	private float camPosEffectVolume;
	private float camZoomAmount;
	/// <summary>
	/// Inner width divided by outer width, taken once in Initialize; UpdateRectInner applies it to
	/// both width and height.
	/// </summary>
	private float rectInnerRatio;
	private float posOffsetX;
	private float posOffsetY;
	private Rect rectInner;
	private Rect rectOuter;

	public CameraEffectZone(){
	}

	public float CamPosEffectVolume{
		get{
			return camPosEffectVolume;
		}
	}

	public float CamZoomAmount{
		get{
			return camZoomAmount;
		}
	}

	public float PosOffsetX{
		get{
			return posOffsetX;
		}
	}

	public float PosOffsetY{
		get{
			return posOffsetY;
		}
	}

	public Level LevelRef{
		get{
			return levelRef;
		}
	}

	public Rect RectInner{
		get{
			return rectInner;
		}
	}

	public Rect RectOuter{
		get{
			return rectOuter;
		}
	}

	public Vector2 TargetGlobalCenter(){
		// Converts the inner center from level-local to global space, then adds the offset.
		return rectInner.center + levelRef.AbsolutePos + new Vector2(posOffsetX, posOffsetY);
	}

	public float GetEffectVolumeFromGlobalPoint(Vector2 globalPoint){
		Vector2 localPoint = globalPoint - levelRef.AbsolutePos;
		if (!rectOuter.Contains(localPoint)){
			return 0f;
		}
		if (rectInner.Contains(localPoint)){
			return 1f;
		}
		// Each ramp is 0 at an outer edge and 1 at the matching inner edge, clamped. With outer x
		// 0..100, inner x 10..90 and x = 4, amountXMin is 0.4 and amountXMax clamps to 1, so the
		// nearest band edge wins.
		float amountXMin = Mathf.InverseLerp(rectOuter.xMin, rectInner.xMin, localPoint.x);
		float amountXMax = Mathf.InverseLerp(rectOuter.xMax, rectInner.xMax, localPoint.x);
		float amountYMin = Mathf.InverseLerp(rectOuter.yMin, rectInner.yMin, localPoint.y);
		float amountYMax = Mathf.InverseLerp(rectOuter.yMax, rectInner.yMax, localPoint.y);
		// Starts at 1, and a ramp of exactly 0 (a point on an outer min edge, which Rect.Contains
		// still accepts) is skipped rather than returned.
		float amountSmallest = 1;
		if (amountXMin > 0 && amountSmallest > amountXMin){
			amountSmallest = amountXMin;
		}
		if (amountXMax > 0 && amountSmallest > amountXMax){
			amountSmallest = amountXMax;
		}
		if (amountYMin > 0 && amountSmallest > amountYMin){
			amountSmallest = amountYMin;
		}
		if (amountYMax > 0 && amountSmallest > amountYMax){
			amountSmallest = amountYMax;
		}
		return amountSmallest;
	}

	public void Initialize(Level _levelRef, CameraEffectZoneData data){
		this.camPosEffectVolume = data.camPosEffectVolume;
		this.camZoomAmount = data.camZoomAmount;
		this.posOffsetX = data.posOffsetX;
		this.posOffsetY = data.posOffsetY;
		this.rectInner = data.rectInner;
		this.rectOuter = data.rectOuter;
		this.rectInnerRatio = rectInner.width / rectOuter.width;
		base.Initialize(_levelRef);
		// The transform sits at the outer center so the collider, sized to the outer rect, covers
		// the whole zone.
		this.transform.localPosition = rectOuter.center;
		this.transform.localScale = Vector3.one;
		BoxCollider2D boxCollider = this.gameObject.GetComponent<BoxCollider2D>();
		boxCollider.size = new Vector2(rectOuter.width, rectOuter.height);
	}

	private void OnDrawGizmos(){
		Gizmos.color = new Color(0f, 0.7f, 0.7f);
		// The outer rect is drawn lighter than the inner one, and both use the same scale and
		// level offset.
		Gizmos.DrawWireCube((levelRef.AbsolutePos + rectOuter.center) * 0.05f, rectOuter.size * 0.05f);
		Gizmos.color = new Color(0f, 0.3f, 0.3f);
		Gizmos.DrawWireCube((levelRef.AbsolutePos + rectInner.center) * 0.05f, rectInner.size * 0.05f);
	}

	/// <summary>
	/// With an outer rect of 200x100 and a ratio of 0.5, the inner rect becomes 100x50 on the same
	/// center.
	/// </summary>
	private void UpdateRectInner(){
		rectInner.width = rectOuter.width * rectInnerRatio;
		rectInner.height = rectOuter.height * rectInnerRatio;
		rectInner.center = rectOuter.center;
	}

	public override void OnPropertyChanged(){
		base.OnPropertyChanged();
		UpdateRectInner();
	}

	/// <summary>
	/// Moves the whole zone without changing its size.
	/// </summary>
	protected override void OnMainHandlePositionChanged(Vector3 handlePos){
		rectOuter.center = handlePos;
		this.transform.localPosition = rectOuter.center;
		UpdateRectInner();
		PositionHandles();
	}

	protected override int NUM_EXTRA_HANDLES{
		get{
			return 4;
		}
	}

	protected override void PositionExtraHandles(){
		// The handle order (BL, TL, TR, BR) has to match the listeners bound below.
		extraHandles[0].transform.localPosition = new Vector3(rectOuter.xMin, rectOuter.yMin);
		extraHandles[1].transform.localPosition = new Vector3(rectOuter.xMin, rectOuter.yMax);
		extraHandles[2].transform.localPosition = new Vector3(rectOuter.xMax, rectOuter.yMax);
		extraHandles[3].transform.localPosition = new Vector3(rectOuter.xMax, rectOuter.yMin);
	}

	protected override void AddEventListenersToExtraHandles(){
		extraHandles[0].OnMyPositionChanged += OnHandleMovedBL;
		extraHandles[1].OnMyPositionChanged += OnHandleMovedTL;
		extraHandles[2].OnMyPositionChanged += OnHandleMovedTR;
		extraHandles[3].OnMyPositionChanged += OnHandleMovedBR;
	}

	protected override void RemoveEventListenersFromExtraHandles(){
		extraHandles[0].OnMyPositionChanged -= OnHandleMovedBL;
		extraHandles[1].OnMyPositionChanged -= OnHandleMovedTL;
		extraHandles[2].OnMyPositionChanged -= OnHandleMovedTR;
		extraHandles[3].OnMyPositionChanged -= OnHandleMovedBR;
	}

	private void OnHandleMovedBL(Vector3 handlePos){
		// Only these two edges move, so the opposite corner stays fixed and the size changes.
		rectOuter.xMin = handlePos.x;
		rectOuter.yMin = handlePos.y;
		OnAnyExtraHandleMoved();
	}

	private void OnHandleMovedTL(Vector3 handlePos){
		rectOuter.xMin = handlePos.x;
		rectOuter.yMax = handlePos.y;
		OnAnyExtraHandleMoved();
	}

	private void OnHandleMovedTR(Vector3 handlePos){
		rectOuter.xMax = handlePos.x;
		rectOuter.yMax = handlePos.y;
		OnAnyExtraHandleMoved();
	}

	private void OnHandleMovedBR(Vector3 handlePos){
		rectOuter.xMax = handlePos.x;
		rectOuter.yMin = handlePos.y;
		OnAnyExtraHandleMoved();
	}

	/// <summary>
	/// Shared follow-up for every outer-rect change: re-center, move the handles, then rebuild the
	/// inner rect.
	/// </summary>
	private void OnAnyExtraHandleMoved(){
		this.transform.localPosition = rectOuter.center;
		PositionHandles();
		UpdateRectInner();
	}

	public void MoveAllCoordinates(Vector2 moveVector){
		rectOuter.center += moveVector;
		OnAnyExtraHandleMoved();
	}

	public void MultiplyAllCoordinates(Vector3 multVector){
		// Only the center is scaled; a center of (10,4) scaled by (2,1,1) becomes (20,4), and the
		// size stays unchanged.
		rectOuter.center = Vector3.Scale(rectOuter.center, multVector);
		OnAnyExtraHandleMoved();
	}

	public void RotateAllCoordinatesAroundOrigin(float degrees){
		// The outer rect is replaced by the rotated result, and the inner rect is then rebuilt
		// from it.
		rectOuter = GameMathUtils.GetRotatedRect(rectOuter, degrees);
		OnAnyExtraHandleMoved();
	}

	public override void AddCharacterEyes(){
		// This prop takes no character eyes.
		return;
	}

	public CameraEffectZoneData SerializeAsData(){
		// Writes the derived inner rect as it is, so a reload recomputes the ratio from these two
		// rects.
		CameraEffectZoneData effectVolData = new CameraEffectZoneData{
			camPosEffectVolume      = this.camPosEffectVolume,
			camZoomAmount       = this.camZoomAmount,
			posOffsetX          = this.posOffsetX,
			posOffsetY          = this.posOffsetY,
			rectInner           = this.rectInner,
			rectOuter           = this.rectOuter
		};
		return effectVolData;
	}
}
