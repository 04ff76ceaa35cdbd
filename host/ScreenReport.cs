// What a player would see, for the `screen` command: the scene, every active and visible text (UI Text, TextMesh Pro, TextMesh, GUI labels), the selected UI object and the camera.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace GameHostNS
{
	public static class ScreenReport
	{
		/// <summary>
		/// Builds one newline-ended line per fact: the scene name, a "text" line per visible text
		/// component on each active object, a "gui" line per drawn control with text, then the
		/// selection and camera.
		/// </summary>
		public static string Describe()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("scene: ").Append(SceneManager.GetActiveScene().name).Append('\n');
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				// activeInHierarchy is false when the object or any ancestor is inactive.
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.GetComponents<Component>())
				{
					string text = VisibleText(c);
					// An object with several visible text components gets one line for each.
					if (!string.IsNullOrEmpty(text))
					{
						sb.Append("text ").Append(PathOf(go.transform)).Append(": ").Append(Quote(text)).Append('\n');
					}
				}
			}
			foreach (GUI.DrawnControl control in GUI.DrawnThisFrame)
			{
				if (!string.IsNullOrEmpty(control.text))
				{
					sb.Append("gui ").Append(control.kind).Append(": ").Append(Quote(control.text)).Append(control.hasKeyboardFocus ? " (focused)" : "").Append('\n');
				}
			}
			EventSystem es = EventSystem.current;
			// With no EventSystem, the selection reports as "none".
			GameObject selected = es != null ? es.currentSelectedGameObject : null;
			sb.Append("selected: ").Append(selected != null ? PathOf(selected.transform) : "none").Append('\n');
			Camera cam = Camera.main;
			if (cam != null)
			{
				Vector3 p = cam.transform.position;
				// Only x and y are reported, and orthographicSize is read whether or not the
				// camera is orthographic.
				sb.Append("camera: position=").Append(Format(p.x)).Append(',').Append(Format(p.y)).Append(" size=").Append(Format(cam.orthographicSize)).Append('\n');
			}
			else
			{
				sb.Append("camera: none\n");
			}
			return sb.ToString();
		}

		/// The text of a text component that is enabled, not transparent and not under a transparent CanvasGroup; otherwise null.
		private static string VisibleText(Component _c)
		{
			UnityEngine.UI.Graphic graphic = _c as UnityEngine.UI.Graphic;
			if (graphic != null)
			{
				string text = null;
				if (graphic is UnityEngine.UI.Text)
				{
					text = ((UnityEngine.UI.Text)graphic).text;
				}
				else if (graphic is TMPro.TMP_Text)
				{
					text = ((TMPro.TMP_Text)graphic).text;
				}
				// Graphics other than Text and TMP_Text have null text and are skipped; empty text
				// passes here but Describe drops it.
				if (text == null || !graphic.enabled || graphic.color.a <= 0f || HiddenByCanvasGroup(graphic.transform))
				{
					return null;
				}
				return text;
			}
			TextMesh mesh = _c as TextMesh;
			if (mesh != null)
			{
				Renderer r = mesh.GetComponent<Renderer>();
				// && binds tighter than ||, so a TextMesh without a Renderer is visible unless its
				// colour alpha is 0.
				return r != null && !r.enabled || mesh.color.a <= 0f ? null : mesh.text;
			}
			return null;
		}

		private static bool HiddenByCanvasGroup(Transform _t)
		{
			// The first enabled group with alpha 0 hides the text; an enabled group with
			// ignoreParentGroups ends the walk, so groups above it are not checked.
			for (Transform t = _t; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (group.alpha <= 0f)
					{
						return true;
					}
					if (group.ignoreParentGroups)
					{
						return false;
					}
				}
			}
			return false;
		}

		public static string PathOf(Transform _t)
		{
			// For example, "Canvas/InstructionsText" for the text that MapEditorScene builds.
			return _t.parent == null ? _t.name : PathOf(_t.parent) + "/" + _t.name;
		}

		public static string Format(float _value)
		{
			// 1.23456 gives "1.235" and 2 gives "2", always with a dot.
			return _value.ToString("0.###", CultureInfo.InvariantCulture);
		}

		private static string Quote(string _text)
		{
			// Backslashes are escaped first so later escapes aren't doubled, and \r is dropped so
			// "\r\n" becomes a single "\n" escape.
			return "\"" + _text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
		}
	}
}
