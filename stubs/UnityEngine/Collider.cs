// Stand-in for UnityEngine.Collider and the collider shapes: each gives the world-space box (AABB) that rays and
// trigger checks test; there is no simulation, so nothing is pushed apart.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_enabled = true;
		bool m_isTrigger;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		// Hits this collider's bounds only; a ray that starts inside them does not hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Physics.Hit(this, ray, maxDistance, out hitInfo);
		}

		// Enabled, on an active object of the scene, not destroyed.
		internal bool Live
		{
			get { return !destroyed && m_enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		// The box in the collider's own space: its center and half its size.
		internal virtual void LocalBox(out Vector3 center, out Vector3 extents)
		{
			center = Vector3.zero;
			extents = Vector3.zero;
		}

		// The local box scaled, rotated and moved by the transform, then boxed again along the world axes.
		internal virtual Bounds WorldBounds()
		{
			Vector3 center;
			Vector3 extents;
			LocalBox(out center, out extents);
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Quaternion r = t.rotation;
			Vector3 x = r * new Vector3(Mathf.Abs(s.x) * extents.x, 0f, 0f);
			Vector3 y = r * new Vector3(0f, Mathf.Abs(s.y) * extents.y, 0f);
			Vector3 z = r * new Vector3(0f, 0f, Mathf.Abs(s.z) * extents.z);
			Vector3 world = new Vector3(
				Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
				Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
				Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
			return new Bounds(t.TransformPoint(center), world * 2f);
		}

		// The nearest Rigidbody or CharacterController on this object or above it, which trigger checks need.
		internal Component Body()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
				if (rb != null)
				{
					return rb;
				}
				CharacterController cc = t.gameObject.GetComponent<CharacterController>();
				if (cc != null)
				{
					return cc;
				}
			}
			return null;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		Vector3 m_size = Vector3.one;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		internal override void LocalBox(out Vector3 center, out Vector3 extents)
		{
			center = m_center;
			extents = m_size * 0.5f;
		}
	}

	public class SphereCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		float m_radius = 0.5f;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		// A sphere stays a sphere: its radius grows with the largest scale axis.
		internal override Bounds WorldBounds()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			float r = m_radius * scale;
			return new Bounds(t.TransformPoint(m_center), new Vector3(r, r, r) * 2f);
		}
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		float m_radius = 0.5f;
		float m_height = 2f;
		int m_direction = 1;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		public float height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		// The axis of the capsule: 0 for X, 1 for Y, 2 for Z.
		public int direction
		{
			get { return m_direction; }
			set { m_direction = value; }
		}

		internal override void LocalBox(out Vector3 center, out Vector3 extents)
		{
			center = m_center;
			extents = CapsuleExtents(m_radius, m_height, m_direction);
		}

		internal static Vector3 CapsuleExtents(float radius, float height, int direction)
		{
			float along = Mathf.Max(radius, height * 0.5f);
			return new Vector3(direction == 0 ? along : radius, direction == 1 ? along : radius, direction == 2 ? along : radius);
		}
	}

	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
	}

	// An upright capsule (height 2, radius 0.5) that moves its transform. Nothing blocks it but the flat ground at height 0.
	public class CharacterController : Collider
	{
		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			t.position = t.position + motion;
			float bottom = WorldBounds().min.y;
			if (bottom < 0f)
			{
				t.position = t.position - new Vector3(0f, bottom, 0f);
				return CollisionFlags.Below;
			}
			return CollisionFlags.None;
		}

		internal override void LocalBox(out Vector3 center, out Vector3 extents)
		{
			center = Vector3.zero;
			extents = CapsuleCollider.CapsuleExtents(0.5f, 2f, 1);
		}
	}
}
