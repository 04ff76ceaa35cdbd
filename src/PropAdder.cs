/*
 * Turns edit-mode keyboard and mouse input into new props on the current level, once per frame.
 * With left Shift held and left Control not held, a letter key adds one prop at the unsnapped
 * mouse position. S, O and M instead add a street, one-way street or moving street centred on the
 * grid-snapped mouse position. Holding S or O without Shift switches to chained drawing, where
 * each left click ends a street begun at the previous click. The two private fields carry that
 * chain's last click between frames, and releasing S or O clears it.
 */
using UnityEngine;

public class PropAdder : MonoBehaviour
{
	
	/// <summary>
	/// True once a click has been recorded while S or O is held; cleared on any frame where neither
	/// key counts as held, so the next chain starts fresh.
	/// </summary>
	private bool didSetQuickAddingStreetPointA;
	/// <summary>
	/// Last click of the chain, stored unsnapped; it is snapped only when used as a street start.
	/// </summary>
	private Vector2 quickAddingStreetPointA;

	[SerializeField] private GameController gameControllerRef;
	
	[SerializeField] public GameObject bombPrefab;
	[SerializeField] public GameObject cameraEffectZonePrefab;
	[SerializeField] public GameObject cartEchoPrefab;
	[SerializeField] public GameObject cartEchoSpawnerPrefab;
	[SerializeField] public GameObject cartEchoSpawnerSwitchPrefab;
	[SerializeField] public GameObject cartTeleporterPrefab;
	[SerializeField] public GameObject challengeModeCheckpointPrefab;
	[SerializeField] public GameObject challengeModeFinishLinePrefab;
	[SerializeField] public GameObject coverupPrefab;
	[SerializeField] public GameObject coverupLockPrefab;
	[SerializeField] public GameObject enemyPrefab;
	[SerializeField] public GameObject enemyGatePrefab;
	[SerializeField] public GameObject fastTravelSpotPrefab;
	[SerializeField] public GameObject intersectionLockPrefab;
	[SerializeField] public GameObject intersectionSwitchPrefab;
	[SerializeField] public GameObject lengtherPrefab;
	[SerializeField] public GameObject movingStreetPrefab;
	[SerializeField] public GameObject oneWayStreetPrefab;
	[SerializeField] public GameObject oneWayStreetReverserPrefab;
	[SerializeField] public GameObject padkeyPrefab;
	[SerializeField] public GameObject padlockPrefab;
	[SerializeField] public GameObject playerStartPrefab;
	[SerializeField] public GameObject progressGatePrefab;
	[SerializeField] public GameObject rateGameLocerPrefab;
	[SerializeField] public GameObject segueStreetPrefab;
	[SerializeField] public GameObject starPrefab;
	[SerializeField] public GameObject streetPrefab;
	[SerializeField] public GameObject streetFlipperPrefab;
	[SerializeField] public GameObject worldWarpPrefab;
	
	
	/// <summary>
	/// Input is read only in edit mode; outside it nothing is added and the chain state is left as
	/// it was.
	/// </summary>
	private void Update()
	{

		if (gameControllerRef.IsEditMode)
		{
			AddPropsFromInput();
		}
		
	}

