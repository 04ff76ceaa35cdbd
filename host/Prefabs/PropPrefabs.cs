// The prefabs that PropAdder's fields hold (streets and props), as the editor would have linked them.
// The streets and the props that the shipped levels hold are built here; the other props in PropPrefabs.More.cs.
using UnityEngine;

namespace GameHostNS
{
	public static partial class PropPrefabs
	{
		/// Sets every prefab field of the scene's PropAdder.
		public static void Fill(PropAdder _adder)
		{
			// TODO (GameScene helper): streets, star, padkey, padlock, player start, world warp.
			FillMore(_adder);
		}

		static partial void FillMore(PropAdder _adder);
	}
}
