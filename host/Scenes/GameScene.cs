// The builder of GameScene: the game controller and the controllers, camera, world root and HUDs it links to.
// The pause screen, challenge mode, edit mode and mobile parts are built by the partial methods in GameScene.*.cs.
using UnityEngine;

namespace GameHostNS
{
	public static partial class GameScene
	{
		/// What the parts share: the scene's game controller, its UI canvas and its main camera.
		static GameController Controller;
		static Transform Canvas;
		static Camera MainCamera;

		[Scene(SceneNames.GAMEPLAY)]
		static void Build()
		{
			// TODO (scene builder helper): the core objects, then the parts.
			BuildPauseScreen();
			BuildChallengeMode();
			BuildEditMode();
			BuildMobile();
		}

		static partial void BuildPauseScreen();
		static partial void BuildChallengeMode();
		static partial void BuildEditMode();
		static partial void BuildMobile();
	}
}
