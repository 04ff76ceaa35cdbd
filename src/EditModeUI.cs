using UnityEngine;

public class EditModeUI : MonoBehaviour
{
    [SerializeField] private PropertiesUI		propertiesUI;

    private bool disableFocusNextGUIFrame;


    //-----------------------------------------------------------------------------------------------------------------
    // IS MOUSE OVER UI
    public bool IsMouseOverUI()
    {
        return propertiesUI.IsMouseOverUI();
    }

    //-----------------------------------------------------------------------------------------------------------------
    // ON ENABLE
    private void OnEnable ()
	{
		disableFocusNextGUIFrame = true;
    }


    //-----------------------------------------------------------------------------------------------------------------
    // ON DISABLE
    private void OnDisable ()
    {
        disableFocusNextGUIFrame = true;
    }


    //-----------------------------------------------------------------------------------------------------------------
    // ON GUI
    // Sometimes when in EditMode, the playbutton will still be selected after it was clicked, and responds to mouseover
    // with its own highlight effect. This is botherous, so we'll disable focus on the first OnGUI after this UI has
    // been shown or hidden.
    private void OnGUI ()
    {
        if (disableFocusNextGUIFrame)
        {
            GUI.FocusControl(string.Empty);
            disableFocusNextGUIFrame = false;
        }
    }
    
    //-----------------------------------------------------------------------------------------------------------------
    // ON PROP SELECTED
    public void OnPropSelected ()
	{
		propertiesUI.OnPropSelected();
	}

	//-----------------------------------------------------------------------------------------------------------------
	// ON PROP DESELECTED
	public void OnPropDeselected ()
	{
		propertiesUI.OnPropDeselected();
	}
}
