// Stand-in for UnityEngine.Material: keeps what the scripts set on it.
namespace UnityEngine
{
	public class Material : Object
	{
	}
}
