// The editors' prefabs: the prop handles of edit mode, the level jump buttons and headers, and the star facade of the map editor.
using UnityEngine;
using UnityEngine.UI;

namespace GameHostNS
{
	public static class EditorPrefabs
	{
		[Prefab("Prefabs/Editor/LevelEditor/PropMainHandle")]
		static GameObject PropMainHandle() { return Handle<PropMainHandle>("PropMainHandle"); }

		[Prefab("Prefabs/Editor/LevelEditor/PropExtraHandle")]
		static GameObject PropExtraHandle() { return Handle<PropExtraHandle>("PropExtraHandle"); }

		// A ring sprite that the handle sizes and colours, its click collider and the handle.
		static GameObject Handle<T>(string _name) where T : PropHandle
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Go(_name, null, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(T));
				go.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/whiteRing32");
				return go;
			});
		}

		[Prefab("Prefabs/Editor/LevelJump/LevelJumpButton")]
		static GameObject LevelJumpButton()
		{
			return SceneKit.Prefab(() =>
			{
				// As big as LevelJump lays the buttons out, the name over it all and the flag button at its left end.
				GameObject go = SceneKit.Ui("LevelJumpButton", null, typeof(Image), typeof(Button), typeof(LevelJumpButton));
				go.GetComponent<RectTransform>().sizeDelta = new Vector2(260f, 32f);
				LevelJumpButton jump = go.GetComponent<LevelJumpButton>();
				go.GetComponent<Button>().onClick.AddListener(jump.OnLevelButtonClicked);
				Text levelName = SceneKit.Ui("LevelName", go.transform, typeof(Text)).GetComponent<Text>();
				levelName.rectTransform.sizeDelta = new Vector2(260f, 32f);
				SceneKit.Set(jump, "levelNameText", levelName);
				GameObject flag = SceneKit.Ui("DesignerFlagButton", go.transform, typeof(Image), typeof(Button));
				flag.GetComponent<RectTransform>().sizeDelta = new Vector2(32f, 32f);
				flag.GetComponent<RectTransform>().anchoredPosition = new Vector2(-114f, 0f);
				flag.GetComponent<Button>().onClick.AddListener(jump.OnDevTypeButtonClicked);
				SceneKit.Set(jump, "designerFlagIcon", flag.GetComponent<Image>());
				Sprite[] flags = new Sprite[5];
				for (int i = 0; i < flags.Length; i++)
				{
					flags[i] = Resources.Load<Sprite>("Images/Editor/designerFlag" + i);
				}
				SceneKit.Set(jump, "designerFlagIconSprites", flags);
				return go;
			});
		}

		[Prefab("Prefabs/Editor/LevelJump/LevelJumpWorldHeader")]
		static GameObject LevelJumpWorldHeader()
		{
			// A title that only draws: the next world's header lies over this world's add button, which takes the click.
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("LevelJumpWorldHeader", null, typeof(Text));
				go.GetComponent<Text>().raycastTarget = false;
				return go;
			});
		}

		[Prefab("Prefabs/Editor/LevelJump/LevelJumpCreateLevelButton")]
		static GameObject LevelJumpCreateLevelButton()
		{
			return SceneKit.Prefab(() =>
			{
				GameObject go = SceneKit.Ui("LevelJumpCreateLevelButton", null, typeof(LevelJumpCreateLevelButton));
				LevelJumpCreateLevelButton create = go.GetComponent<LevelJumpCreateLevelButton>();

				// The name field and then the add button, to the right of the world's header that shares the spot.
				GameObject field = SceneKit.Ui("NewLevelNameField", go.transform, typeof(Image), typeof(InputField));
				field.transform.localPosition = new Vector3(140f, 0f, 0f);
				InputField input = field.GetComponent<InputField>();
				SceneKit.Set(input, "m_TextComponent", SceneKit.Ui("Text", field.transform, typeof(Text)).GetComponent<Text>());
				SceneKit.Set(input, "m_Placeholder", SceneKit.Ui("Placeholder", field.transform, typeof(Text)).GetComponent<Text>());
				input.onValueChanged.AddListener(_ => create.OnTextChanged());
				SceneKit.Set(create, "inputField", input);

				GameObject add = SceneKit.Ui("CreateLevelButton", go.transform, typeof(Image), typeof(Button));
				add.transform.localPosition = new Vector3(260f, 0f, 0f);
				add.GetComponent<Button>().onClick.AddListener(create.OnButtonClicked);
				SceneKit.Set(create, "addButton", add.GetComponent<Button>());
				return go;
			});
		}

		[Prefab("Prefabs/PropFacades/StarFacade")]
		static GameObject StarFacade()
		{
			return SceneKit.Prefab(() => SceneKit.Go("StarFacade", null, typeof(StarFacade)));
		}
	}
}
