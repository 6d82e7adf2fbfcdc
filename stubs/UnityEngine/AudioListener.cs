// Stand-in for UnityEngine.AudioListener: the scene's ears; it hears nothing.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}
}
