/*
 * Builds an in-game menu whose child selectables are stacked vertically, sized to fit and slid in
 * from the side. Awake first removes buttons not offered on this platform, then collects the
 * remaining selectables, stacks them and resizes the menu to the stack. On mobile the menu is also
 * enlarged and pinned to the bottom-left corner. Open pushes the items off to the right, and each
 * Update eases them back toward x = 0 while open, or toward a small leftward offset while closed,
 * then refreshes the master alpha.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BaseMenu_Game : BaseMenu
{
	/// <summary>
	/// Selectables that get stacked and slid; it is empty when automatic positioning is off, so the
	/// stacking, sizing and sliding then do nothing.
	/// </summary>
	protected List<Selectable> animatableSelectables;

	[SerializeField] private bool doAutomaticallyPositionSelectables = true;




	protected override void Awake()
	{
		estimatedClosingAnimationDuration = 0.3f;

		// DestroyImmediate removes the objects at once, so the search in FindAnimatableSelectables
		// no longer finds them and no gaps are left in the stack.
		DestroyUnavailablePlatformSpecificSelectables();
		FindAnimatableSelectables();

		base.Awake();

		// Stacking runs before the height is measured, because the height is read from the last
		// item's final position.
		PositionAnimatableSelectablesY();

		if( doAutomaticallyPositionSelectables == true )
		{
			RectTransform rt = this.GetComponent<RectTransform>();

			// Set height
			if( animatableSelectables.Count > 0 )
			{
				// Height = distance of the last item below the top plus its own height; e.g. four
				// items 30 apart, the first at y = 0 and each 30 high, give 90 + 30 = 120.
				RectTransform lastChild_rt = animatableSelectables[animatableSelectables.Count-1].GetComponent<RectTransform>();

				float newHeight = Mathf.Abs( lastChild_rt.anchoredPosition.y ) + lastChild_rt.sizeDelta.y;
				rt.sizeDelta = new Vector2( rt.sizeDelta.x, newHeight );
			}

			if( PlatformManager.IsPlatformMobile() )
			{
				// Mobile enlarges the whole menu 1.6 times and anchors it bottom-left, 42 units
				// above the bottom edge.
				this.transform.localScale = Vector3.one * 1.6f;

				rt.pivot = new Vector2( 0f, 0f );
				rt.anchorMax = new Vector2( 0f, 0f );
				rt.anchorMin = new Vector2( 0f, 0f );
				rt.anchoredPosition = new Vector2( rt.anchoredPosition.x, 42f );
			}
		}
	}

	void DestroyUnavailablePlatformSpecificSelectables()
	{
		Selectable[] selectables = this.GetComponentsInChildren<Selectable>();

		// Walks the array backwards while destroying items in it.
		for( int i = selectables.Length - 1; i >= 0; i-- )
		{
			if( selectables[i].GetComponent<PlatformSpecificButton>() != null )
			{
				if( selectables[i].GetComponent<PlatformSpecificButton>().IsAvailableOnCurrentPlatform() == false )
				{
					DestroyImmediate( selectables[i].gameObject );
				}
			}
		}
	}

	void FindAnimatableSelectables()
	{
		if( doAutomaticallyPositionSelectables == true )
		{
			Selectable[] selectables = this.GetComponentsInChildren<Selectable>();
			animatableSelectables = new List<Selectable>( selectables );
		}
		else
		{
			animatableSelectables = new List<Selectable>();
		}
	}

	void PositionAnimatableSelectablesY()
	{
		bool containsSliderElements = false;
		// One slider anywhere in the list widens the spacing for every item.
		for( int i = 0; i < animatableSelectables.Count; i++ )
		{
			if( animatableSelectables[i].GetComponent<BaseSlider>() != null )
			{
				containsSliderElements = true;
				break;
			}
		}

		// Spacing is 30 units, or 38 with a slider, plus 16 on mobile; e.g. a mobile menu with a
		// slider uses 54.
		float heightIncement = containsSliderElements ? 38 : 30;
		if( PlatformManager.IsPlatformMobile() ) { heightIncement += 16; }

		// The first item keeps its position; each later item is placed below the item before it,
		// which has already been moved, so the offsets add up down the list.
		for( int i = 1; i < animatableSelectables.Count; i++ )
		{
			float prevLocalY = animatableSelectables[i-1].transform.localPosition.y;
			float thisHeightIncrement = heightIncement;
			animatableSelectables[i].transform.localPosition = new Vector3( animatableSelectables[i].transform.localPosition.x, prevLocalY - thisHeightIncrement, animatableSelectables[i].transform.localPosition.z );
		}
	}

	void AnimateComponentsIn()
	{
		MasterAlpha = 0f;

		for( int i = 0; i < animatableSelectables.Count; i++ )
		{
			// Start offsets grow by item: x = 40, 52, 64 and so on, so lower items travel farther
			// and arrive later.
			animatableSelectables[i].transform.localPosition = new Vector3( 40 + i * 12, animatableSelectables[i].transform.localPosition.y, animatableSelectables[i].transform.localPosition.z );
		}
	}

	/// <summary>
	/// Hook that subclasses override to set which buttons are interactable; Open calls it before
	/// the base opening runs.
	/// </summary>
	protected virtual void UpdateSpecificButtonsInteractable()
	{
	}


	public override void Open()
	{
		UpdateSpecificButtonsInteractable();

		base.Open();

		AnimateComponentsIn();
	}

	protected override void Update()
	{
		UpdateComponentPositionsAndAlphas();

		base.Update();
	}


	void UpdateComponentPositionsAndAlphas()
	{
		// Per-frame factor capped at 1, so one step never covers more than a quarter of the
		// remaining distance.
		float frameTimeScaleUnscaled = Mathf.Min( 1, Time.unscaledDeltaTime * GameVisualProperties.WorldTimeScale );

		for( int i = 0; i < animatableSelectables.Count; i++ )
		{
			// Closed items drift to x = -30 + i * 2.2; e.g. the third item (i = 2) heads for
			// -25.6.
			float targetLocalPositionX = isOpen ? 0 : ( ( -30 ) + ( i * 2.2f ) );
			Vector3 targetLocalPosition = new Vector3( targetLocalPositionX, animatableSelectables[i].transform.localPosition.y, animatableSelectables[i].transform.localPosition.z );

			// Moves a quarter of the remaining distance, scaled by the factor; e.g. an item at x =
			// 40 heading for 0 with factor 1 lands at 30.
			animatableSelectables[i].transform.localPosition += ( targetLocalPosition - animatableSelectables[i].transform.localPosition ) / 4f * frameTimeScaleUnscaled;
		}

		UpdateMasterAlpha();
	}
}
