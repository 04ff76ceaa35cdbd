/*
 * A straight line drawn with one sprite: a child SpriteRenderer is placed at the midpoint of
 * StartPos and EndPos, turned to their angle and sized to their distance by the line's thickness.
 * The points are in the local space of this GameObject, so the line moves with its parent. Every
 * setter may run before Initialize; the renderer is made the first time it is needed, or taken from
 * the children when a prefab already holds one.
 */
using UnityEngine;

public class SpriteLine : MonoBehaviour {

	private const string SPRITE_PATH_SOLID = "Images/Common/whiteSquare";
	private const string SPRITE_PATH_FADE_OUT = "Images/Common/whiteGradient64x2";

	private SpriteRenderer lineSprite;

	private Vector2 startPos = Vector2.zero;
	private Vector2 endPos = Vector2.zero;
	private float thickness = 1f;
	private Color color = Color.white;
	private bool isVisible = true;

	#region Properties

	public Vector2 StartPos {
		get { return startPos; }
		set {
			startPos = value;
			UpdateSpriteTransform();
		}
	}

	public Vector2 EndPos {
		get { return endPos; }
		set {
			endPos = value;
			UpdateSpriteTransform();
		}
	}

	public float Length { get { return Vector2.Distance(startPos, endPos); } }

	/// <summary>
	/// The direction from StartPos to EndPos in degrees, counter-clockwise from the x axis.
	/// </summary>
	public float Angle { get { return Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x) * Mathf.Rad2Deg; } }

	public bool IsVisible {
		get { return isVisible; }
		set {
			isVisible = value;
			EnsureSprite();
			lineSprite.enabled = isVisible;
		}
	}

	#endregion

	#region Initialize

	public void Initialize() {
		EnsureSprite();
		transform.localScale = Vector3.one;
		UpdateSpriteTransform();
	}

	public void Initialize(Vector2 _startPos, Vector2 _endPos) {
		startPos = _startPos;
		endPos = _endPos;
		Initialize();
	}

	private void EnsureSprite() {
		if (lineSprite != null) { return; }

		lineSprite = GetComponentInChildren<SpriteRenderer>(true);
		if (lineSprite == null) {
			GameObject spriteGO = new GameObject("LineSprite");
			spriteGO.transform.SetParent(transform);
			spriteGO.transform.localPosition = Vector3.zero;
			spriteGO.transform.localScale = Vector3.one;
			lineSprite = spriteGO.AddComponent<SpriteRenderer>();
		}
		if (lineSprite.sprite == null) {
			lineSprite.sprite = Resources.Load<Sprite>(SPRITE_PATH_SOLID);
		}
		lineSprite.color = color;
		lineSprite.enabled = isVisible;
	}

	#endregion

	#region Setters

	public void SetStartAndEndPos(Vector2 _startPos, Vector2 _endPos) {
		startPos = _startPos;
		endPos = _endPos;
		UpdateSpriteTransform();
	}

	public void SetThickness(float _thickness) {
		thickness = _thickness;
		UpdateSpriteTransform();
	}

	public void SetColor(Color _color) {
		color = _color;
		EnsureSprite();
		lineSprite.color = color;
	}

	public void SetAlpha(float _alpha) {
		SetColor(new Color(color.r, color.g, color.b, _alpha));
	}

	public void SetSortingOrder(int _sortingOrder) {
		EnsureSprite();
		lineSprite.sortingOrder = _sortingOrder;
	}

	public void SetSourceSprite(Sprite _sprite) {
		EnsureSprite();
		if (_sprite != null) {
			lineSprite.sprite = _sprite;
		}
		UpdateSpriteTransform();
	}

	/// <summary>
	/// Swaps in the white gradient, so the line fades out toward EndPos like a street drawn to fade
	/// to its end.
	/// </summary>
	public void MakeSpriteFadeOutSprite() {
		SetSourceSprite(Resources.Load<Sprite>(SPRITE_PATH_FADE_OUT));
	}

	#endregion

	private void UpdateSpriteTransform() {
		EnsureSprite();

		Vector2 midPos = Vector2.Lerp(startPos, endPos, 0.5f);
		lineSprite.transform.localPosition = new Vector3(midPos.x, midPos.y, lineSprite.transform.localPosition.z);
		lineSprite.transform.localEulerAngles = new Vector3(0f, 0f, Angle);
		GameUtils.SizeSprite(lineSprite, Length, thickness, false);
	}
}
