// Stand-in for the Unity engine's EventSystem with its standalone input module folded in: the selected UI object, and each frame Submit, Cancel and
// navigation moves (an arrow or the Horizontal/Vertical axis pushed past its dead zone) sent to it; also a pointer click on a named object for the host.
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

			if (!m_sendNavigationEvents || m_CurrentSelected == null)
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

			PointerEventData pointer = new PointerEventData(current);
			pointer.button = PointerEventData.InputButton.Left;
			pointer.position = Input.mousePosition;

			GameObject pressHandler = ExecuteEvents.ExecuteHierarchy(_target, pointer, ExecuteEvents.pointerDownHandler);
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(_target);
			pointer.pointerPress = pressHandler != null ? pressHandler : clickHandler;

			ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
			if (clickHandler == null || clickHandler != pointer.pointerPress)
			{
				return false;
			}
			return ExecuteEvents.Execute(clickHandler, pointer, ExecuteEvents.pointerClickHandler);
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
