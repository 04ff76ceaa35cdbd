// The props that Level loads by Resources path and GamePrefabs.cs doesn't build: the friends' star, the other
// player's cart and the finale's fading street.
using UnityEngine;

namespace GameHostNS
{
	public static class MorePropPrefabs
	{
		[Prefab("Prefabs/Props/FriendsStar")]
		static GameObject FriendsStar()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("FriendsStar", null, typeof(FriendsStar), typeof(CircleCollider2D));
				// The collider is linked before Fill, and Fill skips fields that already hold an
				// object, so circleCollider keeps the star's own collider.
				SceneKit.Set(go.GetComponent<FriendsStar>(), "circleCollider", go.GetComponent<CircleCollider2D>());
				GamePrefabs.Fill(go.GetComponent<FriendsStar>());
				return go;
			});
		}

		[Prefab("Prefabs/Props/OtherPlayerNPC")]
		static GameObject OtherPlayerNPC()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("OtherPlayerNPC", null, typeof(OtherPlayerNPC));
				CartBody body = SceneKit.Go("Body", go.transform, typeof(CartBody)).GetComponent<CartBody>();
				SceneKit.Set(go.GetComponent<OtherPlayerNPC>(), "cartBody", body);
				// The body is linked and filled before the NPC, so the NPC's Fill finds cartBody
				// already set and leaves it alone.
				GamePrefabs.Fill(body);
				GamePrefabs.Fill(go.GetComponent<OtherPlayerNPC>());
				return go;
			});
		}

		/// <summary>
		/// GamePrefabs also marks a builder with this path, and that one adds a SpriteLine child;
		/// this one builds none and leaves every empty field to Fill.
		/// </summary>
		[Prefab("Prefabs/Props/FadeOutStreet")]
		static GameObject FadeOutStreet()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("FadeOutStreet", null, typeof(FadeOutStreet));
				GamePrefabs.Fill(go.GetComponent<FadeOutStreet>());
				return go;
			});
		}
	}
}
