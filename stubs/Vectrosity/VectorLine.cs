// Stand-in for the Vectrosity plug-in's VectorLine: a line that keeps its points, colour, width and
// visibility as the game sets them and draws nothing. MakeCircle really fills the points.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Material material;
		public LineType lineType;
		public Color color = Color.white;
		public float lineWidth;
		public bool active = true;
		public Transform drawTransform;

		public VectorLine(string name, Vector3[] points, Material material, float width)
			: this(name, points, material, width, LineType.Discrete)
		{
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			this.name = name;
			this.points3 = points;
			this.material = material;
			this.lineWidth = width;
			this.lineType = lineType;
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		public void SetWidth(float width)
		{
			lineWidth = width;
		}

		public void Draw3DAuto()
		{
			// Drawing is not rebuilt here: the line keeps its values and nothing is rendered.
		}

		/// <summary>
		/// Lays the points on a circle in the XY plane around origin: a continuous line uses every
		/// point and closes on its first, a discrete line makes one segment of each pair of points.
		/// </summary>
		public void MakeCircle(Vector3 origin, float radius)
		{
			if (points3 == null)
			{
				return;
			}

			if (lineType == LineType.Continuous)
			{
				int segments = points3.Length - 1;
				for (int i = 0; i <= segments; i++)
				{
					points3[i] = PointOnCircle(origin, radius, i, segments);
				}
			}
			else
			{
				int segments = points3.Length / 2;
				for (int i = 0; i < segments; i++)
				{
					points3[i * 2] = PointOnCircle(origin, radius, i, segments);
					points3[i * 2 + 1] = PointOnCircle(origin, radius, i + 1, segments);
				}
			}
		}

		private static Vector3 PointOnCircle(Vector3 origin, float radius, int index, int segments)
		{
			float angle = segments > 0 ? index * 2f * Mathf.PI / segments : 0f;
			return new Vector3(origin.x + Mathf.Cos(angle) * radius, origin.y + Mathf.Sin(angle) * radius, origin.z);
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null)
			{
				line.active = false;
			}
			line = null;
		}
	}
}
