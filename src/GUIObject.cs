using UnityEngine;

/// <summary>
/// Shows or hides a HUD group: every GUITexture and GUIText on this object and its children.
/// </summary>
public class GUIObject : MonoBehaviour
{
	GUIElement[] elements = new GUIElement[0];
	bool isVisible = true;

	/// <summary>
	/// Collects the group's elements and hides them until visible is set.
	/// </summary>
	public void Init()
	{
		elements = GetComponentsInChildren<GUIElement>();
		visible = false;
	}

	public bool visible
	{
		get { return isVisible; }
		set
		{
			isVisible = value;
			foreach (GUIElement element in elements)
			{
				if (element != null)
				{
					element.enabled = value;
				}
			}
		}
	}
}
