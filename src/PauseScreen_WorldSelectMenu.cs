/*
 * A game menu holding only a serialized world-select controller reference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseScreen_WorldSelectMenu : BaseMenu_Game
{
	[SerializeField] private WorldSelectController worldSelectControllerRef;
}
