// Stand-in for UnityEngine.TextAsset: the text and bytes of a data file.
namespace UnityEngine
{
	public class TextAsset : Object
	{
	}
}
