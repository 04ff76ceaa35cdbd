// The prefabs that the menu scenes load: the sign that MainMenuController puts on a button when a bonus world waits.
using UnityEngine;

namespace GameHostNS
{
	public static class MenuPrefabs
	{
		[Prefab("Prefabs/Menus/BonusContentSign")]
		static GameObject BonusContentSign()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("BonusContentSign", null, typeof(BonusContentSign));
				SceneKit.Blank(go.GetComponent<BonusContentSign>());
				go.GetComponent<BonusContentSign>().GetComponentInChildren<UnityEngine.UI.Text>().text = "+";
				return go;
			});
		}
	}
}
