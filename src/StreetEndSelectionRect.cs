/*
 * Draws a rubber-band rectangle in the editor and, on release, starts dragging every
 * PropExtraHandle whose local position lies inside it. Mouse input is polled each frame in Update
 * and routed to handlers that start, resize and end the selection. Dragging only begins when the
 * press is not over a PropHandle. Changing the current level through EventManager ends an active
 * selection and supplies the level offset used to place the sprite.
 */
using UnityEngine;

public class StreetEndSelectionRect : MonoBehaviour
{
	[SerializeField] private SpriteRenderer sr_body;

	private Rect r_selection;

	private bool isSelecting = false;

	private Vector2 mousePosLocalDown;
	private Vector2 pmousePosLocal;

	private Level currentLevelRef = null;
	

	/// <summary>
	/// Dragging can only begin when we aren't over other things.
	/// </summary>
	private bool CanBeginDragging()
	{
		PropHandle propHandle = null;
		// A zero-direction raycast tests only the point under the cursor, and only the first
		// collider found is checked.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if (hit.collider != null)
		{
			propHandle = hit.collider.GetComponent<PropHandle>();
		}
		bool isOverPropHandle = propHandle != null;
		return !isOverPropHandle;
	}

	private Vector2 mousePosLocal
	{
		get { return GameManagers.Instance.InputManager.MousePosRelative; }
	}

	/// ------------------------------------------------------
	/// Lifecycle
	/// ------------------------------------------------------
	private void Start()
	{
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
	}
	
	private void OnDestroy()
	{
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;

		currentLevelRef = null;
	}
	
	/// ------------------------------------------------------
	/// Selecting
	/// ------------------------------------------------------
	private void StartSelecting()
	{
		isSelecting = true;
		sr_body.enabled = true;

		r_selection = new Rect(mousePosLocal, Vector2.zero);
		UpdateSelectionRect();
	}

	private void StopSelecting()
	{
		isSelecting = false;
		sr_body.enabled = false;

		SelectPropExtraHandlesInRect();
	}

	private void SelectPropExtraHandlesInRect()
	{
		// Every PropExtraHandle in the scene is searched, not only those of the current level.
		PropExtraHandle[] allPropExtraHandles = FindObjectsOfType<PropExtraHandle>();

		for (int i = 0; i < allPropExtraHandles.Length; ++i)
		{
			PropExtraHandle h = allPropExtraHandles[i];
			if (r_selection.Contains(h.transform.localPosition))
			{
				h.StartDraggingMeFromSelectionRect();
			}
		}
	}
	
	/// ------------------------------------------------------
	/// Callbacks
	/// ------------------------------------------------------
	private void OnSetCurrentLevel(Level _level)
	{
		this.currentLevelRef = _level;

		// A level change during a drag ends the selection at once, selecting handles inside the
		// rectangle as it stood.
		if (isSelecting)
		{
			StopSelecting();
		}
	}

	private void OnMouseDown()
	{
		mousePosLocalDown = mousePosLocal;

		bool canDrag = CanBeginDragging();

		if (canDrag)
		{
			StartSelecting();
		}
	}

	private void OnMouseUp()
	{
		if (isSelecting)
		{
			StopSelecting();
		}
	}

	private void OnMouseDragged()
	{
		if (isSelecting)
		{
			UpdateSelectionRect();
		}
	}

	private void Update()
	{
		RegisterMouseInput();

		// Recorded after the input handling, so the drag test compares against the previous
		// frame's mouse position.
		pmousePosLocal = mousePosLocal;
	}

	private void RegisterMouseInput()
	{
		if (Input.GetMouseButtonDown(0))
		{
			OnMouseDown();
		}
		else if (Input.GetMouseButtonUp(0))
		{
			OnMouseUp();
		}
		else
		{
			if (Input.GetMouseButton(0))
			{
				if (mousePosLocal != pmousePosLocal)
				{
					OnMouseDragged();
				}
			}
		}
	}
	
	/// ------------------------------------------------------
	/// Updates
	/// ------------------------------------------------------
	private void UpdateSelectionRect()
	{
		// Without a current level, the rectangle and sprite are left unchanged.
		if (currentLevelRef == null)
		{
			return;
		}

		r_selection.position = mousePosLocalDown;
		r_selection.size = mousePosLocal - mousePosLocalDown;

		// Dragging up or left gives a negative size, which is normalized: down at (10,10) and now
		// at (4,20) gives size (-6,10), which becomes position (4,10) and width 6.
		if (r_selection.width < 0f)
		{
			r_selection.position += new Vector2(r_selection.width, 0f);
			r_selection.width *= -1f;
		}

		if (r_selection.height < 0f)
		{
			r_selection.position += new Vector2(0f, r_selection.height);
			r_selection.height *= -1f;
		}

		// Rectangle coordinates are offset by the level position and scaled by 0.05 into this
		// object's local space; the sprite size uses the same factor.
		transform.localPosition = (r_selection.center + currentLevelRef.AbsolutePos) * 0.05f;

		GameUtils.SizeSprite(sr_body, r_selection.size.x * 0.05f, r_selection.size.y * 0.05f, false);
	}
}
