// PropAdder's other prop prefabs: the props that the shipped levels don't hold, placed in edit mode or by a level's data.
using System;
using UnityEngine;

namespace GameHostNS
{
	public static partial class PropPrefabs
	{
		/// <summary>
		/// Sets PropAdder's prop prefab fields, building each prefab at the time of the call; the
		/// challenge checkpoint and finish line come from ChallengePrefabs, which fill only the top
		/// component.
		/// </summary>
		static partial void FillMore(PropAdder _adder)
		{
			_adder.bombPrefab = ColliderProp("Bomb", typeof(Bomb));
			_adder.fastTravelSpotPrefab = ColliderProp("FastTravelSpot", typeof(FastTravelSpot));
			// Built inline because the zone also needs a BoxCollider2D, and filled only one level
			// deep.
			_adder.cameraEffectZonePrefab = SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("CameraEffectZone", null, typeof(CameraEffectZone), typeof(BoxCollider2D));
				GamePrefabs.Fill(go.GetComponent<CameraEffectZone>());
				return go;
			});
			// DeepProp is used where the prop's game-class parts sit on child objects whose own
			// fields need filling.
			_adder.cartEchoSpawnerPrefab = DeepProp("CartEchoSpawner", typeof(CartEchoSpawner));
			_adder.cartEchoSpawnerSwitchPrefab = DeepProp("CartEchoSpawnerSwitch", typeof(CartEchoSpawnerSwitch));
			_adder.cartTeleporterPrefab = DeepProp("CartTeleporter", typeof(CartTeleporter));
			_adder.challengeModeCheckpointPrefab = ChallengePrefabs.Checkpoint();
			_adder.challengeModeFinishLinePrefab = ChallengePrefabs.FinishLine();
			_adder.coverupPrefab = DeepProp("Coverup", typeof(Coverup));
			_adder.coverupLockPrefab = DeepProp("CoverupLock", typeof(CoverupLock));
			_adder.enemyGatePrefab = DeepProp("EnemyGate", typeof(EnemyGate));
			_adder.intersectionLockPrefab = DeepProp("IntersectionLock", typeof(IntersectionLock));
			_adder.intersectionSwitchPrefab = DeepProp("IntersectionSwitch", typeof(IntersectionSwitch));
			_adder.lengtherPrefab = DeepProp("Lengther", typeof(Lengther));
			_adder.oneWayStreetReverserPrefab = DeepProp("OneWayStreetReverser", typeof(OneWayStreetReverser));
			_adder.progressGatePrefab = DeepProp("ProgressGate", typeof(ProgressGate));
			_adder.rateGameLocerPrefab = DeepProp("RateGameLocer", typeof(RateGameLocer));
			_adder.streetFlipperPrefab = DeepProp("StreetFlipper", typeof(StreetFlipper));
		}

		/// A prop whose game-class parts (a lengther's body and spirals, a flipper's caps) are children filled in turn.
		static GameObject DeepProp(string _name, Type _prop)
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, _prop);
				FillDeep(go.GetComponent(_prop));
				return go;
			});
		}

		/// <summary>
		/// Recursive: it fills the component, then does the same for every game-class MonoBehaviour
		/// on a direct child, including children that Fill has just added.
		/// </summary>
		static void FillDeep(Component _c)
		{
			GamePrefabs.Fill(_c);
			foreach (MonoBehaviour child in _c.GetComponentsInChildren<MonoBehaviour>(true))
			{
				// Skips other components on the same object, and skips grandchildren, which are
				// reached only through a game-class component on their own parent; the true
				// argument includes inactive children.
				if (child.gameObject != _c.gameObject && child.GetType().Assembly == typeof(GameController).Assembly && child.transform.parent == _c.transform)
				{
					FillDeep(child);
				}
			}
		}
	}
}
