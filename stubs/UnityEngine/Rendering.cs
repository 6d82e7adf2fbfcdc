// Stand-in for Unity's renderers, meshes, lights, lightmaps, render settings, gizmos, text meshes and sprites:
// they keep what the scripts set and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_sharedMaterial;
		bool ownMaterial;

		public bool enabled { get; set; } = true;

		// No mesh is drawn, so the bounds are the point where the object stands.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// Reading `material` gives this renderer its own copy of the shared material, as Unity does.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					m_sharedMaterial = m_sharedMaterial != null ? m_sharedMaterial.Instance() : new Material("Default-Material");
					ownMaterial = true;
				}
				return m_sharedMaterial;
			}
			set
			{
				m_sharedMaterial = value;
				ownMaterial = true;
			}
		}

		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set
			{
				m_sharedMaterial = value;
				ownMaterial = false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// Empty body: the mesh stays as it was, while Unity merges the given meshes into it.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;

		/// <summary>
		/// Returns the stored mesh itself, making an empty one only when none is set; Unity copies
		/// a shared mesh on first read, so edits here reach every holder of it.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}

		public Mesh sharedMesh
		{
			get { return m_mesh; }
		}
	}

	public enum LightRenderMode
	{
		Auto = 0,
		ForcePixel = 1,
		ForceVertex = 2,
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2,
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public LightRenderMode renderMode { get; set; }
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static Material skybox { get; set; }

		static RenderSettings()
		{
			Reset();
		}

		internal static void Reset()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			fogColor = Color.grey;
			fogDensity = 0.01f;
			skybox = null;
			LightmapSettings.lightmaps = new LightmapData[0];
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
	}

	public sealed class Sprite : Object
	{
		/// <summary>
		/// rect and pivot are ignored and only the texture's name is copied; Unity builds the
		/// sprite from both.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = texture == null ? "" : texture.name };
		}
	}
}
