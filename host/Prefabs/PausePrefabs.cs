// The prefabs that the pause screen's level select and the level placemats load, and the effects placed beside levels and segue streets.
using UnityEngine;
using UnityEngine.UI;

namespace GameHostNS
{
	public static class PausePrefabs
	{
		/// A level select marker: the button (its onClick chooses the level) with the body image that it sizes.
		[Prefab("Prefabs/LevelSelect/SelectableLevelOverlay")]
		static GameObject SelectableLevelOverlay()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("SelectableLevelOverlay", null, typeof(SelectableLevelOverlay));
				SelectableLevelOverlay overlay = go.GetComponent<SelectableLevelOverlay>();
				SceneKit.Ui("Body", go.transform, typeof(Image));
				overlay.onClick.AddListener(overlay.ChooseThisLevel);
				return go;
			});
		}

		[Prefab("Prefabs/Effects/SecretLevelIndicator")]
		static GameObject SecretLevelIndicator()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("SecretLevelIndicator", null, typeof(SecretLevelIndicator));
				SceneKit.Blank(go.GetComponent<SecretLevelIndicator>());
				return go;
			});
		}

		/// The number box (border sprite and number) or, past four, a glow orb, all under one content object.
		[Prefab("Prefabs/Effects/SubsequentContentSign")]
		static GameObject SubsequentContentSign()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("SubsequentContentSign", null, typeof(SubsequentContentSign));
				SubsequentContentSign sign = go.GetComponent<SubsequentContentSign>();
				GameObject content = SceneKit.Go("AllContent", go.transform);
				GameObject box = SceneKit.Go("NumberBox", content.transform);
				SceneKit.Set(sign, "allContentGO", content);
				SceneKit.Set(sign, "numberBoxGO", box);
				SceneKit.Set(sign, "borderSprite", SceneKit.Go("Border", box.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
				SceneKit.Set(sign, "text", SceneKit.Go("Text", box.transform, typeof(TextMesh)).GetComponent<TextMesh>());
				SceneKit.Set(sign, "glowOrbParticleSystem", SceneKit.Go("GlowOrb", content.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
				return go;
			});
		}
	}
}
