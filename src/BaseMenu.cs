/*
 * Runs a menu backed by a CanvasGroup. Opening and closing switch raycast blocking and raise the
 * opened and closed events, but only when the state actually changes. A close waits for a
 * countdown in unscaled time before the object is deactivated. While the menu is open, Update
 * polls the input manager after a short grace period, moves the selection along the Selectable
 * navigation links, and submits or cancels. On non-mobile platforms it also keeps focus on one of
 * the menu's own child Selectables. Derived classes hook in through the virtual selection, submit,
 * cancel and default-selection methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class BaseMenu : MonoBehaviour
{
	/// <summary>
	/// A stick must pass this on either axis to count as a press. A diagonal like (0.7, 0.7) passes
	/// on neither axis, so it moves nothing.
	/// </summary>
	private const float MIN_INPUT_THRESHOLD = 0.8f;

	public delegate void NoParamAction();
	public event NoParamAction OpenedEvent;
	public event NoParamAction ClosedEvent;

	private CanvasGroup canvasGroup;

	/// <summary>
	/// Filled from the children in Awake. It is used for ownership checks, and its first entry is
	/// the default selection.
	/// </summary>
	protected List<Selectable> allSelectables;

	protected bool isOpen; // Is the menu open?

	/// <summary>
	/// Unscaled seconds since Open. Close sets it to -1, so input stays ignored until the next
	/// Open.
	/// </summary>
	private float timeSinceOpened;

	/// <summary>
	/// The last selection that belonged to this menu. It is restored on Open and whenever focus
	/// leaves the menu.
	/// </summary>
	private GameObject mostRecentlySelectedGO;

	private readonly bool alwaysHaveSomethingSelected = !PlatformManager.IsPlatformMobile();

	/// <summary>
	/// Seconds that Close waits before FinishClosing deactivates the object. Derived classes can
	/// change it to match their own closing visuals.
	/// </summary>
	protected float estimatedClosingAnimationDuration = 1;

	/// <summary>
	/// Repeat cooldown for a held stick; a negative value means ready. Each move sets it to 0.2,
	/// and letting the stick fall below the threshold sets it back to -1, so pressing again moves
	/// at once.
	/// </summary>
	float timeUntilCanAcceptInput = -1;

	/// <summary>
	/// Counts down to FinishClosing; a negative value means no close is pending.
	/// </summary>
	float timeUntilFinishClosing = -1;

	public bool IsOpen { get { return isOpen; } }

	private EventSystem currentEventSystem { get { return EventSystem.current; } }

	public GameObject CurrentlySelectedGameObject() // Want this public because derived classes can apply custom behaviors when the selection changes
	{
		if (currentEventSystem == null)
		{
			return null;
		}

		return currentEventSystem.currentSelectedGameObject;
	}

	/// <summary>
	/// Compares GameObjects one by one, so the cost grows with the number of child Selectables. It
	/// runs every frame through KeepMostRecentGOSelectedSelected.
	/// </summary>
	private bool IsGOOneOfMySelectables(GameObject go)
	{
		foreach (Selectable selectable in allSelectables)
		{
			if (selectable.gameObject == go)
			{
				return true;
			}
		}
		return false;
	}

	protected float MasterAlpha
	{
		get { return canvasGroup.alpha; }
		set { canvasGroup.alpha = value; }
	}

	/// <summary>
	/// Events fire only on a real change. Because isOpen starts false, the CloseImmediately called
	/// from Awake raises no ClosedEvent.
	/// </summary>
	private void SetIsOpen(bool _isOpen)
	{
		if (isOpen != _isOpen)
		{
			isOpen = _isOpen;
			if (isOpen)
			{
				if (OpenedEvent != null)
				{
					OpenedEvent.Invoke();
				}
			}
			else
			{
				if (ClosedEvent != null)
				{
					ClosedEvent.Invoke();
				}
			}
		}
	}

	protected virtual void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			Debug.LogError("YO! Here's a menu WITHOUT a CanvasGroup. Add a CanvasGroup to it! " + gameObject.name);
		}

		// The list must exist before a default selection can be picked from it. CloseImmediately
		// then deactivates the object, so the menu stays hidden until Open.
		ResetAllSelectablesList();
		ResetMostRecentlySelectedGO();

		CloseImmediately();
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void ResetAllSelectablesList()
	{
		allSelectables = new List<Selectable>(GetComponentsInChildren<Selectable>());
	}

	protected void SetSelectedGameObject(GameObject go)
	{
		currentEventSystem.SetSelectedGameObject(go);
		// Selecting null or an object outside this menu still changes the EventSystem selection.
		// It leaves mostRecentlySelectedGO alone, so that object can be restored later.
		if (IsGOOneOfMySelectables(go))
		{
			mostRecentlySelectedGO = go;
		}
		OnSetSelectedGameObject(go);
	}

	protected virtual void OnSetSelectedGameObject(GameObject selectedGO)
	{
	}

	protected virtual GameObject GetDefaultSelectedGameObject()
	{
		if (allSelectables.Count > 0)
		{
			return allSelectables[0].gameObject;
		}
		return null;
	}

	public virtual void ResetMostRecentlySelectedGO()
	{
		mostRecentlySelectedGO = GetDefaultSelectedGameObject();
		if (gameObject.activeInHierarchy && alwaysHaveSomethingSelected)
		{
			SetSelectedGameObject(mostRecentlySelectedGO);
		}
	}

	public virtual void Open()
	{
		SetIsOpen(true);
		// Zero restarts the input grace period, and -1 cancels any delayed finish left over from
		// an earlier Close.
		timeSinceOpened = 0;
		timeUntilFinishClosing = -1f;

		gameObject.SetActive(true);

		// Select our selected object
		if (currentEventSystem != null && alwaysHaveSomethingSelected)
		{
			SetSelectedGameObject(null); // reset first to avoid some highlight conflict issues
			SetSelectedGameObject(mostRecentlySelectedGO);
		}

		// Make our buttons clickin'-able
		canvasGroup.blocksRaycasts = true;
	}

	public virtual void Close(bool isSucceededByAnotherMenu)
	{
		SetIsOpen(false);
		timeSinceOpened = -1;
		// The object stays active for this many seconds; Update then calls FinishClosing.
		timeUntilFinishClosing = estimatedClosingAnimationDuration;

		// Don't let our buttons get clicked!
		canvasGroup.blocksRaycasts = false;
	}

	/// <summary>
	/// Runs the full virtual Close, including derived behaviour and the event, then clears the
	/// delay and deactivates straight away.
	/// </summary>
	public void CloseImmediately()
	{
		Close(false);
		timeUntilFinishClosing = -1; // overwrite what was set by the base.Close
		gameObject.SetActive(false);
	}

	protected virtual void FinishClosing()
	{
		CloseImmediately();
	}

	protected virtual void Update()
	{
		// An inactive menu skips everything, including the closing countdown.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		CountdownTimeUntilFinishClosing();
		CountdownTimeUntilCanAcceptInput();

		if (isOpen)
		{
			// timeSinceOpened is increased after this check, so input is first read on the frame
			// after the total passes 0.1.
			if (timeSinceOpened > 0.1f) // waiting a bit to avoid inputs you just triggered when the menu opens
			{
				RegisterInput();
			}

			timeSinceOpened += Time.unscaledDeltaTime;

			if (alwaysHaveSomethingSelected)
			{
				KeepMostRecentGOSelectedSelected();
			}
		}
	}

	private void CountdownTimeUntilFinishClosing()
	{
		if (timeUntilFinishClosing >= 0)
		{
			timeUntilFinishClosing -= Time.unscaledDeltaTime;
			if (timeUntilFinishClosing <= 0)
			{
				FinishClosing();
			}
		}
	}

	private void CountdownTimeUntilCanAcceptInput()
	{
		timeUntilCanAcceptInput -= Time.unscaledDeltaTime;
	}

	private void RegisterInput()
	{
		Vector2 dirRaw = GameManagers.Instance.InputManager.MovementAxis;
		// Example at 60 fps with the stick held right at 1.0: the first frame moves and sets a 0.2
		// s cooldown, so the selection moves again about every 12 frames.
		if (Mathf.Abs(dirRaw.x) > MIN_INPUT_THRESHOLD || Mathf.Abs(dirRaw.y) > MIN_INPUT_THRESHOLD)
		{
			if (timeUntilCanAcceptInput <= 0)
			{
				ChangeSelectableSelectedFromInput(dirRaw);
			}
		}
		else
		{
			timeUntilCanAcceptInput = -1;
		}

		// Submit and cancel come after movement in the same frame, and submit wins if both are
		// pressed.
		if (GameManagers.Instance.InputManager.GetButtonDown_Submit())
		{
			SubmitCurrentlySelectedGO();
		}
		else if (GameManagers.Instance.InputManager.GetButtonDown_Cancel())
		{
			Cancel();
		}
	}

	/// <summary>
	/// The Vector2 becomes a Vector3 implicitly. The vertical axis is checked first, so a stick at
	/// (0.9, -0.9) moves down, not right.
	/// </summary>
	private void ChangeSelectableSelectedFromInput(Vector3 dir)
	{
		if (CurrentlySelectedGameObject() == null)
		{
			return;
		}

		// GetComponentInChildren checks the selected object itself before its children.
		Selectable selectedSelectable = CurrentlySelectedGameObject().GetComponentInChildren<Selectable>();
		if (selectedSelectable == null)
		{
			return;
		}

		Selectable nextSelectable = null;

		if (dir.y < -MIN_INPUT_THRESHOLD)
		{
			// Down
			nextSelectable = selectedSelectable.FindSelectableOnDown();
		}
		else if (dir.y > MIN_INPUT_THRESHOLD)
		{
			// Up
			nextSelectable = selectedSelectable.FindSelectableOnUp();
		}
		else if (dir.x < -MIN_INPUT_THRESHOLD)
		{
			// Left
			nextSelectable = selectedSelectable.FindSelectableOnLeft();
		}
		else if (dir.x > MIN_INPUT_THRESHOLD)
		{
			// Right
			nextSelectable = selectedSelectable.FindSelectableOnRight();
		}

		// The cooldown starts only when a neighbour was found, so pushing toward an edge tries
		// again every frame.
		if (nextSelectable != null)
		{
			timeUntilCanAcceptInput = 0.2f;
			SetSelectedGameObject(nextSelectable.gameObject);
		}
	}

	protected virtual void SubmitCurrentlySelectedGO()
	{
		GameObject currGO = CurrentlySelectedGameObject();
		if (currGO != null)
		{
			PointerEventData pointer = new PointerEventData(EventSystem.current);
			// Sends the submit event through ExecuteEvents with a new PointerEventData, so the
			// object's own submit handlers run first. Derived classes are notified only after
			// that.
			ExecuteEvents.Execute(currGO, pointer, ExecuteEvents.submitHandler);

			OnSubmittedCurrentlySelectedGO(currGO);
		}
	}

	protected virtual void Cancel()
	{
	}

	protected virtual void OnSubmittedCurrentlySelectedGO(GameObject submittedGO)
	{
	}

	private void KeepMostRecentGOSelectedSelected()
	{
		// When nothing or a foreign object is selected, the most recent selection is restored
		// every frame. That includes setting null if the menu has no Selectables.
		bool ownsCurSelectedGo = IsGOOneOfMySelectables(CurrentlySelectedGameObject());
		if (CurrentlySelectedGameObject() == null || !ownsCurSelectedGo)
		{
			SetSelectedGameObject(mostRecentlySelectedGO);
		}
	}

	/// <summary>
	/// Derived classes call this per frame; the base class does not. The step is the gap divided by
	/// 12 when opening or by 2 when closing, scaled by the frame factor, which is capped at 1. From
	/// 0 with a factor of 1, the first opening step reaches about 0.083. Within 0.01 of the target,
	/// the alpha snaps to it.
	/// </summary>
	protected void UpdateMasterAlpha()
	{
		float framesTimeScale = Mathf.Min(1, Time.unscaledDeltaTime * GameVisualProperties.WorldTimeScale);

		float targetAlpha = isOpen ? 1 : 0;
		if (MasterAlpha != targetAlpha)
		{
			float animationLength = isOpen ? 12 : 2;
			MasterAlpha += (targetAlpha - MasterAlpha) / animationLength * framesTimeScale;
			if (Mathf.Abs(MasterAlpha - targetAlpha) < 0.01f)
			{
				// Snap!
				MasterAlpha = targetAlpha;
			}
		}
	}
}
