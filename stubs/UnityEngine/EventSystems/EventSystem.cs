// Stand-in for the Unity engine's EventSystem with its standalone input module folded in: the selected UI object, and each frame Submit, Cancel and
// navigation moves (an arrow or the Horizontal/Vertical axis pushed past its dead zone) sent to it, unless it is a focused InputField; the left
// mouse button's press and release sent to the topmost UI object under the mouse; also a pointer click on a named object for the host.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private const float MOVE_DEAD_ZONE = 0.5f;

		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		[SerializeField] private GameObject m_FirstSelected;

		[SerializeField] private bool m_sendNavigationEvents = true;

		private GameObject m_CurrentSelected;

		private bool m_SelectionGuard;

		private Vector2 m_LastMoveAxis;

		private PointerEventData m_MousePress;

		public static EventSystem current
		{
			get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			base.Start();
			if (m_CurrentSelected == null && m_FirstSelected != null)
			{
				SetSelectedGameObject(m_FirstSelected);
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}

			m_SelectionGuard = true;
			if (selected == m_CurrentSelected)
			{
				m_SelectionGuard = false;
				return;
			}

			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		protected virtual void Update()
		{
			if (current != this)
			{
				return;
			}

			Vector2 moveAxis = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
			bool moved = MovePressed(moveAxis.x, m_LastMoveAxis.x) || MovePressed(moveAxis.y, m_LastMoveAxis.y);
			m_LastMoveAxis = moveAxis;

			ProcessMouse();

			// As in Unity, a selected InputField that has the focus uses up the frame's update event: no move, Submit or Cancel is sent.
			UnityEngine.UI.InputField field = m_CurrentSelected != null ? m_CurrentSelected.GetComponent<UnityEngine.UI.InputField>() : null;
			if (!m_sendNavigationEvents || m_CurrentSelected == null || (field != null && field.isFocused))
			{
				return;
			}

			if (moved)
			{
				SendMoveEvent(moveAxis);
			}

			BaseEventData data = new BaseEventData(this);
			if (Input.GetButtonDown("Submit"))
			{
				ExecuteEvents.Execute(m_CurrentSelected, data, ExecuteEvents.submitHandler);
			}
			if (Input.GetButtonDown("Cancel"))
			{
				ExecuteEvents.Execute(m_CurrentSelected, data, ExecuteEvents.cancelHandler);
			}
		}

		// An axis counts as pressed on the frame it passes the dead zone (as a button's down edge), in either direction.
		private static bool MovePressed(float _now, float _before)
		{
			return Mathf.Abs(_now) >= MOVE_DEAD_ZONE && (Mathf.Abs(_before) < MOVE_DEAD_ZONE || Mathf.Sign(_now) != Mathf.Sign(_before));
		}

		private void SendMoveEvent(Vector2 _moveAxis)
		{
			AxisEventData axisData = new AxisEventData(this);
			axisData.moveVector = _moveAxis;
			if (Mathf.Abs(_moveAxis.x) > Mathf.Abs(_moveAxis.y))
			{
				axisData.moveDir = _moveAxis.x > 0 ? MoveDirection.Right : MoveDirection.Left;
			}
			else
			{
				axisData.moveDir = _moveAxis.y > 0 ? MoveDirection.Up : MoveDirection.Down;
			}
			ExecuteEvents.Execute(m_CurrentSelected, axisData, ExecuteEvents.moveHandler);
		}

		// Stand-in only, for the host's `button NAME` command: a left-button pointer press and release on the object, as the input module sends them
		// (down and up to the first handler up the hierarchy, then click to the one that took the press). Nothing happens when the object is inactive
		// or a parent CanvasGroup blocks raycasts. Returns whether some handler took the click.
		public static bool ClickAsPointer(GameObject _target)
		{
			if (_target == null || !_target.activeInHierarchy || !CanvasGroupsAllowRaycasts(_target.transform))
			{
				return false;
			}
			return Release(Press(_target), _target);
		}

		// The left mouse button: pressed on the topmost UI object under the mouse, released (and clicked when released over the same handler) wherever it is then.
		private void ProcessMouse()
		{
			if (Input.GetMouseButtonDown(0))
			{
				GameObject target = RaycastTopmost(Input.mousePosition);
				m_MousePress = target != null ? Press(target) : null;
			}
			if (Input.GetMouseButtonUp(0) && m_MousePress != null)
			{
				PointerEventData pointer = m_MousePress;
				m_MousePress = null;
				pointer.position = Input.mousePosition;
				Release(pointer, RaycastTopmost(Input.mousePosition));
			}
		}

		// Down to the first handler up the hierarchy; the press goes to it, or else to the click handler.
		private static PointerEventData Press(GameObject _target)
		{
			PointerEventData pointer = new PointerEventData(current);
			pointer.button = PointerEventData.InputButton.Left;
			pointer.position = Input.mousePosition;
			GameObject pressHandler = ExecuteEvents.ExecuteHierarchy(_target, pointer, ExecuteEvents.pointerDownHandler);
			pointer.pointerPress = pressHandler != null ? pressHandler : ExecuteEvents.GetEventHandler<IPointerClickHandler>(_target);
			return pointer;
		}

		// Up to the object that took the press, then click when the object under the pointer has that same click handler.
		private static bool Release(PointerEventData _pointer, GameObject _target)
		{
			ExecuteEvents.Execute(_pointer.pointerPress, _pointer, ExecuteEvents.pointerUpHandler);
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(_target);
			if (clickHandler == null || clickHandler != _pointer.pointerPress)
			{
				return false;
			}
			return ExecuteEvents.Execute(clickHandler, _pointer, ExecuteEvents.pointerClickHandler);
		}

		// The last-drawn (latest in hierarchy order) active raycast-target Graphic under the screen point, on a canvas whose GraphicRaycaster is
		// enabled; a canvas is a screen-space root whose local origin is the screen's centre, one unit a pixel, unless its Canvas renders in world space,
		// where the main camera shows the screen point.
		private static GameObject RaycastTopmost(Vector2 _screen)
		{
			GameObject hit = null;
			foreach (UnityEngine.UI.GraphicRaycaster raycaster in Object.FindObjectsOfType<UnityEngine.UI.GraphicRaycaster>())
			{
				if (raycaster.isActiveAndEnabled)
				{
					Transform canvas = raycaster.transform;
					Canvas c = raycaster.GetComponent<Canvas>();
					Vector3 world = c != null && c.renderMode == RenderMode.WorldSpace && Camera.main != null ? Camera.main.ScreenToWorldPoint(_screen)
						: canvas.TransformPoint(new Vector3(_screen.x - Screen.width / 2f, _screen.y - Screen.height / 2f, 0f));
					Raycast(canvas, world, ref hit);
				}
			}
			return hit;
		}

		private static void Raycast(Transform _t, Vector3 _world, ref GameObject _hit)
		{
			if (!_t.gameObject.activeInHierarchy)
			{
				return;
			}
			UnityEngine.UI.Graphic graphic = _t.GetComponent<UnityEngine.UI.Graphic>();
			RectTransform rt = _t as RectTransform;
			if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && rt != null
				&& rt.rect.Contains(rt.InverseTransformPoint(_world)) && CanvasGroupsAllowRaycasts(_t))
			{
				_hit = _t.gameObject;
			}
			for (int i = 0; i < _t.childCount; i++)
			{
				Raycast(_t.GetChild(i), _world, ref _hit);
			}
		}

		private static bool CanvasGroupsAllowRaycasts(Transform _transform)
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.blocksRaycasts)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						return true;
					}
				}
			}
			return true;
		}
	}
}
