// Stand-in for the Suimono water system's module object: it receives the reflection UV flip; nothing is drawn.
using UnityEngine;

public class SUIMONO_Module : MonoBehaviour
{
	public bool uvReversal;

	void SetUVReversal(bool value)
	{
		uvReversal = value;
	}
}
