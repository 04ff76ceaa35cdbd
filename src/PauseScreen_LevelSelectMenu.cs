/*
 * Level-select menu that adds the level overlays from the LevelSelectController to its list of
 * selectables. When level select opens, it rebuilds that list and, except on mobile, selects the
 * default level overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen_LevelSelectMenu : BaseMenu_Game
{
	[SerializeField] private LevelSelectController levelSelectControllerRef;




	protected override void Awake()
	{
		base.Awake();

		GameManagers.Instance.EventManager.LevelSelectOpenedEvent += OnLevelSelectOpened;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		GameManagers.Instance.EventManager.LevelSelectOpenedEvent -= OnLevelSelectOpened;
	}


	/// <summary>
	/// Rebuilds the base list, then appends each level overlay; a null overlay list adds nothing.
	/// </summary>
	protected override void ResetAllSelectablesList()
	{
		base.ResetAllSelectablesList();

		if( levelSelectControllerRef.SelectableLevelOverlays != null )
		{
			for( int i = 0; i < levelSelectControllerRef.SelectableLevelOverlays.Count; i++ )
			{
				allSelectables.Add( levelSelectControllerRef.SelectableLevelOverlays[i] );
			}
		}
	}


	public override void ResetMostRecentlySelectedGO()
	{
		// The list is rebuilt first so that the base reset sees the current overlays.
		ResetAllSelectablesList();

		base.ResetMostRecentlySelectedGO();
	}


	void OnLevelSelectOpened()
	{
		ResetAllSelectablesList();

		// Nothing is selected when the list is empty or on mobile.
		if( allSelectables.Count > 0 && PlatformManager.IsPlatformMobile() == false )
		{
			SetSelectedGameObject( levelSelectControllerRef.GetDefaultSelectedLevelOverlayGO() );
		}
	}
}
