/*
 * Draws a screen-covering grid of Vectrosity lines parented to the current level, with a darker
 * line every numSmallUnitsPerLargeUnit small cells. The two sizes are static, loaded from
 * PlayerPrefs in Awake and changed with the Minus and Equals keys. Each change is saved back to
 * PlayerPrefs, and the grid is then rebuilt. Update watches camera zoom, camera position and
 * screen size, and calls ShowGrid again when any of them changes. ShowGrid rebuilds the lines only
 * when their count no longer fits the screen, then snaps the grid to a large-cell boundary around
 * the camera. Update does nothing until ShowGrid has found the camera controller.
 */
using UnityEngine;
using Vectrosity;

public class EditModeGrid : MonoBehaviour
{
	//=================================================================================================================
	// VARIABLES
	//=================================================================================================================
	private VectorLine[] lineCols;
	private VectorLine[] lineRows;

	/// <summary>
	/// Same grey for both, with large-cell lines drawn at twice the alpha of small-cell lines.
	/// </summary>
	private Color lineColorSmall = new Color (0.24f, 0.24f, 0.24f, 0.20f);
	private Color lineColorLarge = new Color (0.24f, 0.24f, 0.24f, 0.40f);

	// Static so that all levels use the same gridSize. (Changing grid size looks bad for everyone else.)
	public static int gridSize;
	/// <summary>
	/// Pixels per small cell and small cells per large cell, loaded in Awake (defaults 20 and 4)
	/// and kept at least 4 and 2 by SetGridSizeValues.
	/// </summary>
	public static int numSmallUnitsPerLargeUnit;
	public int GridSize { get { return gridSize; } }

	private bool isGridVisible = true;

	private GameCameraController cameraControllerRef;
	private Level levelRef;


	//=================================================================================================================
	// UNITY METHODS
	//-----------------------------------------------------------------------------------------------------------------
	// HAS CAMERA CHANGED
	private bool HasCameraChanged ()
	{
		// Compares against the zoom, camera position and screen size recorded by the previous
		// Update.
		if (pcameraZoomAmount != cameraControllerRef.ZoomAmount)
			return true;
		if (pcameraPosition != cameraControllerRef.transform.localPosition)
			return true;
		if (pscreenWidth != Screen.width || pscreenHeight != Screen.height)
			return true;

		return false;
	}


	//=================================================================================================================
	// METHODS (GENERAL)
	//-----------------------------------------------------------------------------------------------------------------
	// AWAKE
	private void Awake ()
	{
		gridSize						= PlayerPrefs.GetInt(SaveKeys.GRID_PIXELS_PER_SMALL_UNIT, 20);
		numSmallUnitsPerLargeUnit	= PlayerPrefs.GetInt(SaveKeys.GRID_SMALL_UNITS_PER_LARGE_UNIT, 4);
	}

