// Stand-in for UnityEngine.Camera (with CameraClearFlags and RenderingPath): draws nothing, keeps its settings and
// projects points through a plain perspective view; Camera.main is never null.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
	}

	public enum RenderingPath
	{
		Forward = 1,
	}

	public class Camera : Behaviour
	{
		// The vertical field of view, in degrees, that points are projected with.
		const float FieldOfView = 60f;

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float[] layerCullDistances { get; set; } = new float[32];
		public float orthographicSize { get; set; } = 5f;
		public RenderingPath renderingPath { get; set; } = RenderingPath.Forward;
		public Rect pixelRect { get; set; } = new Rect(0f, 0f, Screen.width, Screen.height);

		public float pixelWidth
		{
			get { return pixelRect.width; }
		}

		// The first enabled camera tagged MainCamera; if the scene has none, one is made.
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Engine.FindObjects(typeof(Camera)))
				{
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				GameObject go = new GameObject("Main Camera", true);
				go.tag = "MainCamera";
				return go.AddComponent<Camera>();
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float halfHeight = local.z * Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * pixelRect.width / pixelRect.height;
			return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(pixelRect.x + v.x * pixelRect.width, pixelRect.y + v.y * pixelRect.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3((position.x - pixelRect.x) / pixelRect.width, (position.y - pixelRect.y) / pixelRect.height, position.z);
		}
	}
}
