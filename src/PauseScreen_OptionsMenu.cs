/*
 * Options menu that uses the BaseMenu_Game behaviour with no additions.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen_OptionsMenu : BaseMenu_Game
{
}
