/*
 * Ties a handle to one Prop and to the edit-mode controller's single selection. It highlights
 * fully while selected, uses the delete colour in click mode 1, and in that mode deletes its prop
 * on click instead of dragging. Handles are selectable only while no prop is selected, and when
 * not dragged the handle tracks its prop's position.
 */
using UnityEngine;

public class PropMainHandle : PropHandle
{

	private Prop myProp;
	
	private bool isSelected;

	protected override bool shouldBeFullHighlight()
	{
		return base.shouldBeFullHighlight() || isSelected;
	}

    EditModeController editModeController { get { return GameManagers.Instance.DataManager.editModeControllerRef; } }
	
	protected override bool CanSelectMe()
    {
		return editModeController.PropSelected == null;
    }

    protected override Color GetColorFullHighlight()
    {
        if (editModeController.ClickMode == 1) return colorHighlightDelete;

        return colorFullHighlightSelect;
    }
	
	protected override Color GetColorHalfHighlight()
    {
        if (editModeController.ClickMode == 1) return colorHighlightDelete;

		return colorHalfHighlightSelect;
    }
	
	public void Initialize(Prop _myProp, bool _doSnapToGrid)
	{
		myProp = _myProp;
		Initialize(_doSnapToGrid);
	}
	
	
	void SetIsSelected(bool _isSelected)
	{
		isSelected = _isSelected;
		UpdateMyColor();
	}

	protected override void UpdateMouseOverAndDown()
	{
		// A press away from this handle and not over the controller's UI deselects it; this runs
		// before the base hover and press handling of the same frame.
		if (Input.GetMouseButtonDown(0) && !isMouseOverMe && 
			editModeController.PropSelected == myProp && !editModeController.IsMouseOverUI())
		{
			DeselectMe();
		}
		
		base.UpdateMouseOverAndDown();
	}

	protected override void UpdatePosition()
    {
        if (isDraggingMe)
        {
			SetPositionAtMouse();
        }
        else
        {
			// this way we can have opposite-grid lock on this guy and have it update when it's selected!
			transform.localPosition = myProp.transform.localPosition;
		}
	}

    protected override void OnMouseDownMe()
	{
        if (editModeController.ClickMode == 1)
        {
			// DELETE PROP
			editModeController.DeleteProp(myProp);
		}
        else
        {
			// SELECT PROP (and start dragging)
			StartDraggingMe();
		}
	}

	protected override void StartDraggingMe()
    {
		if (CanSelectMe())
        {
			base.StartDraggingMe();
			SelectMe();
		}
	}

    void SelectMe()
    {
		// The guard keeps a repeated drag start from selecting the prop with the controller again.
		if (isSelected) return;
		
		SetIsSelected(true);
		editModeController.SelectProp(myProp);

	}
	
	void DeselectMe()
    {
		if (!isSelected) return;

		SetIsSelected(false);
		editModeController.DeselectPropSelected();
	}

	private void OnDestroy()
	{
		myProp = null;
	}
}