	//-----------------------------------------------------------------------------------------------------------------
	// CREATE GRID
	private void CreateGrid ()
	{
		// Old lines are released first, so each rebuild starts from fresh arrays.
		DestroyGridLines();

		// For making sure it covers the whole screen, start num at screen size, then expand from that.
		int numLinesCols		= (Screen.width / gridSize) + (numSmallUnitsPerLargeUnit * 2);
		// The screen's cells plus one large cell's worth of extra lines on each side, e.g. a
		// 1920x1080 screen at size 20 with 4 per large unit gives 96+8=104 columns and 54+8=62
		// rows.
		int numLinesRows		= (Screen.height / gridSize) + (numSmallUnitsPerLargeUnit * 2);

		lineCols				= new VectorLine[numLinesCols];
		lineRows				= new VectorLine[numLinesRows];

		// Every column runs the full height of the rows and every row the full width of the
		// columns, e.g. 1240 and 2080 in that example.
		float totalWidth		= gridSize * numLinesCols;
		float totalHeight		= gridSize * numLinesRows;

		float divideBy			= gridSize * numSmallUnitsPerLargeUnit;
		int divideRemaining	= (int)Mathf.Round(divideBy / gridSize);

		for (int i=0; i<numLinesCols; i++)
		{
			Vector3[] points	= new Vector3[2];
			points[0]			= new Vector3(i * gridSize, 0f, 0f);
			points[1]			= new Vector3(i * gridSize, totalHeight, 0f);
			
			lineCols[i]							= new VectorLine("col" + i, points, null, 1f);
			lineCols[i].SetColor (i % divideRemaining == 0 ? lineColorLarge : lineColorSmall);
			// Points are local to this transform, so moving or reparenting the grid moves all
			// lines without rebuilding them; Draw3DAuto keeps them redrawn every frame.
			lineCols[i].drawTransform			= transform;
			lineCols[i].Draw3DAuto();
		}
		
		for (int i=0; i<numLinesRows; i++)
		{
			Vector3[] points	= new Vector3[2];
			points[0]			= new Vector3(0f, i * gridSize, 0f);
			points[1]			= new Vector3(totalWidth, i * gridSize, 0f);
			
			lineRows[i]							= new VectorLine("row" + i, points, null, 1f);
			lineRows[i].SetColor (i % divideRemaining == 0 ? lineColorLarge : lineColorSmall);
			lineRows[i].drawTransform			= transform;
			lineRows[i].Draw3DAuto();
		}
	}

	private Vector3		pcameraPosition;
	private float		pcameraZoomAmount;
	private float		pscreenWidth;
	private float		pscreenHeight;

	
	//-----------------------------------------------------------------------------------------------------------------
	// UPDATE
	private void Update ()
	{
		// Only update if our camera controller has been activated/initialized.
		// This is when the level has been activated (i.e. when playbutton has been activated from pausedmenu).
		if (gameObject.activeInHierarchy && cameraControllerRef != null)
		{
			// Nothing here runs until UpdateGridPosition, called from ShowGrid, has found the
			// camera controller.
			RegisterKeyInputs();

			// ShowGrid rebuilds the lines only if their required count changed, and recentres the
			// grid every time.
			if (HasCameraChanged())
				ShowGrid (levelRef);
		
			pcameraZoomAmount		= cameraControllerRef.ZoomAmount;
			pcameraPosition		= cameraControllerRef.transform.localPosition;
		}

		// Screen size is recorded even before the camera controller is known.
		pscreenWidth				= Screen.width;
		pscreenHeight				= Screen.height;
	}


	//-----------------------------------------------------------------------------------------------------------------
	// REGISTER KEY INPUTS
	private void RegisterKeyInputs ()
	{
		bool isCmdKeyDown = Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl);

