// Stand-in for UnityEngine.EventSystems' pointer enter and exit handlers. This player has no pointer over uGUI, so no
// event system calls them.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}
