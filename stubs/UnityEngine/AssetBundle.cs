// Stand-in for UnityEngine.AssetBundle: a zip of text assets.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
	}
}
