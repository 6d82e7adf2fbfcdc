using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a pack's member list, cloned from an example row by CombuPacks.
/// </summary>
public class PackMemberEntry : MonoBehaviour
{
	public Text nameReadout;
	public Button removeButton;
	public Image offlineIndicator;
	public Image onlineIndicator;
}
