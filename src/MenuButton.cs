/*
 * A Button subclass that adds no members, so it behaves exactly like Unity's Button.
 */
using UnityEngine.UI;

public class MenuButton : Button
{
}
