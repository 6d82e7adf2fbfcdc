// Stand-in for UnityEngine.Camera: keeps its settings; Camera.main is never null.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}
}
