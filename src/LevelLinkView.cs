/*
 * Draws a link between two levels of a world in the map editor. The link is a SpriteLine stretched
 * between two child connection circles, found by name. Every frame, each circle not being dragged
 * is placed at the link's stored offset plus its level's absolute position, and the line is
 * redrawn between the circles. Selection and deletion feedback come from MapEditor, and dragged
 * circle positions are written back to the link data only when
 * SetLevelLinkConnectingPosFromConnectionCirclesPoses is called.
 */
using Vectrosity;
using UnityEngine;

public class LevelLinkView : MonoBehaviour
{
	public Color lineColorDefault = new Color(1f, 1f, 1f, 0.5f);
	public Color lineColorSecret = new Color(0.6f, 0.3f, 1f, 0.6f);
	private const float LINE_THICKNESS = 8f;

	private LevelLinkViewConnectionCircle connectionCircleA;
	private LevelLinkViewConnectionCircle connectionCircleB;
	private SpriteLine linkLine;
	private Color lineColor;

	private LevelLinkData levelLinkDataRef;

	private MapEditor mapEditorRef;
	private WorldData worldDataRef;

	public LevelLinkData LevelLinkDataRef
	{
		get { return levelLinkDataRef; }
	}

	public LevelLinkViewConnectionCircle ConnectionCircleA
	{
		get { return connectionCircleA; }
	}

	public LevelLinkViewConnectionCircle ConnectionCircleB
	{
		get { return connectionCircleB; }
	}

	private LevelData GetLevelDataA()
	{
		// Dictionary indexing throws KeyNotFoundException if the link names a level key that the
		// world no longer holds.
		return worldDataRef.LevelDatas[levelLinkDataRef.LevelDataAKey];
	}

	private LevelData GetLevelDataB()
	{
		return worldDataRef.LevelDatas[levelLinkDataRef.LevelDataBKey];
	}

	/// ------------------------------------------------
	/// Initialize
	/// ------------------------------------------------
	public void Initialize(MapEditor _mapEditorRef, WorldData _worldDataRef, LevelLinkData _levelLinkDataRef)
	{
		mapEditorRef = _mapEditorRef;
		worldDataRef = _worldDataRef;
		levelLinkDataRef = _levelLinkDataRef;

		// The circles must be found before they are initialized and positioned below; a prefab
		// without children named ConnectionCircleA and ConnectionCircleB leaves them null.
		IdentifyComponentsRecursively(transform);

		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		connectionCircleA.Initialize(mapEditorRef, this, GetLevelDataA());
		connectionCircleB.Initialize(mapEditorRef, this, GetLevelDataB());

		lineColor = levelLinkDataRef.IsSecretLink ? lineColorSecret : lineColorDefault;

		linkLine = new GameObject().AddComponent<SpriteLine>();
		linkLine.gameObject.name = "LevelLinkLine";
		linkLine.transform.SetParent(transform);
		linkLine.Initialize();
		linkLine.SetThickness(LINE_THICKNESS);
		linkLine.SetColor(lineColor);

		UpdateConnectionCirclePositions();
		UpdateLinkLine();

		// Visibility follows the debug flag Debug_doShowLevelTileStreets and is not refreshed on
		// its own; MapEditor must call this again after the flag changes.
		UpdateComponentVisibilities();
	}

	private void IdentifyComponentsRecursively(Transform t)
	{
		if (t.name == "ConnectionCircleA")
		{
			connectionCircleA = t.gameObject.GetComponent<LevelLinkViewConnectionCircle>();
		}
		else if (t.name == "ConnectionCircleB")
		{
			connectionCircleB = t.gameObject.GetComponent<LevelLinkViewConnectionCircle>();
		}

		foreach (Transform n in t)
		{
			IdentifyComponentsRecursively(n);
		}
	}

	public void UpdateComponentVisibilities()
	{
		bool doShow = GameManagers.Instance.DataManager.Debug_doShowLevelTileStreets;
		this.linkLine.gameObject.SetActive(doShow);
		this.connectionCircleA.gameObject.SetActive(doShow);
		this.connectionCircleB.gameObject.SetActive(doShow);
	}

	/// ------------------------------------------------
	/// Updating
	/// ------------------------------------------------
	private void UpdateConnectionCirclePositions()
	{
		if (!connectionCircleA.IsDraggingMe)
		{
			Vector2 posA = levelLinkDataRef.ConnectingPosA + GetLevelDataA().AbsolutePos;
			// z = -1 places the circle in front of the level, at z = 0.
			connectionCircleA.transform.localPosition = new Vector3(posA.x, posA.y, -1f);
		}

		if (!connectionCircleB.IsDraggingMe)
		{
			Vector2 posB = levelLinkDataRef.ConnectingPosB + GetLevelDataB().AbsolutePos;
			connectionCircleB.transform.localPosition = new Vector3(posB.x, posB.y, -1f);
		}
	}

	public void UpdateLinkLine()
	{
		linkLine.StartPos = connectionCircleA.transform.localPosition;
		linkLine.EndPos = connectionCircleB.transform.localPosition;

		// Only the selected link's alpha is changed. It is lineColor.a × 0.5 normally; when
		// pending deletion it flickers with 0.5 + 0.3·sin(20t), between 0.2 and 0.8. A secret link
		// (alpha 0.6) therefore shows at 0.3 when selected.
		if (mapEditorRef.LevelLinkViewSelected == this)
		{
			// Flicker if we're about to delete
			float alphaColor = lineColorDefault.a;
			if (mapEditorRef.WillDeleteLevelLinkViewSelected)
			{
				alphaColor = 0.5f + Mathf.Sin(Time.time * 20f) * 0.3f;
			}

			linkLine.SetAlpha(lineColor.a * alphaColor);
		}
	}

	/// ------------------------------------------------
	/// Updates
	/// ------------------------------------------------
	private void Update()
	{
		UpdateConnectionCirclePositions();
		UpdateLinkLine();
	}

	/// ------------------------------------------------
	/// Misc
	/// ------------------------------------------------
	public void OnDeselected()
	{
		connectionCircleA.StopDraggingMe();
		connectionCircleB.StopDraggingMe();
		// Restores the full colour alpha that the selection dimming overrode.
		linkLine.SetAlpha(lineColor.a);
	}

	public void DisplayAsIncompleteIfBrokenConnection()
	{
		Vector2 connectingPosA = levelLinkDataRef.ConnectingPosA;
		Vector2 connectingPosB = levelLinkDataRef.ConnectingPosB;
		// Any connecting coordinate with a fractional part, e.g. (3.5, 2), marks the link as
		// broken: the line turns red at double thickness. The colour is not restored here when the
		// coordinates become whole again.
		if ((int)(connectingPosA.x) != connectingPosA.x || (int)(connectingPosA.y) != connectingPosA.y ||
			(int)(connectingPosB.x) != connectingPosB.x || (int)(connectingPosB.y) != connectingPosB.y)
		{
			linkLine.SetColor(new Color(1f, 0f, 0.3f));
			linkLine.SetThickness(LINE_THICKNESS * 2f);
		}
	}

	public void SetLevelLinkConnectingPosFromConnectionCirclesPoses()
	{
		// The first argument selects the end: true for A, false for B.
		levelLinkDataRef.SetConnectingPos(true, connectionCircleA.GetPosRelativeToMyLevelData());
		levelLinkDataRef.SetConnectingPos(false, connectionCircleB.GetPosRelativeToMyLevelData());
	}
}
