/*
 * Scrolls the world selection by its serialized direction when clicked, and after each
 * world-select event enables itself only if the world one step that way is selectable.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldSelectScrollButton : MonoBehaviour
{
	[SerializeField] private int scrollDir;
	[SerializeField] private WorldSelectController worldSelectControllerRef;
	
	private void Awake()
	{
		GameManagers.Instance.EventManager.WorldSelectControllerSelectWorldEvent += OnWorldSelectControllerSelectWorld;
	}
	
	private void OnDestroy()
	{
		GameManagers.Instance.EventManager.WorldSelectControllerSelectWorldEvent -= OnWorldSelectControllerSelectWorld;
	}
	
	public void OnClicked()
	{
		this.worldSelectControllerRef.SelectWorldInDir(scrollDir);
	}
	
	private void OnWorldSelectControllerSelectWorld(int selectedWorldIndex)
	{
		// With scrollDir -1 and world 2 selected, this checks whether world 1 is selectable.
		SetButtonInteractable(WorldSelectController.IsWorldSelectable(selectedWorldIndex + scrollDir));
	}
	
	private void SetButtonInteractable(bool _interactable)
	{
		GetComponent<Button>().interactable = _interactable;
	}
}
