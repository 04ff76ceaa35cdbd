/*
 * Draws an immediate-mode panel listing editable fields of the prop the edit-mode controller has
 * selected. OnPropSelected rebuilds the list: it picks field names by the prop's runtime type
 * name, stacks one PropertyField per name down the panel, then sizes the background box from the
 * last field. OnGUI draws the type name as a header, the box and each field while a prop is
 * selected. OnPropDeselected empties the box rect, so IsMouseOverUI then reports false, and
 * detaches the fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PropertiesUI : MonoBehaviour
{
	
	private List<PropertyField> propertyFields;
	
	/// <summary>
	/// Panel layout in GUI units, with y measured down from the top of the screen.
	/// </summary>
	private float xOffset = 10f;
	private float yOffset = 8f;
	private float boxWidth = 140f;
	private float fieldWidths = 140f;

	private float headerHeight = 20f;
	
	private float boxHeight;

	private Rect guiBoxRect;
	private Rect headerRect;
	
	[SerializeField] private EditModeController editModeControllerRef;

	private Prop PropSelected
	{
		get
		{
			return editModeControllerRef.PropSelected;
		}
	}

	public bool IsMouseOverUI()
	{
		// Input.mousePosition has its origin at the bottom left while GUI rects start at the top
		// left, so y is flipped: at a screen height of 600, a mouse y of 500 tests GUI y 100.
		return guiBoxRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
	}
	
	void Start()
	{
		float additionalOffset = 100f;
		// The header is 100 units wider than the box and shifted left by half of that so it stays
		// centred: x = 10 − 50 = −40, width 240, y = 8 − 12 = −4.
		headerRect = new Rect(xOffset - additionalOffset * 0.5f, yOffset - 12f, boxWidth + additionalOffset, 30f);

	}

	public void OnPropSelected()
	{
		// Fields of the previous selection are detached before a new list replaces them.
		DestroyPropertyFields();

		propertyFields = new List<PropertyField>();

		if (PropSelected != null)
		{
			// MUST TRIGGER PROPERTYCHANGED TO SET PRIVATE VALUES THAT... DEFINE VISUALS THROUGH SETTERS
			switch (PropSelected.GetType().ToString())
			{
				// The match is on the exact runtime type name, so a type not listed here,
				// subclasses included, shows only the header and an empty box.
				case "MovingStreet":
				{
					AddPropertyField("doAllowEnemy");
					AddPropertyField("doAllowPlayer");
					AddPropertyField("channel");
					AddPropertyField("isSecretStreet");
					break;
				}
				
				case "Street":
				{
					AddPropertyField("doAllowEnemy");
					AddPropertyField("doAllowPlayer");
					AddPropertyField("isFlourishStreet");
					AddPropertyField("isSecretStreet");
					AddPropertyField("cartSpeedScale");
					AddPropertyField("doFadeOutToEnd");
					break;
				}
				
				case "CameraEffectZone":
				{
					// A second argument sets the label shown instead of the field name.
					AddPropertyField("camPosEffectVolume", "posEffectVol");
					AddPropertyField("camZoomAmount");
					AddPropertyField("posOffsetX");
					AddPropertyField("posOffsetY");
					AddPropertyField("rectInnerRatio");
					break;
				}
				
				case "CartEchoSpawner":
				{
					AddPropertyField("isRepeater");
					AddPropertyField("echoPrepDurationOverride", "echoPrepDuration");
					AddPropertyField("numEchoesPerCart");
					AddPropertyField("doesSpawnFinaleFriends", "finale friends?");
					AddPropertyField("dirFacing");
					break;
				}
				
				case "CartTeleporter":
				{
					AddPropertyField("worldIndexTo");
					AddPropertyField("levelKeyTo");
					AddPropertyField("exitDir");
					break;
				}
				
				case "Coverup":
				{
					AddPropertyField("dirFacing");
					AddPropertyField("channel");
					break;
				}
				
				case "Enemy":
				{
					AddPropertyField("baseSpeed");
					AddPropertyField("friction");
					AddPropertyField("length");
					AddPropertyField("doChasePlayer", "chase player");
					AddPropertyField("isLockstep", "lockstep");
					AddPropertyField("obedience");
					AddPropertyField("playerInputUsageXtoX", "playerXtoX");
					AddPropertyField("playerInputUsageXtoY", "playerXtoY");
					AddPropertyField("playerInputUsageYtoX", "playerYtoX");
					AddPropertyField("playerInputUsageYtoY", "playerYtoY");
					AddPropertyField("isFinaleFriend");
					AddPropertyField("camFocusType");
					break;
				}
				
				case "EnemyGate":
				{
					AddPropertyField("doPulsateDanger");
					AddPropertyField("isInvisible");
					AddPropertyField("isLockstepOnly");
					AddPropertyField("isObedientOnly");
					break;
				}
				
				case "Lengther":
				{
					AddPropertyField("dirFacing");
					AddPropertyField("lengthCapacity");
					AddPropertyField("lengthLeft");
					break;
				}
				
				case "OneWayStreet":
				{
					AddPropertyField("baseSpeed");
					AddPropertyField("isFlourishStreet");
					AddPropertyField("isSecretStreet");
					break;
				}
				
				case "OneWayStreetReverser":
				{
					AddPropertyField("dirFacing");
					break;
				}
				
				// These four types share one case and show only their channel field.
				case "CoverupLock":
				case "IntersectionLock":
				case "IntersectionSwitch":
				case "Padlock":
				{
					AddPropertyField("channel");
					break;
				}
				
				case "Padkey":
				{
					AddPropertyField("channel");
					AddPropertyField("doSaveSnapshotWhenTaken");
					break;
				}
				
				case "PlayerStart":
				{
					AddPropertyField("playerLength");
					break;
				}
				
				case "ProgressGate":
				{
					AddPropertyField("doesRequireSecretStars", "secret stars?");
					AddPropertyField("numStarsRequired");
					break;
				}
				
				case "RateGameLocer":
				{
					AddPropertyField("starRating");
					break;
				}
				
				case "Star":
				{
					AddPropertyField("doSaveSnapshotWhenCollected");
					AddPropertyField("isSecretStar");
					AddPropertyField("isNotYours");
					break;
				}
				
				case "StreetFlipper":
				{
					AddPropertyField("channel");
					break;
				}
				
				case "WorldWarp":
				{
					AddPropertyField("nextWorldIndex");
					AddPropertyField("nextLevelKey");
					break;
				}
			}
		}
		
		// With no fields the box height equals the header height, so the box drawn below is zero
		// high.
		boxHeight = headerHeight;
		
		if (propertyFields.Count > 0)
		{
			PropertyField lastPropertyField = propertyFields[propertyFields.Count - 1];
			// Example: a last field at y 72 with height 16 gives 72 + 16 − 8 + 50 = 130, so the
			// box starting at y 28 is 110 tall.
			boxHeight = lastPropertyField.y + lastPropertyField.H - yOffset + 50f;
		}
		
		guiBoxRect = new Rect(xOffset, yOffset + headerHeight, boxWidth, boxHeight - headerHeight);
	}

	void AddPropertyField(string fieldString)
	{
		AddPropertyField(fieldString, fieldString);
	}
	
	void AddPropertyField(string fieldString, string fieldStringDisplayName)
	{
		AddPropertyField(PropSelected, fieldString, fieldStringDisplayName);
	}
	
	void AddPropertyField(Prop prop, string fieldString)
	{
		AddPropertyField(prop, fieldString, fieldString);
	}

	/// <summary>
	/// Every overload ends here. The first field starts at yOffset + headerHeight = 28; each later
	/// one starts 28 below the previous field's bottom, so after a bool field of height 16 at 28
	/// the next starts at 28 + 28 + 16 = 72.
	/// </summary>
	void AddPropertyField(Prop prop, string fieldString, string fieldStringDisplayName)
	{
		float propertyX = xOffset;
		
		float propertyY;
		if (propertyFields.Count == 0)
		{
			propertyY = yOffset + headerHeight;
		}
		else
		{
			propertyY = yOffset + headerHeight + propertyFields[propertyFields.Count - 1].y + propertyFields[propertyFields.Count - 1].H;
		}
		
		PropertyField newPropertyField = new PropertyField(prop, propertyX, propertyY, fieldWidths, fieldString, fieldStringDisplayName);
		propertyFields.Add(newPropertyField);
	}

	public void OnPropDeselected()
	{
		// A zero-size rect contains no point, so IsMouseOverUI returns false until another prop is
		// selected.
		guiBoxRect = new Rect(0f, 0f, 0f, 0f);
		DestroyPropertyFields();
	}
	
	private void OnGUI()
	{
		
		if (PropSelected != null)
		{
			DrawPropSelectedGUI();
		}
		
	}

	protected virtual void DrawPropSelectedGUI()
	{
		// These label settings are for the header; PropertyField sets its own label style before
		// drawing each field.
		GUIStyle headerStyle = GUI.skin.GetStyle("Label");
		headerStyle.alignment = TextAnchor.LowerCenter;
		headerStyle.fontSize = 18;
		headerStyle.fontStyle = FontStyle.Bold;
		
		GUI.Label(headerRect, PropSelected.GetType().ToString());

		GUI.Box(guiBoxRect, "");
		
		if (propertyFields != null)
		{
			foreach (PropertyField propertyField in propertyFields)
			{
				propertyField.DrawGUI();
			}
		}
	}

	void DestroyPropertyFields()
	{
		// Before the first selection the list is still null.
		if (propertyFields == null) return;

		for (int i = propertyFields.Count - 1; i >= 0; i--)
		{
			// Destroy only detaches each field from its prop, and a detached field draws nothing.
			propertyFields[i].Destroy();
		}
	}
}
