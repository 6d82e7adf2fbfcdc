using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends list, cloned from an example row by CombuFriendsList.
/// </summary>
public class FriendsListEntry : MonoBehaviour
{
	public Text nameReadout;
	public Button unfriendButton;
	public Button messageButton;
	public Image offlineIndicator;
	public Image onlineIndicator;
}
