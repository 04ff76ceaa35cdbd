/*
 * Base editor handle: a ring sprite that highlights when the mouse comes near and follows the
 * mouse while dragged. Each frame Update first resolves hover and left-button press or release,
 * then moves the handle if a drag is active. Hover, drag state and the virtual colour hooks decide
 * the ring colour, each colour update raises OnColorChanged, and each change of position raises
 * OnMyPositionChanged. Initialize must run before the first Update, since it fetches the sprite
 * renderer that colour updates write to. Subclasses override radii, selectability, colours and
 * drag start.
 */
using UnityEngine;

public class PropHandle : MonoBehaviour
{
    
	public delegate void ColorChangedAction(Color color, bool isDefaultColor);
	public event ColorChangedAction OnColorChanged;

	public delegate void PositionChangedAction(Vector3 handlePos);
	public event PositionChangedAction OnMyPositionChanged;
	
	/// <summary>
	/// When false, or while left Control is held during a drag, positions are only rounded to whole
	/// units.
	/// </summary>
	protected bool doSnapToGrid;

	protected SpriteRenderer spriteRenderer;

	protected bool isMouseOverMe;
	protected bool isDraggingMe;
	private Color defaultColor;

	/// <summary>
	/// Handle position minus mouse position at drag start, so the grab point stays under the
	/// cursor: a handle at (100, 0) grabbed at (105, 2) keeps offset (-5, -2).
	/// </summary>
	protected Vector3 mouseClickOffset;
	
	protected Color colorFullHighlightSelect = new HSBColor(0.3f, 1f, 1f).ToColor();

	protected Color colorHalfHighlightSelect = new HSBColor(0.3f, 0.64f, 1f).ToColor();
	protected Color colorHighlightDelete = new HSBColor(0.02f, 1f, 0.9f).ToColor();
	
	protected virtual float clickRadius
    {
        get { return 16f; }
    }
    
	
	protected virtual float displayRadius{
        get { return 15f; }
    }
    
	
	protected virtual bool shouldBeFullHighlight()
	{
		return isDraggingMe;
	}
	
	bool shouldBeHalfHighlight()
	{
		return isMouseOverMe;
	}
	
	protected virtual bool CanSelectMe()
	{
		return true;
	}

	protected virtual Color GetColorFullHighlight()
    {
		return colorFullHighlightSelect;
    }
	
	protected virtual Color GetColorHalfHighlight()
    {
		return colorHalfHighlightSelect;
    }

	public void Initialize(bool _doSnapToGrid)
	{
		doSnapToGrid = _doSnapToGrid;

		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite.name = "whiteRing32.png";
		GameUtils.SizeSprite(spriteRenderer, displayRadius, displayRadius);

		defaultColor = Colors.GetStreetColorDefault(Colors.GetBGTheme(GameManagers.Instance.DataManager.WorldIndexOnLoadGameScene));
		// Default colour is the world's street colour at 70% opacity; any colour equal to it is
		// reported as default to OnColorChanged listeners.
		defaultColor.a = 0.7f;

		CircleCollider2D handleCollider = GetComponent<CircleCollider2D>();
		// Collider radius is the click radius scaled by 0.05, so 16 gives 0.8; hover itself is
		// decided by the distance test in UpdateMouseOverAndDown.
		handleCollider.radius = clickRadius * 0.05f;

		UpdateMyColor();
	}

	protected void UpdateMyColor()
	{
		// Dragging outranks hover, which outranks the default colour.
		if (shouldBeFullHighlight())
        {
			spriteRenderer.color = GetColorFullHighlight();
        }
		else if (shouldBeHalfHighlight())
        {
			spriteRenderer.color = GetColorHalfHighlight();
        }
        else
        {
			spriteRenderer.color = defaultColor;
        }

        if (OnColorChanged != null)
        {
			OnColorChanged(spriteRenderer.color, spriteRenderer.color == defaultColor);
		}
	}
	
	void SetIsMouseOverMe(bool _isMouseOverMe)
	{
		isMouseOverMe = _isMouseOverMe;
		UpdateMyColor();
	}
	
	void SetIsDraggingMe(bool _isDraggingMe)
	{
		isDraggingMe = _isDraggingMe;
		UpdateMyColor();
	}
	
	void OnMouseEnterMe()
	{
		SetIsMouseOverMe(true);

		// Hovering grows the ring by 30%, from 15 to 19.5 units for the base handle; leaving
		// restores the normal size.
		GameUtils.SizeSprite(spriteRenderer, displayRadius * 1.3f, displayRadius * 1.3f);
	}
	
	void OnMouseExitMe()
	{
		SetIsMouseOverMe(false);

		GameUtils.SizeSprite(spriteRenderer, displayRadius, displayRadius);
	}

	protected virtual void OnMouseDownMe()
	{
		StartDraggingMe();
	}
	
	void OnMouseUpMe()
	{
		StopDraggingMe();
	}
	
	protected virtual void StartDraggingMe()
	{
		SetIsDraggingMe(true);
		mouseClickOffset = transform.localPosition - GameManagers.Instance.InputManager.MousePosRelative;
	}
	
	protected virtual void StopDraggingMe()
	{
		SetIsDraggingMe(false);
	}
	
	protected virtual void UpdateMouseOverAndDown()
	{
		Vector3 mousePos = GameManagers.Instance.InputManager.MousePosRelative;
		// Hover is a plain distance test in local space against clickRadius, within 16 units for
		// the base handle.
		bool isCloseEnoughToMouse = Vector3.Distance(mousePos, transform.localPosition) < clickRadius;
		

		if (isMouseOverMe && !isCloseEnoughToMouse)
		{
			OnMouseExitMe();
		}
		else if (!isMouseOverMe && isCloseEnoughToMouse && CanSelectMe())
		{
			OnMouseEnterMe();
		}

		// A drag starts only on the press frame with the mouse already over a selectable handle;
		// the release ends it wherever the mouse is.
		if (!isDraggingMe && Input.GetMouseButtonDown(0) && isMouseOverMe && CanSelectMe())
		{
			OnMouseDownMe();
		}
		else if (isDraggingMe && Input.GetMouseButtonUp(0))
		{
			OnMouseUpMe();
		}
	}

	void Update()
	{
		UpdateMouseOverAndDown();
		UpdatePosition();
		
	}

	protected virtual void UpdatePosition()
    {
        if (isDraggingMe)
        {
			SetPositionAtMouse();
        }
    }

    protected void SetPositionAtMouse()
	{
		
		Vector3 mousePos = GameManagers.Instance.InputManager.MousePosRelative;
		Vector3 newPos = mousePos + mouseClickOffset;

		bool isLockedOnAddition = Input.GetKey(KeyCode.LeftControl);
		if (doSnapToGrid && !isLockedOnAddition) newPos = GameMathUtils.SnapVector3ToGrid(newPos);
		newPos = GameMathUtils.RoundVector3ToInts(newPos);

		// The event fires only when the rounded position really differs, so a still mouse raises
		// nothing.
		if (transform.localPosition != newPos)
		{
			transform.localPosition = newPos;
			OnMyPositionChanged(transform.localPosition);
		}
		
	}
	
}
