/*
 * One draggable end of a LevelLinkView. A Vectrosity circle outline follows the object's transform
 * and appears only while the mouse is over it. A click on a hovered circle asks MapEditor to
 * select the parent link when none is selected; while dragging, the circle follows MapEditor's
 * drag position and redraws its link's line. GetPosRelativeToMyLevelData converts the position
 * back into an offset from the owning level, the inverse of LevelLinkView's placement.
 */
using Vectrosity;
using UnityEngine;

public class LevelLinkViewConnectionCircle : MonoBehaviour
{
	private const float circleRadius = 50f;

	private Vectrosity.VectorLine circleLine;

	private bool isDraggingMe = false;
	private bool isMouseOverMe = false;
	private Vector3 mouseClickOffset = Vector3.zero;

	private LevelData myLevelDataRef;
	private LevelLinkView levelLinkViewRef;
	private MapEditor mapEditorRef;

	/// ------------------------------------------------
	/// Get
	/// ------------------------------------------------
	public Vector2 GetPosRelativeToMyLevelData()
	{
		Vector3 v = transform.localPosition;
		// Example: a circle at (120, 40) on a level at (100, 0) yields the offset (20, 40).
		return new Vector2(v.x - myLevelDataRef.AbsolutePos.x, v.y - myLevelDataRef.AbsolutePos.y);
	}

	public bool IsDraggingMe
	{
		get { return isDraggingMe; }
	}

	private bool IsMouseOverMe
	{
		get { return isMouseOverMe; }
		set
		{
			isMouseOverMe = value;
			UpdateCircleLine();
		}
	}

	/// ------------------------------------------------
	/// Initializing
	/// ------------------------------------------------
	public void Initialize(MapEditor _mapEditorRef, LevelLinkView _levelLinkViewRef, LevelData _myLevelDataRef)
	{
		mapEditorRef = _mapEditorRef;
		levelLinkViewRef = _levelLinkViewRef;
		myLevelDataRef = _myLevelDataRef;

		CircleCollider2D col = GetComponent<CircleCollider2D>();
		col.radius = 100f;

		// The outline uses nine points, drawn in 3D relative to this transform, so it moves with
		// the circle without being redrawn.
		circleLine = new Vectrosity.VectorLine("LevelLinkConnectionCircle", new Vector3[9], null, 1f, Vectrosity.LineType.Continuous);
		circleLine.MakeCircle(Vector3.zero, circleRadius);

		circleLine.drawTransform = transform;
		circleLine.Draw3DAuto();

		// The collider radius is set to 100 and then disabled here.
		col.enabled = false;

		StopDraggingMe();
		IsMouseOverMe = false;
	}

	/// ------------------------------------------------
	/// Updating
	/// ------------------------------------------------
	private void UpdateCircleLine()
	{
		// Outline visibility depends only on hover; hovering redraws it at radius 65 in orange
		// with width 2.
		if (isMouseOverMe)
		{
			circleLine.active = true;
			circleLine.color = new Color(1f, 0.8f, 0.2f);
			circleLine.lineWidth = 2f;
			circleLine.MakeCircle(Vector3.zero, 65f);
		}
		else
		{
			circleLine.active = false;
		}
	}

	private void Update()
	{
		if (isMouseOverMe)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Only one link can be selected at a time; clicks are ignored while another
				// selection is active.
				if (mapEditorRef.LevelLinkViewSelected == null)
				{
					mapEditorRef.SetLevelLinkViewSelected(levelLinkViewRef, this);
				}
			}
		}

		if (isDraggingMe)
		{
			transform.localPosition = mapEditorRef.MousePosWorldDragging(mouseClickOffset);

			levelLinkViewRef.UpdateLinkLine();
		}
	}

	/// ------------------------------------------------
	/// Misc
	/// ------------------------------------------------

	public void StartDraggingMe()
	{
		isDraggingMe = true;
		// Keeps the gap between the circle and the cursor at grab time, so the circle does not
		// jump to the cursor.
		mouseClickOffset = transform.localPosition - GameManagers.Instance.InputManager.MousePosRelative;

		UpdateCircleLine();
	}

	public void StopDraggingMe()
	{
		isDraggingMe = false;

		UpdateCircleLine();
	}

	/// ------------------------------------------------
	/// Mouse/key input
	/// ------------------------------------------------
	private void OnMouseEnter()
	{
		IsMouseOverMe = true;
	}

	private void OnMouseExit()
	{
		IsMouseOverMe = false;
	}

	/// ------------------------------------------------
	/// End life
	/// ------------------------------------------------
	private void OnDestroy()
	{
		DestroyCircleLine();
	}

	private void DestroyCircleLine()
	{
		// The null check and reset prevent a second destroy of the same line.
		if (this.circleLine != null)
		{
			VectorLine.Destroy(ref this.circleLine);
			this.circleLine = null;
		}
	}
}
