/*
 * Smaller prop handle, 13 units for click and display radius, whose drag other code can start.
 */
using UnityEngine;

public class PropExtraHandle : PropHandle
{
    protected override float clickRadius
    {
        get { return 13f; }
    }
    protected override float displayRadius
    {
        get { return 13f; }
    }
    public void StartDraggingMeFromSelectionRect()
    {
        StartDraggingMe();
    }
}
