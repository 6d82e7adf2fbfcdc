// Stand-in for UnityEngine.Rigidbody: keeps what the scripts set; each physics step moves a body that is not
// kinematic by its velocity, with no gravity and no collisions.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 m_velocity;
		Vector3 m_angularVelocity;
		bool m_isKinematic;
		bool m_freezeRotation;

		public Vector3 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; }
		}

		public Vector3 angularVelocity
		{
			get { return m_angularVelocity; }
			set { m_angularVelocity = value; }
		}

		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}

		public bool freezeRotation
		{
			get { return m_freezeRotation; }
			set { m_freezeRotation = value; }
		}
	}
}
