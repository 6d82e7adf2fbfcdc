// Stand-in for SECTR Stream's neighbour loader: holds how many rings of neighbouring sectors to load; nothing streams.
using UnityEngine;

public class SECTR_NeighborLoader : MonoBehaviour
{
	public int MaxDepth;
}
