// The prefabs that PropAdder's fields hold (streets and props), as the editor would have linked them.
// The streets and the props that the shipped levels hold are built here; the other props in PropPrefabs.More.cs.
using System;
using UnityEngine;

namespace GameHostNS
{
	public static partial class PropPrefabs
	{
		/// Sets every prefab field of the scene's PropAdder.
		public static void Fill(PropAdder _adder)
		{
			_adder.streetPrefab = StreetPrefab("Street", typeof(Street), typeof(StreetBody));
			_adder.segueStreetPrefab = StreetPrefab("SegueStreet", typeof(SegueStreet), typeof(SegueStreetBody));
			_adder.oneWayStreetPrefab = StreetPrefab("OneWayStreet", typeof(OneWayStreet), typeof(OneWayStreetBody));
			_adder.movingStreetPrefab = StreetPrefab("MovingStreet", typeof(MovingStreet), typeof(MovingStreetBody));
			_adder.starPrefab = ColliderProp("Star", typeof(Star));
			_adder.worldWarpPrefab = ColliderProp("WorldWarp", typeof(WorldWarp));
			_adder.padkeyPrefab = SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("Padkey", null, typeof(Padkey), typeof(BoxCollider2D));
				SceneKit.Go("Body", go.transform, typeof(SpriteRenderer));
				GamePrefabs.Fill(go.GetComponent<Padkey>());
				return go;
			});
			_adder.padlockPrefab = PlainProp("Padlock", typeof(Padlock));
			_adder.playerStartPrefab = PlainProp("PlayerStart", typeof(PlayerStart));
			_adder.cartEchoPrefab = CartPrefab("CartEcho", typeof(CartEcho), typeof(CartBody));
			_adder.enemyPrefab = CartPrefab("Enemy", typeof(Enemy), typeof(EnemyBody));
			FillMore(_adder);
		}

		static partial void FillMore(PropAdder _adder);

		static GameObject StreetPrefab(string _name, Type _street, Type _body)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, _street);
				Component body = SceneKit.Go("Body", go.transform, _body).GetComponent(_body);
				body.gameObject.tag = Tags.STREET; // the debug street names find the street bodies by tag
				SceneKit.Set(go.GetComponent(_street), "body", body);
				GamePrefabs.Fill(body);
				return go;
			});
		}

		static GameObject ColliderProp(string _name, Type _prop)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, _prop, typeof(CircleCollider2D));
				Component prop = go.GetComponent(_prop);
				SceneKit.Set(prop, "circleCollider", go.GetComponent<CircleCollider2D>());
				GamePrefabs.Fill(prop);
				return go;
			});
		}

		static GameObject PlainProp(string _name, Type _prop)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, _prop);
				GamePrefabs.Fill(go.GetComponent(_prop));
				return go;
			});
		}

		static GameObject CartPrefab(string _name, Type _cart, Type _body)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, _cart);
				Component body = SceneKit.Go("Body", go.transform, _body).GetComponent(_body);
				SceneKit.Set(go.GetComponent(_cart), "cartBody", body);
				GamePrefabs.Fill(body);
				GamePrefabs.Fill(go.GetComponent(_cart));
				return go;
			});
		}
	}
}
