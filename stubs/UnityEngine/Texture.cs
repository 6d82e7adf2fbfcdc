// Stand-in for UnityEngine.Texture and Texture2D: blank placeholders that keep their size; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}
}
