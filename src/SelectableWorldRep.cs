/*
 * Subclasses Button: Initialize places it at its world's playable-bounds centre, hides it, and
 * subscribes to the event manager's opened and closed events, which toggle its GameObject;
 * OnDestroy removes both handlers before the base teardown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SelectableWorldRep : Button
{
    private World worldRef;
    public SelectableWorldRep()
    {

    }

    public void Initialize(WorldSelectController _worldSelectControllerRef, World _worldRef)
    {        
        worldRef = _worldRef;
        // The Rect centre is a Vector2, so local z becomes zero.
        transform.localPosition = worldRef.WorldDataRef.BoundsRectPlayableLevels.center;

        // Hidden until an opened event fires.
        Deactivate();

        GameManagers.Instance.EventManager.WorldSelectOpenedEvent += OnWorldSelectOpened;
        GameManagers.Instance.EventManager.WorldSelectClosedEvent += OnWorldSelectClosed;
    }

    protected override void OnDestroy()
    {
        // Without this the events would keep references to a destroyed marker.
        GameManagers.Instance.EventManager.WorldSelectOpenedEvent -= OnWorldSelectOpened;
        GameManagers.Instance.EventManager.WorldSelectClosedEvent -= OnWorldSelectClosed;

        base.OnDestroy();
    }

    private void Activate()
    {
        gameObject.SetActive(true);
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);
    }

    #region Event Handlers

    void OnWorldSelectOpened()
    {
        Activate();
    }

    void OnWorldSelectClosed()
    {
        Deactivate();
    }

    #endregion

    public void ChooseThisWorld()
    {
        
    }
}
