/*
 * Edits one named field of an object through reflection inside an immediate-mode GUI panel. The
 * constructor finds the field on the object's type or a base type, keeps its current value as
 * text, and sets the input rect and height by type: a toggle for bool, a text field otherwise.
 * DrawGUI draws the label and the input each GUI pass and, when GUI reports a change, parses the
 * text back into the field and notifies a Prop. Destroy detaches it, after which DrawGUI draws
 * nothing.
 */
using UnityEngine;
using System.Reflection;

public class PropertyField
{

	public float x;
	public float y;
	public float w;
	public float h;
	
	private Rect fieldNameRect;
	private Rect fieldValueRect;
	
	private GUIStyle fieldNameStyle;
	private GUIStyle fieldValueStyle;

	private string displayValueString;
	
	private string fieldString;
	private string fieldStringDisplayName;

	private System.Type valueType;

	private Object myObj;
	private FieldInfo field;
	
	
	public PropertyField(Object _myObj, float _x, float _y, float _w, string _fieldString, string _fieldStringDisplayName)
	{

		myObj = _myObj;
		
		x = _x;
		y = _y;
		w = _w;

		fieldString = _fieldString;
		fieldStringDisplayName = _fieldStringDisplayName;


		// OUTER BOX

		fieldNameRect = new Rect(x, y, w, 30f);
		
		// get the field
		GetFieldFromClass(myObj.GetType());
        if (field == null)
        {
			Debug.LogWarning("PropertyField could not find field \"" + fieldString + "\" in prop \"" + myObj.GetType().ToString() + "\".");
        }
        else
        {
			// Values are held as text; a bool shows as "True" or "False", which bool.Parse reads
			// back when the toggle is drawn.
			displayValueString = field.GetValue(myObj)?.ToString() ?? ""; // default at first

			// BOOL, SMALLER BOX

			if (valueType == typeof(bool))
			{
				h = 16f;

				// With the panel's width of 140 the toggle sits at x + 62, 24 below the label top
				// and 16 tall; h is what the panel stacks fields by.
				fieldValueRect = new Rect(x + w * 0.5f - 8, y + 24f, w * 0.4f, h);

			}
			else{
				h = 32f;

				fieldValueRect = new Rect(x + w * 0.2f, y + 32f, w * 0.6f, h);
			}
        }
		
	}

    public float H { 
		get { 
			return h; 
		} 
	}

    public System.Type ValueType
    {
        get => valueType;
    }

    void GetFieldFromClass(System.Type classType)
    {
        try
        {
			// GetField does not return private fields declared on a base type, so when it returns
			// null, reading FieldType throws and the catch retries on the base type, up to object;
			// if no type has the field, it stays null.
			field = classType.GetField(fieldString, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );
			valueType = field.FieldType;
		}
        catch (System.Exception e)
        {
			System.Type classTypeParent = classType.BaseType;
			if (classTypeParent != null)
            {
				GetFieldFromClass(classTypeParent);
			}

			// stupid but suppresses warning
			DoNothingWithAnException(e);
		}
	}

	void DoNothingWithAnException(System.Exception e)
    {

    }
	
	void OnSubmitInputValue()
	{
		try
		{

			if (valueType == typeof(bool))
			{
				// If parsing throws, the field keeps its old value and a warning is logged, while
				// the typed text stays on screen.
				field.SetValue(myObj, bool.Parse(displayValueString));
			}
			else if (valueType == typeof(float))
			{
				field.SetValue(myObj, TextUtils.ParseFloat(displayValueString));
			}
			else if (valueType == typeof(int))
			{
				field.SetValue(myObj, TextUtils.ParseInt(displayValueString));
			}
			else if (valueType == typeof(string))
			{
				field.SetValue(myObj, displayValueString);
			}

			// Props are told after every successful write so they can apply the new value.
			if (myObj is Prop)
			{
				(myObj as Prop).OnPropertyChanged();
			}
		}
		catch(System.Exception e)
        {
			Debug.LogWarning("Error in setting field: " + e);
        }
	}
	
	public void DrawGUI()
	{

		if (field == null)
        {
			return;
        }

		// LABEL

		fieldNameStyle = GUI.skin.GetStyle("Label");
		fieldNameStyle.alignment = TextAnchor.LowerCenter;
		fieldNameStyle.fontSize = 15;
		fieldNameStyle.fontStyle = FontStyle.Italic;
		
		GUI.Label(fieldNameRect, fieldStringDisplayName, fieldNameStyle);
		
		
		// FIELD INPUT

		if (valueType == typeof(bool))
        {
			displayValueString = GUI.Toggle(fieldValueRect, bool.Parse(displayValueString), "").ToString();
			if (GUI.changed)
			{
				OnSubmitInputValue();
			}
			
		}
		else
        {
			fieldValueStyle = GUI.skin.GetStyle("TextField");
			fieldValueStyle.alignment = TextAnchor.MiddleCenter;
			fieldValueStyle.fontSize = 20;
			fieldValueStyle.fontStyle = FontStyle.Bold;

			displayValueString = GUI.TextField(fieldValueRect, displayValueString, fieldValueStyle);
			if (GUI.changed)
			{
				OnSubmitInputValue();
			}
		}
	}

	public void Destroy()
	{
		field = null;
		myObj = null;
	}
}
