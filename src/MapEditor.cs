/*
 * The controller of MapEditorScene: it shows the levels of the world that the game was in as
 * facades (each level's streets as lines and its stars as StarFacades, at the level's absolute
 * position) and every link between two levels as a LevelLinkView, and lets the links be changed:
 * press on a link's connection circle to select the link and drag the circle (it snaps to the
 * nearest street end of its level on release), Delete twice to delete the selected link, T to
 * toggle it secret, N over one level and then over another to link them. S saves the links, I shows
 * or hides the instructions, the arrow keys move the view and +/- zoom it (both saved, so the map
 * opens where it was left), and Escape deselects the link or, with none selected, goes back to the
 * game.
 * Map coordinates are the levels' own units; the map layer scales them into the scene's world.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds an editable map of one world's level links over static drawings of its levels, writing
/// every change straight into the world's WorldData so that S can pass it to LevelSaverLoader.
/// Start creates the scaled map layer, and OpenWorld fills it with facades and one LevelLinkView
/// per LevelLinkData, handing each view this editor. Each frame, Update first runs UpdateCamera,
/// which refreshes InputManager's mouse position in map coordinates, so every mouse test after it
/// uses the current pan and zoom. The selected view, the circle being dragged and the pending
/// delete are shared state that SetLevelLinkViewSelected resets together, while newLinkLevelKeyA
/// carries the first end of a new link between two N presses.
/// </summary>
public class MapEditor : MonoBehaviour
{
	/// <summary>
	/// Map units to scene units; facades and link views are children of the layer, so their local
	/// positions stay in level units: a level at AbsolutePos (2000, 400) lands at (100, 20) in the
	/// scene.
	/// </summary>
	private const float MAP_LAYER_SCALE = 0.05f;
	/// <summary>
	/// Measured in map units against the mouse in map coordinates, not in pixels.
	/// </summary>
	private const float CONNECTION_CIRCLE_PICK_RADIUS = 100f;
	/// <summary>
	/// In a level's local units, the same units as its street positions.
	/// </summary>
	private const float STREET_END_SNAP_RADIUS = 60f;
	/// <summary>
	/// Each +/- press multiplies or divides by 1.25, so from the default 0.25 it takes seven
	/// presses of - (about 0.066) before the next one clamps to 0.05.
	/// </summary>
	private const float MAP_SCALE_MIN = 0.05f;
	/// <summary>
	/// Upward, nine presses of + reach about 1.86 and the tenth clamps to 2.
	/// </summary>
	private const float MAP_SCALE_MAX = 2f;
	private const float CAMERA_PAN_SPEED = 1200f;
	private const float LEVEL_BOUNDS_LINE_THICKNESS = 4f;
	private const float STREET_LINE_THICKNESS = 6f;

	private const string INSTRUCTIONS =
		"MAP EDITOR\n" +
		"Drag a link's circle: move that end (snaps to a street end)\n" +
		"Delete twice: delete the selected link\n" +
		"T: toggle the selected link secret\n" +
		"N over a level, then N over another: link them\n" +
		"S: save the links\n" +
		"Arrows: move   +/-: zoom\n" +
		"I: hide these instructions   Escape: deselect, or back to the game";

	[SerializeField] private MapEditorCamera mapEditorCamera;
	[SerializeField] private Text instructionsText;

	private int worldIndex;
	private WorldData worldDataRef;
	/// <summary>
	/// Only the fallback when no zoom has been saved; OpenWorld passes it as the PlayerPrefs
	/// default.
	/// </summary>
	private float mapScale = 0.25f;

	private Transform mapLayerTF;
	private List<LevelLinkView> levelLinkViews = new List<LevelLinkView>();

	private LevelLinkView levelLinkViewSelected;
	/// <summary>
	/// Set only from a press on a circle until the mouse is released; OnDropConnectionCircle needs
	/// it and levelLinkViewSelected both set.
	/// </summary>
	private LevelLinkViewConnectionCircle connectionCircleDragging;
	/// <summary>
	/// Armed by the first Delete; any call to SetLevelLinkViewSelected disarms it, so changing or
	/// clearing the selection cancels a pending delete.
	/// </summary>
	private bool willDeleteLevelLinkViewSelected;
	/// <summary>
	/// Null while no new link is being made; otherwise the key of the level chosen by the first N.
	/// </summary>
	private string newLinkLevelKeyA;
	private Vector2 newLinkConnectingPosA;
	/// <summary>
	/// Once set, Update does nothing more while the gameplay scene loads.
	/// </summary>
	private bool isGoingBackToGame;

	#region Public properties

	public LevelLinkView LevelLinkViewSelected { get { return levelLinkViewSelected; } }
	public bool WillDeleteLevelLinkViewSelected { get { return willDeleteLevelLinkViewSelected; } }

	/// <summary>
	/// Where a dragged connection circle goes: the mouse in map coordinates plus the offset that the
	/// circle kept from where the mouse pressed it.
	/// </summary>
	public Vector3 MousePosWorldDragging(Vector3 _mouseClickOffset)
	{
		// All three components of the offset are added, z included.
		Vector3 mousePos = GameManagers.Instance.InputManager.MousePosRelative;
		return new Vector3(mousePos.x + _mouseClickOffset.x, mousePos.y + _mouseClickOffset.y, _mouseClickOffset.z + mousePos.z);
	}

	#endregion

	#region Initialize

	private void Start()
	{
		// The layer must exist before OpenWorld, because every facade and link view is parented to
		// it.
		mapLayerTF = new GameObject("MapLayer").transform;
		mapLayerTF.SetParent(transform);
		mapLayerTF.localPosition = Vector3.zero;
		mapLayerTF.localScale = Vector3.one * MAP_LAYER_SCALE;

		OpenWorld(GameManagers.Instance.DataManager.WorldIndexOnLoadGameScene);
		UpdateInstructions();
	}

	private void OpenWorld(int _worldIndex)
	{
		worldIndex = _worldIndex;
		worldDataRef = GameManagers.Instance.DataManager.GetWorldData(worldIndex, true);
		// Fills each level's boundsLocal, which the facades outline and GetLevelDataAtPos tests,
		// so it has to run before the facades are built.
		worldDataRef.SetAllLevelDatasBounds();

		foreach (var levelDataEntry in worldDataRef.LevelDatas)
		{
			AddLevelFacade(levelDataEntry.Value);
		}
		for (int i = 0; i < worldDataRef.LevelLinkDatas.Count; i++)
		{
			AddLevelLinkView(worldDataRef.LevelLinkDatas[i]);
		}

		mapEditorCamera.SetBackgroundColor(worldIndex);
		mapEditorCamera.ResetPos();
		// Missing keys read as 0, so on a first open the camera stays at its reset position.
		mapEditorCamera.transform.localPosition += new Vector3(PlayerPrefs.GetFloat(SaveKeys.MAP_EDITOR_CAMERA_POS_X), PlayerPrefs.GetFloat(SaveKeys.MAP_EDITOR_CAMERA_POS_Y), 0f);
		mapScale = PlayerPrefs.GetFloat(SaveKeys.MAP_EDITOR_MAP_SCALE, mapScale);
		mapEditorCamera.SetScale(mapScale);

		Debug.Log("Map editor: world " + worldIndex + ", " + worldDataRef.LevelDatas.Count + " levels, " + worldDataRef.LevelLinkDatas.Count + " links.");
	}

	#endregion

	#region Level facades

	/// <summary>
	/// Lines and stars are placed in the level's local coordinates, because the facade object
	/// itself sits at the level's AbsolutePos.
	/// </summary>
	private void AddLevelFacade(LevelData _levelData)
	{
		GameObject facadeGO = new GameObject("LevelFacade_" + _levelData.LevelKey);
		facadeGO.transform.SetParent(mapLayerTF);
		facadeGO.transform.localScale = Vector3.one;
		facadeGO.transform.localPosition = new Vector3(_levelData.AbsolutePos.x, _levelData.AbsolutePos.y, 0f);

		BGTheme bgTheme = Colors.GetBGTheme(worldIndex);

		// The level's tile, outlined.
		Rect bounds = _levelData.boundsLocal;
		Color boundsColor = new Color(1f, 1f, 1f, 0.15f);
		AddFacadeLine(facadeGO, new Vector2(bounds.xMin, bounds.yMin), new Vector2(bounds.xMax, bounds.yMin), boundsColor, LEVEL_BOUNDS_LINE_THICKNESS);
		AddFacadeLine(facadeGO, new Vector2(bounds.xMax, bounds.yMin), new Vector2(bounds.xMax, bounds.yMax), boundsColor, LEVEL_BOUNDS_LINE_THICKNESS);
		AddFacadeLine(facadeGO, new Vector2(bounds.xMax, bounds.yMax), new Vector2(bounds.xMin, bounds.yMax), boundsColor, LEVEL_BOUNDS_LINE_THICKNESS);
		AddFacadeLine(facadeGO, new Vector2(bounds.xMin, bounds.yMax), new Vector2(bounds.xMin, bounds.yMin), boundsColor, LEVEL_BOUNDS_LINE_THICKNESS);

		// Streets, coloured as the level facades in the game colour them.
		for (int i = 0; i < _levelData.streetDatas.Count; i++)
		{
			StreetData sd = _levelData.streetDatas[i];
			// Later checks override earlier ones, so secret beats no-player, which beats no-enemy,
			// which beats the default; a secret street that also bans players and enemies gets the
			// secret colour.
			Color col = Colors.GetStreetColorDefault(bgTheme);
			if (sd.doAllowEnemy == false)
				col = Colors.GetStreetColorExcludeEnemy(bgTheme);
			if (sd.doAllowPlayer == false)
				col = Colors.GetStreetColorExcludePlayer(bgTheme);
			if (sd.isSecretStreet)
				col = Colors.GetStreetColorSecretStreet(bgTheme);
			SpriteLine streetLine = AddFacadeLine(facadeGO, sd.startPos, sd.endPos, col, STREET_LINE_THICKNESS);
			if (sd.doFadeOutToEnd)
				streetLine.MakeSpriteFadeOutSprite();
		}
		for (int i = 0; i < _levelData.movingStreetDatas.Count; i++)
		{
			MovingStreetData msd = _levelData.movingStreetDatas[i];
			Color msdColor = Colors.GetMovingStreetPrimaryColor(msd.channel);
			// A moving street is drawn at both of its positions, the A position at alpha 0.6 and
			// the B position fainter at 0.3.
			AddFacadeLine(facadeGO, msd.startPosA, msd.endPosA, new Color(msdColor.r, msdColor.g, msdColor.b, 0.6f), STREET_LINE_THICKNESS);
			AddFacadeLine(facadeGO, msd.startPosB, msd.endPosB, new Color(msdColor.r, msdColor.g, msdColor.b, 0.3f), STREET_LINE_THICKNESS);
		}
		for (int i = 0; i < _levelData.oneWayStreetDatas.Count; i++)
		{
			OneWayStreetData owsd = _levelData.oneWayStreetDatas[i];
			AddFacadeLine(facadeGO, owsd.startPos, owsd.endPos, Colors.ONE_WAY_STREET_COLOR_FORWARD, STREET_LINE_THICKNESS);
		}

		// Stars.
		GameObject starFacadePrefab = (GameObject)Resources.Load("Prefabs/PropFacades/StarFacade");
		for (int i = 0; i < _levelData.starDatas.Count; i++)
		{
			// A star's index in starDatas is what its collected status is looked up by.
			bool isCollected = GameManagers.Instance.DataManager.starStatuses.GetIsCollected(worldIndex, _levelData.LevelKey, i);
			StarFacade starFacade = ((GameObject)Instantiate(starFacadePrefab)).GetComponent<StarFacade>();
			starFacade.transform.SetParent(facadeGO.transform);
			starFacade.transform.localScale = Vector3.one;
			starFacade.Initialize(_levelData.starDatas[i], isCollected);
			starFacade.SetAlpha(1f);
		}
	}

	private SpriteLine AddFacadeLine(GameObject _facadeGO, Vector2 _startPos, Vector2 _endPos, Color _color, float _thickness)
	{
		SpriteLine line = new GameObject().AddComponent<SpriteLine>();
		line.name = "FacadeLine";
		line.transform.SetParent(_facadeGO.transform);
		// With a zero local position, the start and end given to Initialize are taken in the
		// facade's coordinates.
		line.transform.localPosition = Vector3.zero;
		line.Initialize(_startPos, _endPos);
		line.SetThickness(_thickness);
		line.SetColor(_color);
		return line;
	}

	/// <summary>
	/// Converts the map point to each level's local coordinates; where bounds overlap, the first
	/// level in the dictionary's enumeration wins, and empty space gives null.
	/// </summary>
	private LevelData GetLevelDataAtPos(Vector2 _posMap)
	{
		foreach (var levelDataEntry in worldDataRef.LevelDatas)
		{
			LevelData ld = levelDataEntry.Value;
			Rect bounds = ld.boundsLocal;
			if (bounds.Contains(_posMap - ld.AbsolutePos))
			{
				return ld;
			}
		}
		return null;
	}

	#endregion

	#region Level links

	private LevelLinkView AddLevelLinkView(LevelLinkData _levelLinkData)
	{
		GameObject viewGO = new GameObject("LevelLinkView_" + _levelLinkData.LevelDataAKey + "_" + _levelLinkData.LevelDataBKey);
		viewGO.transform.SetParent(mapLayerTF);
		// Both circles are children of the view object before the LevelLinkView component is added
		// and initialized.
		AddConnectionCircle(viewGO.transform, "ConnectionCircleA");
		AddConnectionCircle(viewGO.transform, "ConnectionCircleB");

		LevelLinkView view = viewGO.AddComponent<LevelLinkView>();
		view.Initialize(this, worldDataRef, _levelLinkData);
		view.DisplayAsIncompleteIfBrokenConnection();
		// levelLinkViews is what circle picking walks; delete and replace remove from it and from
		// LevelLinkDatas together so the two stay in step.
		levelLinkViews.Add(view);
		return view;
	}

	private void AddConnectionCircle(Transform _viewTF, string _name)
	{
		GameObject circleGO = new GameObject(_name);
		circleGO.transform.SetParent(_viewTF);
		circleGO.transform.localScale = Vector3.one;
		circleGO.AddComponent<CircleCollider2D>();
		circleGO.AddComponent<LevelLinkViewConnectionCircle>();
	}

	/// <summary>
	/// Passing (null, null) is how selection is cleared; the old view gets OnDeselected only when a
	/// different view is chosen, and passing a circle also starts dragging it.
	/// </summary>
	public void SetLevelLinkViewSelected(LevelLinkView _levelLinkView, LevelLinkViewConnectionCircle _connectionCircle)
	{
		if (levelLinkViewSelected != null && levelLinkViewSelected != _levelLinkView)
		{
			levelLinkViewSelected.OnDeselected();
		}

		levelLinkViewSelected = _levelLinkView;
		willDeleteLevelLinkViewSelected = false;
		connectionCircleDragging = null;

		if (_connectionCircle != null)
		{
			connectionCircleDragging = _connectionCircle;
			_connectionCircle.StartDraggingMe();
		}
	}

	/// <summary>
	/// Returns the closest circle of any link within the pick radius, compared against each
	/// circle's local position; because the test is &lt;=, a later circle at an equal distance
	/// wins.
	/// </summary>
	private LevelLinkViewConnectionCircle GetConnectionCircleNearPos(Vector2 _posMap, out LevelLinkView _levelLinkView)
	{
		LevelLinkViewConnectionCircle closestCircle = null;
		_levelLinkView = null;
		float closestDist = CONNECTION_CIRCLE_PICK_RADIUS;
		for (int i = 0; i < levelLinkViews.Count; i++)
		{
			LevelLinkViewConnectionCircle[] circles = { levelLinkViews[i].ConnectionCircleA, levelLinkViews[i].ConnectionCircleB };
			for (int c = 0; c < circles.Length; c++)
			{
				Vector3 circlePos = circles[c].transform.localPosition;
				float dist = Vector2.Distance(_posMap, new Vector2(circlePos.x, circlePos.y));
				if (dist <= closestDist)
				{
					closestDist = dist;
					closestCircle = circles[c];
					_levelLinkView = levelLinkViews[i];
				}
			}
		}
		return closestCircle;
	}

	private void OnDropConnectionCircle()
	{
		LevelLinkViewConnectionCircle circle = connectionCircleDragging;
		connectionCircleDragging = null;
		circle.StopDraggingMe();

		// Snap onto the nearest street end of the circle's level, so that the SegueStreet starts
		// where a street ends.
		bool isCircleA = circle == levelLinkViewSelected.ConnectionCircleA;
		LevelLinkData lld = levelLinkViewSelected.LevelLinkDataRef;
		LevelData ld = worldDataRef.LevelDatas[isCircleA ? lld.LevelDataAKey : lld.LevelDataBKey];
		Vector2 posLocal = circle.GetPosRelativeToMyLevelData();
		Vector2 snappedPosLocal;
		// If no street end lies within the snap radius, the circle stays exactly where it was
		// dropped.
		if (GetNearestStreetEnd(ld, posLocal, out snappedPosLocal))
		{
			Vector2 snappedPosMap = snappedPosLocal + ld.AbsolutePos;
			circle.transform.localPosition = new Vector3(snappedPosMap.x, snappedPosMap.y, circle.transform.localPosition.z);
		}

		// The link data is updated from the circles only after snapping, so the stored connecting
		// position is the snapped one.
		levelLinkViewSelected.SetLevelLinkConnectingPosFromConnectionCirclesPoses();
		levelLinkViewSelected.UpdateLinkLine();
		levelLinkViewSelected.DisplayAsIncompleteIfBrokenConnection();
	}

	/// <summary>
	/// Only regular and one-way street ends are candidates. Example: from (100, 0) with ends at
	/// (140, 0) and (0, 0), the distances are 40 and 100, so it snaps to (140, 0); with nothing
	/// within 60 it returns false and leaves _streetEnd equal to the input.
	/// </summary>
	private bool GetNearestStreetEnd(LevelData _levelData, Vector2 _posLocal, out Vector2 _streetEnd)
	{
		List<Vector2> ends = new List<Vector2>();
		for (int i = 0; i < _levelData.streetDatas.Count; i++)
		{
			ends.Add(_levelData.streetDatas[i].startPos);
			ends.Add(_levelData.streetDatas[i].endPos);
		}
		for (int i = 0; i < _levelData.oneWayStreetDatas.Count; i++)
		{
			ends.Add(_levelData.oneWayStreetDatas[i].startPos);
			ends.Add(_levelData.oneWayStreetDatas[i].endPos);
		}

		_streetEnd = _posLocal;
		float closestDist = STREET_END_SNAP_RADIUS;
		bool didFind = false;
		for (int i = 0; i < ends.Count; i++)
		{
			float dist = Vector2.Distance(_posLocal, ends[i]);
			if (dist <= closestDist)
			{
				closestDist = dist;
				_streetEnd = ends[i];
				didFind = true;
			}
		}
		return didFind;
	}

	private void DeleteLevelLinkViewSelected()
	{
		LevelLinkView view = levelLinkViewSelected;
		// Clearing the selection first sends the view OnDeselected before its object is destroyed.
		SetLevelLinkViewSelected(null, null);

		worldDataRef.LevelLinkDatas.Remove(view.LevelLinkDataRef);
		levelLinkViews.Remove(view);
		Destroy(view.gameObject);
		Debug.Log("Map editor: deleted the link " + view.LevelLinkDataRef.LevelDataAKey + " - " + view.LevelLinkDataRef.LevelDataBKey + ".");
	}

	private void ToggleLevelLinkViewSelectedIsSecret()
	{
		LevelLinkData lld = levelLinkViewSelected.LevelLinkDataRef;
		// A new LevelLinkData copies the keys and connecting points with the secret flag inverted,
		// and replacing it rebuilds the view so the change is displayed.
		LevelLinkData toggledLink = new LevelLinkData(lld.LevelDataAKey, lld.LevelDataBKey, lld.ConnectingPosA, lld.ConnectingPosB, !lld.IsSecretLink);
		ReplaceLevelLinkViewSelected(toggledLink);
		Debug.Log("Map editor: the link " + lld.LevelDataAKey + " - " + lld.LevelDataBKey + " is " + (toggledLink.IsSecretLink ? "secret" : "not secret") + ".");
	}

	private void ReplaceLevelLinkViewSelected(LevelLinkData _newLinkData)
	{
		LevelLinkView oldView = levelLinkViewSelected;
		SetLevelLinkViewSelected(null, null);

		int index = worldDataRef.LevelLinkDatas.IndexOf(oldView.LevelLinkDataRef);
		// The new data takes the old link's ID and list slot, so the link keeps its place and
		// identity, and the rebuilt view is selected again.
		_newLinkData.LevelLinkID = oldView.LevelLinkDataRef.LevelLinkID;
		worldDataRef.LevelLinkDatas[index] = _newLinkData;
		levelLinkViews.Remove(oldView);
		Destroy(oldView.gameObject);

		SetLevelLinkViewSelected(AddLevelLinkView(_newLinkData), null);
	}

	/// <summary>
	/// The first press marks a level and the point under the mouse; the second, over another level,
	/// links the two at those points (snapped to street ends where one is near).
	/// </summary>
	private void OnPressNewLink(Vector2 _mousePosMap)
	{
		LevelData ld = GetLevelDataAtPos(_mousePosMap);
		if (ld == null)
		{
			Debug.Log("Map editor: there's no level under the mouse to link.");
			return;
		}

		Vector2 posLocal = _mousePosMap - ld.AbsolutePos;
		Vector2 snappedPosLocal;
		// The return value is ignored because, when no street end is near, the out value is the
		// unsnapped local point itself.
		GetNearestStreetEnd(ld, posLocal, out snappedPosLocal);

		// Pressing N again over the same level just moves the first point; a link always joins two
		// different levels.
		if (newLinkLevelKeyA == null || newLinkLevelKeyA == ld.LevelKey)
		{
			newLinkLevelKeyA = ld.LevelKey;
			newLinkConnectingPosA = snappedPosLocal;
			Debug.Log("Map editor: linking from " + ld.LevelKey + "; press N over the level to link it to.");
			return;
		}

		// New links always start as not secret; T toggles them afterwards.
		LevelLinkData newLink = new LevelLinkData(newLinkLevelKeyA, ld.LevelKey, newLinkConnectingPosA, snappedPosLocal, false);
		worldDataRef.LevelLinkDatas.Add(newLink);
		SetLevelLinkViewSelected(AddLevelLinkView(newLink), null);
		Debug.Log("Map editor: linked " + newLinkLevelKeyA + " - " + ld.LevelKey + ".");
		newLinkLevelKeyA = null;
	}

	private void SaveLevelLinks()
	{
		// Refreshes the links' IDs and the levels' bounds from the links as they stand now.
		worldDataRef.SetAllLevelDatasBounds();
		// The data saved is WorldData as edited, including links not yet seen in any view.
		LevelSaverLoader.SaveLevelLinksFile(worldDataRef);
		Debug.Log("Map editor: saved " + worldDataRef.LevelLinkDatas.Count + " links of world " + worldIndex + ".");
	}

	#endregion

	#region Update

	private void Update()
	{
		if (isGoingBackToGame)
			return;

		// Runs before any mouse test so that MousePosRelative reflects this frame's pan and zoom.
		UpdateCamera();
		Vector3 mousePosRelative = GameManagers.Instance.InputManager.MousePosRelative;
		Vector2 mousePosMap = new Vector2(mousePosRelative.x, mousePosRelative.y);

		if (Input.GetMouseButtonDown(0))
		{
			LevelLinkView view;
			LevelLinkViewConnectionCircle circle = GetConnectionCircleNearPos(mousePosMap, out view);
			// A press away from every circle deselects, which also cancels a pending delete.
			if (circle != null)
				SetLevelLinkViewSelected(view, circle);
			else
				SetLevelLinkViewSelected(null, null);
		}
		if (Input.GetMouseButtonUp(0) && connectionCircleDragging != null)
		{
			OnDropConnectionCircle();
		}

		// Key actions form one else-if chain, so at most one runs a frame, with Delete first.
		if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
		{
			if (levelLinkViewSelected != null)
			{
				// Delete needs two presses on the same selection: the first only arms it.
				if (willDeleteLevelLinkViewSelected)
					DeleteLevelLinkViewSelected();
				else
					willDeleteLevelLinkViewSelected = true;
			}
		}
		else if (Input.GetKeyDown(KeyCode.T) && levelLinkViewSelected != null)
		{
			ToggleLevelLinkViewSelectedIsSecret();
		}
		else if (Input.GetKeyDown(KeyCode.N))
		{
			OnPressNewLink(mousePosMap);
		}
		else if (Input.GetKeyDown(KeyCode.S))
		{
			SaveLevelLinks();
		}
		else if (Input.GetKeyDown(KeyCode.I))
		{
			GameManagers.Instance.DataManager.Debug_doShowMapEditorInstructions = !GameManagers.Instance.DataManager.Debug_doShowMapEditorInstructions;
			UpdateInstructions();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape first cancels the selection and any half-made link; only with neither pending
			// does it leave the editor.
			if (levelLinkViewSelected != null || newLinkLevelKeyA != null)
			{
				SetLevelLinkViewSelected(null, null);
				newLinkLevelKeyA = null;
			}
			else
			{
				GoBackToGame();
			}
		}
	}

	private void UpdateCamera()
	{
		Vector3 camPos = mapEditorCamera.transform.localPosition;
		Vector2 panDir = Vector2.zero;
		if (Input.GetKey(KeyCode.LeftArrow)) panDir.x -= 1;
		if (Input.GetKey(KeyCode.RightArrow)) panDir.x += 1;
		if (Input.GetKey(KeyCode.DownArrow)) panDir.y -= 1;
		if (Input.GetKey(KeyCode.UpArrow)) panDir.y += 1;
		if (panDir != Vector2.zero)
		{
			// Pan speed is in map units a second at map scale 1, so the view moves a steady amount of
			// screen whatever the zoom.
			Vector2 panWorld = panDir * CAMERA_PAN_SPEED / mapScale * MAP_LAYER_SCALE * Time.deltaTime;
			camPos += new Vector3(panWorld.x, panWorld.y, 0f);
			mapEditorCamera.transform.localPosition = camPos;
			// The camera position is saved every frame it moves and read back in OpenWorld.
			PlayerPrefs.SetFloat(SaveKeys.MAP_EDITOR_CAMERA_POS_X, camPos.x);
			PlayerPrefs.SetFloat(SaveKeys.MAP_EDITOR_CAMERA_POS_Y, camPos.y);
		}

		if (Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			mapScale = Mathf.Min(MAP_SCALE_MAX, mapScale * 1.25f);
			mapEditorCamera.SetScale(mapScale);
			PlayerPrefs.SetFloat(SaveKeys.MAP_EDITOR_MAP_SCALE, mapScale);
		}
		else if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			mapScale = Mathf.Max(MAP_SCALE_MIN, mapScale / 1.25f);
			mapEditorCamera.SetScale(mapScale);
			PlayerPrefs.SetFloat(SaveKeys.MAP_EDITOR_MAP_SCALE, mapScale);
		}

		// The mouse in map coordinates: the camera's position in map units and the map's zoom.
		Vector3 camPosMap = mapEditorCamera.transform.localPosition / MAP_LAYER_SCALE;
		GameManagers.Instance.InputManager.UpdateMousePosRelative(new Vector3(camPosMap.x, camPosMap.y, 0f), mapScale);
	}

	private void UpdateInstructions()
	{
		// The text field is optional in the scene.
		if (instructionsText == null)
			return;
		instructionsText.text = INSTRUCTIONS;
		instructionsText.enabled = GameManagers.Instance.DataManager.Debug_doShowMapEditorInstructions;
	}

	private void GoBackToGame()
	{
		// Set before the load so Update stops handling input until the new scene replaces this
		// one.
		isGoingBackToGame = true;
		SetLevelLinkViewSelected(null, null);
		mapEditorCamera.BlurScreenForLoading();
		SceneManager.LoadScene(SceneNames.GAMEPLAY);
	}

	#endregion
}
