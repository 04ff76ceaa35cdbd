// The prefabs that GameScene's code loads by Resources path: the world and level roots, the player, star bodies,
// character eyes, the fade-out street end, the effects reached in play, the songs, the street debug drawer, the credits and the demo texts.
using System;
using System.Reflection;
using UnityEngine;

namespace GameHostNS
{
	public static class GamePrefabs
	{
		/// Fills the component's empty serialized fields as the editor's prefab would have them: a child object for each
		/// GameObject field, a component of the pool (or, in a prefab, a new child holding one) for each field of a game class, blank leaf visuals.
		public static T Fill<T>(T _c, params Component[] _pool) where T : Component
		{
			return Fill(_c, SceneKit.BuildingPrefab, _pool);
		}

		/// Fill, making the children of a scene object's own (as a prefab placed in the scene holds them).
		public static T Fill<T>(T _c, bool _ownChildren, params Component[] _pool) where T : Component
		{
			for (Type t = _c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || (f.GetValue(_c) is UnityEngine.Object o && o != null))
					{
						continue;
					}
					bool own = f.GetCustomAttribute<SerializeField>() != null; // a public field without it is code's to set
					if (f.FieldType == typeof(GameObject) && own)
					{
						f.SetValue(_c, SceneKit.Go(f.Name, _c.transform));
					}
					else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
					{
						Component found = Array.Find(_pool, p => p != null && f.FieldType.IsInstanceOfType(p));
						if (found != null)
						{
							f.SetValue(_c, found);
						}
						else if (_ownChildren && own && (f.FieldType.Assembly == typeof(GameController).Assembly || f.FieldType == typeof(Transform)))
						{
							// A game class the prefab holds on a child of its own (not a scene controller: those come from the pool).
							if (!f.FieldType.Name.EndsWith("Controller") && !f.FieldType.Name.EndsWith("Ref") && f.FieldType != typeof(GameController))
							{
								GameObject child = SceneKit.Go(f.Name, _c.transform);
								f.SetValue(_c, f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType));
							}
						}
					}
				}
			}
			return SceneKit.Blank(_c);
		}

		static GameObject One<T>(string _name) where T : Component
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, typeof(T));
				Fill(go.GetComponent<T>());
				return go;
			});
		}

		[Prefab("Prefabs/World")]
		static GameObject World()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("World", null, typeof(World));
				World world = go.GetComponent<World>();
				WorldBacking backing = SceneKit.Go("worldBacking", go.transform, typeof(WorldBacking)).GetComponent<WorldBacking>();
				SceneKit.Set(world, "worldBacking", backing);
				Fill(backing, world);
				Fill(world);
				return go;
			});
		}

		[Prefab("Prefabs/Level")]
		static GameObject Level()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("Level", null, typeof(Level));
				Level level = go.GetComponent<Level>();
				Fill(level);
				Fill(level.GetComponentInChildren<LevelFacade>());
				Fill(level.Placemat);
				return go;
			});
		}

		[Prefab("Prefabs/Props/Player")]
		static GameObject Player()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("Player", null, typeof(Player));
				PlayerBody body = SceneKit.Go("PlayerBody", go.transform, typeof(PlayerBody)).GetComponent<PlayerBody>();
				SceneKit.Set(go.GetComponent<Player>(), "cartBody", body);
				Fill(body);
				Fill(go.GetComponent<Player>());
				return go;
			});
		}

		/// Its moving trigger is what GiantStar and FriendsStar feel (CartUtils.GetFreeCartFromCollider2D).
		[Prefab("Prefabs/Props/FreeCartBody")]
		static GameObject FreeCartBody()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("FreeCartBody", null, typeof(FreeCartBody), typeof(CircleCollider2D), typeof(Rigidbody2D));
				go.GetComponent<CircleCollider2D>().isTrigger = true;
				Fill(go.GetComponent<FreeCartBody>());
				return go;
			});
		}

		[Prefab("Prefabs/Props/CharacterEyes")]
		static GameObject CharacterEyes() { return One<SpriteRenderer>("CharacterEyes"); }

		[Prefab("Prefabs/Props/StarBodyRegular")]
		[Prefab("Prefabs/Props/StarBodySecret")]
		[Prefab("Prefabs/Props/StarBodyNotYours")]
		static GameObject StarBody() { return One<StarBody>("StarBody"); }

		[Prefab("Prefabs/Props/GiantStar")]
		static GameObject GiantStar()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("GiantStar", null, typeof(GiantStar), typeof(CircleCollider2D));
				SceneKit.Set(go.GetComponent<GiantStar>(), "circleCollider", go.GetComponent<CircleCollider2D>());
				Fill(go.GetComponent<GiantStar>());
				return go;
			});
		}

		[Prefab("Prefabs/Effects/StreetLightUpParticleGrind")]
		[Prefab("Prefabs/Effects/StreetLightUpParticleGrindSecret")]
		[Prefab("Prefabs/Effects/CartSleepingParticleSystem")]
		static GameObject Particles() { return One<ParticleSystem>("ParticleSystem"); }

		[Prefab("Prefabs/Props/FadeOutStreet")]
		static GameObject FadeOutStreet()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("FadeOutStreet", null, typeof(FadeOutStreet));
				SpriteLine line = SceneKit.Go("SpriteLine", go.transform, typeof(SpriteLine)).GetComponent<SpriteLine>();
				SceneKit.Go("LineSprite", line.transform, typeof(SpriteRenderer));
				SceneKit.Set(go.GetComponent<FadeOutStreet>(), "spriteLine", line);
				Fill(go.GetComponent<FadeOutStreet>());
				return go;
			});
		}

		[Prefab("Prefabs/Effects/FlourishStreetBodyBulb")]
		static GameObject FlourishStreetBulb() { return One<FlourishStreetBulb>("FlourishStreetBodyBulb"); }

		[Prefab("Prefabs/Effects/SnuffedCartEchoEffect")]
		static GameObject SnuffedCartEchoEffect() { return One<SnuffedCartEchoEffect>("SnuffedCartEchoEffect"); }

		[Prefab("Prefabs/Effects/FutureAdventureAura")]
		static GameObject FutureAdventureAura() { return One<FutureAdventureAura>("FutureAdventureAura"); }

		/// Named as its asset, which names the song.
		[Prefab("Prefabs/Songs/Song_ALightInTheDark")]
		[Prefab("Prefabs/Songs/Song_ANewMorning")]
		[Prefab("Prefabs/Songs/Song_Adventure")]
		[Prefab("Prefabs/Songs/Song_AdventurePreamblePadLoop")]
		[Prefab("Prefabs/Songs/Song_AdventureCurtainCall")]
		[Prefab("Prefabs/Songs/Song_AfterTheStorm")]
		[Prefab("Prefabs/Songs/Song_Altruism")]
		[Prefab("Prefabs/Songs/Song_CuriosityMachine")]
		[Prefab("Prefabs/Songs/Song_ForgivenessBallad")]
		[Prefab("Prefabs/Songs/Song_FriendsPreVictoryPlacidLoop")]
		[Prefab("Prefabs/Songs/Song_LockstepLunge")]
		[Prefab("Prefabs/Songs/Song_OnceInADaydream")]
		[Prefab("Prefabs/Songs/Song_Silence")]
		[Prefab("Prefabs/Songs/Song_Spring")]
		[Prefab("Prefabs/Songs/Song_Generations")]
		static GameObject Song(string _path) { return One<Song>(System.IO.Path.GetFileName(_path)); }

		[Prefab("Prefabs/Debug/StreetDebugDrawer")]
		static GameObject StreetDebugDrawer()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("StreetDebugDrawer", null, typeof(StreetDebugDrawer));
				SceneKit.Go("StreetName", go.transform, typeof(TextMesh));
				return go;
			});
		}

		[Prefab("Prefabs/UI/CreditsDisplay")]
		static GameObject CreditsDisplay() { return One<CreditsDisplay>("CreditsDisplay"); }

		[Prefab("Prefabs/UI/CreditsText")]
		[Prefab("Prefabs/Demo/DeveloperText")]
		static GameObject TextMeshPrefab() { return One<TextMesh>("Text"); }

		/// The demo's welcome sign, with its button into the demo's first level on a world-space canvas that takes pointer clicks.
		[Prefab("Prefabs/Demo/WelcomeToDemo")]
		static GameObject WelcomeToDemo()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go("WelcomeToDemo", null, typeof(TextMesh));
				GameObject canvas = SceneKit.Ui("Canvas", go.transform, typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster));
				canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
				GameObject button = SceneKit.Ui("Button_PlayDemo", canvas.transform, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(DemoJumpToLevel));
				DemoJumpToLevel jump = button.GetComponent<DemoJumpToLevel>();
				jump.worldIndex = 1;
				jump.levelKey = "introGame";
				button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(jump.OnButtonClicked);
				return go;
			});
		}

		[Prefab("Prefabs/Demo/IntroTrailerText")]
		[Prefab("Prefabs/UI/MobileLandscapeNotice")]
		[Prefab("Prefabs/UI/Mobile_RateGame_Exclamation")]
		[Prefab("Prefabs/UI/Mobile_RateGame_Question")]
		static GameObject TextNotice() { return One<TextMesh>("Notice"); }
	}
}
