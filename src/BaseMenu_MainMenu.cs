/*
 * A main-menu panel base that sets itself up in Awake. It first drops selectables that are
 * unavailable on the current platform, then links keyboard/gamepad navigation into one vertical
 * chain with the back button on top, and then stacks the remaining items in a column. It starts
 * hidden at 0.9 scale. Each Update eases the panel's x position toward targetX and its scale
 * toward scaleTarget; Open sets scaleTarget to 1 and Close sets it to 1.2 or 0.9. Subclasses that
 * build their own selectables must do so before calling base.Awake, because filtering, navigation
 * and layout all read the array there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseMenu_MainMenu : BaseMenu
{
	[SerializeField]								protected Selectable backButton;

	[SerializeField]								protected Selectable[] selectables;

	const float slidersBarWidth = 100,
				slidersBarHeight = 4;

	/// <summary>
	/// X anchored position given to every item in the column; subclasses may override it, as the
	/// options menu does with a screen-width-based value.
	/// </summary>
	protected virtual float SelectablesXOffset		{ get { return -10; } }


	/// <summary>
	/// Horizontal local position the panel eases toward every frame; nothing in this class writes
	/// it, so it stays 0 unless a subclass sets it.
	/// </summary>
	protected float targetX;

	/// <summary>
	/// scale is the uniform scale currently applied to the transform; scaleTarget is where Update
	/// eases it.
	/// </summary>
	float scale = 1,
		  scaleTarget = 1;



	/// <summary>
	/// Frame time multiplied by the world time scale, so easing speed follows elapsed time and the
	/// game's time scaling rather than frame count.
	/// </summary>
	float frameTimeScale
	{
		get {return Time.deltaTime * GameVisualProperties.WorldTimeScale; }
	}



	protected override void Awake ()
	{
		estimatedClosingAnimationDuration = 1;

		// Filtering runs first so that navigation links and layout only involve selectables that
		// survive on this platform.
		DestroyUnavailablePlatformSpecificSelectables();

		SetSelectablesNavigation();

		base.Awake();



		// The layout runs after base.Awake. The menu then starts at 0.9 scale and transparent;
		// Open raises scaleTarget to 1, so the panel grows into place when shown.
		PositionSelectables();
		scale = 0.9f;
		ApplyScale();
		MasterAlpha = 0; // hide the menu
	}

	/// <summary>
	/// Rebuilds selectables without items whose PlatformSpecificButton reports them unavailable,
	/// destroying those GameObjects immediately so they never render or get positioned; items
	/// without that component are always kept.
	/// </summary>
	void DestroyUnavailablePlatformSpecificSelectables ()
	{
		var selectablesList = new List<Selectable>();
		for ( int i = 0; i < selectables.Length; ++i )
		{
			var platformSpecificButton = selectables[i].GetComponent<PlatformSpecificButton>();
			if ( platformSpecificButton != null  &&  ! platformSpecificButton.IsAvailableOnCurrentPlatform() )
				DestroyImmediate ( selectables[i].gameObject );
			else
				selectablesList.Add ( selectables[i] );
		}

		selectables = selectablesList.ToArray();
	}

	/// <summary>
	/// Builds an explicit chain: up from the first item goes to the back button, and up/down
	/// otherwise step through array order. The last item has no down link, so navigation does not
	/// wrap. Left from a non-slider returns to the back button, while sliders get no left target.
	/// If backButton is null, the back button's links are skipped and the first item's up link is
	/// null.
	/// </summary>
	void SetSelectablesNavigation()
	{
		if ( backButton != null  &&  selectables.Length > 0 )
		{
			var backNavigation = backButton.navigation;
			backNavigation.mode = Navigation.Mode.Explicit;
			backNavigation.selectOnRight = selectables[0];
			backNavigation.selectOnDown = selectables[0];
			backButton.navigation = backNavigation;
		}

		for ( int i = 0; i < selectables.Length; ++i )
		{
			var nav = selectables[i].navigation;
			nav.mode = Navigation.Mode.Explicit;
			nav.selectOnLeft = selectables[i] is BaseSlider ? null : backButton;
			nav.selectOnRight = null;
			nav.selectOnUp = i > 0 ? selectables[i-1] : backButton;
			nav.selectOnDown = i < selectables.Length - 1 ? selectables[i+1] : null;
			selectables[i].navigation = nav;
		}
	}

    /// <summary>
    /// Places items top-down with itemHeight spacing (100 on mobile, 50 elsewhere, at scale 1.8 or
    /// 1), then shifts all of them up by half the total height. Example with 3 desktop items: y 0,
    /// -50, -100; currentY ends at -150, so adding 75 gives 75, 25, -25.
    /// </summary>
    void PositionSelectables()
    {
    	float currentY = 0;
		float itemHeight = PlatformManager.IsPlatformMobile() ? 100 : 50;
		float itemScale = PlatformManager.IsPlatformMobile() ? 1.8f : 1f;
    	
        for ( int i = 0; i < selectables.Length; ++i )
        {
			// Set slider size:
			if ( selectables[i].GetComponent<BaseSlider>() != null )
			{
				selectables[i].GetComponent<BaseSlider>().SetBarSize ( slidersBarWidth, slidersBarHeight );
			}

            selectables[i].transform.localScale = Vector3.one * itemScale;

            RectTransform rt = selectables[i].GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2 ( SelectablesXOffset, currentY );
            
            currentY -= itemHeight;
        }

        // Center the whole items block vertically
        float height = Mathf.Abs(currentY);
        for ( int i = 0; i < selectables.Length; ++i )
        {
            RectTransform rt = selectables[i].GetComponent<RectTransform>();
            rt.anchoredPosition += new Vector2 ( 0, height*0.5f );
        }

        // On mobile the back button is pinned to the bottom-left corner: pivot and anchors at
        // (0,0), 42 units in from each edge, scale 1.6.
        if ( PlatformManager.IsPlatformMobile() )
			if ( backButton != null )
			{
				RectTransform rt_backButton = backButton.GetComponent<RectTransform>();
				rt_backButton.localScale = Vector3.one * 1.6f;
				rt_backButton.pivot = new Vector2 ( 0, 0 );
				rt_backButton.anchorMax = new Vector2 ( 0, 0 );
				rt_backButton.anchorMin = new Vector2 ( 0, 0 );
				rt_backButton.anchoredPosition = new Vector2 ( 42, 42 );
			}
    }
    
    public override void Open()
    {
    	scaleTarget = 1;
        base.Open();
    }
    
    public override void Close ( bool isSucceededByAnotherMenu )
    {
    	// Grows to 1.2 when another menu replaces this one, and shrinks back to 0.9 when closing
    	// with no successor.
    	scaleTarget = isSucceededByAnotherMenu ? 1.2f : 0.9f;
        base.Close ( isSucceededByAnotherMenu );
    }

	/// <summary>
	/// Scaling errors are caught and logged with the type and object name instead of propagating
	/// out of Awake or Update.
	/// </summary>
	void ApplyScale ()
	{
		try
		{
        	transform.localScale = Vector3.one * scale;
        }
        catch
        {
        	Debug.LogError ( "Ah! Error scaling " + GetType().ToString() + ". gameObject: " + gameObject );
        }

	}

    
    protected override void Update ()
    {
		UpdateComponentsAlphaPosScale();

		base.Update();
    }
    
	/// <summary>
	/// Each frame closes the fraction speedMult (0.16 × frameTimeScale) of the gap between the
	/// current and target x position and scale. The cap at 0.3 means a long frame never jumps more
	/// than 30% of the remaining gap.
	/// </summary>
	void UpdateComponentsAlphaPosScale ()
	{
		float speedMult = 0.16f * frameTimeScale;
		if ( speedMult > 0.3f )
			speedMult = 0.3f;

		transform.localPosition += new Vector3 ( (targetX - transform.localPosition.x) * speedMult, 0 );

		// Compares the transform's actual x scale, so scaling work stops once the snap below has
		// made scale equal to scaleTarget.
		if ( transform.localScale.x != scaleTarget )
		{
			scale += (scaleTarget - scale) * speedMult;
			// Snapping within 0.0001 lets the values become exactly equal, so ApplyScale is not
			// called every frame forever.
			if ( Mathf.Abs ( scale - scaleTarget ) < 0.0001f )
				scale = scaleTarget;
			
			ApplyScale();
		}
		
		UpdateMasterAlpha(); // for base.components
	}
}
