using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Hover events for a uGUI control: onHoverStay every frame while the pointer is over it, and
/// onHoverExit when it leaves.
/// </summary>
public class EventHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public UnityEvent onHoverStay;
	public UnityEvent onHoverExit;

	bool hovered;

	public void Init()
	{
		onHoverStay = new UnityEvent();
		onHoverExit = new UnityEvent();
		hovered = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		hovered = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		hovered = false;
		onHoverExit.Invoke();
	}

	public void Update()
	{
		if (hovered)
		{
			onHoverStay.Invoke();
		}
	}
}
