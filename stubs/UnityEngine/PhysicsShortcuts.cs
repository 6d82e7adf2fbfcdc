// Stand-in for the legacy shortcut properties of Component and GameObject that reach the physics components.
namespace UnityEngine
{
	public partial class Component
	{
		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}
	}

	public sealed partial class GameObject
	{
		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}
	}
}