	void AddPropsFromInput()
	{
		// The unsnapped position places point props; the snapped copy is used only for the preset
		// streets.
		Vector3 mousePosRelative = GameManagers.Instance.InputManager.MousePosRelative;
		Vector3 mousePosRelativeSnapped = GameMathUtils.SnapVector3ToGrid(mousePosRelative);


		// WHEN SHIFT
		if (Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl))
		{
			// OLDSCHOOL INPUTS
			if (Input.GetKeyDown(KeyCode.B))
			{
				// GetKeyDown is true only on the frame the key goes down, and the else-if chain
				// adds at most one prop per frame even if several keys go down together.
				gameControllerRef.CurrentLevel.AddBomb(mousePosRelative, true);
			} else if (Input.GetKeyDown(KeyCode.Z))
			{
				gameControllerRef.CurrentLevel.AddCameraEffectZone(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.W))
			{
				gameControllerRef.CurrentLevel.AddCartEchoSpawner(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.Q))
			{
				gameControllerRef.CurrentLevel.AddCartEchoSpawnerSwitch(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.J))
			{
				gameControllerRef.CurrentLevel.AddChallengeModeCheckpoint(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.C))
			{
				gameControllerRef.CurrentLevel.AddCoverup(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.V))
			{
				gameControllerRef.CurrentLevel.AddCoverupLock(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.E))
			{
				gameControllerRef.CurrentLevel.AddEnemy(mousePosRelative, 2f);
			} else if (Input.GetKeyDown(KeyCode.G))
			{
				gameControllerRef.CurrentLevel.AddEnemyGate(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.A))
			{
				gameControllerRef.CurrentLevel.AddFastTravelSpot(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.N))
			{
				gameControllerRef.CurrentLevel.AddIntersectionLock(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.I))
			{
				gameControllerRef.CurrentLevel.AddIntersectionSwitch(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.H))
			{
				gameControllerRef.CurrentLevel.AddLengther(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.R))
			{
				gameControllerRef.CurrentLevel.AddOneWayStreetReverser(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.K))
			{
				gameControllerRef.CurrentLevel.AddPadkey(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.L))
			{
				gameControllerRef.CurrentLevel.AddPadlock(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.P))
			{
				gameControllerRef.CurrentLevel.AddProgressGate(mousePosRelative, 999);
			} else if (Input.GetKeyDown(KeyCode.Y))
			{
				gameControllerRef.CurrentLevel.AddRateGameLocer(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.T))
			{
				gameControllerRef.CurrentLevel.AddStar(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.F))
			{
				gameControllerRef.CurrentLevel.AddStreetFlipper(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.D))
			{
				gameControllerRef.CurrentLevel.AddWorldWarp(mousePosRelative);
			} else if (Input.GetKeyDown(KeyCode.S))
			{
				// need to snap because street style is what it is!
				StreetData newStreetData = new StreetData
				{
					startPos = new Vector2(mousePosRelativeSnapped.x - 80, mousePosRelativeSnapped.y),
					endPos = new Vector2(mousePosRelativeSnapped.x + 80, mousePosRelativeSnapped.y)
				};
				
				// Example: a snapped mouse at (100, 40) gives a street from (20, 40) to (180, 40),
				// 160 units wide.
				gameControllerRef.CurrentLevel.AddStreet(newStreetData);
				
			} else if (Input.GetKeyDown(KeyCode.O))
			{
				// need to snap because street style is what it is!
				OneWayStreetData newStreetData = new OneWayStreetData
				{
					startPos = new Vector2(mousePosRelativeSnapped.x - 80, mousePosRelativeSnapped.y),
					endPos = new Vector2(mousePosRelativeSnapped.x + 80, mousePosRelativeSnapped.y)
				};
				
				// Same 160-unit horizontal span as the plain street, from left to right.
				gameControllerRef.CurrentLevel.AddOneWayStreet(newStreetData);
				
			} else if (Input.GetKeyDown(KeyCode.M))
			{
				// need to snap because street style is what it is!
				MovingStreetData newStreetData = new MovingStreetData
				{
					startPosA = new Vector2(mousePosRelativeSnapped.x - 80, mousePosRelativeSnapped.y),
					endPosA = new Vector2(mousePosRelativeSnapped.x + 80, mousePosRelativeSnapped.y),
					startPosB = new Vector2(mousePosRelativeSnapped.x - 80, mousePosRelativeSnapped.y - 40),
					endPosB = new Vector2(mousePosRelativeSnapped.x + 80, mousePosRelativeSnapped.y - 40),
					channel = 0
				};
				
				// The second path lies 40 units below the first, so with the snapped mouse at
				// (100, 40) it runs from (20, 0) to (180, 0); channel starts at 0.
				gameControllerRef.CurrentLevel.AddMovingStreet(newStreetData);
				
			}
		}
		

		// STREET SATYLE ADDER (MOUSE DOWNS)
		
		bool IsSDown = Input.GetKey(KeyCode.S) && !Input.GetKey(KeyCode.LeftShift);
		// Shift excludes chained drawing, so Shift+S and Shift+O add only the preset street above
		// and never record a chain point.
		bool IsODown = Input.GetKey(KeyCode.O) && !Input.GetKey(KeyCode.LeftShift);
		// Any frame where neither S nor O is held without Shift drops the pending point, so
		// letting go of the key ends the chain.
		if (IsSDown || IsODown)
		{
			// Only the frame the left button goes down counts, so holding the button adds nothing
			// more.
			if (Input.GetMouseButtonDown(0))
			{
				// The first click of a chain only records point A; each later click also adds a
				// street.
				if (didSetQuickAddingStreetPointA)
				{
					// need to snap because street style is what it is!
					Vector2 quickAddingStreetPointASnapped = GameMathUtils.SnapVector2ToGrid(quickAddingStreetPointA.x,
						quickAddingStreetPointA.y);
					// Both ends are snapped at use, so a street joins the grid points nearest the
					// previous and current clicks.
					Vector2 newPointSnapped = GameMathUtils.SnapVector2ToGrid(mousePosRelative.x,
						mousePosRelative.y);

					// If S and O are both held, S wins and a plain street is added.
					if (IsSDown)
					{
						StreetData newStreetData = new StreetData
						{
							startPos = quickAddingStreetPointASnapped,
							endPos = newPointSnapped
						};
					
						gameControllerRef.CurrentLevel.AddStreet(newStreetData);
					}
					else
					{
						OneWayStreetData newStreetData = new OneWayStreetData
						{
							startPos = quickAddingStreetPointASnapped,
							endPos = newPointSnapped
						};
						
						gameControllerRef.CurrentLevel.AddOneWayStreet(newStreetData);
						
					}
				}
				
				// The current click becomes the start of the next segment, so clicks at (10, 10),
				// (50, 30) and (90, 10) give two streets that meet at the snapped middle point.
				quickAddingStreetPointA = mousePosRelative;
				didSetQuickAddingStreetPointA = true;
			}
		}
		else
		{
			didSetQuickAddingStreetPointA = false;
		}
	}
	
}
