// Stand-in for UnityEngine.Collision and ContactPoint: the types of the collision messages, which are never sent,
// since there is no simulation.
namespace UnityEngine
{
	public class Collision
	{
		Collider m_collider;
		ContactPoint[] m_contacts = new ContactPoint[0];

		public Collider collider
		{
			get { return m_collider; }
		}

		public ContactPoint[] contacts
		{
			get { return m_contacts; }
		}

		public GameObject gameObject
		{
			get { return m_collider == null ? null : m_collider.gameObject; }
		}

		public Transform transform
		{
			get { return m_collider == null ? null : m_collider.transform; }
		}
	}

	public struct ContactPoint
	{
		Vector3 m_point;
		Vector3 m_normal;

		public Vector3 point
		{
			get { return m_point; }
		}

		public Vector3 normal
		{
			get { return m_normal; }
		}
	}
}
