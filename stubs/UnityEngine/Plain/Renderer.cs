// Stand-in for the Unity engine's Renderer: keeps what the game sets (enabled, sorting, material) and reports world bounds from the size its subclass draws at; draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material m_SharedMaterial;
		private bool m_MaterialIsOwn;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }

		/// Visible while enabled on an active object (no camera culling here).
		public bool isVisible
		{
			get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		/// The renderer's own material: a copy of the shared one made on first use, as Unity does.
		public Material material
		{
			get
			{
				if (!m_MaterialIsOwn)
				{
					m_SharedMaterial = new Material(m_SharedMaterial);
					m_MaterialIsOwn = true;
				}
				return m_SharedMaterial;
			}
			set
			{
				m_SharedMaterial = value;
				m_MaterialIsOwn = true;
			}
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set
			{
				m_SharedMaterial = value;
				m_MaterialIsOwn = false;
			}
		}

		/// World-space box around what this renderer draws: its local drawn box, scaled by the transform's lossy scale, at the transform's position.
		public Bounds bounds
		{
			get
			{
				Bounds local = GetLocalBounds();
				if (transform == null)
				{
					return local;
				}
				Vector3 scale = transform.lossyScale;
				Vector3 scaledSize = Vector3.Scale(local.size, scale);
				scaledSize = new Vector3(Mathf.Abs(scaledSize.x), Mathf.Abs(scaledSize.y), Mathf.Abs(scaledSize.z));
				return new Bounds(transform.position + Vector3.Scale(local.center, scale), scaledSize);
			}
		}

		internal virtual Bounds GetLocalBounds()
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
	}
}
