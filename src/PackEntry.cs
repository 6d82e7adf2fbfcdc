using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the pack list, cloned from an example row by CombuPacks.
/// </summary>
public class PackEntry : MonoBehaviour
{
	public Text nameReadout;
	public Button button;
}
