// Stand-in for UnityEngine.RectTransform: a Transform that keeps the size that uGUI lays out.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}
}
