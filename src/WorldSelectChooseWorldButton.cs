/*
 * Treats a press and release as a tap that chooses the selected world only when the pointer moved
 * under 20 screen pixels between them, so drags are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldSelectChooseWorldButton : MonoBehaviour
{
	[SerializeField] private WorldSelectController worldSelectControllerRef;
	
	private Vector2 touchPosDown;

	public void OnPointerDown()
	{
		this.touchPosDown = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}

	public void OnPointerUp()
	{
		Vector2 touchPosUp = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		if (Vector2.Distance(this.touchPosDown, touchPosUp) < 20f)
		{
			worldSelectControllerRef.ChooseSelectedWorld();
		}
	}
}
