/*
 * Save-slot menu with hold-to-erase. Pressing an erase button starts a timer and shows a progress
 * bar next to that slot, and releasing cancels. Holding for 2 seconds runs a coroutine that shows
 * a dark scrim with loading text, erases the slot through DataManager over the next frames,
 * refreshes the slot stats and hides everything again. Opening the menu unmutes the main-menu
 * song's percussion track, and closing mutes it. On mobile, the slots and the bar are shifted down
 * by a fraction of screen height that depends on orientation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class MainMenu_SaveSlotsMenu : BaseMenu_MainMenu
{
	/// <summary>
	/// Hold time in seconds before erasing, plus the full width and the height of the progress bar.
	/// </summary>
	private const float ERASE_SAVE_SLOT_BUTTON_HOLD_DURATION = 2f,
						ERASE_SAVE_SLOT_BAR_WIDTH_FULL = 160f,
						ERASE_SAVE_SLOT_BAR_HEIGHT = 60f;

	/// <summary>
	/// isConfirmingSaveSlotErase gates the per-frame hold timer in SaveSlotEraseUpdate.
	/// </summary>
	private bool isConfirmingSaveSlotErase,
				 pInputAnyKey;

	/// <summary>
	/// -1 means no slot is selected for erasing; ShowEraseSaveSlotBar checks for it.
	/// </summary>
	private int saveSlotErasingIndex = -1;

	/// <summary>
	/// Seconds the erase button has been held; CancelSaveSlotErase sets it to -1.
	/// </summary>
	private float timeHeldDownEraseButton;



    /// <summary>
    /// Public field assigned from outside; the erase coroutine uses it to cover the screen during
    /// the erase.
    /// </summary>
    public FullScrim fullScrimRef;

    private MainMenuSong mainMenuSongRef;

	[SerializeField]							GameObject go_slots;
	[SerializeField]							GameObject[] saveSlotButtonGOs;
	[SerializeField]							GameObject[] eraseSaveSlotButtonGOs;
	[SerializeField]							SaveSlotButtonStats[] saveSlotButtonStats;
	[SerializeField]							GameObject eraseSaveSlotBarGO;
    [SerializeField]                            Image eraseSaveSlotBarFill;
    [SerializeField]                            Image eraseSaveSlotBarStroke;
    
    
	public GameObject GetSaveSlotButtonGO ( int index )
	{
		// Negative indices map to slot 0.
		return saveSlotButtonGOs[ Mathf.Max ( 0, Mathf.Min ( saveSlotButtonGOs.Length, index ) ) ];
	}
	
	protected override GameObject GetDefaultSelectedGameObject ()
	{
		// Default focus goes to the current save slot, clamped into range; for example, index 7
		// with three buttons selects the last one.
		int index = Mathf.Clamp ( GameManagers.Instance.DataManager.CurrentSaveSlotIndex, 0, saveSlotButtonGOs.Length-1 );
		return saveSlotButtonGOs[index];
	}
	
	
	protected override void Awake ()
	{
        // Found before base.Awake, so it is available as soon as Open or Close runs.
        mainMenuSongRef = GameObject.FindObjectOfType<MainMenuSong>();

		base.Awake();

		// The bar starts hidden and the slot stats are drawn once at startup.
		eraseSaveSlotBarGO.SetActive(false);
		UpdateEraseSaveSlotButtonStats();

		SetContentsPositions();
		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += SetContentsPositions;
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= SetContentsPositions;
	}


	void SetContentsPositions ()
	{
		if ( PlatformManager.IsPlatformMobile() )
		{
			// The offset is 5% of relative screen height in landscape and 15% in portrait. The bar
			// gets the same offset as the slots, though ShowEraseSaveSlotBar repositions it per
			// slot later.
			var offset = new Vector3 ( 0, -GameVisualProperties.RelativeScreenSize.y * 0.05f, 0 );
			if ( ! ScreenController.IsDeviceOrientationLandscape() )
				offset = new Vector3 ( 0, -GameVisualProperties.RelativeScreenSize.y * 0.15f, 0 );

			go_slots.transform.localPosition = offset;
			eraseSaveSlotBarGO.transform.localPosition = offset;
		}
	}
    
	void UpdateEraseSaveSlotButtonStats ()
	{
		for ( int i = 0; i < saveSlotButtonStats.Length; ++i )
			saveSlotButtonStats[i].UpdateVisuals();
	}
	
	
	
    public override void Open()
    {
        base.Open();

        mainMenuSongRef.SetPercussionTrackMuted ( false );
    }
    
    public override void Close ( bool isSucceededByAnotherMenu )
    {
        base.Close ( isSucceededByAnotherMenu );

        mainMenuSongRef.SetPercussionTrackMuted ( true );
    }

    protected override void FinishClosing ()
    {
        base.FinishClosing();
    }

    protected override void Update ()
    {        
        base.Update();

        // Checked after base.Update, so erase timing stops once the object is no longer active in
        // the hierarchy.
        if ( ! gameObject.activeInHierarchy )
        	return;
			
        SaveSlotEraseUpdate();
    }

    void SaveSlotEraseUpdate ()
	{
		if ( isConfirmingSaveSlotErase )
		{
            // Uses Time.deltaTime, so the hold duration follows Unity's time scale but not the
            // world time scale used for easing.
            timeHeldDownEraseButton += Time.deltaTime;

			// OnConfirmEraseSaveSlot clears the flag, so the erase starts only once per hold; the
			// bar is still updated on that frame.
			if ( timeHeldDownEraseButton >= ERASE_SAVE_SLOT_BUTTON_HOLD_DURATION )
				OnConfirmEraseSaveSlot();

            UpdateEraseSaveSlotBar();
        }
    }

    void UpdateEraseSaveSlotBar ()
    {
        // Fill is 160 × ((t − 0.1) / 1.9)^0.7. Below 0.1 s the base is negative and Pow yields
        // NaN, which is treated as 0. At t = 1.0 the fill is about 0.59 × 160 ≈ 95 units, and at t
        // = 2.0 it is the full 160.
        float perc = Mathf.Pow ( ( timeHeldDownEraseButton - 0.1f ) / 1.9f, 0.7f );
        if ( float.IsNaN ( perc ) )
        	perc = 0;
        float size = ERASE_SAVE_SLOT_BAR_WIDTH_FULL * Mathf.Max ( 0, perc );
        GameUtils.SizeUIGraphic ( eraseSaveSlotBarFill, size, ERASE_SAVE_SLOT_BAR_HEIGHT );
    }

    void StartConfirmingSaveSlotErase ( int saveSlotIndex )
    {
    	timeHeldDownEraseButton = 0;

    	// The index must be set before ShowEraseSaveSlotBar, which positions the bar on that slot.
    	saveSlotErasingIndex = saveSlotIndex;
    	
		isConfirmingSaveSlotErase = true;

		ShowEraseSaveSlotBar();

        GameUtils.SizeUIGraphic ( eraseSaveSlotBarFill, 0, ERASE_SAVE_SLOT_BAR_HEIGHT );
	}

	/// <summary>
	/// Used both on button release and at the end of the erase coroutine; it hides the bar and
	/// resets all erase state.
	/// </summary>
	public void CancelSaveSlotErase ()
	{
		HideEraseSaveSlotBar();
		
        saveSlotErasingIndex = -1;
		timeHeldDownEraseButton = -1;
		isConfirmingSaveSlotErase = false;
	}

	void OnConfirmEraseSaveSlot ()
	{
		// Clearing the flag first stops later frames of the same hold from starting another
		// coroutine.
		isConfirmingSaveSlotErase = false;
        StartCoroutine ( EraseSaveSlotWithFeedbackCoroutine ( saveSlotErasingIndex ) );
    }

	IEnumerator EraseSaveSlotWithFeedbackCoroutine ( int saveSlotErasingIndex )
	{
		fullScrimRef.Show ( Color.black, 0.6f, true );
		fullScrimRef.ShowLoadingText();

		// Waiting one frame lets the scrim and loading text render before the erase runs.
		yield return null;


		GameManagers.Instance.DataManager.EraseSaveSlot ( saveSlotErasingIndex );
        UpdateEraseSaveSlotButtonStats();

		// One more frame before cleanup so the refreshed stats are drawn while the scrim is still
		// up.
		yield return null;


		CancelSaveSlotErase();
		fullScrimRef.Hide();
	}

	//  Event:

	public void OnEraseSaveSlotButtonDown ( int saveSlotIndex )
	{
		StartConfirmingSaveSlotErase ( saveSlotIndex );
	}

	public void OnEraseSaveSlotButtonUp ()
	{
		CancelSaveSlotErase();
	}



	void ShowEraseSaveSlotBar ()
	{
		eraseSaveSlotBarGO.SetActive ( true );
        GameUtils.SizeUIGraphic ( eraseSaveSlotBarStroke, ERASE_SAVE_SLOT_BAR_WIDTH_FULL, ERASE_SAVE_SLOT_BAR_HEIGHT );

        if ( saveSlotErasingIndex != -1 ) // -1 = default value, no slot currently being erased
        {
	    	GameObject slotBeingErasedGO = GetSaveSlotButtonGO ( saveSlotErasingIndex );
			Vector3 slotBeingErasedLocalPos = slotBeingErasedGO.transform.parent.localPosition + go_slots.transform.localPosition;
			// Places the bar relative to the slot button's parent position plus the go_slots
			// offset, 82 units to the left and 6 up; z is copied from the bar's world position.
			eraseSaveSlotBarGO.transform.localPosition = new Vector3 ( slotBeingErasedLocalPos.x - 50 - 32, slotBeingErasedLocalPos.y + 6, eraseSaveSlotBarGO.transform.position.z );
		}
	}

	void HideEraseSaveSlotBar ()
	{
		eraseSaveSlotBarGO.SetActive ( false );
	}
}
