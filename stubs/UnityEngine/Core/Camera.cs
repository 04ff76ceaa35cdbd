// Stand-in for the Unity engine's Camera: an unrotated orthographic view of the world (size, aspect from Screen), main by the MainCamera tag, and the screen, viewport and world conversions.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity's Camera starts as a perspective camera, with orthographic false, but this stub
		/// starts as orthographic.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Color backgroundColor = new Color(0.19f, 0.30f, 0.47f, 0f);

		/// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineLoop.FindLiveObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public float aspect
		{
			get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
		}

		private float HalfHeight { get { return orthographicSize; } }

		private float HalfWidth { get { return orthographicSize * aspect; } }

		/// <summary>
		/// Unity also applies the camera's rotation, and perspective when orthographic is false.
		/// This stub ignores both and maps as an unrotated orthographic view through position,
		/// orthographicSize and aspect.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x * 2f - 1f) * HalfWidth, p.y + (position.y * 2f - 1f) * HalfHeight, p.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3((position.x - p.x) / HalfWidth * 0.5f + 0.5f, (position.y - p.y) / HalfHeight * 0.5f + 0.5f, position.z - p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}
	}
}