		// Minus and Equals shrink or grow the cell size by one pixel, or with Ctrl the number of
		// small cells per large cell by one; SetGridSizeValues clamps the result.
		if (Input.GetKeyDown (KeyCode.Minus))
		{
			if (isCmdKeyDown)
				SetGridSizeValues (gridSize, numSmallUnitsPerLargeUnit - 1);
			else
				SetGridSizeValues (gridSize - 1, numSmallUnitsPerLargeUnit);
		}
		else if (Input.GetKeyDown (KeyCode.Equals))
		{
			if (isCmdKeyDown)
				SetGridSizeValues (gridSize, numSmallUnitsPerLargeUnit + 1);
			else
				SetGridSizeValues (gridSize + 1, numSmallUnitsPerLargeUnit);
		}
	}


	public void ToggleGridVisibility ()
	{
		// Showing the grid again reuses the last level passed to ShowGrid.
		if (isGridVisible)
			HideGrid();
		else
			ShowGrid(levelRef);
	}


	//-----------------------------------------------------------------------------------------------------------------
	// SHOW GRID
	public void ShowGrid (Level _levelRef)
	{
		// Uses the same line-count formula as CreateGrid, so lines are rebuilt only on first show
		// or when the screen or grid values change the count; if lineCols is null, the lineRows
		// test is not evaluated.
		if (lineCols == null || lineCols.Length != (Screen.width / gridSize) + (numSmallUnitsPerLargeUnit * 2) || lineRows.Length != (Screen.height / gridSize) + (numSmallUnitsPerLargeUnit * 2))
			CreateGrid();

		levelRef = _levelRef;

		// Parenting to the level and resetting scale keeps grid units equal to the level's local
		// units.
		transform.SetParent(levelRef.transform);
		transform.localScale = Vector3.one;
		gameObject.SetActive(true);
		isGridVisible = true;

		UpdateGridPosition();
	}


	//-----------------------------------------------------------------------------------------------------------------
	// UPDATE GRID POSITION
	private void UpdateGridPosition ()
	{
		// Grab this dude.
		cameraControllerRef = GameObject.FindGameObjectWithTag(Tags.MAIN_CAMERA).GetComponent<GameCameraController>();

		// Starts half the line count to the left of the camera, in cells relative to the level,
		// then floors to a multiple of numSmallUnitsPerLargeUnit so large lines land on the same
		// level positions. For example, with 104 columns, camera x 1000, level x 0 and size 20:
		// -52+50=-2, floor(-2/4)*4=-4, so x=-80.
		float xPos = -lineCols.Length * 0.5f + (cameraControllerRef.transform.localPosition.x - levelRef.AbsolutePos.x) / gridSize;
		xPos = (int)Mathf.Floor((xPos / numSmallUnitsPerLargeUnit)) * numSmallUnitsPerLargeUnit;

		float yPos = -lineRows.Length * 0.5f + (cameraControllerRef.transform.localPosition.y - levelRef.AbsolutePos.y) / gridSize;
		yPos = (int)Mathf.Floor((yPos / numSmallUnitsPerLargeUnit)) * numSmallUnitsPerLargeUnit;

		transform.localPosition = new Vector3 (xPos * gridSize, yPos * gridSize, 0f);
	}


	//-----------------------------------------------------------------------------------------------------------------
	// HIDE GRID
	private void HideGrid ()
	{
		// Deactivating also stops Update, so camera movement is not tracked until ShowGrid runs
		// again.
		gameObject.SetActive (false);
		isGridVisible = false;
	}


	//-----------------------------------------------------------------------------------------------------------------
	// SET GRID SIZE VALUES
	private void SetGridSizeValues (int _gridSize, int _numSmallUnitsPerLargeUnit)
	{
		// Pressing Minus at size 4 stays at 4; being static and saved to PlayerPrefs, the values
		// also apply to any later grid.
		gridSize						= Mathf.Max (4, _gridSize);
		numSmallUnitsPerLargeUnit	= Mathf.Max (2, _numSmallUnitsPerLargeUnit);

		PlayerPrefs.SetInt(SaveKeys.GRID_PIXELS_PER_SMALL_UNIT, gridSize);
		PlayerPrefs.SetInt(SaveKeys.GRID_SMALL_UNITS_PER_LARGE_UNIT, numSmallUnitsPerLargeUnit);
		
		// Recreate grid to match.
		CreateGrid();
		// Recentres the rebuilt lines at once, using the level from the last ShowGrid.
		UpdateGridPosition();

		Debug.Log("Updated grid units! " + gridSize + ", " +  numSmallUnitsPerLargeUnit + ".");
	}


	//-----------------------------------------------------------------------------------------------------------------
	// DESTROY GRID LINES
	private void DestroyGridLines ()
	{
		if (lineCols != null)
		{
			for (int i = 0; i < lineCols.Length; i++)
			{
				// Destroy takes the element by reference and clears that slot.
				VectorLine.Destroy(ref lineCols[i]);
			}
			lineCols = null;
		}

		if (lineRows != null)
		{
			for (int i = 0; i < lineRows.Length; i++)
			{
				VectorLine.Destroy(ref lineRows[i]);
			}
			lineRows = null;
		}
	}


	//-----------------------------------------------------------------------------------------------------------------
	// ON DESTROY
	private void OnDestroy ()
	{
		// The VectorLines are released explicitly here when the grid GameObject is destroyed.
		DestroyGridLines();

		cameraControllerRef	= null;
		levelRef				= null;
	}
}
