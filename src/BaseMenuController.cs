/*
 * Keeps a stack of menus where only the top one is open. Opening closes the current top and pushes
 * the new menu; backing out closes and pops the top, then reopens the menu below. OnOpened runs
 * when the first menu opens and OnClosed when the last one leaves, so subclasses can hook both.
 * Start must run before any call, because it creates the stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseMenuController : MonoBehaviour
{
    bool debug_isInvisible = false;
    bool isOpen = false;

    protected List<BaseMenu> menuStack;

    protected BaseMenu currentMenu()
    {
        if (menuStack.Count == 0)
        {
            return null;
        }

        return menuStack[menuStack.Count - 1];
    }

    public bool IsOpen
    {
        get
        {
            return isOpen;
        }
    }

    protected virtual void Start()
    {
        menuStack = new List<BaseMenu>();
    }

    void UpdateVisibility()
    {
    }

    public void OpenMenu(BaseMenu menu)
    {
        if (currentMenu() != null)
        {
            // The covered menu is closed with true, unlike the false used when popping, and it
            // stays on the stack to be reopened.
            currentMenu().Close(true);
        }

        menu.Open();
        menuStack.Add(menu);

        if (!isOpen)
        {
            OnOpened();
        }
    }

    public void BackOutOfCurrentMenu()
    {
        currentMenu().Close(false);
        // RemoveAt takes out the top entry, so a menu pushed twice leaves its lower
        // copy in the stack.
        menuStack.RemoveAt(menuStack.Count - 1);

        if (currentMenu() != null)
        {
            currentMenu().Open();
        }
        else
        {
            OnClosed();
        }
    }

    protected virtual void OnOpened()
    {
        isOpen = true;
        UpdateVisibility();
    }

    protected virtual void OnClosed()
    {
        isOpen = false;
    }

    public void CloseCompletely()
    {
        // Each pass pops one menu, and the last pass calls OnClosed.
        while (menuStack.Count > 0)
        {
            BackOutOfCurrentMenu();
        }

        Invoke("UpdateVisibility", 1.0f);
    }

    protected virtual void Update()
    {
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.H))
        {
            debug_isInvisible = !debug_isInvisible;
            UpdateVisibility();
        }
    }
}
